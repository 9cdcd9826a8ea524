/*
 * Walks a fresh phone through the first-run screens in order: Privacy, Units, Data and Limit. Each
 * screen must refuse to go on until its input is complete, save what was picked into
 * SettingsService, and push the next screen onto the console host's stack. Popups read the queued
 * Answers one line each, in call order, and WaitFor polls for navigation that finishes in the
 * background. The last test pins the rounded unit conversions that the Data screen relies on.
 */
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Velbezo.Core;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using Xunit;

namespace Velbezo.Tests
{
    public class FirstRunTests
    {
        [Fact]
        public async Task PrivacyGoesOnToUnitsOnlyWithBothConfirmations()
        {
            var app = TestApp.NewPhone().Start();
            var privacy = (PrivacyViewModel)app.Host.Current;

            privacy.IsAppRuleConfirmed = true;
            await privacy.ContinueCommand.ExecuteAsync();
            Assert.True(app.Printed("toast: Accept the rules of use and the privacy policy to continue."));
            Assert.Same(privacy, app.Host.Current);

            privacy.IsPrivacyPolicyConfirmed = true;
            await privacy.ContinueCommand.ExecuteAsync();
            Assert.IsType<UnitsViewModel>(app.Host.Current);

            // The privacy view model still runs its commands after Units has been pushed, and the
            // policy opens in a browser screen on the English page.
            await privacy.ShowPrivacyPolicyCommand.ExecuteAsync();
            var browser = (BrowserViewModel)app.Host.Current;
            Assert.Equal("Privacy policy", browser.BrowserTitle);
            Assert.EndsWith("privacy-policy-en.html", browser.Url);
        }

        [Fact]
        public async Task UnitsSavesEachPickAndClearsTheDrinks()
        {
            var app = TestApp.NewPhone().Start();
            var cleared = 0;
            // The token is kept in a local because the messenger keeps a subscription only as long
            // as its token is referenced.
            var token = app.Resolve<IMvxMessenger>().Subscribe<ClearAlcoholsMessage>(m => cleared++);
            await app.Resolve<IMvxNavigationService>().Navigate<UnitsViewModel>();
            var units = (UnitsViewModel)app.Host.Current;
            Assert.Equal(("kg", "cm", "Millilitres (ml)"), (units.UnitOfWeight, units.UnitOfHeight, units.UnitOfAlcoholCapacity));

            // These are read in call order, one answer each for the weight, height and alcohol
            // unit popups below.
            app.Answers.Add("1", "1", "2");
            await units.SetWeightUnitsCommand.ExecuteAsync();
            await units.SetHeightUnitsCommand.ExecuteAsync();
            await units.SetAlcoholUnitsCommand.ExecuteAsync();

            Assert.Equal(("lb", "ft in", "Ounces (US)"), (units.UnitOfWeight, units.UnitOfHeight, units.UnitOfAlcoholCapacity));
            Assert.Equal((Unit.Lb, Unit.FtIn, AlcoholUnit.ImperialUs), (SettingsService.WeightUnit, SettingsService.HeightUnit, SettingsService.AlcoholUnit));
            // Each of the three unit changes publishes one ClearAlcoholsMessage, hence three.
            Assert.Equal(3, cleared);
            // The Continue button shows in the first-run flow, but when Units is opened from
            // settings it stays hidden.
            Assert.True(units.IsContinueButtonVisible);
            await units.ContinueCommand.ExecuteAsync();
            Assert.IsType<DataViewModel>(app.Host.Current);
        }

        [Fact]
        public async Task DataSavesTheProfileAndStaysWithoutAnAge()
        {
            var app = TestApp.NewPhone().Start();
            await app.Resolve<IMvxNavigationService>().Navigate<DataViewModel>();
            var data = (DataViewModel)app.Host.Current;

            // The answers are sex, weight and height, then an empty age, so the profile is still
            // incomplete when Continue is pressed.
            app.Answers.Add("1", "80", "180", "");
            await data.SetSexCommand.ExecuteAsync();
            await data.SetWeightCommand.ExecuteAsync();
            await data.SetHeightCommand.ExecuteAsync();
            await data.SetAgeCommand.ExecuteAsync();
            await data.ContinueCommand.ExecuteAsync();
            Assert.Same(data, app.Host.Current);
            Assert.True(app.Printed("toast: Fill in all fields."));

            app.Answers.Add("30");
            await data.SetAgeCommand.ExecuteAsync();
            await data.ContinueCommand.ExecuteAsync();

            Assert.IsType<LimitViewModel>(app.Host.Current);
            Assert.Equal("Female", data.SexText);
            // 80 kg is stored together with its pound value, 176 (80 × 2.2046 ≈ 176.4, rounded).
            Assert.Equal((Sex.Female, 30, 80, 176), (SettingsService.Sex, SettingsService.Age, SettingsService.WeightKg, SettingsService.WeightLb));
            // 180 cm is also kept as 5 ft 10 in, yet 5 ft 10 in converts back to 178 cm, since
            // both units round to whole numbers.
            Assert.Equal((180, 5, 10), (SettingsService.HeightCm, SettingsService.HeightFt, SettingsService.HeightIn));
        }

