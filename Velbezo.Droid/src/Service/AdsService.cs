/*
 * Manages the user's consent for personalised ads and builds ad requests that pass that choice to
 * AdMob and the mediation networks. InitConsent is the entry point. When the stored status is
 * Unknown, it asks the consent SDK for an update with this object as the listener;
 * OnConsentInfoUpdated then loads the form on the UI thread, and OnConsentFormLoaded shows it.
 * When the user closes the form, OnConsentFormClosed stores the status and either starts a
 * purchase or calls MainActivity.SetAds. GetAdRequest reads ConsentInformation, so InitConsent
 * must run first.
 */
using Android.App;
using Android.Gms.Ads;
using Android.OS;
using Velbezo.Core.Service;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using Velbezo.Droid.View;
using Com.Adcolony.Sdk;
using Com.Applovin.Mediation.Adapters;
using Com.Google.Ads.Consent;
using Com.Google.Ads.Mediation.Adcolony;
using Google.Ads.Mediation.Admob;
using Com.Google.Ads.Mediation.Unity;
using Com.Jirbo.Adcolony;
using Com.Unity3d.Ads.Metadata;
using Java.Lang;
using Java.Net;
using MvvmCross;
using Plugin.CurrentActivity;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velbezo.Droid.Service
{
    public class AdsService : ConsentFormListener, IConsentInfoUpdateListener
    {
        /// <summary>
        /// Resolved from the MvvmCross IoC container when the service is constructed, so the
        /// container must be set up before MainActivity first reads its AdsService property.
        /// </summary>
        private readonly IFirebaseAnalyticsService _analyticsService = Mvx.IoCProvider.Resolve<IFirebaseAnalyticsService>();

        /// <summary>
        /// Owning activity, used to reach the UI thread, the view model's billing and toast, and
        /// SetAds.
        /// </summary>
        private readonly MainActivity _mainActivity;

        /// <summary>
        /// Assigned only in InitConsent; GetAdRequest and OnConsentFormClosed dereference it.
        /// </summary>
        public ConsentInformation ConsentInformation { get; private set; }

        /// <summary>
        /// Assigned inside LoadConsentForm on the UI thread; OnConsentFormLoaded shows the instance
        /// stored here.
        /// </summary>
        public ConsentForm ConsentForm { get; private set; }

        /// <summary>
        /// Builds a new two-entry list on every read.
        /// </summary>
        public List<string> TestDevices
        {
            get
            {
                var items = new List<string>();
                items.Add("TEST_DEVICE_ID_1");
                items.Add("TEST_DEVICE_ID_2");

                return items;
            }
        }

        public AdsService(MainActivity mainActivity)
        {
            _mainActivity = mainActivity;
        }

        public void InitConsent()
        {
            // The context comes from the current-activity plugin rather than from _mainActivity.
            ConsentInformation = ConsentInformation.GetInstance(CrossCurrentActivity.Current.Activity);

            // Unknown means no stored choice; the SDK reports back through OnConsentInfoUpdated or
            // OnFailedToUpdateConsentInfo on this object.
            if (ConsentInformation.ConsentStatus == ConsentStatus.Unknown)
            {
                string[] publisherIds = { "pub-0000000000000000" };

                ConsentInformation.RequestConsentInfoUpdate(publisherIds, this);
            }
            else
            {
                // A choice is already stored, so ads are configured without showing the form.
                _mainActivity.SetAds();
            }
        }

        /// <summary>
        /// Sets MobileAds.RequestConfiguration to a default configuration on each call, then turns
        /// the stored consent into one extras bundle plus matching GDPR settings for each mediation
        /// SDK.
        /// </summary>
        public AdRequest GetAdRequest()
        {
            var requestConfiguration = new RequestConfiguration.Builder()
                            .Build();

            MobileAds.RequestConfiguration = requestConfiguration;

            var extras = new Bundle();

            // Only NonPersonalized takes this branch; every other status, including Personalized
            // and Unknown, goes to the else branch and reports consent as given.
            if (ConsentInformation.ConsentStatus == ConsentStatus.NonPersonalized)
            {
                // "npa" set to "1" requests non-personalised ads; the same bundle is attached to
                // all four adapters below.
                extras.PutString("npa", "1");

                var _adColonyAdOptions = AdColonyMediationAdapter.AppOptions;

                _adColonyAdOptions.SetPrivacyFrameworkRequired("GDPR", true);
                _adColonyAdOptions.SetPrivacyConsentString("GDPR", "0");

                // AppLovin and Unity receive the same decision as the AdMob flag, so every network
                // is told the same thing.
                Com.Applovin.Sdk.AppLovinPrivacySettings.SetHasUserConsent(false, Android.App.Application.Context);

                var metaData = new MetaData(Android.App.Application.Context);
                metaData.Set("gdpr.consent", false);
                // Unity metadata values are only applied once committed.
                metaData.Commit();
            }
            else
            {
                extras.PutString("npa", "0");

                var _adColonyAdOptions = AdColonyMediationAdapter.AppOptions;

                _adColonyAdOptions.SetPrivacyFrameworkRequired("GDPR", true);
                _adColonyAdOptions.SetPrivacyConsentString("GDPR", "1");

                Com.Applovin.Sdk.AppLovinPrivacySettings.SetHasUserConsent(true, Android.App.Application.Context);

                var metaData = new MetaData(Android.App.Application.Context);
                metaData.Set("gdpr.consent", true);
                metaData.Commit();
            }

            // Each adapter class gets the same extras bundle.
            return new AdRequest.Builder()
                                .AddNetworkExtrasBundle(Class.FromType(typeof(AdMobAdapter)), extras)
                                .AddNetworkExtrasBundle(Class.FromType(typeof(AdColonyAdapter)), extras)
                                .AddNetworkExtrasBundle(Class.FromType(typeof(AppLovinMediationAdapter)), extras)
                                .AddNetworkExtrasBundle(Class.FromType(typeof(UnityAdapter)), extras)
                                .Build();
        }

        /// <summary>
        /// Builds and loads the form on the UI thread. Loading is asynchronous, and
        /// OnConsentFormLoaded shows the form once it is ready. This method is called again after
        /// an ad-free purchase fails.
        /// </summary>
        public void LoadConsentForm()
        {
            _mainActivity.RunOnUiThread(() =>
            {
                string privacyUrl = "https://www.appmaker.example/apps/velbezo/privacy-policy-en.html";

                var form = new ConsentForm.Builder(CrossCurrentActivity.Current.Activity, new URL(privacyUrl))
                       .WithListener(this)
                       .WithPersonalizedAdsOption()
                       .WithNonPersonalizedAdsOption()
                       .WithAdFreeOption()
                       .Build();

                ConsentForm = form;

                ConsentForm.Load();
            });
        }

        /// <summary>
        /// The reported status is ignored; after any successful update, the form is loaded.
        /// </summary>
        public void OnConsentInfoUpdated(ConsentStatus consentStatus)
        {
            LoadConsentForm();
        }

        /// <summary>
        /// Only logs the reason; nothing in this class calls SetAds on this path.
        /// </summary>
        public void OnFailedToUpdateConsentInfo(string reason)
        {
            _analyticsService.LogError($"OnFailedToUpdateConsentInfo: {reason}");
        }

        public override void OnConsentFormClosed(ConsentStatus consentStatus, Boolean userPrefersAdFree)
        {
            base.OnConsentFormClosed(consentStatus, userPrefersAdFree);

            // Stores the user's choice so that later calls to GetAdRequest and SetAds read it.
            ConsentInformation.ConsentStatus = consentStatus;

            if (((bool)userPrefersAdFree))
            {
                // The purchase runs on a thread-pool thread. LoadConsentForm moves itself back to
                // the UI thread through RunOnUiThread.
                Task.Run(async () =>
                {
                    var isPurchased = await _mainActivity.ViewModel.billingService.PurchaseItem();

                    if (isPurchased)
                    {
                        _mainActivity.ViewModel.ShowToast(LanguageKey.ThankYou);
                    }
                    else
                    {
                        // If the purchase does not complete, the form reopens, so the user is
                        // asked again until they pick an ads option or buy.
                        LoadConsentForm();
                    }
                });
            }
            else
            {
                // If no decision was made, ads are not set up.
                if (consentStatus != ConsentStatus.Unknown)
                {
                    _mainActivity.SetAds();
                }
            }
        }

        /// <summary>
        /// The SDK calls this once the Load in LoadConsentForm finishes.
        /// </summary>
        public override void OnConsentFormLoaded()
        {
            ConsentForm.Show();
        }
    }
}
