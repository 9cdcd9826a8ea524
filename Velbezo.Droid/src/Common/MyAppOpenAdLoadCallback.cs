/*
 * Receives the result of an app-open ad load, places a loaded ad into AppOpenAdManager's static
 * slot, and then raises optional loaded or failed handlers. The logger is resolved from the
 * MvvmCross container at construction, so ILoggerFactory must be registered before any instance is
 * created.
 */
using Android.Gms.Ads.AppOpen;
using Android.Gms.Ads.Hack;
using Microsoft.Extensions.Logging;
using MvvmCross;
using System;

namespace Velbezo.Droid.Common
{
    /// <summary />
    public class MyAppOpenAdLoadCallback : FixedAppOpenAdLoadCallback
    {
        private readonly string TAG = "MyAppOpenAdLoadCallback";
        private readonly ILogger _logger;

        /// <summary />
        public MyAppOpenAdLoadCallback()
        {
            var logFactory = Mvx.IoCProvider.Resolve<ILoggerFactory>();
            _logger = logFactory.CreateLogger(GetType().Name);
        }

        /// <summary />
        public MyAppOpenAdLoadCallback(EventHandler onAdLoadedEvent, EventHandler onAdFailedToLoadEvent) : this()
        {
            // Chains to the parameterless constructor first, so the logger exists before the
            // handlers are set.
            OnAdLoadedEvent = onAdLoadedEvent;
            OnAdFailedToLoadEvent = onAdFailedToLoadEvent;
        }

        /// <summary />
        public EventHandler OnAdLoadedEvent { get; set; }

        /// <summary />
        public EventHandler OnAdFailedToLoadEvent { get; set; }

        /// <summary />
        public override void OnAdLoaded(AppOpenAd appOpenAd)
        {
            base.OnAdLoaded(appOpenAd);

            _logger.LogInformation(TAG + ".OnAdLoaded", []);

            // The ad is stored before the handler runs, so AppOpenAdManager.IsAdAvailable is
            // already true inside OnAdLoadedEvent.
            AppOpenAdManager.AppOpenAd = appOpenAd;
            // Handlers are null when the parameterless constructor was used, as FetchAd does, and
            // are then skipped.
            OnAdLoadedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary />
        public override void OnAdFailedToLoad(Android.Gms.Ads.LoadAdError loadAdError)
        {
            base.OnAdFailedToLoad(loadAdError);

            // The load error message is wrapped in an Exception so the error log entry carries an
            // exception object rather than only text.
            var exception = new Exception($"{TAG}.OnAdFailedToLoad: {loadAdError.Message}");
            _logger.LogError(exception, "", []);

            // The handler receives only EventArgs.Empty, so the caller learns that the load failed
            // but not why.
            OnAdFailedToLoadEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
