/*
 * Shows Android dialogs, toasts and snackbars on behalf of shared code. Each public method takes
 * the activity that is current at call time and does its view work inside RunOnUiThread. An empty
 * catch drops any exception thrown while the work is being set up. The input popups copy the typed
 * text into InputText_1 and InputText_2 just before calling the caller's action, so that action
 * reads the result from these properties. Every dialog gets an OnShowListener that recolours its
 * buttons once they exist and, for input dialogs, focuses the first field and opens the keyboard.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using Velbezo.Core.Model;
using Velbezo.Core.Service;
using Velbezo.Data.Enums;
using Velbezo.Droid.CustomView;
using Google.Android.Material.Dialog;
using Google.Android.Material.Snackbar;
using Google.Android.Material.TextField;
using MvvmCross;
using MvvmCross.Localization;
using Plugin.CurrentActivity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velbezo.Droid.Service
{
    public class PopupService : IPopupService
    {
        /// <summary>
        /// Resolved from the MvvmCross IoC container in the constructor, so the container must be
        /// set up before this service is built. It supplies the localized captions for the confirm
        /// and cancel buttons.
        /// </summary>
        private readonly IMvxTextProvider _textProvider;

        /// <summary>
        /// Written by both input popups when their positive button is pressed, just before the
        /// button action runs. ShowInputPopup never writes InputText_2, so after that popup it
        /// still holds whatever an earlier ShowInputPopup2 left there.
        /// </summary>
        public string InputText_1 { get; set; }
        public string InputText_2 { get; set; }

        /// <summary>
        /// The last toast shown, kept so the next ShowToast can cancel it. Rapid calls then replace
        /// the visible toast instead of queuing behind it. It is only read and written inside
        /// UI-thread callbacks.
        /// </summary>
        private Toast toast;

        public PopupService()
        {
            _textProvider = Mvx.IoCProvider.Resolve<IMvxTextProvider>();
        }

        /// <summary>
        /// The second button is added only when both its text and its action are given; otherwise
        /// the dialog has just the positive button. With isCancelable false, back and outside taps
        /// do not dismiss the dialog, so a button press is the only way out.
        /// </summary>
        public void ShowPopup(string title, string content, string firstButtonText, Action firstButtonAction, string secondButtonText, Action secondButtonAction, bool isCancelable = true)
        {
            try
            {
                var context = CrossCurrentActivity.Current.Activity;
                context.RunOnUiThread(() =>
                {
                    var dialog = new MaterialAlertDialogBuilder(context, Resource.Style.MaterialAlertDialog_Rounded_Dark).SetTitle(title).SetMessage(content).SetPositiveButton(firstButtonText, (s, e) => firstButtonAction()).SetCancelable(isCancelable);

                    if (!string.IsNullOrEmpty(secondButtonText) && secondButtonAction != null) dialog.SetNegativeButton(secondButtonText, (s, e) => secondButtonAction());

                    var alertDialog = dialog.Create();
                    alertDialog.SetOnShowListener(new OnShowListener(alertDialog));
                    alertDialog.Show();
                });
            }
            catch { }
        }

        /// <summary>
        /// isLongDuration chooses between ToastLength.Long and ToastLength.Short.
        /// </summary>
        public void ShowToast(string message, bool isLongDuration = false)
        {
            try
            {
                var context = CrossCurrentActivity.Current.Activity;
                context.RunOnUiThread(() =>
                {
                    toast?.Cancel();
                    toast = Toast.MakeText(context, message, isLongDuration ? ToastLength.Long : ToastLength.Short);
                    toast.Show();
                });
            }
            catch { }
        }

        /// <summary>
        /// view arrives as object and is cast to an Android View before posting, so a non-View
        /// argument throws and is swallowed here. lengthIndefinite is passed straight to
        /// Snackbar.Make as the duration. actionText is used only when an action is supplied.
        /// </summary>
        public void ShowSnackBar(object view, string message, int lengthIndefinite, string actionText = "", Action action = null)
        {
            try
            {
                var context = CrossCurrentActivity.Current.Activity;
                var snackBarView = (View)view;
                context.RunOnUiThread(() =>
                {
                    var snackBar = Snackbar.Make(snackBarView, message, lengthIndefinite);
                    if (action != null) snackBar.SetAction(actionText, (s) => action());
                    snackBar.Show();
                });
            }
            catch { }
        }

        /// <summary>
        /// Labels and initial check states are built from the same list in the same order, so
        /// e.Which indexes straight back into filters. Each tap writes IsChecked into the model
        /// right away. Cancel therefore does not undo toggles; the caller must restore state in
        /// actionCancel if it needs that.
        /// </summary>
        public void ShowCheckBoxPopup(string title, List<CheckBoxModel> filters, Action actionSave, Action actionCancel)
        {
            try
            {
                var context = CrossCurrentActivity.Current.Activity;
                context.RunOnUiThread(() =>
                {
                    var dialog = new MaterialAlertDialogBuilder(context, Resource.Style.MaterialAlertDialog_Rounded_Dark).SetTitle(title)
                     .SetMultiChoiceItems(filters.Select(x => GetHtmlText(x.Name)).ToArray(), filters.Select(x => x.IsChecked).ToArray(), (s, e) =>
                     {
                         var checkBoxModel = filters.ElementAt(e.Which);
                         checkBoxModel.IsChecked = e.IsChecked;
                     })
                     .SetPositiveButton(_textProvider.GetText(string.Empty, string.Empty, nameof(LanguageKey.khanh_shai_1)), (s, e) => actionSave())
                     .SetNegativeButton(_textProvider.GetText(string.Empty, string.Empty, nameof(LanguageKey.cancel)), (s, e) => actionCancel())
                     .Create();

                    dialog.SetOnShowListener(new OnShowListener(dialog));
                    dialog.Show();
                });
            }
            catch { }
        }

        /// <summary>
        /// The initial choice is the first item with IsSelected set. FindIndex returns -1 when none
        /// is set, which leaves no radio button checked. On each click, every item is cleared and
        /// then the clicked one is set, so at most one item stays selected. Example: items A, B, C
        /// with B selected start at index 1. Tapping C (Which 2) clears all three, then sets C.
        /// </summary>
        public void ShowRadioGroupPopup(string title, List<RadioModel> items, Action actionSave, Action actionCancel)
        {
            try
            {
                var context = CrossCurrentActivity.Current.Activity;
                context.RunOnUiThread(() =>
                {
                    var dialog = new MaterialAlertDialogBuilder(context, Resource.Style.MaterialAlertDialog_Rounded_Dark).SetTitle(title)
                     .SetSingleChoiceItems(items.Select(x => GetHtmlText(x.Name)).ToArray(), items.FindIndex(x => x.IsSelected), (s, e) =>
                     {
                         for (var i = 0; i < items.Count; i++) items[i].IsSelected = false;

                         var selectedButton = items.ElementAt(e.Which);
                         selectedButton.IsSelected = true;
                     })
                     .SetPositiveButton(_textProvider.GetText(string.Empty, string.Empty, nameof(LanguageKey.khanh_shai_1)), (s, e) => actionSave())
                     .SetNegativeButton(_textProvider.GetText(string.Empty, string.Empty, nameof(LanguageKey.cancel)), (s, e) => actionCancel())
                     .Create();

                    dialog.SetOnShowListener(new OnShowListener(dialog));
                    dialog.Show();
                });
            }
            catch { }
        }

        /// <summary>
        /// Inflates a layout holding one text field, fills in its hint, initial text and keyboard
        /// type, and passes the field to OnShowListener so it gets focus. On confirm, the text is
        /// stored in InputText_1 before buttonAction runs, so the action can read it.
        /// </summary>
        public void ShowInputPopup(string title, string hint, string buttonText, Action buttonAction, InputType inputType, string inputText = "")
        {
            try
            {
                var context = CrossCurrentActivity.Current.Activity;
                context.RunOnUiThread(() =>
                {
                    View view = LayoutInflater.From(context).Inflate(Resource.Layout.EditTextDialog, null);

                    var textinputLayout = view.FindViewById<TextInputLayout>(Resource.Id.input_layout);
                    textinputLayout.Hint = hint;

                    var editText = view.FindViewById<TextInputEditText>(Resource.Id.editText);
                    editText.Text = inputText;
                    editText.InputType = GetInputType(inputType);

                    var dialog = new MaterialAlertDialogBuilder(context, Resource.Style.MaterialAlertDialog_Rounded_Dark)
                        .SetTitle(title)
                        .SetView(view)
                        .SetPositiveButton(buttonText, (s, e) =>
                        {
                            InputText_1 = editText.Text;
                            buttonAction();
                            (s as AlertDialog).Hide();
                        })
                        .SetNegativeButton(_textProvider.GetText(string.Empty, string.Empty, nameof(LanguageKey.cancel)), (s, e) => (s as AlertDialog).Cancel())
                        .Create();

                    dialog.SetOnShowListener(new OnShowListener(dialog, editText));
                    dialog.Show();
                });
            }
            catch { }
        }

        /// <summary>
        /// Works like ShowInputPopup with two fields. Confirm stores the first field's text in
        /// InputText_1 and the second's in InputText_2, then runs buttonAction. Only the first
        /// field gets initial focus and the keyboard.
        /// </summary>
        public void ShowInputPopup2(string title, string firstHint, string secondHint, string buttonText, Action buttonAction, InputType firstInputType, InputType secondInputType, string firstInputText = "", string secondInputText = "")
        {
            try
            {
                var context = CrossCurrentActivity.Current.Activity;
                context.RunOnUiThread(() =>
                {
                    View view = LayoutInflater.From(context).Inflate(Resource.Layout.EditText2Dialog, null);

                    var firstTextinputLayout = view.FindViewById<TextInputLayout>(Resource.Id.firstInput_layout);
                    firstTextinputLayout.Hint = firstHint;

                    var secondTextinputLayout = view.FindViewById<TextInputLayout>(Resource.Id.secondInput_layout);
                    secondTextinputLayout.Hint = secondHint;

                    var firstEditText = view.FindViewById<TextInputEditText>(Resource.Id.firstEdittext);
                    firstEditText.Text = firstInputText;
                    firstEditText.InputType = GetInputType(firstInputType);

                    var secondEditText = view.FindViewById<TextInputEditText>(Resource.Id.secondEdittext);
                    secondEditText.Text = secondInputText;
                    secondEditText.InputType = GetInputType(secondInputType);

                    var dialog = new MaterialAlertDialogBuilder(context, Resource.Style.MaterialAlertDialog_Rounded_Dark)
                        .SetTitle(title)
                        .SetView(view)
                        .SetPositiveButton(buttonText, (s, e) =>
                        {
                            InputText_1 = firstEditText.Text;
                            InputText_2 = secondEditText.Text;
                            buttonAction();
                            (s as AlertDialog).Hide();
                        })
                        .SetNegativeButton(_textProvider.GetText(string.Empty, string.Empty, nameof(LanguageKey.cancel)), (s, e) => (s as AlertDialog).Cancel())
                        .Create();

                    dialog.SetOnShowListener(new OnShowListener(dialog, firstEditText));
                    dialog.Show();
                });
            }
            catch { }
        }

        /// <summary>
        /// Maps the shared InputType enum to Android keyboard flags. Double allows a decimal point,
        /// Int allows digits only, and any other value gives a text field that capitalizes
        /// sentences.
        /// </summary>
        private InputTypes GetInputType(InputType inputType)
        {
            switch (inputType)
            {
                case InputType.Double:
                    return InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;

                case InputType.Int:
                    return InputTypes.ClassNumber;

                default:
                    return InputTypes.ClassText | InputTypes.TextFlagCapSentences;
            }
        }

        /// <summary>
        /// Wraps the label in a grey font tag so list items in the choice dialogs render in that
        /// colour. The text goes in as HTML, so any markup inside it is interpreted as well.
        /// </summary>
        private ISpanned GetHtmlText(string text)
        {
            // From Android N onward, FromHtml takes an explicit mode; the legacy mode keeps the
            // older parsing. Earlier versions only have the one-argument overload.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
            {
                return Html.FromHtml("<font color='#757575'>" + text + "</font>", FromHtmlOptions.ModeLegacy);
            }
            else
            {
                return Html.FromHtml("<font color='#757575'>" + text + "</font>");
            }
        }

        /// <summary>
        /// Extends Java.Lang.Object so the instance can be handed to the Java dialog as its show
        /// listener.
        /// </summary>
        private class OnShowListener : Java.Lang.Object, IDialogInterfaceOnShowListener
        {
            private readonly AndroidX.AppCompat.App.AlertDialog _alertDialog;
            private readonly EditText _editText;

            public OnShowListener(AlertDialog alertDialog, EditText editText = null)
            {
                _alertDialog = alertDialog;
                _editText = editText;
            }

            /// <summary>
            /// The dialog's buttons are fetched here rather than at creation time because they are
            /// looked up only after the dialog is shown, and each one is null-checked in case a
            /// dialog has none. The positive button gets the primary colour and the negative one
            /// light grey.
            /// </summary>
            public void OnShow(IDialogInterface dialog)
            {
                var context = CrossCurrentActivity.Current.Activity;

                var positiveButton = _alertDialog.GetButton((int)DialogButtonPosition.Positive);
                var negativeButton = _alertDialog.GetButton((int)DialogButtonPosition.Negative);

                var inputMethodManager = (InputMethodManager)context.GetSystemService(Context.InputMethodService);

                if (positiveButton != null)
                {
                    positiveButton.SetTextColor(Android.Content.Res.ColorStateList.ValueOf(new Color(ContextCompat.GetColor(context, Resource.Color.colorPrimary))));
                }

                if (negativeButton != null)
                {
                    negativeButton.SetTextColor(Android.Content.Res.ColorStateList.ValueOf(new Color(ContextCompat.GetColor(context, Resource.Color.lightGrey))));
                }

                // Set only for input dialogs. Focusing the field, putting the cursor after any
                // prefilled text and asking for the soft keyboard lets the user edit right away
                // without tapping the field first.
                if (_editText != null)
                {
                    _editText.RequestFocus();
                    _editText.SetSelection(_editText.Text.Length);
                    inputMethodManager.ShowSoftInput(_editText, ShowFlags.Implicit);
                }
            }
        }
    }
}
