/*
 * Handles the interstitial ad callbacks for the during-drink calculator screen. The appearance
 * counter for that screen resets when the ad shows. On dismissal the UTC display time is stored,
 * the activity's interstitial is cleared and reloaded, and the view model continues. On a failed
 * show the interstitial is cleared and the view model continues, with no reload.
 */
using System;
using Android.Gms.Ads;
using Velbezo.Core;
using Velbezo.Core.Service;
using Velbezo.Core.ViewModel;
using Velbezo.Droid.View;

namespace Velbezo.Droid.Listeners
{
    public class FullScreenDuringDrinkContentCallback : Android.Gms.Ads.FullScreenContentCallback
    {
        private readonly DuringDrinkCalculatorFragment _fragment;

        public BaseViewModel BaseViewModel => _fragment.ViewModel;

        /// <summary>
        /// Passing any fragment other than a DuringDrinkCalculatorFragment leaves _fragment null,
        /// so each callback would throw.
        /// </summary>
        public FullScreenDuringDrinkContentCallback(BaseFragment fragment) => _fragment = fragment as DuringDrinkCalculatorFragment;

        public override void OnAdDismissedFullScreenContent()
        {
            base.OnAdDismissedFullScreenContent();
            BaseViewModel.analyticsService.LogEvent("OnAdDismissedFullScreenContent");
            SettingsService.LastInterstitialDisplayDate = DateTime.UtcNow;
            // The used ad is dropped before the reload starts, so the activity never holds it
            // during loading.
            _fragment.MainActivity.interstitialAd = null;
            _fragment.MainActivity.LoadInterstitialAd();
            _fragment.ViewModel.Continue();
        }

        public override void OnAdFailedToShowFullScreenContent(AdError p0)
        {
            base.OnAdFailedToShowFullScreenContent(p0);
            BaseViewModel.analyticsService.LogEvent("OnAdFailedToShowFullScreenContent", nameof(AdError), p0.Message);
            // Neither a reload nor a new display time happens here, only the cleared reference.
            _fragment.MainActivity.interstitialAd = null;
            // The flow goes on without the ad, as after a dismissed one.
            _fragment.ViewModel.Continue();
        }

        public override void OnAdShowedFullScreenContent()
        {
            base.OnAdShowedFullScreenContent();
            BaseViewModel.analyticsService.LogEvent("OnAdShowedFullScreenContent");
            // Resetting here, not on dismissal, ties the counter to an ad that really appeared.
            SettingsService.DuringDrinkCalculatorViewAppearedCount = 0;
        }
    }
}
