/*
 * Drives the after-drink calculator through its screens as a user would and checks the result
 * screen against hand-worked per-mille numbers. The pickers are answered from app.Answers,
 * Continue opens the drink list, and drinks are either picked by name or put straight into the
 * selection. Window, Pick and Result build on each other: Window stops at the drink list, and
 * Result goes on to the result screen with one 5 % beer of the given size. Answers must be queued
 * before the command that asks for them, in the order the commands run.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Velbezo.Core;
using Velbezo.Core.Model;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using Xunit;

namespace Velbezo.Tests
{
    public class AfterDrinkTests
    {
        /// <summary>
        /// Sets the times as the view's pickers do, picks the stomach and opens the drink list.
        /// </summary>
        private static async Task<SelectAlcoholsViewModel> Window(TestApp app, string start, string end, string stomach)
        {
            var calculator = app.Screen<AfterDrinkCalculatorViewModel>();
            // These answers are used in this order by the next three commands: start time, end
            // time, stomach. The stomach answers are "0" for empty, "1" for half-full and "2" for
            // full.
            app.Answers.Add(start, end, stomach);
            await calculator.SelectStartTimeCommand.ExecuteAsync();
            await calculator.SelectEndTimeCommand.ExecuteAsync();
            await calculator.SelectStomachConditionCommand.ExecuteAsync();
            await calculator.ContinueCommand.ExecuteAsync();
            // When Continue refuses the input, the current screen is not the drink list and drinks
            // is null, so the wait ends at once and callers get null. Otherwise the wait lasts
            // until the suggestion list that Pick searches is loaded.
            var drinks = app.Host.Current as SelectAlcoholsViewModel;
            TestApp.WaitFor(() => drinks == null || drinks.AutoCompleteList != null);
            return drinks;
        }

        private static async Task Pick(TestApp app, SelectAlcoholsViewModel drinks, string name)
        {
            drinks.CurrentTextHint = name;
            // Setting the hint filters Items, and the index is only looked up once the named row
            // is there. Host.Pick then selects that row as a tap would.
            TestApp.WaitFor(() => drinks.Items.Any(i => i.Name == name));
            await app.Host.Pick(drinks, drinks.Items.FindIndex(i => i.Name == name));
        }

        private static async Task<AfterDrinkResultViewModel> Result(TestApp app, string start, string end, string stomach, double ml)
        {
            var drinks = await Window(app, start, end, stomach);
            // This skips the picker and adds one beer of 5 %, so the grams are ml × 0.05 × 0.79:
            // 500 ml gives 19.75 g and 1000 ml gives 39.5 g.
            drinks.SelectedAlcohols.Add(new AfterDrinkAlcoholModel(new AfterDrinkAlcoholModel(new Data.Entity.AlcoholEntity("Beer", "ic_beer", AlcoholType.Beer) { AlcoholContent = 5 }) { AmountInMl = ml }));
            await drinks.CalculateAndShowResultCommand.ExecuteAsync();
            return (AfterDrinkResultViewModel)app.Host.Current;
        }

        [Fact]
        public async Task TwoDrinksOnAnEmptyStomachGiveTheResultTexts()
        {
            var app = TestApp.SetUp();
            var start = TestApp.Minutes(-120);
            // Drinking ran from two hours ago to one hour ago, on an empty stomach.
            var drinks = await Window(app, TestApp.At(start), TestApp.At(start.AddMinutes(60)), "0");

            await Pick(app, drinks, "Lager");
            await Pick(app, drinks, "Vodka");
            app.Answers.Add("40");
            // EditAmountCommand is run without awaiting, so the test polls until the queued 40 ml
            // reaches the Vodka.
            drinks.SelectedAlcohols[1].EditAmountCommand.Execute(null);
            TestApp.WaitFor(() => drinks.SelectedAlcohols[1].AmountInMl == 40);
            await drinks.CalculateAndShowResultCommand.ExecuteAsync();

            // 32.39 g over an hour into 56 kg of water, less 0.115 an hour: 0.23, 0.46, then 0.065
            // less each half hour.
            var result = (AfterDrinkResultViewModel)app.Host.Current;
            // Worked trace: the grams are the Lager's 19.75 g (500 ml at 5 %) plus 12.64 g from 40
            // ml of Vodka. After half an hour, half of it is in: 16.2 / 56 = 0.289, less 0.0575
            // burned, rounds to 0.23. After an hour all of it is in: 32.39 / 56 = 0.578, less
            // 0.115, rounds to 0.46.
            Assert.Equal(new[] { 0.23, 0.46, 0.4, 0.33, 0.27, 0.2, 0.14, 0.07, 0.01, 0 }, result.Results.Select(r => r.Value));
            Assert.Equal("32.4 g", result.GramsOfAlcohol);
            // This matches the fourth listed value, the one at two hours after the start, which is
            // now.
            Assert.Equal("0.33 ‰", result.CurrentPromil);
            var sober = start.AddMinutes(180);
            Assert.Equal($"{sober.ToShortDateString()} {sober.ToShortTimeString()}", result.SoberTime);
            Assert.False(result.IsSober);
            // Both texts are allowed because the clock moves on between taking the start and
            // computing the remaining hour.
            Assert.Matches(@"^Time to full sobriety: (0 h 59|1 h 00) min\.$", result.InfoText);

            await result.ShowDetailsCommand.ExecuteAsync();
            // OfType drops the date header rows, so the count is the ten value rows, one for each
            // entry of Results.
            Assert.Equal(10, ((ResultDetailsViewModel)app.Host.Current).Results.OfType<ResultValueModel>().Count());
        }

        [Fact]
        public async Task APickedDrinkKeepsItsAmountInTheChosenUnit()
        {
            var app = TestApp.SetUp();
            // The unit is set before the window opens, so the amount popup asks in centilitres.
            SettingsService.AlcoholUnit = AlcoholUnit.Centiliter;
            var drinks = await Window(app, "-120", "-60", "0");
            await Pick(app, drinks, "Lager");

            // "cancel" closes the popup; only its printed title and prefilled text are checked.
            app.Answers.Add("cancel");
            drinks.SelectedAlcohols[0].EditAmountCommand.Execute(null);
            TestApp.WaitFor(() => app.Printed("popup: Amount of the drink (cl)"));
            Assert.True(app.Printed("(Enter the amount of the drink) [41]"));
        }

        [Fact]
        public async Task TheTimesAreChecked()
        {
            var app = TestApp.SetUp();
            var calculator = app.Screen<AfterDrinkCalculatorViewModel>();

            // Nothing has been picked yet, so Continue is refused.
            await calculator.ContinueCommand.ExecuteAsync();
            Assert.True(app.Printed("toast: Fill in all fields."));
            // Each attempt ends at a refusal, so Window returns null. First an end ten minutes in
            // the future is refused, then an end equal to the start.
            await Window(app, "-60", "+10", "cancel");
            Assert.True(app.Printed("toast: Incorrect data entered."));
            await Window(app, "-60", "-60", "cancel");
            Assert.True(app.Printed("toast: The start time must be earlier than the end time."));

            // None of the attempts reached the drink list, and the stomach text still reads
            // half-full after the cancelled stomach pickers.
            Assert.Empty(app.Host.Screens.OfType<SelectAlcoholsViewModel>());
            Assert.Equal("Half-full stomach", calculator.SelectedStomachConditionText);
        }

        [Fact]
        public async Task EachStomachStartsLaterAndFullHalvesTheFirstValue()
        {
            var app = TestApp.SetUp();
            var start = TestApp.Minutes(-120);
            var (from, to) = (TestApp.At(start), TestApp.At(start.AddMinutes(60)));

            // 19.75 g over an hour into 56 kg, less 0.115 an hour: 0.12, 0.24.
            var empty = await Result(app, from, to, "0", 500);
            // Worked trace: 9.875 g / 56 = 0.176, less 0.0575, gives 0.12. Then 19.75 g / 56 =
            // 0.353, less 0.115, gives 0.24.
            Assert.Equal(new[] { 0.12, 0.24 }, empty.Results.Take(2).Select(r => r.Value));
            Assert.Equal(start.AddMinutes(30), empty.Results[0].Date);

            await app.Host.Close(empty);
            var half = await Result(app, from, to, "1", 500);
            // A half-full stomach moves the first value from half an hour to a full hour after the
            // start.
            Assert.Equal(start.AddMinutes(60), half.Results[0].Date);

            // Full starts an hour later, burns 0.120 an hour (0.12, 0.23, 0.17, ...), halves the first
            // value and puts a third of that at the first hour.
            await app.Host.Close(half);
            var full = await Result(app, from, to, "2", 500);
            // Worked trace at 0.120 an hour: 0.176 less 0.06 gives 0.12 at 90 minutes, and 0.353
            // less 0.12 gives 0.23 at 120 minutes. The 0.04 at 60 minutes is a third of 0.12.
            Assert.Equal(new[] { 0.04, 0.12, 0.23, 0.17 }, full.Results.Take(4).Select(r => r.Value));
            Assert.Equal(new[] { 60, 90, 120 }, full.Results.Take(3).Select(r => (int)(r.Date - start).TotalMinutes));
        }

        [Fact]
        public async Task BodyWaterFollowsTheBmi()
        {
            var app = TestApp.SetUp();
            SettingsService.WeightKg = 120;
            var heavy = await Result(app, "-120", "-90", "0", 1000);
            // The heavy result was already computed, so only the next run uses 50 kg; the
            // assertions below show heavy keeps 0.38.
            SettingsService.WeightKg = 50;
            await app.Host.Close(heavy);
            var light = await Result(app, "-120", "-90", "0", 1000);

            // 39.5 g in half an hour: 120 kg at 180 cm (BMI 37) holds 84 + 5.85 kg of water, 50 kg
            // (BMI 15.4) 35 - 1.49 kg.
            Assert.Equal(0.38, heavy.Results[0].Value);
            // Worked trace: the window is half an hour, so all 39.5 g counts at the first point.
            // 39.5 / 89.85 = 0.44, less 0.0575, gives 0.38, and 39.5 / 33.51 = 1.18, less 0.0575,
            // gives 1.12.
            Assert.Equal(1.12, light.Results[0].Value);
        }

        [Fact]
        public async Task TheCountNeverDropsBelowOneAndADeletedDrinkLeaves()
        {
            var app = TestApp.SetUp();
            var drinks = await Window(app, "-120", "-60", "0");
            // An empty selection is refused before any calculation.
            await drinks.CalculateAndShowResultCommand.ExecuteAsync();
            Assert.True(app.Printed("toast: Add at least one drink."));
            await Pick(app, drinks, "Red wine");
            var wine = drinks.SelectedAlcohols[0];

            // The count goes 2, then 1, then stays at 1, because Sub never takes it below one.
            wine.AddCommand.Execute(null);
            wine.SubCommand.Execute(null);
            wine.SubCommand.Execute(null);
            Assert.Equal((1, "1x"), (wine.Count, wine.CountText));
            wine.AddCommand.Execute(null);
            Assert.Equal("2x", wine.CountText);

            // Delete removes the whole drink, not one of its count.
            wine.DeleteCommand.Execute(null);
            Assert.Empty(drinks.SelectedAlcohols);
        }
    }
}
