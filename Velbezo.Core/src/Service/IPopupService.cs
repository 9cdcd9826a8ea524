/*
 * Platform dialogs, toasts and snackbars. Every callback is a parameterless Action, so the
 * callbacks themselves receive no values from checkbox, radio or input popups.
 */
using System;
using System.Collections.Generic;
using Velbezo.Data.Enums;
using Velbezo.Core.Model;

namespace Velbezo.Core.Service
{
    public interface IPopupService
    {
        string InputText_1 { get; set; }
        string InputText_2 { get; set; }

        /// <summary>
        /// The second button is optional; its text and action default to null.
        /// </summary>
        void ShowPopup(string title, string content, string firstButtonText, Action firstButtonAction, string secondButtonText = null, Action secondButtonAction = null, bool isCancelable = true);
        void ShowToast(string message, bool isLongToastLength = false);
        void ShowSnackBar(object view, string message, int lengthIndefinite, string actionText = "", Action action = null);

        void ShowCheckBoxPopup(string title, List<CheckBoxModel> items, Action actionSave, Action actionCancel);
        void ShowRadioGroupPopup(string title, List<RadioModel> items, Action actionSave, Action actionCancel);

        void ShowInputPopup(string title, string hint, string buttonText, Action buttonAction, InputType inputType, string inputText = "");
        /// <summary>
        /// Two-field form of ShowInputPopup; each field has its own hint, input type and initial
        /// text, with the texts defaulting to empty.
        /// </summary>
        void ShowInputPopup2(string title, string firstHint, string secondHint, string buttonText, Action buttonAction, InputType firstInputType, InputType secondInputType, string firstInputText = "", string secondInputText = "");
    }
}
