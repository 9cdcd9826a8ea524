// Console stand-ins for the platform services that the Android host registers in Setup.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Velbezo.Core;
using Velbezo.Core.Model;
using Velbezo.Core.Service;
using Velbezo.Data.Enums;

namespace Velbezo.Example
{
    /// <summary>
    /// Analytics stand-in: prints each event and error.
    /// </summary>
    public class ConsoleAnalyticsService : IFirebaseAnalyticsService
    {
        public void LogEvent(string eventId) => Console.WriteLine($"analytics: {eventId}");

        public void LogEvent(string eventId, string paramName, string value) => Console.WriteLine($"analytics: {eventId} {paramName}={value}");

        public void LogEvent(string eventId, IDictionary<string, string> parameters) =>
            Console.WriteLine($"analytics: {eventId} {string.Join(", ", parameters.Select(p => $"{p.Key}={p.Value}"))}");

        public void LogError(string message) => Console.WriteLine($"analytics error: {message}");
    }

    /// <summary>
    /// Gives the app's version and prints the store and mail links that the phone would open.
    /// </summary>
    public class ConsoleHelperService : IHelperService
    {
        public string VersionName => typeof(App).Assembly.GetName().Version.ToString(3);

        /// <summary>
        /// Always reports a connection, so code that checks IsConnected takes its connected path.
        /// </summary>
        public bool IsConnected => true;

        public void ShowMarket() => Console.WriteLine("helper: opens the app's page in the store");

        /// <summary>
        /// The subject is escaped, so "Hi there" becomes Hi%20there.
        /// </summary>
        public void SendMail(string email, string subject) => Console.WriteLine($"helper: opens mailto:{email}?subject={Uri.EscapeDataString(subject)}");

        /// <summary>
        /// Reports success without clearing anything.
        /// </summary>
        public bool ClearCache() => true;

        /// <summary>
        /// Returns the size unchanged, with no screen-density scaling.
        /// </summary>
        public float GetNativeSize(float size) => size;
    }

    /// <summary>
    /// Prints the loader's text instead of showing one. The shown code here never raises
    /// CancelEvent.
    /// </summary>
    public class ConsoleLoaderService : ILoaderService
    {
        public EventHandler CancelEvent { get; set; }

        public void Show(string text, bool isCancellable = false) => Console.WriteLine($"loader: {text}");

        public void Hide() => Console.WriteLine("loader: hidden");
    }

    /// <summary>
    /// Prints each popup and reads its answer from the host's input: a line "cancel" cancels it.
    /// Toasts and snackbars print a line; the last snackbar's action runs on the command "snackbar".
    /// </summary>
    public class ConsolePopupService : IPopupService
    {
        private readonly TextReader _input;
        /// <summary>
        /// A count rather than a flag, because a button action can open another popup while one is
        /// still open. It is changed with Interlocked and read with Volatile, since Settle polls it
        /// from the command loop.
        /// </summary>
        private int _open;

        public ConsolePopupService(TextReader input)
        {
            _input = input;
        }

        /// <summary>
        /// Set to the answers of the input popups before the button action runs, so that action can
        /// read them.
        /// </summary>
        public string InputText_1 { get; set; }
        public string InputText_2 { get; set; }

        /// <summary>
        /// True while a popup waits for its answer or runs its button's action.
        /// </summary>
        public bool IsOpen => Volatile.Read(ref _open) > 0;

        /// <summary>
        /// Each snackbar replaces this, with null when it has no action. It is not cleared after
        /// running, so "snackbar" can run the same action again.
        /// </summary>
        public Action SnackBarAction { get; private set; }

        public void ShowPopup(string title, string content, string firstButtonText, Action firstButtonAction, string secondButtonText = null, Action secondButtonAction = null, bool isCancelable = true)
        {
            Open(() =>
            {
                Console.WriteLine($"popup: {title}: {content?.Trim()}");
                // The second button is listed only when it has both a text and an action.
                Console.WriteLine($"  [1] {firstButtonText}" + (secondButtonText != null && secondButtonAction != null ? $"  [2] {secondButtonText}" : string.Empty));
                var answer = Read("button");
                // Any other answer, including "cancel" or the end of input, closes the popup
                // without running an action.
                if (answer == "1") firstButtonAction();
                else if (answer == "2") secondButtonAction?.Invoke();
            });
        }

        public void ShowToast(string message, bool isLongToastLength = false) => Console.WriteLine($"toast: {message}");

