using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Plugin.Messenger;
using Velbezo.Core;
using Velbezo.Core.Model;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using Xunit;

namespace Velbezo.Tests
{
    public class DuringDrinkTests
    {
        private static async Task AddDrink(TestApp app, string content, string amount, string minutes)
        {
            await app.Screen<DuringDrinkCalculatorViewModel>().ShowSelectAlcoholCommand.ExecuteAsync();
            var select = (SelectAlcoholViewModel)app.Host.Current;
            // These answers are used in order by the next three commands: content in percent,
            // amount in ml, and drink time, given either as a minute offset such as "-60" or as a
            // time from TestApp.At.
            app.Answers.Add(content, amount, minutes);
            await select.SetContentCommand.ExecuteAsync();
            await select.SetAmountCommand.ExecuteAsync();
            await select.SelectDrinkTimeCommand.ExecuteAsync();
            await select.SaveCommand.ExecuteAsync();
        }

        private static void Drink(TestApp app, double ml, double content, DateTime date)
        {
            var drink = new AlcoholModel { Id = Guid.NewGuid(), AmountInMl = ml, AlcoholContent = content, Date = date, AlcoholType = AlcoholType.Beer };
            app.Resolve<IMvxMessenger>().Publish(new CalculateMessage(app, drink, MessageAction.Add));
        }

        [Fact]
        public async Task TwoDrinksGiveThePromilleGramsAndSoberTimeAndAreRestored()
        {
            var app = TestApp.SetUp();
            var start = TestApp.Minutes(-60);

            await AddDrink(app, "5", "500", TestApp.At(start));
            await AddDrink(app, "40", "50", TestApp.At(start.AddMinutes(30)));

            var calculator = app.Screen<DuringDrinkCalculatorViewModel>();
            Assert.Same(calculator, app.Host.Current);
            // The 5 % drink counts as beer and the 40 % drink as strong.
            Assert.Equal(("1", "0", "1"), (calculator.BeerCount, calculator.WineCount, calculator.StrongCount));
            // A man of 30, 80 kg, 180 cm holds 45.93 l of water and burns 0.128 g a minute:
            // 19.75 g, then 15.8 g half an hour later, is 31.71 g then, gone after 278 minutes.
            var sober = start.AddMinutes(278);
            Assert.Equal($"{sober.ToShortDateString()} {sober.ToShortTimeString()}", calculator.SoberTime);
            // The two drinks hold 19.75 g (500 ml at 5 %) and 15.8 g (50 ml at 40 %), and 19.75 g
            // rounds to 19.8 g.
            Assert.Equal("19.8 g", calculator.GramsOfAlcohol);
            Assert.Equal("0.55", calculator.Results.Single(r => r.Date == start.AddMinutes(30)).ValueText);
            // At now, which is the start plus 60 minutes, 27.87 g remain: 31.71 less 30 × 0.128. A
            // range is checked because the clock moves on during the test.
            Assert.InRange(double.Parse(calculator.CurrentPromil.Split(' ')[0], CultureInfo.InvariantCulture), 0.47, 0.50);

            app.Start();
            // The fresh calculator must come back with both drinks and with the sober minute as
            // its last point.
            calculator = app.Screen<DuringDrinkCalculatorViewModel>();
            Assert.Equal(2, calculator.SelectedAlcohols.Count);
            Assert.Equal(sober, calculator.Results.Last().Date);
        }

        [Fact]
        public async Task SaveWantsContentAndAmount()
        {
            var app = TestApp.SetUp();
            await app.Screen<DuringDrinkCalculatorViewModel>().ShowSelectAlcoholCommand.ExecuteAsync();
            var select = (SelectAlcoholViewModel)app.Host.Current;

            // Content is checked before amount. An amount over 1000 ml is refused when it is
            // entered, not at Save.
            await select.SaveCommand.ExecuteAsync();
            Assert.True(app.Printed("toast: Enter the alcohol content."));
            app.Answers.Add("12");
            await select.SetContentCommand.ExecuteAsync();
            await select.SaveCommand.ExecuteAsync();
            Assert.True(app.Printed("toast: Enter the amount of the drink"));
            app.Answers.Add("1500");
            await select.SetAmountCommand.ExecuteAsync();
            Assert.True(app.Printed("toast: The maximum amount of one drink is 1000 ml"));

            // No save succeeded, so the select screen stays open and the calculator is still
            // empty.
            Assert.Same(select, app.Host.Current);
            Assert.Empty(app.Screen<DuringDrinkCalculatorViewModel>().SelectedAlcohols);
        }

