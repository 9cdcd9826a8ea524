/*
 * Loads and shows app-open full-screen ads, and registers itself with the process lifecycle so
 * that OnStart runs each time the app comes to the foreground. The loaded ad is kept in the static
 * AppOpenAd slot. MyAppOpenAdLoadCallback fills that slot, and FullScreenOpenAppContentCallback
 * clears it when the ad is dismissed and then calls FetchAd again. This gives a cycle of load,
 * show, dismiss and reload. The static IsShowingAd flag stops a second show while one is on
 * screen, and _logger, _mainApplication, currentActivity and GetAdRequest come from the
 * BaseAdManager base class.
 */
using Android.Gms.Ads;
using Android.Gms.Ads.AppOpen;
using AndroidX.Lifecycle;
using Velbezo.Core;
using Microsoft.Extensions.Logging;
using System;

namespace Velbezo.Droid.Common
{
    /// <summary>
    /// Extends <see cref="BaseAdManager"/> using template https://developers.google.com/admob/android/app-open#full-screen-show-cs.
    /// </summary>
    public class AppOpenAdManager : BaseAdManager, ILifecycleObserver
    {
        private const string TAG = "AppOpenManager";
        private const string AdUnitId = "ca-app-pub-0000000000000000/0000000000";

        /// <summary />
        public static bool IsShowingAd { get; set; }

        /// <summary />
        public static AppOpenAd AppOpenAd { get; set; }

        /// <summary />
        public bool IsAdAvailable => AppOpenAd != null;

        /// <summary />
        public AppOpenAdManager(MainApplication mainApplication) : base(mainApplication)
        {
            // Observe to app lifecycle.
            ProcessLifecycleOwner.Get().Lifecycle.AddObserver(this);
        }

        /// <summary />
        public bool FetchAdUpdateView(EventHandler onAdLoadedEvent, EventHandler onAdFailedToLoadEvent)
        {
            _logger.LogTrace("AppOpenManager.FetchAdUpdateView", []);

            // Returning false means no load was started, either because an ad is already held or
            // because ads are disabled in settings. In that case neither handler is ever invoked,
            // so a caller must not wait on them.
            if (IsAdAvailable || SettingsService.IsDisabledAds)
                return false;

            // Load is asynchronous: MyAppOpenAdLoadCallback stores the ad in the static slot and
            // then raises onAdLoadedEvent, or raises onAdFailedToLoadEvent on failure.
            AppOpenAd.Load(_mainApplication, AdUnitId, GetAdRequest(), new MyAppOpenAdLoadCallback(onAdLoadedEvent, onAdFailedToLoadEvent));

            // True only means a request is in flight, not that an ad was obtained.
            return true;
        }

        /// <summary />
        public void FetchAd()
        {
            _logger.LogTrace("AppOpenManager.FetchAd", []);

            // AppOpenAd stays null until a load callback fires, so two calls made before the first
            // load finishes both pass this guard and each start a load.
            if (IsAdAvailable || SettingsService.IsDisabledAds)
                return;

            AppOpenAd.Load(_mainApplication, AdUnitId, GetAdRequest(), new MyAppOpenAdLoadCallback());
        }

        /// <summary />
        public bool ShowAdIfAvailable(EventHandler continueEvent = null!)
        {
            _logger.LogTrace("AppOpenManager.ShowAdIfAvailable", []);

            // IsAdAvailable only checks that the static slot is non-null, so an ad stays eligible
            // until a dismissal clears it.
            if (!IsShowingAd && IsAdAvailable)
            {
                _logger.LogTrace("AppOpenManager.Will show ad.", []);

                // The callback gets this manager so that it can refetch after dismissal, and it
                // gets continueEvent only when one was passed. This lets the caller resume after
                // the ad closes or fails to show.
                AppOpenAd!.FullScreenContentCallback =
                    (continueEvent != null)
                    ? new Listeners.FullScreenOpenAppContentCallback(this, continueEvent)
                    : new Listeners.FullScreenOpenAppContentCallback(this);

                // Show uses the activity tracked by the base class. Whether the ad actually
                // appeared is reported later through the callback, not by this return value.
                AppOpenAd!.Show(currentActivity);

                return true;
            }

            _logger.LogInformation("AppOpenManager.Can not show ad.", []);
            // Prefetch so a later call has an ad. When the ad was held but blocked only by
            // IsShowingAd, FetchAd returns at once.
            FetchAd();
            return false;
        }

        /// <summary />
        [Java.Interop.Export]
        [Lifecycle.Event.OnStart]
        public void OnStart()
        {
            _logger.LogTrace("AppOpenManager.OnStart", []);

            // Ads on foregrounding require the purchase-validated flag to be true and ads not
            // disabled.
            if (!SettingsService.IsPurchaseValidated || SettingsService.IsDisabledAds)
                return;

            // Enforces two minutes since the last full-screen ad, and both callback classes write
            // this shared timestamp. For example, if an ad was last shown at 12:00:00 UTC, a start
            // at 12:01:30 shows nothing, while one at 12:02:00 tries to show.
            if (SettingsService.LastInterstitialDisplayDate.AddMinutes(2) <= DateTime.UtcNow)
                ShowAdIfAvailable();
        }
    }
}