        public void ShowSnackBar(object view, string message, int lengthIndefinite, string actionText = "", Action action = null)
        {
            SnackBarAction = action;
            Console.WriteLine($"snackbar: {message}" + (action != null ? $"  [{actionText}: type snackbar]" : string.Empty));
        }

        public void ShowCheckBoxPopup(string title, List<CheckBoxModel> items, Action actionSave, Action actionCancel)
        {
            Open(() =>
            {
                Console.WriteLine($"popup: {title}");
                for (var i = 0; i < items.Count; i++) Console.WriteLine($"  [{i}] [{(items[i].IsChecked ? "x" : " ")}] {items[i].Name}");
                var answer = Read("numbers to tick (none for none)");
                if (answer == null || answer == "cancel")
                {
                    actionCancel();
                    return;
                }
                // "0 2" ticks items 0 and 2 and unticks all others. An empty line unticks
                // everything and still saves. Words that are not numbers become -1, which matches
                // no item.
                var ticked = answer.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(n => int.TryParse(n, out var i) ? i : -1).ToList();
                for (var i = 0; i < items.Count; i++) items[i].IsChecked = ticked.Contains(i);
                actionSave();
            });
        }

        public void ShowRadioGroupPopup(string title, List<RadioModel> items, Action actionSave, Action actionCancel)
        {
            Open(() =>
            {
                Console.WriteLine($"popup: {title}");
                for (var i = 0; i < items.Count; i++) Console.WriteLine($"  [{i}] ({(items[i].IsSelected ? "*" : " ")}) {items[i].Name}");
                var answer = Read("number");
                // A non-number, an index out of range, "cancel" or the end of input all run the
                // cancel action.
                if (!int.TryParse(answer, out var index) || index < 0 || index >= items.Count)
                {
                    actionCancel();
                    return;
                }
                // Leaves exactly one item selected.
                for (var i = 0; i < items.Count; i++) items[i].IsSelected = i == index;
                actionSave();
            });
        }

        public void ShowInputPopup(string title, string hint, string buttonText, Action buttonAction, InputType inputType, string inputText = "")
        {
            Open(() =>
            {
                Console.WriteLine($"popup: {title} ({hint}) [{inputText}]  {buttonText}");
                var answer = Read(inputType.ToString());
                // Cancelling keeps InputText_1 as it was and runs nothing.
                if (answer == null || answer == "cancel") return;
                InputText_1 = answer;
                buttonAction();
            });
        }

        public void ShowInputPopup2(string title, string firstHint, string secondHint, string buttonText, Action buttonAction, InputType firstInputType, InputType secondInputType, string firstInputText = "", string secondInputText = "")
        {
            Open(() =>
            {
                Console.WriteLine($"popup: {title} ({firstHint} [{firstInputText}], {secondHint} [{secondInputText}])  {buttonText}");
                var first = Read(firstHint);
                // Both answers are needed. Cancelling at either one leaves both texts as they
                // were.
                if (first == null || first == "cancel") return;
                var second = Read(secondHint);
                if (second == null || second == "cancel") return;
                InputText_1 = first;
                InputText_2 = second;
                buttonAction();
            });
        }

        /// <summary>
        /// Asks one line, as a picker of the view would.
        /// </summary>
        public string Ask(string prompt)
        {
            string answer = null;
            // Going through Open makes the question count as an open popup while it waits for its
            // answer.
            Open(() => answer = Read(prompt));
            return answer;
        }

        private void Open(Action popup)
        {
            Interlocked.Increment(ref _open);
            try
            {
                popup();
            }
            finally
            {
                // Runs in finally, so an exception from a button action still lowers the count.
                // Otherwise Settle would never see the popups closed.
                Interlocked.Decrement(ref _open);
            }
        }

        private string Read(string prompt) => ReadLine($"  {prompt}> ");

        /// <summary>
        /// Reads one line of the host's input after the prompt, echoing it when the input is piped;
        /// null at its end.
        /// </summary>
        public string ReadLine(string prompt)
        {
            Console.Write(prompt);
            var line = _input.ReadLine();
            // The line is echoed when it did not come from typing at a console, so a transcript
            // shows each answer next to its prompt.
            if (_input != Console.In || Console.IsInputRedirected) Console.WriteLine(line);
            // The line is trimmed, and null at the end of input passes through.
            return line?.Trim();
        }
    }
}
