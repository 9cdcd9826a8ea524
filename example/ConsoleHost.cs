// The start: a console stand-in for the Android host (Setup.cs, SplashScreen.cs and the views of
// Velbezo.Droid/src/View). It registers what Setup registers, starts the app, presents each
// view model as a view would and reads commands from its input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Velbezo.Core;
using Velbezo.Core.Model;
using Velbezo.Core.Service;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;

namespace Velbezo.Example
{
    /// <summary>
    /// Acts as the presenter that navigation reports to. Show and Close keep the list of open view
    /// models and which one is current, and Run drives the current one through reflection, one
    /// typed line at a time.
    /// </summary>
    public class ConsoleHost : IMvxViewPresenter
    {
        private readonly TextReader _input;
        /// <summary>
        /// Open view models in the order Show added them. Show, Close and Screens change or read it
        /// under its lock, and so does the step that picks the main page.
        /// </summary>
        private readonly List<IMvxViewModel> _screens = new List<IMvxViewModel>();
        /// <summary>
        /// For each view model that was shown, this holds the screen that was current when it
        /// opened, or null for the first one. Close uses it to choose where to go back to.
        /// </summary>
        private readonly Dictionary<IMvxViewModel, IMvxViewModel> _openedFrom = new Dictionary<IMvxViewModel, IMvxViewModel>();

        private ConsoleHost(TextReader input)
        {
            _input = input;
            // The popups share the host's input, so popup answers and commands are read in turn
            // from the same stream.
            Popups = new ConsolePopupService(input);
        }

        public ConsolePopupService Popups { get; }

        /// <summary>
        /// The screen that takes the typed commands.
        /// </summary>
        public IMvxViewModel Current { get; private set; }

        /// <summary>
        /// Returns a copy made under the lock, so callers can index it while navigation adds or
        /// removes screens.
        /// </summary>
        public List<IMvxViewModel> Screens
        {
            get { lock (_screens) return _screens.ToList(); }
        }

        /// <summary>
        /// Does what Setup.cs and SplashScreen.cs do for Android, in their order; returns once the
        /// first screen is shown.
        /// </summary>
        public static ConsoleHost Start(TextReader input)
        {
            var host = new ConsoleHost(input);
            // Makes a new container the static Mvx.IoCProvider, which later registrations and
            // resolves go through.
            var ioc = MvxIoCProvider.Initialize();
            ioc.RegisterSingleton<ILoggerFactory>(NullLoggerFactory.Instance);
            ioc.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            ioc.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService());
            // With the host registered as the presenter, navigation requests arrive at Show and
            // Close.
            ioc.RegisterSingleton<IMvxViewPresenter>(host);

            // Setup.InitializeFirstChance
            ioc.RegisterSingleton<IFirebaseAnalyticsService>(new ConsoleAnalyticsService());
            ioc.RegisterSingleton<IHelperService>(new ConsoleHelperService());
            ioc.RegisterSingleton<ILoaderService>(new ConsoleLoaderService());

            var app = new App();
            ioc.RegisterSingleton<IMvxApplication>(app);
            // Runs the app's own registrations once the platform services above are in place.
            app.Initialize();

            // Setup.InitializeLastChance
            ioc.RegisterSingleton<IPopupService>(host.Popups);

            // SplashScreen: the device language is stored when none is, or when it differs from
            // the stored one and is not English.
            var language = CultureInfo.CurrentUICulture.Name == string.Empty ? "en" : CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            // Suppose "fr" is stored. A German device ("de") replaces it, but an English device
            // leaves "fr" in place. An invariant culture has an empty name and counts as "en".
            if (string.IsNullOrEmpty(SettingsService.DefaultLanguage) || (SettingsService.DefaultLanguage != language && language != "en"))
            {
                SettingsService.DefaultLanguage = language;
            }

            // Resolve throws when nothing is registered for IMvxAppStart, so App.Initialize has to
            // register one.
            ioc.Resolve<IMvxAppStart>().Start();
            return host;
        }

