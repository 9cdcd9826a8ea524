/*
 * Hosts the main screen: a view pager with three pages that the bottom navigation switches
 * between, with swiping turned off. Choosing a navigation item moves the pager, and OnPageSelected
 * then sets the toolbar title and checks the matching item. Unless ads are disabled in settings,
 * it asks for consent info and loads a banner, which is destroyed with the activity. On each
 * resume it may ask for a store review. The running instance is kept in a static property.
 */
using System;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.ViewPager.Widget;
using Velbezo.Core;
using Velbezo.Core.Model;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using Velbezo.Droid.Common;
using Velbezo.Droid.Views;
using CheeseBind;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Navigation;
using Google.Android.UserMessagingPlatform;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Velbezo.Droid.Views
{
    [MvxActivityPresentation]
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleInstance, WindowSoftInputMode = Android.Views.SoftInput.AdjustPan)]
    public class MainActivity : BaseActivity<MainViewModel>, NavigationBarView.IOnItemSelectedListener, ViewPager.IOnPageChangeListener
    {
        /// <summary>
        /// Kept as a field so OnDestroy can release the banner that SetBannerAd created.
        /// </summary>
        private Android.Gms.Ads.AdView? adView;

        [BindView(Resource.Id.viewPager)]
        CustomViewPager viewPager;
        [BindView(Resource.Id.main_page_content)]
        public AndroidX.CoordinatorLayout.Widget.CoordinatorLayout? coordinatorLayout;
        [BindView(Resource.Id.bottom_navigation)]
        public BottomNavigationView bottomNavigation;
        [BindView(Resource.Id.banner_container)]
        FrameLayout bannerContainer;
        /// <summary>
        /// Set at the end of OnCreate to the latest created activity, and never cleared in this
        /// class.
        /// </summary>
        public static MainActivity? Instance { get; set; }

        public ConsentManager ConsentManager { get; set; }

        protected override void OnCreate(Bundle? bundle)
        {
            DoubleClickToBack = true;

            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_main);

            Cheeseknife.Bind(this);

            // Runs before the pager is set up, so the pages are requested before the pager is
            // configured.
            ViewModel.ShowInitialViewModelsCommand.Execute();

            // A limit of 3 with three pages keeps every page alive, so switching tabs does not
            // rebuild them.
            viewPager.OffscreenPageLimit = 3;
            // Swiping is turned off, so pages change only through the bottom navigation.
            viewPager.SetPagingEnabled(false);
            viewPager.AddOnPageChangeListener(this);

            bottomNavigation.SetOnItemSelectedListener(this);

            // Ads
            if (!SettingsService.IsDisabledAds)
            {
                // The consent manager is created and its info update requested only when ads are
                // enabled, so ConsentManager stays unset otherwise.
                ConsentManager = new ConsentManager(this);
                ConsentManager.RequestConsentInfoUpdate();

                SetBannerAd(bannerContainer, ref adView);
            }

            Instance = this;
        }

        protected override void OnResume()
        {
            base.OnResume();

            RequestReview();
        }

        protected override void OnDestroy()
        {
            // The banner is released with the activity, so its listener does not keep it alive.
            adView?.Destroy();
            base.OnDestroy();
        }

        #region Events
        /// <summary>
        /// Maps the three menu ids to pages 0 to 2 with no scroll animation. Returning true marks
        /// the item as selected.
        /// </summary>
        public bool OnNavigationItemSelected(IMenuItem menuItem)
        {
            switch (menuItem.ItemId)
            {
                case Resource.Id.home:
                    viewPager.SetCurrentItem(0, false);
                    break;
                case Resource.Id.upcoming:
                    viewPager.SetCurrentItem(1, false);
                    break;
                case Resource.Id.info:
                    viewPager.SetCurrentItem(2, false);
                    break;
            }

            return true;
        }

        public void OnPageScrollStateChanged(int state)
        {
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
        }

        /// <summary>
        /// The position is also used as the menu index, so the order of the bottom menu items must
        /// match the order of the pages.
        /// </summary>
        public void OnPageSelected(int position)
        {
            switch (position)
            {
                case 0:
                    SetToolbar(GetTranslation(LanguageKey.home_titel), false);
                    break;
                case 1:
                    SetToolbar(GetTranslation(LanguageKey.upcoming_titel), false);
                    break;
                case 2:
                    SetToolbar(GetTranslation(LanguageKey.info_titel), false);
                    break;
            }

            bottomNavigation.Menu.GetItem(position).SetChecked(true);
        }
        #endregion

        /// <summary>
        /// The ref parameter writes the new banner back into the field, so OnDestroy can find it.
        /// </summary>
        private void SetBannerAd(FrameLayout bannerContainer, ref Android.Gms.Ads.AdView? adView)
        {
            ViewModel.logger.LogTrace($"{TAG}.{nameof(SetBannerAd)}");

            adView = new Android.Gms.Ads.AdView(this);
            adView.AdUnitId = "ca-app-pub-0000000000000000/0000000000";
            bannerContainer.AddView(adView);

            // The size is computed from the activity, after the view is added to the container.
            adView.AdSize = AndroidHelper.GetAdSize(this);
            // The listener is given the banner and the activity.
            adView.AdListener = new Listeners.BannerAdListener(adView, this);
            adView.LoadAd(Common.BaseAdManager.GetAdRequest());
        }

        private void RequestReview()
        {
            // Asks at most once per day and only after the app has run more than ten times; the
            // stored date and the check are both in UTC.
            if (SettingsService.LastRequestReviewDate < DateTime.UtcNow.Date && SettingsService.AppRunCount > 10)
            {
                // Stores the full UTC time. The next check compares it with today's UTC date, so a
                // value from yesterday at 23:00 allows a new request today.
                SettingsService.LastRequestReviewDate = DateTime.UtcNow;

                Plugin.StoreReview.CrossStoreReview.Current.RequestReview(false);
            }
        }
    }
}
