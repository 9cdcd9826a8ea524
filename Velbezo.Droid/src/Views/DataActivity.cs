/*
 * Activity for the user-data settings screen that only inflates its layout, binds views and sets a
 * translated toolbar title with a back arrow.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Widget;
using Android.Webkit;
using Velbezo.Core;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using CheeseBind;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Acr.UserDialogs;

namespace Velbezo.Droid.Views
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask)]
    public class DataActivity : BaseActivity<DataViewModel>
    {
        #region Lifecycle
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.ActivityData);

            Cheeseknife.Bind(this);

            // Called after SetContentView because SetToolbar looks the toolbar up in the inflated
            // layout.
            SetToolbar(GetTranslation(LanguageKey.SettingsPage_MyData), true);
        }
        #endregion
    }
}
