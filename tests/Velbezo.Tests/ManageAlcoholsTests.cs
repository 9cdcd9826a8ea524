/*
 * Drives the custom drink list on a set-up phone through adding, editing, deleting with undo,
 * filtering by type and input checks. It also checks that a custom drink reaches the drink picker
 * of the during-drink calculator. The Add helper gives each add screen its name and content from
 * queued Answers, so every test adds drinks the same way.
 */
using System.Linq;
using System.Threading.Tasks;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using Velbezo.Data.Repository;
using Xunit;

namespace Velbezo.Tests
{
    public class ManageAlcoholsTests
    {
        /// <summary>
        /// The helper opens the add screen from the newest ManageAlcohols screen, answers the name
        /// and content popups in that order, picks a type by its index and presses Continue. It
        /// returns the view model even when Continue refuses, so callers can retry on it.
        /// </summary>
        private static async Task<AddOrUpdateAlcoholViewModel> Add(TestApp app, string name, string content, int type)
        {
            await app.Screen<ManageAlcoholsViewModel>().AddAlcohol();
            var add = (AddOrUpdateAlcoholViewModel)app.Host.Current;
            // The screen loads its types in the background, and waiting keeps AlcoholTypes from
            // being indexed before it is filled.
            TestApp.WaitFor(() => add.SelectedAlcoholType != null);
            app.Answers.Add(name, content);
            await add.SelectNameCommand.ExecuteAsync();
            await add.SelectAlcoholContentCommand.ExecuteAsync();
            add.SelectedAlcoholType = add.AlcoholTypes[type];
            await add.ContinueCommand.ExecuteAsync();
            return add;
        }

        [Fact]
        public async Task AddEditDeleteAndUndo()
        {
            var app = TestApp.SetUp();
            var manage = app.Screen<ManageAlcoholsViewModel>();
            var repository = app.Resolve<IAlcoholRepository>();
            TestApp.WaitFor(() => manage.Alcohols != null);
            // Although the database holds the seeded drinks, this list starts empty.
            Assert.True(manage.IsEmptyListVisible);

            await Add(app, "Plum brandy", "45", 1);
            await Add(app, "Garden cider", "6.5", 0);
            TestApp.WaitFor(() => manage.Alcohols.Count == 2);
            // The list is sorted by name, not by the order in which drinks were added.
            Assert.Equal(new[] { "Garden cider", "Plum brandy" }, manage.Alcohols.Select(a => a.Name));
            // Type index 1 gave a strong alcohol with its icon, and the answer "45" is stored as
            // 45.0.
            Assert.Equal((AlcoholType.StrongAlcohol, "ic_strong_alcohols", 45.0), (manage.Alcohols[1].AlcoholType, manage.Alcohols[1].Icon, manage.Alcohols[1].AlcoholContent));
            Assert.False(manage.IsEmptyListVisible);

            manage.Alcohols[1].EditCommand.Execute(null);
            // The edit screen fills its fields in the background, so the test waits until the
            // content reads "45 %".
            TestApp.WaitFor(() => app.Host.Current is AddOrUpdateAlcoholViewModel edit && edit.AlcoholContentText == "45 %");
            var edit = (AddOrUpdateAlcoholViewModel)app.Host.Current;
            Assert.True(edit.IsDeleteButtonVisible);
            app.Answers.Add("Old plum brandy");
            await edit.SelectNameCommand.ExecuteAsync();
            await edit.ContinueCommand.ExecuteAsync();
            TestApp.WaitFor(() => manage.Alcohols.Any(a => a.Name == "Old plum brandy"));

            var cider = manage.Alcohols[0];
            cider.DeleteCommand.Execute(null);
            TestApp.WaitFor(() => manage.Alcohols.Count == 1);
            // Deleting removes the row from the repository at once, and the snackbar's undo puts
            // it back under the same Id.
            Assert.Null(await repository.Get(cider.Id));
            Assert.True(app.Printed("snackbar: Garden cider  [Undo: type snackbar]"));
            app.Host.Popups.SnackBarAction();
            TestApp.WaitFor(() => manage.Alcohols.Count == 2);
            Assert.Equal("Garden cider", (await repository.Get(cider.Id)).Name);

            manage.Alcohols.Single(a => a.Name == "Old plum brandy").EditCommand.Execute(null);
            TestApp.WaitFor(() => app.Host.Current is AddOrUpdateAlcoholViewModel again && again.IsDeleteButtonVisible);
            await ((AddOrUpdateAlcoholViewModel)app.Host.Current).DeleteCommand.ExecuteAsync();
            TestApp.WaitFor(() => manage.Alcohols.Count == 1);
            Assert.Single(await repository.GetAll(true));
        }

