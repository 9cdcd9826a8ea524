/*
 * Activity that loads the view model's Url in a WebView under a toolbar titled with BrowserTitle
 * and a back arrow.
 */
using Android.App;
using Android.Content.PM;
using Android.Webkit;
using Android.Widget;
using Velbezo.Core.ViewModel;
using CheeseBind;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Velbezo.Droid.Views
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask)]
    public class BrowserActivity : BaseActivity<BrowserViewModel>
    {
        #region GUI
        [BindView(Resource.Id.web_view)]
        WebView webView;
        #endregion

        #region Lifecycle
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.ActivityBrowser);

            Cheeseknife.Bind(this);

            SetToolbar(ViewModel.BrowserTitle, true);
            
            webView.LoadUrl(ViewModel.Url);
            // A plain WebViewClient keeps link navigation inside this WebView instead of handing
            // it to an external browser.
            webView.SetWebViewClient(new WebViewClient());
        }
        #endregion
    }
}
