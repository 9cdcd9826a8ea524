/*
 * Hosts the main tab pager, its bottom navigation, a banner ad and an interstitial ad. OnCreate
 * starts the consent flow through AdsService. Once consent is known, AdsService calls SetAds,
 * which checks the connection and purchase state and then initialises MobileAds with this activity
 * as the listener. OnInitializationComplete then loads the banner and the interstitial, each with
 * a request built from the current consent. OnCreate also configures and runs the store rating
 * prompt.
 */
using Android.App;
using Android.Content.PM;
using Android.Gms.Ads;
using Android.Gms.Ads.Initialization;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.ViewPager.Widget;
using AuditApp.Android;
using Velbezo.Core;
using Velbezo.Core.ViewModel;
using Velbezo.Droid.Common;
using Velbezo.Droid.Listeners;
using Velbezo.Droid.Service;
using Velbezo.Droid.View.Pages;
using Velbezo.Droid.View.Pages.Adapters;
using Velbezo.Droid.View.Responder;
using Velbezo.Data.Enums;
using CheeseBind;
using Com.Google.Ads.Consent;
using Google.Android.Material.BottomNavigation;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System.Threading.Tasks;

namespace Velbezo.Droid.View
{
    [MvxActivityPresentation]
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop,
        WindowSoftInputMode = SoftInput.AdjustResize)]
    public class MainActivity : BaseActivity<MainViewModel>, BottomNavigationView.IOnNavigationItemSelectedListener, IOnInitializationCompleteListener
    {
        /// <summary>
        /// LoadInterstitialAd sets this to true before starting a load and returns early while it
        /// is true.
        /// </summary>
        public bool IsAdLoading { get; set; }

        /// <summary>
        /// While this is non-null, LoadInterstitialAd does not request another ad.
        /// </summary>
        public Android.Gms.Ads.Interstitial.InterstitialAd interstitialAd;

        [BindView(Resource.Id.mainViewPager)]
        private ViewPager viewPager;

        [BindView(Resource.Id.adsMobBanner)]
        private AdView banner;

        [BindView(Resource.Id.mainCoordinatorLayout)]
        public CoordinatorLayout coordinatorLayout;

        [BindView(Resource.Id.bottomNavigation)]
        public BottomNavigationView bottomNavigation;

        private AdsService _adsService;

        /// <summary>
        /// Created on first access so the service holds this activity.
        /// </summary>
        public AdsService AdsService
        {
            get
            {
                if (_adsService == null)
                {
                    _adsService = new AdsService(this);
                }

                return _adsService;
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_main);

            toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            Cheeseknife.Bind(this);

            InitAuditApp();
            // May call SetAds straight away or only after the consent form closes.
            AdsService.InitConsent();

            DoubleClickToBack = true;

            // Initial view models are shown on a fresh start, or once when SHOW_SETTINGS is set;
            // the flag is then cleared.
            if (bundle == null || Constants.SHOW_SETTINGS)
            {
                ViewModel.ShowInitialViewModelsCommand.Execute();

                Constants.SHOW_SETTINGS = false;
            }

            // Keeps four pages on each side of the current page alive, so switching tabs does not
            // recreate them.
            viewPager.OffscreenPageLimit = 4;
            bottomNavigation.SetOnNavigationItemSelectedListener(this);
        }

        public bool OnNavigationItemSelected(IMenuItem menuItem)
        {
            switch (menuItem.ItemId)
            {
                case Resource.Id.buttonMyGlucose:
                    {
                        // The PageType value is the page index; false switches pages without a
                        // scroll animation.
                        viewPager.SetCurrentItem((int)PageType.MyGlucose, false);
                        break;
                    }
                case Resource.Id.buttonStatistics:
                    {
                        viewPager.SetCurrentItem((int)PageType.Statistics, false);
                        break;
                    }
                case Resource.Id.buttonHistory:
                    {
                        viewPager.SetCurrentItem((int)PageType.History, false);
                        break;
                    }
                case Resource.Id.buttonAnalytics:
                    {
                        viewPager.SetCurrentItem((int)PageType.Analytics, false);
                        break;
                    }
            }

            // Returns true for every id, including ones not matched above, so the tapped item is
            // shown as selected.
            return true;
        }

        /// <summary>
        /// Does nothing while offline. The purchase check is awaited so that IsDisabledAds reflects
        /// it before the decision below.
        /// </summary>
        public async Task SetAds()
        {
            ViewModel.analyticsService.LogEvent(nameof(SetAds));

            if (!ViewModel.helperService.IsConnected)
            {
                return;
            }

            await ViewModel.billingService.CheckIsPurchased();

            if (AdsService.ConsentInformation.ConsentStatus != ConsentStatus.Unknown && !SettingsService.IsDisabledAds)
            {
                // This activity is the completion listener, so the flow continues in
                // OnInitializationComplete.
                MobileAds.Initialize(this, this);
            }
        }

        public void OnInitializationComplete(IInitializationStatus p0)
        {
            banner.AdListener = new BannerAdListener(this, banner);
            banner.LoadAd(AdsService.GetAdRequest());

            LoadInterstitialAd();
        }

        public void LoadInterstitialAd()
        {
            // Skips the load when an ad is already held or a load is in progress.
            if (interstitialAd != null || IsAdLoading)
            {
                return;
            }

            IsAdLoading = true;

            InterstitialAd.Load(this, "ca-app-pub-0000000000000000/0000000000", AdsService.GetAdRequest(), new CustomInterstitialAdLoadCallback(this));
        }

        private void InitAuditApp()
        {
            // The rating prompt's texts are set in the current language before Run shows it.
            AndroidPlaystoreAudit.Instance.PromptTitle = ViewModel.GetTranslation(LanguageKey.RateAppPopUpTitleMessage);
            AndroidPlaystoreAudit.Instance.ReviewAppStoreButtonText = ViewModel.GetTranslation (LanguageKey.StorePopUpButton);
            AndroidPlaystoreAudit.Instance.RemindLaterButtonText = ViewModel.GetTranslation(LanguageKey.RemindPopUpButton);
            AndroidPlaystoreAudit.Instance.DontRemindButtonText = ViewModel.GetTranslation(LanguageKey.NoThanksPopUpButton);
            AndroidPlaystoreAudit.Instance.Run(this);
        }
    }
}
