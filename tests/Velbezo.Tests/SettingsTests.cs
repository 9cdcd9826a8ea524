/*
 * Opens each settings entry on a set-up phone and checks what it opens, what it saves and what the
 * console host prints for it. Night mode and the language choice are also checked after a restart.
 * The ad test records a purchase on the billing implementation between two runs of the same
 * command.
 */
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Localization;
using Plugin.InAppBilling;
using Velbezo.Core;
using Velbezo.Core.ViewModel;
using Xunit;

namespace Velbezo.Tests
{
    public class SettingsTests
    {
        [Fact]
        public async Task EachSettingOpensOrChangesWhatItNames()
        {
            var app = TestApp.SetUp();
            var settings = app.Screen<SettingsViewModel>();

            await settings.ChangeDataCommand.ExecuteAsync();
            var data = (DataViewModel)app.Host.Current;
            // The Data screen opens filled from the saved profile, without a Continue button.
            Assert.Equal(("30", "80", "180", false), (data.Age, data.Weight, data.Height, data.IsContinueButtonVisible));
            app.Answers.Add("82");
            await data.SetWeightCommand.ExecuteAsync();
            await data.ContinueCommand.ExecuteAsync();
            Assert.DoesNotContain(data, app.Host.Screens);
            // Continue saves 82 kg with 181 lb (82 × 2.2046 ≈ 180.8) and closes the Data screen.
            Assert.Equal((82, 181), (SettingsService.WeightKg, SettingsService.WeightLb));

            await settings.ChangeLimitCommand.ExecuteAsync();
            var limit = (LimitViewModel)app.Host.Current;
            var germany = limit.Countries.Single(c => c.Name.StartsWith("Germany"));
            await limit.SelectCountryCommand.ExecuteAsync(germany);
            // Picking Germany saves a 0.5 limit and its Id and leaves only that country checked,
            // but the screen stays open, so the test closes it.
            Assert.Equal((0.5, germany.Id), (SettingsService.SelectedLimit, SettingsService.SelectedCountryId));
            Assert.Single(limit.Countries, c => c.IsChecked);
            await app.Host.Close(limit);

            await settings.ChangeUnitCommand.ExecuteAsync();
            Assert.False(((UnitsViewModel)app.Host.Current).IsContinueButtonVisible);
            await app.Host.Close(app.Host.Current);

            // Night mode raises an event and switches the privacy page to its dark version, and it
            // is still on after the restart at the end.
            settings.IsNightMode = true;
            Assert.True(app.Printed("event: SettingsViewModel.NightModeChangeEvent"));
            await settings.PrivacyPolicyCommand.ExecuteAsync();
            Assert.EndsWith("privacy-policy-en-dark.html", ((BrowserViewModel)app.Host.Current).Url);

            app.Answers.Add("1");
            await settings.AboutCommand.ExecuteAsync();
            await settings.RateAppCommand.ExecuteAsync();
            await settings.ContactCommand.ExecuteAsync();
            await settings.AdsPersonalizationCommand.ExecuteAsync();
            Assert.True(app.Printed("popup: Velbezo: App version 1.0.0"));
            Assert.True(app.Printed("helper: opens the app's page in the store"));
            Assert.True(app.Printed("helper: opens mailto:contact@mail.example?subject=Message%20from%20Velbezo"));
            Assert.True(app.Printed("event: SettingsViewModel.AdsPersonalizationEvent"));

            app.Start();
            Assert.True(app.Screen<SettingsViewModel>().IsNightMode);
        }

        [Fact]
        public void TheEnglishSwitchReachesTheTextProvider()
        {
            var app = TestApp.NewPhone();
            // Both values are set before Start: the Polish default makes the English switch
            // visible, and the initialized flag opens the main screens.
            SettingsService.DefaultLanguage = "pl";
            SettingsService.IsAppInitialized = true;
            app.Start();
            var settings = app.Screen<SettingsViewModel>();
            var texts = (MyResxTextProvider)app.Resolve<IMvxTextProvider>();
            Assert.True(settings.IsEnglishLanguageVisible);

            settings.IsEnglishLanguage = true;
            // The switch changes the text provider's culture at once, between "en" and "pl".
            Assert.Equal("en", texts.CurrentLanguage.Name);
            settings.IsEnglishLanguage = false;
            Assert.Equal("pl", texts.CurrentLanguage.Name);

            settings.IsEnglishLanguage = true;
            // After a restart with the switch on, the culture is "en-GB" and translations come out
            // in English.
            app.Start();
            Assert.Equal("en-GB", ((MyResxTextProvider)app.Resolve<IMvxTextProvider>()).CurrentLanguage.Name);
            Assert.Equal("Save", app.Screen<SettingsViewModel>().GetTranslation(Data.Enums.LanguageKey.Save));
        }

        [Fact]
        public async Task RemovingAdsThanksOnlyForACompletedPurchase()
        {
            var app = TestApp.SetUp();
            var settings = app.Screen<SettingsViewModel>();

            await settings.RemoveAdsCommand.ExecuteAsync();
            // Without a recorded purchase the command shows no thanks, and the purchase check
            // returns false.
            Assert.False(app.Printed("toast: Ads have been removed. Thank you!"));
            Assert.False(await settings.billingService.CheckIsPurchased());

            ((InAppBillingImplementation)CrossInAppBilling.Current).RecordPurchase("remove_ads");
            // Once remove_ads is recorded, the same command thanks the user.
            await settings.RemoveAdsCommand.ExecuteAsync();
            Assert.True(app.Printed("toast: Ads have been removed. Thank you!"));
            Assert.True(await settings.billingService.CheckIsPurchased());
        }
    }
}
