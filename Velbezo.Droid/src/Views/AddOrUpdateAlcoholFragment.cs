/*
 * Activity screen for adding or updating an alcohol entry. It sets up its layout and toolbar. When
 * the view model raises ShowAdEvent, it tries to show an interstitial ad, continues, and then
 * closes itself.
 */
using Microsoft.Extensions.Logging;
using Android.App;
using Android.Content.PM;
using Velbezo.Core;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using Velbezo.Droid.Listeners;
using CheeseBind;
using MvvmCross.Commands;
using System;

namespace Velbezo.Droid.Views
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask)]
    public class AddOrUpdateAlcoholFragment : BaseActivity<AddOrUpdateAlcoholViewModel>
    {
        #region Lifecycle
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.ActivityAddOrUpdateAlcohol);

            Cheeseknife.Bind(this);

            SetToolbar(ViewModel.GetTranslation(LanguageKey.AddOrUpdateAlcohol_Title), true);

            // Subscribed here and removed in OnDestroy, so the view model stops calling into this
            // activity once it is destroyed.
            ViewModel.ShowAdEvent += ShowAdEvent_Handler;
        }

        protected override void OnDestroy()
        {
            ViewModel.ShowAdEvent -= ShowAdEvent_Handler;

            base.OnDestroy();
        }
        #endregion

        #region Events

        private void ShowAdEvent_Handler(object sender, EventArgs e)
        {
            // Marshalled to the UI thread because ad display and Finish touch the activity,
            // whichever thread raises the event.
            RunOnUiThread(() =>
            {
                try
                {
                    ViewModel.logger.LogTrace(nameof(ShowAdEvent_Handler));
                    // When an ad is shown, ContinueCommand is handed to its full-screen callback.
                    // When no ad is available the command runs immediately. In both cases the
                    // activity then finishes.
                    if (!MainApplication.InterstitialAdManager.ShowAdIfAvailable(new FullScreenContentCallback(ViewModel.ContinueCommand)))
                    {
                        ViewModel.ContinueCommand.Execute();
                    }
                    Finish();
                }
                catch (Exception ex)
                {
                    // Exceptions are only logged, so the activity stays open if one is thrown
                    // before Finish.
                    ViewModel.logger.LogError(ex, "");
                }
            });
        }
        #endregion
    }
}