        [Fact]
        public async Task PickingASuggestionTakesTheDrinkAndItsDefaultServing()
        {
            var app = TestApp.SetUp();
            await app.Screen<DuringDrinkCalculatorViewModel>().ShowSelectAlcoholCommand.ExecuteAsync();
            var select = (SelectAlcoholViewModel)app.Host.Current;
            TestApp.WaitFor(() => select.AutoCompleteList != null);

            select.CurrentTextHint = "lag";
            // "lag" matches one drink, and the row after it is the add button.
            TestApp.WaitFor(() => select.Items.Count == 2);
            Assert.True(select.Items[1].IsAddButton);
            await app.Host.Pick(select, 0);
            await select.SaveCommand.ExecuteAsync();

            var drink = Assert.Single(app.Screen<DuringDrinkCalculatorViewModel>().SelectedAlcohols);
            // Picking the suggestion fills in the name, the 500 ml serving and the 5 % content.
            Assert.Equal(("Lager", 500.0, 5.0, "500 ml"), (drink.Name, drink.AmountInMl, drink.AlcoholContent, drink.AmountText));
        }

        [Fact]
        public void BodyWaterDependsOnSexAndAgeForMen()
        {
            var app = TestApp.SetUp();
            var now = TestApp.Minutes(-10);
            Drink(app, 500, 5, now);
            // Results[0] is the value at the drink's own minute for the man of 30, 80 kg and 180
            // cm.
            Assert.Equal("0.34", app.Screen<DuringDrinkCalculatorViewModel>().Results[0].ValueText);

            // The same 19.75 g reads higher for a woman and for a man of 70 than for the man of
            // 30, which means less body water in both cases.
            SettingsService.Sex = Sex.Female;
            app.Start();
            Assert.Equal("0.43", app.Screen<DuringDrinkCalculatorViewModel>().Results[0].ValueText);

            SettingsService.Sex = Sex.Male;
            SettingsService.Age = 70;
            app.Start();
            Assert.Equal("0.37", app.Screen<DuringDrinkCalculatorViewModel>().Results[0].ValueText);
        }

        [Fact]
        public void TheChartKeepsEveryNthMinuteByDurationAndTheSoberMinute()
        {
            var app = TestApp.SetUp();
            var calculator = app.Screen<DuringDrinkCalculatorViewModel>();
            var start = TestApp.Minutes(-300);

            // 0.79 g is gone in 7 minutes: every minute is kept.
            Drink(app, 20, 5, start);
            // Worked trace: 0.79 g / 0.128 = 6.2 minutes, rounded up to 7, so the 8 points are
            // minutes 0 to 7.
            Assert.Equal(Enumerable.Range(0, 8).Select(m => start.AddMinutes(m)), calculator.Results.Select(r => r.Date));

            // 4.74 g lasts 38 minutes: every 5th.
            calculator.ClearDataCommand.Execute(null);
            // The clear command is run with Execute, so the test polls until the old points are
            // gone.
            TestApp.WaitFor(() => calculator.Results.Count == 0);
            Drink(app, 120, 5, start);
            // Worked trace: 4.74 g / 0.128 = 37.0 minutes, rounded up to 38. The sober minute is
            // kept as the last point even though it is off the 5-minute step.
            Assert.Equal(new[] { 0, 5, 10, 15, 20, 25, 30, 35, 38 }, calculator.Results.Select(r => (int)(r.Date - start).TotalMinutes));

            // 19.75 g lasts 155 minutes: every 30th.
            calculator.ClearDataCommand.Execute(null);
            TestApp.WaitFor(() => calculator.Results.Count == 0);
            Drink(app, 500, 5, start);
            // Worked trace: 19.75 g / 0.128 = 154.3 minutes, rounded up to 155.
            Assert.Equal(new[] { 0, 30, 60, 90, 120, 150, 155 }, calculator.Results.Select(r => (int)(r.Date - start).TotalMinutes));
        }

