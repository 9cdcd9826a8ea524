/*
 * Shows the privacy screen with no toolbar setup. Back uses the press-twice-to-exit mode. The
 * activity closes when the view model raises FinishActivityEvent.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Velbezo.Core.ViewModel;
using CheeseBind;
using System;

namespace Velbezo.Droid.View
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class PrivacyActivity : BaseActivity<PrivacyViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_privacy);

            Cheeseknife.Bind(this);

            // Back now needs two presses within 2000 ms, and the second press finishes this
            // activity.
            DoubleClickToBack = true;

            // Removed in OnDestroy.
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
