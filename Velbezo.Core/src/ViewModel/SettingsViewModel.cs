/*
 * Settings screen view model. Most commands wrap a single action in ProcessIsBusy: navigating to
 * data, limit or unit setup, showing an about popup, opening the store, sending mail, or raising
 * an event for the view. The night-mode and English-language toggles read and write
 * SettingsService directly and raise plain EventHandlers for the view to react to.
 * RemoveAdsCommand starts the purchase through billingService and shows a toast only when it
 * returns true.
 */
using Velbezo.Core.Service;
using Velbezo.Data.Enums;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System;
using System.Collections.Generic;

namespace Velbezo.Core.ViewModel
{
    public class SettingsViewModel : BaseViewModel
    {
        private IMvxAsyncCommand _changeDataCommand;
        /// <summary>
        /// Every command is created once on first read; the navigation commands differ only in
        /// their target view model.
        /// </summary>
        public IMvxAsyncCommand ChangeDataCommand => _changeDataCommand ?? (_changeDataCommand = new MvxAsyncCommand(async () =>
        {
            await ProcessIsBusy(async () =>
            {
                await NavigationService.Navigate<DataViewModel>();
            }, 50);
        }));

        private IMvxAsyncCommand _changeLimitCommand;
        public IMvxAsyncCommand ChangeLimitCommand => _changeLimitCommand ?? (_changeLimitCommand = new MvxAsyncCommand(async () =>
        {
            await ProcessIsBusy(async () =>
            {
                await NavigationService.Navigate<LimitViewModel>();
            }, 50);
        }));

        private IMvxAsyncCommand _changeUnitCommand;
        public IMvxAsyncCommand ChangeUnitCommand => _changeUnitCommand ?? (_changeUnitCommand = new MvxAsyncCommand(async () =>
        {
            await ProcessIsBusy(async () =>
            {
                await NavigationService.Navigate<UnitsViewModel>();
            }, 50);
        }));

        private IMvxAsyncCommand _aboutCommand;
        public IMvxAsyncCommand AboutCommand => _aboutCommand ?? (_aboutCommand = new MvxAsyncCommand(async () =>
        {
            await ProcessIsBusy(() =>
            {
                // The message is a line break followed by the translated version label and
                // helperService.VersionName; the OK button's callback does nothing.
                popupService.ShowPopup(
                    "Velbezo",
                    "\r\n" + GetTranslation(LanguageKey.AppVersion) + " " + helperService.VersionName,
                    GetTranslation(LanguageKey.Ok),
                    () => { },
                    null,
                    null,
                    true
                );
            }, 50);
        }));

        private IMvxAsyncCommand _rateAppCommand;
        public IMvxAsyncCommand RateAppCommand => _rateAppCommand ?? (_rateAppCommand = new MvxAsyncCommand(async () =>
        {
            await ProcessIsBusy(() =>
            {
                helperService.ShowMarket();
            }, 50);
        }));

        private IMvxAsyncCommand _privacyPolicyCommand;
        public IMvxAsyncCommand PrivacyPolicyCommand => _privacyPolicyCommand ?? (_privacyPolicyCommand = new MvxAsyncCommand(async () =>
        {
            analyticsService.LogEvent("PrivacyPolicyCommand");
            // Unlike in PrivacyViewModel, the parameter pair is built before ProcessIsBusy, with
            // the address chosen by night mode as the key and the translated title as the value.
            var parameters = new KeyValuePair<string, string>(SettingsService.IsNightMode ? "https://www.app-maker.example/apps/velbezo/privacy-policy-en-dark.html" : "https://www.app-maker.example/apps/velbezo/privacy-policy-en.html", GetTranslation(LanguageKey.PrivacyPolicy));
            await ProcessIsBusy(async () =>
            {
                await NavigationService.Navigate<BrowserViewModel, KeyValuePair<string, string>>(parameters);
            }, 50);
        }));

        private IMvxAsyncCommand _adsPersonalizationCommand;
        public IMvxAsyncCommand AdsPersonalizationCommand => _adsPersonalizationCommand ?? (_adsPersonalizationCommand = new MvxAsyncCommand(async () =>
        {
            await ProcessIsBusy(() =>
            {
                AdsPersonalizationEvent?.Invoke(null, EventArgs.Empty);
            }, 50);
        }));

        private IMvxAsyncCommand _removeAdsCommand;
        public IMvxAsyncCommand RemoveAdsCommand => _removeAdsCommand ?? (_removeAdsCommand = new MvxAsyncCommand(async () =>
        {
            // Logged before the purchase attempt, so it counts taps, not completed purchases.
            analyticsService.LogEvent("RemoveAdsCommand");

            await ProcessIsBusy(async () =>
            {
                // False from the billing service covers no connection, a state other than
                // purchased, a failed acknowledgement and any exception; none of these shows a
                // toast here.
                if (await billingService.PurchaseItem())
                {
                    ShowToast(LanguageKey.AdsHaveBeenRemoved);
                }
            }, 50);
        }));

        private IMvxAsyncCommand _contactCommand;
        public IMvxAsyncCommand ContactCommand => _contactCommand ?? (_contactCommand = new MvxAsyncCommand(async () =>
        {
            await ProcessIsBusy(() =>
            {
                helperService.SendMail(Constants.CONTACT_MAIL, "Message from Velbezo");
            }, 50);
        }));

        public EventHandler NightModeChangeEvent { get; set; }
        public EventHandler AdsPersonalizationEvent { get; set; }
        public EventHandler EnglishLanguageChangeEvent { get; set; }

        /// <summary>
        /// The getter always reads SettingsService. The setter does not call SetProperty, so
        /// NightModeChangeEvent is the only signal the view gets.
        /// </summary>
        public bool IsNightMode
        {
            get => SettingsService.IsNightMode;
            set
            {
                SettingsService.IsNightMode = value;
                NightModeChangeEvent?.Invoke(null, EventArgs.Empty);
            }
        }

        private string _limitText;
        public string LimitText
        {
            get => _limitText;
            set => SetProperty(ref _limitText, value);
        }

        private string _unitText;
        public string UnitText
        {
            get => _unitText;
            set => SetProperty(ref _unitText, value);
        }

        public bool IsEnglishLanguage
        {
            get => SettingsService.IsEnglishLanguage;
            set
            {
                // The event is logged and EnglishLanguageChangeEvent raised on every set, even
                // when the value does not change.
                analyticsService.LogEvent("IsEnglishLanguage");
                SettingsService.IsEnglishLanguage = value;
                EnglishLanguageChangeEvent?.Invoke(null, EventArgs.Empty);
            }
        }

        public bool IsEnglishLanguageVisible
        {
            // The toggle shows only when the default language is neither "en" nor "in".
            get => SettingsService.DefaultLanguage != "en" && SettingsService.DefaultLanguage != "in";
        }

        public SettingsViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {
        }

        public override void ViewCreated()
        {
            base.ViewCreated();
            // IsAdsDisabled is copied from SettingsService each time the view is created.
            IsAdsDisabled = SettingsService.IsDisabledAds;
        }
    }
}