        public async Task<bool> Show(IMvxViewModel viewModel)
        {
            lock (_screens)
            {
                // This records the screen that was current before the change, which is null for
                // the first screen.
                _openedFrom[viewModel] = Current;
                _screens.Add(viewModel);
                Current = viewModel;
            }
            // Events are hooked before the lifecycle calls, so events raised during ViewCreated or
            // ViewAppearing are still caught.
            HookEvents(viewModel);
            Console.WriteLine($"== opened {viewModel.GetType().Name}");
            viewModel.ViewCreated();
            viewModel.ViewAppearing();
            viewModel.ViewAppeared();

            // MainActivity.OnCreate opens the four pages, and shows the first.
            if (viewModel is MainViewModel main)
            {
                // The command opens the pages through Show while no lock is held, and each page
                // becomes Current in turn.
                await main.ShowInitialViewModelsCommand.ExecuteAsync();
                // Moves Current back to the entry right after main. For example, [Main, P1, P2,
                // P3, P4] makes P1 current, which assumes the pages were added straight after
                // main.
                lock (_screens) Current = _screens[_screens.IndexOf(main) + 1];
            }
            return true;
        }

        /// <summary>
        /// Returns false, and changes nothing, for a view model that is not open.
        /// </summary>
        public Task<bool> Close(IMvxViewModel viewModel)
        {
            IMvxViewModel back = null;
            lock (_screens)
            {
                if (!_screens.Remove(viewModel))
                {
                    return Task.FromResult(false);
                }
                if (Current == viewModel)
                {
                    // Goes back to the screen that opened this one if it is still open. Otherwise
                    // it goes to the last open screen, or to null when none is left. If a screen
                    // that is not current is closed, Current stays as it is.
                    back = Current = _screens.Contains(_openedFrom[viewModel]) ? _openedFrom[viewModel] : _screens.LastOrDefault();
                }
            }
            Console.WriteLine($"== closed {viewModel.GetType().Name}");
            viewModel.ViewDestroy(true);
            // The screen returned to gets the appearing calls again, as a view coming back to the
            // foreground would.
            back?.ViewAppearing();
            back?.ViewAppeared();
            return Task.FromResult(true);
        }

