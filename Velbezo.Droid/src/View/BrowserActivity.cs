/*
 * Shows a web page inside the app. OnCreate inflates the layout, binds the WebView, titles the
 * toolbar with the view model's BrowserTitle and a back arrow, and loads the view model's Url.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using Velbezo.Core.ViewModel;
using CheeseBind;

namespace Velbezo.Droid.View
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class BrowserActivity : BaseActivity<BrowserViewModel>
    {
        [BindView(Resource.Id.webView)]
        private WebView webView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_browser);

            toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            // Fills the [BindView] fields, so webView is only usable after this call.
            Cheeseknife.Bind(this);

            SetToolbar(ViewModel.BrowserTitle, true);

            webView.LoadUrl(ViewModel.Url);
            // A plain WebViewClient keeps link navigation inside this WebView instead of passing
            // it to another app.
            webView.SetWebViewClient(new WebViewClient());
        }
    }
}
