/*
 * Shows the data source screen under a translated toolbar title with a back arrow. The activity
 * closes itself when the view model raises FinishActivityEvent. The handler is attached in
 * OnCreate and removed in OnDestroy.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using System;

namespace Velbezo.Droid.View
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class DataActivity : BaseActivity<DataViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_data);

            toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            CheeseBind.Cheeseknife.Bind(this);

            SetToolbar(GetTranslation(LanguageKey.DataSource), true);

            // Removed in OnDestroy so the view model does not keep calling into a destroyed
            // activity.
            ViewModel.FinishActivityEvent += FinishActivityEvent_Handler;
        }

        protected override void OnDestroy()
        {
            ViewModel.FinishActivityEvent -= FinishActivityEvent_Handler;

            base.OnDestroy();
        }

        private void FinishActivityEvent_Handler(object sender, EventArgs e)
        {
            Finish();
        }
    }
}
