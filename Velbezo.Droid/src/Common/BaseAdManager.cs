/*
 * Tracks the foreground activity for ad subclasses and builds ad requests that carry the user's
 * personalisation choice. The constructor registers the object for app-wide activity lifecycle
 * callbacks. Started and resumed events set currentActivity, destroy clears it, and the other
 * events are ignored. GetAdRequest reads SettingsService.Npa on every call. It pushes that value
 * to the AppLovin and Vungle consent settings, then attaches it as "npa" extras for the AdMob,
 * AppLovin and Vungle adapters, so each request reflects the current setting.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using AndroidX.Lifecycle;
using Velbezo.Core;
using Com.Applovin.Sdk;
using Com.Google.Ads.Mediation.Vungle;
using Com.Vungle.Warren;
using Google.Ads.Mediation.Admob;
using Microsoft.Extensions.Logging;
using MvvmCross;
using System;
using Application = Android.App.Application;

namespace Velbezo.Droid.Common
{
	public class BaseAdManager : Java.Lang.Object, Application.IActivityLifecycleCallbacks
	{
		/// <summary>
		/// The category is the runtime type name, so subclasses log under their own name.
		/// </summary>
		protected readonly ILogger _logger;
		protected MainApplication _mainApplication;
		protected Android.App.Activity currentActivity;

		public BaseAdManager(MainApplication mainApplication)
		{
			var loggerFactory = Mvx.IoCProvider.Resolve<ILoggerFactory>();
			_logger = loggerFactory.CreateLogger(this.GetType().Name);
			_mainApplication = mainApplication;
			// Only lifecycle events raised after construction are seen, so an activity already
			// resumed stays untracked until it starts or resumes again.
			_mainApplication.RegisterActivityLifecycleCallbacks(this);
		}

		public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
		{
		}

		public void OnActivityPaused(Activity activity)
		{
		}

		public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
		{
		}

		public void OnActivityStopped(Activity activity)
		{
		}

		/// <summary>
		/// Only the tracked activity clears the reference, so an activity that finishes after
		/// another has resumed leaves the resumed one in place.
		/// </summary>
		public void OnActivityDestroyed(Activity activity)
		{
			if (this.currentActivity == activity)
				this.currentActivity = null;
		}

		public void OnActivityResumed(Activity activity)
		{
			// Started and resumed both overwrite the field, so the latest activity to start or
			// resume wins.
			this.currentActivity = activity;
		}

		public void OnActivityStarted(Activity activity)
		{
			this.currentActivity = activity;
		}


		public static Android.Gms.Ads.AdRequest GetAdRequest()
		{
			Bundle npaBundle = new();
			npaBundle.PutString("npa", SettingsService.Npa);
			// Only Npa "0" counts as consent: AppLovin gets has-consent true and Vungle gets opted
			// in. Any other value, null included, gives no consent and opted out.
			AppLovinPrivacySettings.SetHasUserConsent(SettingsService.Npa == "0", Application.Context);
			Vungle.UpdateConsentStatus(SettingsService.Npa == "0" ? Vungle.Consent.OptedIn : Vungle.Consent.OptedOut, "1.0.0");
			// The same bundle is passed to all three adapters, so they receive one identical npa
			// value.
			var builder = new Android.Gms.Ads.AdRequest.Builder()
				.AddNetworkExtrasBundle(Java.Lang.Class.FromType(typeof(AdMobAdapter)), npaBundle)
				.AddNetworkExtrasBundle(Java.Lang.Class.FromType(typeof(Com.Applovin.Mediation.Adapters.AppLovinMediationAdapter)), npaBundle)
				.AddNetworkExtrasBundle(Java.Lang.Class.FromType(typeof(VungleMediationAdapter)), npaBundle);
			return builder.Build();
		}
	}
}
