/*
 * Shows the units screen under a translated toolbar title with a back arrow. The activity closes
 * when the view model raises FinishActivityEvent; the handler is attached in OnCreate and removed
 * in OnDestroy.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using CheeseBind;
using System;

namespace Velbezo.Droid.View
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class UnitsActivity : BaseActivity<UnitsViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_units);

            toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            Cheeseknife.Bind(this);

            SetToolbar(ViewModel.GetTranslation(LanguageKey.Units), true);

            // Removed in OnDestroy so the view model does not keep a reference to this activity.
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
