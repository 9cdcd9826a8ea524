/*
 * Reacts to Google Mobile Ads events for one banner AdView owned by the main activity. A loaded ad
 * makes the view visible, and clicks are logged through the activity's view model analytics
 * service. A load failure hides the view, logs the error message and starts one background retry.
 */
using System;
using System.Threading.Tasks;
using Android.Gms.Ads;
using Android.Views;
using Velbezo.Droid.View;
using Plugin.Connectivity;

namespace Velbezo.Droid.Listeners
{
    public class BannerAdListener : AdListener
    {
        private readonly MainActivity _mainActivity;
        private readonly AdView _banner;

        public BannerAdListener(MainActivity mainActivity, AdView banner)
        {
            _mainActivity = mainActivity;
            _banner = banner;
        }

        public override void OnAdClicked()
        {
            base.OnAdClicked();
            _mainActivity.BaseViewModel.analyticsService.LogEvent("OnAdClicked");
        }

        public override void OnAdLoaded()
        {
            base.OnAdLoaded();
            // The guard leaves the visibility unchanged when the view is already shown, so
            // repeated loads set it only once.
            if (_banner.Visibility != ViewStates.Visible)
            {
                _banner.Visibility = ViewStates.Visible;
            }
        }

        public override void OnAdFailedToLoad(LoadAdError p0)
        {
            base.OnAdFailedToLoad(p0);
            // Invisible hides the banner but keeps its layout space, unlike Gone, so the screen
            // does not shift.
            _banner.Visibility = ViewStates.Invisible;
            _mainActivity.BaseViewModel.analyticsService.LogEvent("OnAdFailedToLoad", new System.Collections.Generic.Dictionary<string, string> { { nameof(LoadAdError), p0.Message } });

            // Task.Run keeps the two-minute wait off the UI thread.
            Task.Run(async () =>
            {
                try
                {
                    // Connectivity is checked once, before the wait, and the reload is skipped
                    // when offline.
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        await Task.Delay(TimeSpan.FromMinutes(2));
                        // LoadAd touches the view, so it is posted back to the UI thread.
                        _mainActivity.RunOnUiThread(() =>
                        {
                            _banner.LoadAd(_mainActivity.AdsService.GetAdRequest());
                        });
                    }
                }
                catch { }
            });
        }
    }
}