        [Fact]
        public async Task EditAndDeleteThroughTheSelectedDrinks()
        {
            var app = TestApp.SetUp();
            await AddDrink(app, "5", "500", "-60");
            await AddDrink(app, "40", "50", "-30");
            var calculator = app.Screen<DuringDrinkCalculatorViewModel>();

            await calculator.EditSelectedAlcoholsCommand.ExecuteAsync();
            var selected = (SelectedAlcoholsViewModel)app.Host.Current;
            await selected.SelectAlcoholCommand.ExecuteAsync(selected.SelectedAlcohols[0]);
            var edit = (SelectAlcoholViewModel)app.Host.Current;
            // Opening an existing drink shows the editor with its delete button.
            Assert.True(edit.IsDeleteButtonVisible);
            app.Answers.Add("330");
            await edit.SetAmountCommand.ExecuteAsync();
            await edit.SaveCommand.ExecuteAsync();

            // Saving an edit goes back to the selected-drinks screen, not to the calculator.
            Assert.Same(selected, app.Host.Current);
            Assert.Equal("330 ml", selected.SelectedAlcohols[0].AmountText);
            Assert.Equal(330, calculator.SelectedAlcohols[0].AmountInMl);
            // Worked trace: 330 ml at 5 % is 13.04 g beside the other drink's 15.8 g, and 15.8 g
            // is shown. Once that drink is deleted, 13.0 g is shown.
            Assert.Equal("15.8 g", calculator.GramsOfAlcohol);

            await selected.SelectAlcoholCommand.ExecuteAsync(selected.SelectedAlcohols[1]);
            await ((SelectAlcoholViewModel)app.Host.Current).DeleteCommand.ExecuteAsync();
            Assert.Single(selected.SelectedAlcohols);
            Assert.Equal("13.0 g", calculator.GramsOfAlcohol);

            selected.DeleteAll();
            Assert.Empty(calculator.SelectedAlcohols);
            // With no drinks left, the calculator shows zero per-mille and no sober time, and the
            // stored selection text is empty.
            Assert.Equal(("0.00 ‰", "-", string.Empty), (calculator.CurrentPromil, calculator.SoberTime, SettingsService.SelectedAlcohols));
            await calculator.ShowDetailsCommand.ExecuteAsync();
            Assert.True(app.Printed("toast: Add at least one drink."));
        }

        [Fact]
        public async Task DetailsShowTheDaysAndTheProgressAgainstThePeak()
        {
            var app = TestApp.SetUp();
            Drink(app, 500, 5, TestApp.Minutes(-60));
            var calculator = app.Screen<DuringDrinkCalculatorViewModel>();

            await calculator.ShowDetailsCommand.ExecuteAsync();

            var values = ((ResultDetailsViewModel)app.Host.Current).Results.OfType<ResultValueModel>().ToList();
            // OfType skips the date header rows, so there is one value row for each point of
            // Results.
            Assert.Equal(calculator.Results.Count, values.Count);
            // Progress is measured against the peak: one drink peaks at its first point and
            // reaches zero at the sober minute.
            Assert.Equal(100, values[0].Progress);
            Assert.Equal(0, values.Last().Progress);
        }

        [Fact]
        public void DateHeadersOpenEachDay()
        {
            var day = new DateTime(2026, 3, 5, 23, 30, 0);
            var values = new List<ResultValueModel> { new ResultValueModel(day.AddHours(1), 0.2), new ResultValueModel(day, 0.3), new ResultValueModel(day.AddMinutes(10), 0.4) };

            var models = Helpers.GetDateAndValueModels(values);

            // The values come back sorted by time, and a header row with value -1 opens each day:
            // 23:30 and 23:40 fall under the first day, 00:30 under the next.
            Assert.Equal(new[] { "05.03.2026", null, null, "06.03.2026", null }, models.Select(m => m.DateText));
            Assert.Equal(new[] { -1, 0.3, 0.4, -1, 0.2 }, models.Select(m => m.Value));
        }

        [Fact]
        public void ProgressAndColourAgainstTheLimit()
        {
            TestApp.NewPhone();
            SettingsService.SelectedLimit = 0.5;
            // With a limit of 0.5: above it is red, exactly at it is orange, and half of it is
            // green.
            Assert.Equal(Constants.COLOR_LIGHT_RED, new ResultValueModel(DateTime.Now, 0.6).ProgressColor);
            Assert.Equal(Constants.COLOR_LIGHT_ORANGE, new ResultValueModel(DateTime.Now, 0.5).ProgressColor);
            Assert.Equal(Constants.COLOR_LIGHT_GREEN, new ResultValueModel(DateTime.Now, 0.25).ProgressColor);
            SettingsService.SelectedLimit = 0;
            var value = new ResultValueModel(DateTime.Now, 0.1);
            // With a limit of zero, any positive value is red.
            Assert.Equal(Constants.COLOR_LIGHT_RED, value.ProgressColor);

            value.SetProgress(0.4);
            // Worked trace: 0.1 against a peak of 0.4 is 25 %.
            Assert.Equal(25, value.Progress);
        }
    }
}
