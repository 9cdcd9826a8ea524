/*
 * Tracks the display of an interstitial ad and continues the app's flow through an MvvmCross
 * command. Showing sets InterstitialAdManager.IsShowingAd and records the shared display time.
 * Dismissal clears the stored ad and the flag, then runs the command. A failed show logs the error
 * and also runs the command, so the caller proceeds whether or not the ad was seen.
 */
using Android.Gms.Ads;
using Velbezo.Droid.Common;
using Velbezo.Core;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Commands;
using System;

namespace Velbezo.Droid.Listeners
{
    /// <summary />
    public class FullScreenContentCallback : Android.Gms.Ads.FullScreenContentCallback
    {
        private const string TAG = "FullScreenContentCallback";
        private readonly ILogger _logger;
        private readonly IMvxCommand _command;

        /// <summary />
        public FullScreenContentCallback(IMvxCommand command)
        {
            var logFactory = Mvx.IoCProvider.Resolve<ILoggerFactory>();
            _logger = logFactory.CreateLogger(GetType().Name);
            _command = command;
        }

        /// <summary />
        public override void OnAdDismissedFullScreenContent()
        {
            base.OnAdDismissedFullScreenContent();

            _logger.LogInformation($"{TAG}.OnAdDismissedFullScreenContent", []);
            // The dismissed ad object is dropped so it is not shown again, leaving the next
            // interstitial to a fresh load.
            InterstitialAdManager.InterstitialAd = null;
            InterstitialAdManager.IsShowingAd = false;

            // The command runs only after the state is reset, so anything it triggers sees no ad
            // showing.
            _command.Execute();
        }

        /// <summary />
        public override void OnAdFailedToShowFullScreenContent(AdError adError)
        {
            base.OnAdFailedToShowFullScreenContent(adError);

            var exception = new Exception($"{TAG}.OnAdFailedToShowFullScreenContent: {adError.Message}");
            _logger.LogError(exception, "", []);
            _command.Execute();
        }

        /// <summary />
        public override void OnAdShowedFullScreenContent()
        {
            base.OnAdShowedFullScreenContent();
            _logger.LogInformation($"{TAG}.OnAdShowedFullScreenContent", []);

            InterstitialAdManager.IsShowingAd = true;
            // AppOpenAdManager.OnStart reads this timestamp, so an interstitial also pushes back
            // the next app-open ad by two minutes.
            SettingsService.LastInterstitialDisplayDate = DateTime.UtcNow;
        }
    }
}
