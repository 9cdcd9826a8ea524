/*
 * Loads and shows a single interstitial ad that all instances share through static state. FetchAd
 * starts a load unless an ad is held, a load is in progress, or ads are disabled.
 * ShowAdIfAvailable shows the held ad on the tracked activity when no ad is showing. Otherwise it
 * starts a fetch and returns false, so the caller can continue without an ad.
 */
using Android.Content;
using Android.Gms.Ads;
using Android.Gms.Ads.Interstitial;
using Android.OS;
using Android.Runtime;
using Velbezo.Core;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using MvvmCross;
using Application = Android.App.Application;

namespace Velbezo.Droid.Common
{
	public class InterstitialAdManager : BaseAdManager
	{
		private const string TAG = $"{nameof(InterstitialAdManager)}";
		public static bool IsShowingAd { get; set; }
		public static InterstitialAd InterstitialAd { get; set; }
		public static bool IsAdAvailable
		{
			get
			{
				return (InterstitialAd != null);
			}
		}
		public static bool IsAdLoading { get; set; }

		public InterstitialAdManager(MainApplication mainApplication) : base(mainApplication)
		{
		}

		public void FetchAd()
		{
			if (IsAdAvailable || IsAdLoading || SettingsService.IsDisabledAds)
			{
				return;
			}
			// The flag is set before Load, so a call made while the load is running returns early
			// instead of requesting twice.
			IsAdLoading = true;

			InterstitialAd.Load(Platform.CurrentActivity, "YOUR_INTERSTITIAL_AD_UNIT_ID", GetAdRequest(), new MyInterstitialAdLoadCallback());
		}


		public bool ShowAdIfAvailable(FullScreenContentCallback callback)
		{
			_logger.LogTrace($"{nameof(InterstitialAdManager)}.{nameof(ShowAdIfAvailable)}");

			if (!IsShowingAd && IsAdAvailable)
			{
				_logger.LogInformation($"{nameof(InterstitialAdManager)}.Will show ad.");
				// The callback is attached before Show so the caller receives this ad's
				// full-screen events.
				InterstitialAd.FullScreenContentCallback = callback;
				InterstitialAd.Show(this.currentActivity);
				return true;
			}
			_logger.LogInformation($"{nameof(InterstitialAdManager)}.Can not show ad.");
			FetchAd();
			return false;
		}
	}
}