        [Fact]
        public async Task ADrinkAddedHereIsSuggestedInTheCalculators()
        {
            var app = TestApp.SetUp();
            await Add(app, "Garden cider", "6.5", 0);

            // The picker's suggestions load in the background, and the lower-case hint is matched
            // against them; the first suggestion shows the 6.5 % entered above.
            await app.Screen<DuringDrinkCalculatorViewModel>().ShowSelectAlcoholCommand.ExecuteAsync();
            var select = (SelectAlcoholViewModel)app.Host.Current;
            TestApp.WaitFor(() => select.AutoCompleteList != null);
            select.CurrentTextHint = "garden";

            TestApp.WaitFor(() => select.Items.Count == 2);
            Assert.Equal("6.5 %", select.Items[0].ContentText);
        }

        [Fact]
        public async Task NameAndContentAreChecked()
        {
            var app = TestApp.SetUp();
            // "101" is refused with a toast, so Continue finds the content empty and the screen
            // stays.
            var add = await Add(app, "Radler", "101", 0);
            Assert.True(app.Printed("toast: The maximum alcohol content is 100%"));
            Assert.True(app.Printed("toast: Fill in all fields."));
            Assert.Same(add, app.Host.Current);

            app.Answers.Add("-5");
            await add.SelectAlcoholContentCommand.ExecuteAsync();
            Assert.True(app.Printed("toast: Incorrect data entered."));
            await add.ContinueCommand.ExecuteAsync();
            Assert.Same(add, app.Host.Current);

            // The blank name is ignored and "Radler" stays, while "2.5" is accepted and shown as
            // "2.5 %".
            app.Answers.Add("  ", "2.5");
            await add.SelectNameCommand.ExecuteAsync();
            await add.SelectAlcoholContentCommand.ExecuteAsync();
            Assert.Equal(("Radler", "2.5 %"), (add.NewAlcoholNameText, add.AlcoholContentText));
            await add.ContinueCommand.ExecuteAsync();
            Assert.NotSame(add, app.Host.Current);
        }

        [Fact]
        public async Task TheListShowsTheTickedTypes()
        {
            var app = TestApp.SetUp();
            var manage = app.Screen<ManageAlcoholsViewModel>();
            await Add(app, "Plum brandy", "45", 1);
            await Add(app, "Garden cider", "6.5", 0);
            TestApp.WaitFor(() => manage.Alcohols.Count == 2);

            // The filter popup reads one line per call, and "1" keeps only the type at index 1,
            // the strong alcohols.
            app.Answers.Add("1");
            manage.FilterList();
            TestApp.WaitFor(() => manage.Alcohols.Count == 1);
            Assert.Equal("Plum brandy", manage.Alcohols[0].Name);

            // The first call reads "cancel" and the second "none", which empties the list and
            // shows the empty-list view.
            app.Answers.Add("cancel", "none");
            manage.FilterList();
            manage.FilterList();
            TestApp.WaitFor(() => manage.Alcohols.Count == 0);
            Assert.True(manage.IsEmptyListVisible);

            // "0 1 2" selects indexes 0, 1 and 2, bringing both drinks back.
            app.Answers.Add("0 1 2");
            manage.FilterList();
            TestApp.WaitFor(() => manage.Alcohols.Count == 2);
        }
    }
}