        /// <summary>
        /// Reads and runs commands until the input ends, showing the current screen after each.
        /// </summary>
        public void Run()
        {
            // The first render lists every item in full.
            Render(true);
            while (true)
            {
                var line = Popups.ReadLine("> ");
                // A null line means the input has ended.
                if (line == null || line == "quit")
                {
                    break;
                }
                // Blank lines and lines starting with # are skipped, so a piped script can carry
                // notes.
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }

                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    // Blocks until the command finishes. An exception it throws is printed, and
                    // the loop goes on.
                    Execute(words).GetAwaiter().GetResult();
                }
                catch (Exception e)
                {
                    // Reflection's Invoke wraps exceptions in TargetInvocationException, so the
                    // inner message is the one that explains the failure.
                    Console.WriteLine($"error: {(e is TargetInvocationException ? e.InnerException : e).Message}");
                }
                Settle();
                // Only "show" prints lists of more than ten items. For example, a list of 12 items
                // prints just its count after any other command.
                Render(words[0] == "show");
            }
        }

        /// <summary>
        /// Runs one typed line on the current screen.
        /// </summary>
        public async Task Execute(string[] words)
        {
            // Taken once at the start, so "back" closes the screen that was current when the line
            // was typed.
            var viewModel = Current;
            var rest = string.Join(" ", words.Skip(1));
            // The built-in words are tried first. Only an unmatched word falls through to the
            // screen's properties and methods.
            switch (words[0])
            {
                case "help":
                    Console.WriteLine("  <Command> [item]  |  <List> <item> <Command>  |  set <Property> <value>  |  <Method> [argument]");
                    Console.WriteLine("  pick <item>  |  snackbar  |  screens  |  switch <screen>  |  back  |  show  |  quit");
                    return;
                case "show":
                    return;
                case "screens":
                    var screens = Screens;
                    for (var i = 0; i < screens.Count; i++) Console.WriteLine($"  [{i}] {screens[i].GetType().Name}{(screens[i] == Current ? " *" : string.Empty)}");
                    return;
                case "switch":
                    // The index is the one printed by "screens". A bad index throws, and Run
                    // prints the error.
                    Current = Screens[int.Parse(rest)];
                    return;
                case "back":
                    await Close(viewModel);
                    return;
                case "snackbar":
                    // Does nothing when the last snackbar had no action.
                    Popups.SnackBarAction?.Invoke();
                    return;
                case "pick":
                    await Pick(viewModel, int.Parse(rest));
                    return;
                case "set":
                    // GetProperty returns null for an unknown name, so the next line then throws.
                    // Words after the property are joined back together, so "set Name Red wine"
                    // sets "Red wine".
                    var property = viewModel.GetType().GetProperty(words[1]);
                    property.SetValue(viewModel, Parse(viewModel, property.PropertyType, string.Join(" ", words.Skip(2))));
                    return;
            }

            var named = viewModel.GetType().GetProperty(words[0]);
            // This is the "<List> <item> <Command>" form: exactly three words, with the property
            // holding an IList. For example, "Items 2 <Command>" runs that command on Items[2],
            // passing no item text.
            if (named != null && words.Length == 3 && named.GetValue(viewModel) is IList list)
            {
                await RunCommand(list[int.Parse(words[1])], words[2], null);
            }
            else if (named != null && typeof(ICommand).IsAssignableFrom(named.PropertyType))
            {
                // For a command property, the rest of the line is the item text, parsed to the
                // command's parameter type.
                await RunCommand(viewModel, words[0], rest);
            }
            else
            {
                // Takes the first public method with this name that has at most one parameter. If
                // there is none, it throws with a hint.
                var method = viewModel.GetType().GetMethods().FirstOrDefault(m => m.Name == words[0] && m.GetParameters().Length <= 1)
                    ?? throw new InvalidOperationException($"{viewModel.GetType().Name} has no {words[0]}; type help");
                // Each parameter, when there is one, is parsed from the whole rest of the line.
                var arguments = method.GetParameters().Select(p => Parse(viewModel, p.ParameterType, rest)).ToArray();
                if (method.Invoke(viewModel, arguments) is Task task)
                {
                    await task;
                }
            }
        }

        private async Task RunCommand(object target, string name, string item)
        {
            var command = target.GetType().GetProperty(name).GetValue(target);
            // A generic async command is found through its interface, so the typed item can be
            // parsed to its type argument.
            var withItem = command.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IMvxAsyncCommand<>));
            if (withItem != null)
            {
                // The item is parsed against Current, not target. A list item's command therefore
                // looks up model arguments in the screen's lists.
                var parameter = Parse(Current, withItem.GetGenericArguments()[0], item);
                // This is called through reflection because the parameter type is known only at
                // run time.
                await (Task)withItem.GetMethod("ExecuteAsync").Invoke(command, new[] { parameter });
            }
            else if (command is IMvxAsyncCommand asyncCommand)
            {
                // The item text is ignored for commands that take no parameter.
                await asyncCommand.ExecuteAsync();
            }
            else
            {
                ((ICommand)command).Execute(null);
            }
        }

        /// <summary>
        /// Text as the given type: a date and time as the picker takes it, or for a model type the
        /// number of an item in one of the screen's lists of that type.
        /// </summary>
        private object Parse(object viewModel, Type type, string text)
        {
            // Nullable types are unwrapped, so an int? parameter parses like an int.
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string)) return text;
            if (type == typeof(DateTime)) return ParseTime(text);
            // Enum names match without regard to case.
            if (type.IsEnum) return Enum.Parse(type, text, true);
            // Uses the invariant culture, so "1.5" is a valid float whatever the current culture
            // is.
            if (type.IsPrimitive) return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);

            var lists = viewModel.GetType().GetProperties()
                .Where(p => p.PropertyType != typeof(string) && typeof(IList).IsAssignableFrom(p.PropertyType) && p.PropertyType.IsGenericType && type.IsAssignableFrom(p.PropertyType.GetGenericArguments()[0]));
            // The number picks an item from the first list property, in reflection order, whose
            // element type fits and whose value is not null. It throws when no list fits or the
            // index is out of range.
            return lists.Select(p => (IList)p.GetValue(viewModel)).First(l => l != null)[int.Parse(text)];
        }

        /// <summary>
        /// The picker's answer: minutes from now ("-90"), a time today ("21:30") or a date and time
        /// ("2026-12-13 21:30"), all to the minute.
        /// </summary>
        public static DateTime? ParseTime(string text)
        {
            var now = DateTime.Now;
            // Drops seconds and smaller parts, so every answer is to the minute.
            now = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
            // An integer is tried first, so "90" means minutes. At 21:47:30, "-90" gives 20:17
            // today.
            if (int.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var minutes)) return now.AddMinutes(minutes);
            // "21:30" keeps today's date and replaces only the time.
            if (DateTime.TryParseExact(text, "HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out var time)) return now.Date + time.TimeOfDay;
            if (DateTime.TryParseExact(text, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)) return date;
            // Any other text gives null. The picker events then treat the answer as cancelled and
            // set nothing.
            return null;
        }

        /// <summary>
        /// Picking an autocomplete item, as View/SelectAlcoholActivity.cs and
        /// View/SelectAlcoholsActivity.cs do.
        /// </summary>
        public async Task Pick(IMvxViewModel viewModel, int index)
        {
            if (viewModel is SelectAlcoholViewModel one)
            {
                var alcohol = one.Items[index];
                // The add-button entry opens the add screen instead of being selected.
                if (alcohol.IsAddButton)
                {
                    await one.ShowAddAlcoholCommand.ExecuteAsync();
                    return;
                }
                // The new selection takes over the Id of the selection it replaces. This happens
                // at the end, after its amount and texts have been copied to the screen.
                var lastSelectedAlcoholId = one.SelectedAlcohol?.Id;
                one.SelectedAlcohol = alcohol;
                one.SelectedAlcohol.SetAlcoholAmount();
                one.AmountText = alcohol.AmountText;
                one.ContentText = alcohol.ContentText;
                one.Name = alcohol.Name;
                one.IsAlcoholSelected = true;
                if (lastSelectedAlcoholId.HasValue)
                {
                    one.SelectedAlcohol.Id = lastSelectedAlcoholId.Value;
                }
            }
            else if (viewModel is SelectAlcoholsViewModel many)
            {
                var alcohol = many.Items[index];
                if (alcohol.IsAddButton)
                {
                    await many.ShowAddAlcoholCommand.ExecuteAsync();
                    return;
                }
                alcohol.SetAlcoholAmount();
                // Picking wraps the item in a new AfterDrinkAlcoholModel instead of adding the
                // item itself.
                many.SelectedAlcohols.Add(new AfterDrinkAlcoholModel(alcohol, false));
            }
        }

        private void HookEvents(IMvxViewModel viewModel)
        {
            // Only writable EventHandler properties can be hooked. Delegate.Combine keeps any
            // handler the view model already has.
            foreach (var property in viewModel.GetType().GetProperties().Where(p => p.PropertyType == typeof(EventHandler) && p.CanWrite))
            {
                var name = property.Name;
                EventHandler handler = (sender, e) => OnEvent(viewModel, name, sender);
                property.SetValue(viewModel, Delegate.Combine((Delegate)property.GetValue(viewModel), handler));
            }
        }

        /// <summary>
        /// Prints the event, and does what the view of src/View does with it.
        /// </summary>
        private void OnEvent(IMvxViewModel viewModel, string name, object sender)
        {
            Console.WriteLine($"event: {viewModel.GetType().Name}.{name}");
            switch (name)
            {
                case "FinishActivityEvent":
                    Close(viewModel);
                    break;
                case "ShowAdEvent":
                    // The ad stand-in never has an ad loaded, so the view continues at once.
                    viewModel.GetType().GetMethod("Continue").Invoke(viewModel, null);
                    break;
                // The time is asked only when the event name matches. An unreadable or cancelled
                // answer leaves the start time as it was.
                case "SelectStartTimeEvent" when PickTime() is DateTime start:
                    var afterDrink = (AfterDrinkCalculatorViewModel)viewModel;
                    afterDrink.StartTime = start;
                    afterDrink.StartTimeText = PickerText(start);
                    break;
                case "SelectEndTimeEvent" when PickTime() is DateTime end:
                    var calculator = (AfterDrinkCalculatorViewModel)viewModel;
                    calculator.EndTime = end;
                    calculator.EndTimeText = PickerText(end);
                    break;
                case "SelectDrinkTimeEvent" when PickTime() is DateTime drinkTime:
                    var selectAlcohol = (SelectAlcoholViewModel)viewModel;
                    selectAlcohol.DrinkTime = drinkTime;
                    selectAlcohol.DrinkTimeText = selectAlcohol.GetDateString(drinkTime);
                    break;
                case "DeleteAlcoholEvent":
                    var manage = (ManageAlcoholsViewModel)viewModel;
                    // The sender carries the message text. The undo action is stored as the
                    // snackbar's action, and the "snackbar" command runs it.
                    manage.ShowSnackbar(null, (string)sender, -2, LanguageKey.Undo, async () => await manage.RestoreRemovedItem());
                    break;
                case "EnglishLanguageChangeEvent":
                    // When the English setting is on, "en" is published; otherwise the stored
                    // default language is.
                    var language = SettingsService.IsEnglishLanguage ? "en" : SettingsService.DefaultLanguage;
                    MvvmCross.Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new LanguageChangedMessage(this, language));
                    break;
            }
        }

        /// <summary>
        /// As View/AfterDrinkCalculatorFragment.cs shows a picked time: "05.03.2021 | 21:30".
        /// </summary>
        private static string PickerText(DateTime date) => $"{date.Day:00}.{date.Month:00}.{date.Year} | {date.ToShortTimeString()}";

        private DateTime? PickTime()
        {
            // The question goes through Popups.Ask, so Settle treats it as an open popup.
            return ParseTime(Popups.Ask("picker: minutes from now (-90), a time today (21:30) or yyyy-MM-dd HH:mm"));
        }

        /// <summary>
        /// Waits until no popup has been open for half a second, so that work the command started
        /// in the background has printed before the next line is read.
        /// </summary>
        private void Settle()
        {
            // Ends after five checks in a row, 100 ms apart, with no popup open. An open popup
            // resets the count, so each command waits at least half a second.
            for (var quiet = 0; quiet < 5; quiet = Popups.IsOpen ? 0 : quiet + 1)
            {
                Thread.Sleep(100);
            }
        }

        private void Render(bool allItems)
        {
            var viewModel = Current;
            // When every screen has been closed, Current is null.
            if (viewModel == null)
            {
                Console.WriteLine("== no screen is open");
                return;
            }

            Console.WriteLine($"== {viewModel.GetType().Name}");
            // Keeps only properties declared in the app's own assembly, which leaves out MvvmCross
            // base-class properties, and skips indexers.
            var properties = viewModel.GetType().GetProperties().Where(p => p.DeclaringType.Assembly == typeof(App).Assembly && p.GetIndexParameters().Length == 0).ToList();
            // Commands have their own line further down. Events and language binders are not
            // printed.
            foreach (var property in properties.Where(p => !typeof(ICommand).IsAssignableFrom(p.PropertyType) && p.PropertyType != typeof(EventHandler) && p.PropertyType != typeof(IMvxLanguageBinder)))
            {
                var value = property.GetValue(viewModel);
                // Strings are enumerable too, so they are excluded here.
                if (value is IEnumerable items && !(value is string))
                {
                    var list = items.Cast<object>().ToList();
                    // The first item's command names stand for every item in the list.
                    var commands = list.Count > 0 ? CommandNames(list[0]) : string.Empty;
                    Console.WriteLine($"  {property.Name}: {list.Count} items{(commands.Length > 0 ? $" ({commands})" : string.Empty)}");
                    for (var i = 0; i < list.Count && (allItems || list.Count <= 10); i++) Console.WriteLine($"    [{i}] {Describe(list[i])}");
                }
                else
                {
                    Console.WriteLine($"  {property.Name}: {Describe(value)}");
                }
            }
            Console.WriteLine($"  commands: {CommandNames(viewModel)}");
            // Lists the screen's own public methods, leaving out accessors, lifecycle calls,
            // Prepare and Initialize. Only methods with at most one parameter are kept, since
            // Execute can call only those.
            var methods = viewModel.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(m => !m.IsSpecialName && !m.Name.StartsWith("View") && m.Name != "Prepare" && m.Name != "Initialize" && m.GetParameters().Length <= 1);
            // Distinct collapses overloads into a single name.
            Console.WriteLine($"  methods: {string.Join(", ", methods.Select(m => m.Name).Distinct())}");
        }

        private static string CommandNames(object target)
        {
            return string.Join(", ", target.GetType().GetProperties().Where(p => typeof(ICommand).IsAssignableFrom(p.PropertyType)).Select(p => p.Name));
        }

        private static string Describe(object value)
        {
            switch (value)
            {
                case null:
                    return "-";
                case string text:
                    return text;
                case DateTime date:
                    return date.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
                // Numbers and enums use the invariant culture. Booleans do not implement
                // IFormattable, so they reach the next case.
                case IFormattable formattable when value.GetType().IsPrimitive || value is Enum:
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                case bool flag:
                    return flag.ToString();
                case IEnumerable items:
                    return $"{items.Cast<object>().Count()} items";
            }
            // Any other object prints its non-empty string properties and its true booleans. For
            // example, Name "Beer", an empty text and a true flag print as "Name=Beer  Flag".
            var parts = value.GetType().GetProperties()
                .Where(p => p.GetIndexParameters().Length == 0 && (p.PropertyType == typeof(string) || p.PropertyType == typeof(bool)))
                .Select(p => (p.Name, Value: p.GetValue(value)))
                .Where(p => p.Value is string text ? text.Length > 0 : p.Value is true)
                .Select(p => p.Value is string text ? $"{p.Name}={text}" : p.Name);
            return string.Join("  ", parts);
        }
    }
}
