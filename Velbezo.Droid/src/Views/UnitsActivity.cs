/*
 * Opens the units screen with its layout and a toolbar whose title comes from the view model's
 * translation, with the back arrow shown.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Velbezo.Core;
using Velbezo.Core.Model;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using Velbezo.Droid.Views;
using CheeseBind;
using Google.Android.Material.TextField;

namespace Velbezo.Droid.Views
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleInstance)]
    public class UnitsActivity : BaseActivity<UnitsViewModel>
    {
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            
            SetContentView(Resource.Layout.activity_units);

            // Binding comes after SetContentView, so the inflated views exist when Cheeseknife
            // looks them up.
            Cheeseknife.Bind(this);

            SetToolbar(ViewModel.GetTranslation(LanguageKey.units_titel), true);
        }
    }
}
