/*
 * Follows the display of an app-open ad and drives the reload cycle. Showing sets
 * AppOpenAdManager.IsShowingAd and records the shared display time. Dismissal empties the static
 * ad slot, clears the flag, asks the manager to fetch the next ad, and then raises the optional
 * ContinueEvent. A failed show only logs and raises ContinueEvent, leaving the stored ad in place.
 */
using Android.Gms.Ads;
using Velbezo.Droid.Common;
using Velbezo.Core;
using Microsoft.Extensions.Logging;
using MvvmCross;
using System;

namespace Velbezo.Droid.Listeners
{
    /// <summary />
    public class FullScreenOpenAppContentCallback : Android.Gms.Ads.FullScreenContentCallback
    {
        private readonly string TAG = "FullScreenOpenAppContentCallback";
        private readonly ILogger _logger;
        private readonly AppOpenAdManager _appOpenManager;

        /// <summary />
        public EventHandler ContinueEvent { get; set; }

        /// <summary />
        public FullScreenOpenAppContentCallback(AppOpenAdManager appOpenManager)
        {
            var logFactory = Mvx.IoCProvider.Resolve<ILoggerFactory>();
            _logger = logFactory.CreateLogger(GetType().Name);
            _appOpenManager = appOpenManager;
        }

        /// <summary />
        public FullScreenOpenAppContentCallback(AppOpenAdManager appOpenManager, EventHandler continueEvent)
            : this(appOpenManager) =>
            ContinueEvent = continueEvent;

        /// <summary />
        public override void OnAdDismissedFullScreenContent()
        {
            base.OnAdDismissedFullScreenContent();

            _logger.LogInformation(TAG + ".OnAdDismissedFullScreenContent", []);
            // The slot must be emptied before FetchAd, because FetchAd returns early while
            // AppOpenAd is non-null, and no new ad would then be loaded.
            AppOpenAdManager.AppOpenAd = null;
            AppOpenAdManager.IsShowingAd = false;

            // The fetch only starts an asynchronous load, so ContinueEvent below runs before any
            // new ad arrives.
            _appOpenManager.FetchAd();

            // ContinueEvent is null when the one-argument constructor was used, as on the OnStart
            // path, and nothing further happens.
            ContinueEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary />
        public override void OnAdFailedToShowFullScreenContent(AdError adError)
        {
            base.OnAdFailedToShowFullScreenContent(adError);

            var exception = new Exception($"{TAG}.OnAdFailedToShowFullScreenContent: {adError.Message}");
            _logger.LogError(exception, "", []);

            ContinueEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary />
        public override void OnAdShowedFullScreenContent()
        {
            base.OnAdShowedFullScreenContent();
            _logger.LogInformation(TAG + ".OnAdShowedFullScreenContent", []);

            // Shares the timestamp with interstitials, so the two-minute spacing in OnStart counts
            // from either kind of ad.
            SettingsService.LastInterstitialDisplayDate = DateTime.UtcNow;
            AppOpenAdManager.IsShowingAd = true;
        }
    }
}
