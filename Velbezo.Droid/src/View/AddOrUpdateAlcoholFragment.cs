/*
 * Activity that inflates the add-or-update alcohol layout, finds its toolbar, binds the annotated
 * views, and then titles the toolbar with the translated alcohol-details text.
 */
using Android.App;
using Android.OS;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using CheeseBind;
using Google.Android.Material.TextField;

namespace Velbezo.Droid.View
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class AddOrUpdateAlcoholFragment : BaseActivity<AddOrUpdateAlcoholViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.manage_alcohols_add_or_update_view);

            // FindViewById only finds views after SetContentView has inflated the layout. The
            // toolbar is assigned here, before SetToolbar is called.
            toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolBar);
            Cheeseknife.Bind(this);

            SetToolbar(ViewModel.GetTranslation(LanguageKey.ALCOHOL_DETAILS), true);
        }
    }
}
