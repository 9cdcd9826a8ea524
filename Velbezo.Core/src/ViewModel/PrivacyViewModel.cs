/*
 * A consent screen: ContinueCommand moves on to units setup only when both bound checkboxes, app
 * rules and privacy policy, are ticked; otherwise it shows an informational toast.
 * ShowPrivacyPolicyCommand logs an analytics event and opens the policy in the in-app browser,
 * choosing the page variant from the night-mode setting.
 */
using Velbezo.Data.Enums;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System;
using System.Collections.Generic;

namespace Velbezo.Core.ViewModel
{
    public class PrivacyViewModel : BaseInitViewModel
    {
        private IMvxAsyncCommand _continueCommand;
        public IMvxAsyncCommand ContinueCommand => _continueCommand ?? (_continueCommand = new MvxAsyncCommand(async () =>
        {
            await ProcessIsBusy(async () =>
            {
                // If either flag is false, the action shows the toast and returns from inside
                // ProcessIsBusy without navigating; both must be true to reach the units screen.
                if (!IsAppRuleConfirmed || !IsPrivacyPolicyConfirmed)
                {
                    ShowToast(LanguageKey.ConsentContinueInfo);
                    return;
                }
                await NavigationService.Navigate<UnitsViewModel>();
            }, 50);
        }));

        private IMvxAsyncCommand _showPrivacyPolicyCommand;
        public IMvxAsyncCommand ShowPrivacyPolicyCommand => _showPrivacyPolicyCommand ?? (_showPrivacyPolicyCommand = new MvxAsyncCommand(async () =>
        {
            analyticsService.LogEvent("ShowPrivacyPolicyCommand");
            await ProcessIsBusy(async () =>
            {
                // The key is the page address, with a dark variant chosen when night mode is on;
                // the value is the translated title, and both reach BrowserViewModel as its
                // navigation parameter.
                var parameters = new KeyValuePair<string, string>(SettingsService.IsNightMode ? "https://www.app-maker.example/apps/velbezo/privacy-policy-en-dark.html" : "https://www.app-maker.example/apps/velbezo/privacy-policy-en.html", GetTranslation(LanguageKey.PrivacyPolicy));
                await NavigationService.Navigate<BrowserViewModel, KeyValuePair<string, string>>(parameters);
            }, 50);
        }));

        private bool _isAppRuleConfirmed;
        public bool IsAppRuleConfirmed
        {
            get => _isAppRuleConfirmed;
            set => SetProperty(ref _isAppRuleConfirmed, value);
        }

        private bool _isPrivacyPolicyConfirmed;
        public bool IsPrivacyPolicyConfirmed
        {
            get => _isPrivacyPolicyConfirmed;
            set => SetProperty(ref _isPrivacyPolicyConfirmed, value);
        }

        public PrivacyViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {
        }
    }
}
