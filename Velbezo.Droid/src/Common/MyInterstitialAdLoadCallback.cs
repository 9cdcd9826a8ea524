/*
 * Receives the outcome of an interstitial ad load and writes it into InterstitialAdManager's
 * static state. A loaded ad is stored, and IsAdLoading is cleared on both success and failure so
 * the flag does not stay true after a load has ended.
 */
using Android.Gms.Ads.Hack;
using Microsoft.Extensions.Logging;
using MvvmCross;
using System;

namespace Velbezo.Droid.Common
{
    /// <summary />
    public class MyInterstitialAdLoadCallback : FixedInterstitialAdLoadCallback
    {
        private readonly string TAG = "MyInterstitialAdLoadCallback";
        private readonly ILogger _logger;

        /// <summary />
        public MyInterstitialAdLoadCallback()
        {
            var logFactory = Mvx.IoCProvider.Resolve<ILoggerFactory>();
            _logger = logFactory.CreateLogger(GetType().Name);
        }

        /// <summary />
        public override void OnAdLoaded(Android.Gms.Ads.Interstitial.InterstitialAd interstitialAd)
        {
            base.OnAdLoaded(interstitialAd);

            _logger.LogInformation($"{TAG}.OnAdLoaded", []);

            InterstitialAdManager.InterstitialAd = interstitialAd;
            // Cleared after the ad is stored, so whenever the flag reads false after a successful
            // load, the ad is already in place.
            InterstitialAdManager.IsAdLoading = false;
        }

        /// <summary />
        public override void OnAdFailedToLoad(Android.Gms.Ads.LoadAdError loadAdError)
        {
            base.OnAdFailedToLoad(loadAdError);

            var exception = new Exception($"{TAG}.OnAdFailedToLoad: {loadAdError.Message}");
            _logger.LogError(exception, "", []);

            // On failure no ad is stored, and only the loading flag is reset.
            InterstitialAdManager.IsAdLoading = false;
        }
    }
}