        [Fact]
        public async Task DataConvertsPoundsAndFeetAndRejectsZero()
        {
            var app = TestApp.NewPhone();
            // The units are set before Start so the Data screen opens in pounds and feet.
            SettingsService.WeightUnit = Unit.Lb;
            SettingsService.HeightUnit = Unit.FtIn;
            app.Start();
            await app.Resolve<IMvxNavigationService>().Navigate<DataViewModel>();
            var data = (DataViewModel)app.Host.Current;
            Assert.Equal(("lb", "ft in"), (data.WeightText, data.HeightText));

            // The answers are read in call order: age 40, a zero weight, then 154 lb, and 5 and 10
            // for the two parts of the height.
            app.Answers.Add("40", "0", "154", "5", "10");
            await data.SetAgeCommand.ExecuteAsync();
            await data.SetWeightCommand.ExecuteAsync();
            // With the zero weight refused and no height yet, Continue keeps the Data screen.
            await data.ContinueCommand.ExecuteAsync();
            Assert.Same(data, app.Host.Current);

            await data.SetWeightCommand.ExecuteAsync();
            await data.SetHeightCommand.ExecuteAsync();
            await data.ContinueCommand.ExecuteAsync();

            Assert.Equal("5' 10\"", data.Height);
            // 154 lb becomes 70 kg (154 × 0.4536 ≈ 69.9), and 5 ft 10 in becomes 178 cm (70 in ×
            // 2.54 = 177.8).
            Assert.Equal((70, 154), (SettingsService.WeightKg, SettingsService.WeightLb));
            Assert.Equal((178, 5, 10), (SettingsService.HeightCm, SettingsService.HeightFt, SettingsService.HeightIn));
            Assert.IsType<LimitViewModel>(app.Host.Current);
        }

        [Fact]
        public async Task LimitAsksOnceThenFinishesTheSetupAndOpensMain()
        {
            var app = TestApp.NewPhone().Start();
            var privacy = app.Host.Current;
            await app.Resolve<IMvxNavigationService>().Navigate<LimitViewModel>();
            var limit = (LimitViewModel)app.Host.Current;
            var names = limit.Countries.Select(c => c.Name).ToList();
            Assert.Equal(names.OrderBy(n => n), names);

            // Search ignores case, so "poLAND" leaves Poland alone in the list.
            limit.Search("poLAND");
            var poland = Assert.Single(limit.Countries);
            // Answering 2 to the confirmation leaves the setup unfinished, while the answer 1
            // below completes it.
            app.Answers.Add("2");
            await limit.SelectCountryCommand.ExecuteAsync(poland);
            Assert.False(SettingsService.IsAppInitialized);

            app.Answers.Add("1");
            await limit.SelectCountryCommand.ExecuteAsync(poland);
            // The switch to the main screens finishes in the background, so the test polls for it.
            TestApp.WaitFor(() => app.Host.Current is DuringDrinkCalculatorViewModel);

            Assert.True(SettingsService.IsAppInitialized);
            // The saved limit is the value shown in the country's name, "Poland (0.2)".
            Assert.Equal((0.2, poland.Id), (SettingsService.SelectedLimit, SettingsService.SelectedCountryId));
            // Finishing the setup drops the first-run screens from the stack, leaving five
            // screens.
            Assert.DoesNotContain(privacy, app.Host.Screens);
            Assert.DoesNotContain(limit, app.Host.Screens);
            Assert.Equal(5, app.Host.Screens.Count);

            // A restart on the same, now initialized, data opens the main screen first.
            app.Start();
            Assert.IsType<MainViewModel>(app.Host.Screens[0]);
        }

        [Fact]
        public async Task LimitSearchIgnoresCaseAndAccents()
        {
            var app = TestApp.NewPhone().Start();
            await app.Resolve<IMvxNavigationService>().Navigate<LimitViewModel>();
            var limit = (LimitViewModel)app.Host.Current;
            var all = limit.Countries.Count;

            // Accents and case are ignored, so "čZECH" finds only Czech Republic.
            limit.Search("čZECH");
            Assert.Equal("Czech Republic (0.0)", Assert.Single(limit.Countries).Name);
            limit.Search("united k");
            Assert.Equal(2, limit.Countries.Count);
            limit.Search(string.Empty);
            Assert.Equal(all, limit.Countries.Count);
        }

        [Fact]
        public void ConversionsBetweenUnits()
        {
            // Conversions round to whole numbers, so round trips can drift: 500 ml gives 17 US oz
            // (500 / 29.57 ≈ 16.9), and 17 oz gives back 503 ml.
            Assert.Equal(178, Common.ConvertFtInToCm(5, 10));
            Assert.Equal(new System.Collections.Generic.KeyValuePair<int, int>(5, 10), Common.ConvertCmToFtIn(178));
            Assert.Equal(80, Common.ConvertLbToKg(176));
            Assert.Equal(176, Common.ConvertKgToLb(80));
            Assert.Equal((33, 330), (Common.ConvertMlToCl(330), Common.ConvertClToMl(33)));
            Assert.Equal((17, 503), (Common.ConvertMlToOzUs(500), Common.ConvertOzUsToMl(17)));
            Assert.Equal((18, 511), (Common.ConvertMlToOzUk(500), Common.ConvertOzUkToMl(18)));
        }
    }
}
