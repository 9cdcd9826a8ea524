/*
 * Collects a drinking start time, end time and stomach condition for the after-drink calculator,
 * then passes them as JSON to the alcohol selection screen. Start and end times are requested from
 * the view through SelectStartTimeEvent and SelectEndTimeEvent. The stomach condition is chosen in
 * a radio popup; the confirmed value is kept in selectedStomachCondition and mirrored as
 * translated text. ContinueCommand marks the pending step in selectedProcess and then either
 * raises the interstitial ad event or runs Continue directly. Continue validates the times and
 * navigates only while that marker is set.
 */
using Velbezo.Core.Model;
using Velbezo.Data.Enums;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velbezo.Core.ViewModel
{
    public class AfterDrinkCalculatorViewModel : BaseInterstitialAdViewModel
    {
        /// <summary>
        /// Holds the three stomach options; stomachConditionsRadioModels refers to this same list,
        /// so IsSelected changes made through the popup show up here too.
        /// </summary>
        readonly List<RadioModel> _defaultStomachConditionsRadioModels;
        List<RadioModel> stomachConditionsRadioModels;
        Stomach selectedStomachCondition;

        public AfterDrinkCalculatorViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {
            // The radio values are the Stomach values, cast straight back when the popup is
            // confirmed. HalfFull is preselected to agree with the initial
            // selectedStomachCondition.
            _defaultStomachConditionsRadioModels = new List<RadioModel>
            {
                new RadioModel(GetTranslation(LanguageKey.Empty),(int)Stomach.Empty,false),
                new RadioModel(GetTranslation(LanguageKey.HalfFull),(int)Stomach.HalfFull,true),
                new RadioModel(GetTranslation(LanguageKey.Full),(int)Stomach.Full,false)
            };

            // Assigns the reference, not a copy, so both fields point to one list.
            stomachConditionsRadioModels = _defaultStomachConditionsRadioModels;

            selectedStomachCondition = Stomach.HalfFull;

            SelectedStomachConditionText = GetStomachConditionText();
        }

        public async Task Continue()
        {
            await ProcessIsBusy(async () =>
            {
                // selectedProcess is set by ContinueCommand; any other value skips straight to
                // clearing it.
                if (selectedProcess == "SelectAlcohol")
                {
                    // Each time needs both its display text and its DateTime value. A missing one
                    // returns early, which also skips the clearing below and leaves
                    // selectedProcess set.
                    if (string.IsNullOrEmpty(StartTimeText) || !StartTime.HasValue || string.IsNullOrEmpty(EndTimeText) || !EndTime.HasValue)
                    {
                        ShowToast(LanguageKey.FillInAllFields);
                        return;
                    }

                    // The end time must be strictly before the current local time, so an end equal
                    // to now is rejected.
                    if (DateTime.Compare(EndTime.Value, DateTime.Now) >= 0)
                    {
                        ShowToast(LanguageKey.IncorrectDataEntered);
                        return;
                    }

                    // Start must be strictly earlier than end. For example, 20:00 to 23:00 passes
                    // when now is 23:30, while 23:00 to 23:00 fails.
                    if (DateTime.Compare(StartTime.Value, EndTime.Value) >= 0)
                    {
                        ShowToast(LanguageKey.StartTimeMustBeOlderThanEndTime);
                        return;
                    }

                    // The JSON keys are the member names as written, including the lowercase
                    // selectedStomachCondition, and whatever reads this string has to use those
                    // names.
                    await NavigationService.Navigate<SelectAlcoholsViewModel, string>(JsonConvert.SerializeObject(new { StartTime, EndTime, selectedStomachCondition }));
                }
                // This line runs only after navigation or when no step was pending, so each
                // successful continue consumes the marker.
                selectedProcess = string.Empty;
            });
        }

        /// <summary>
        /// Returns true when the ad event was raised, in which case ContinueCommand skips Continue
        /// and selectedProcess stays SelectAlcohol. It requires the screen to have appeared more
        /// than twice (a count of 3 qualifies) and the last interstitial to be at least 2 minutes
        /// old in UTC.
        /// </summary>
        protected bool TryShowAd()
        {
            if (SettingsService.AfterDrinkCalculatorViewAppearedCount > 2)
            {
                // 1 kez reklam gösterildikten sonra tüm uygulamada 2 dakika da bir reklam gösterilsinki kullanıcı da bıkmasın
                if (DateTime.Compare(SettingsService.LastInterstitialDisplayDate.AddMinutes(2), DateTime.UtcNow) <= 0)
                {
                    ShowAdEvent?.Invoke(null, EventArgs.Empty);
                    return true;
                }
            }
            return false;
        }

        string GetStomachConditionText()
        {
            // Any value other than Empty or HalfFull shows the full-stomach text.
            return GetTranslation(selectedStomachCondition == Stomach.Empty ? LanguageKey.Empty : selectedStomachCondition == Stomach.HalfFull ? LanguageKey.HalfFull : LanguageKey.Full);
        }

        #region [ EVENTHANDLERS ]
        public EventHandler SelectStartTimeEvent { get; set; }
        public EventHandler SelectEndTimeEvent { get; set; }

        #endregion

        #region [ COMMANDS ]
        IMvxAsyncCommand _selectStartTimeCommand;
        /// <summary>
        /// Created on first access and cached in the backing field, so every later access returns
        /// the same command instance.
        /// </summary>
        public IMvxAsyncCommand SelectStartTimeCommand => _selectStartTimeCommand ?? (_selectStartTimeCommand = new MvxAsyncCommand(async () =>
        {
            await ProcessIsBusy(() =>
            {
                SelectStartTimeEvent?.Invoke(null, EventArgs.Empty);
            });
        }));

        IMvxAsyncCommand _selectEndTimeCommand;
        public IMvxAsyncCommand SelectEndTimeCommand => _selectEndTimeCommand ?? (_selectEndTimeCommand = new MvxAsyncCommand(async () =>
        {
            await ProcessIsBusy(() =>
            {
                SelectEndTimeEvent?.Invoke(null, EventArgs.Empty);
            });
        }));

        IMvxAsyncCommand _selectStomachConditionCommand;
        public IMvxAsyncCommand SelectStomachConditionCommand => _selectStomachConditionCommand ?? (_selectStomachConditionCommand = new MvxAsyncCommand(async () =>
        {
            await ProcessIsBusy(() =>
            {
                // The popup edits IsSelected on the shared list. The first callback turns the
                // first selected option's value back into a Stomach and refreshes the text. The
                // second resets every option so only the one matching the kept selection is
                // checked, which drops unconfirmed taps.
                popupService.ShowRadioGroupPopup(GetTranslation(LanguageKey.StomachCondition), stomachConditionsRadioModels,
                           () =>
                           {
                               selectedStomachCondition = (Stomach)stomachConditionsRadioModels.FirstOrDefault(x => x.IsSelected).Value;
                               SelectedStomachConditionText = GetStomachConditionText();
                           },
                           () => { stomachConditionsRadioModels.ForEach(x => x.IsSelected = x.Value == (int)selectedStomachCondition); });
            });
        }));

        IMvxAsyncCommand _continueCommand;
        public IMvxAsyncCommand ContinueCommand => _continueCommand ?? (_continueCommand = new MvxAsyncCommand(async () =>
        {
            selectedProcess = "SelectAlcohol";
            if (!TryShowAd())
                await Continue();
        }));

        #endregion

        #region [ FIELDS ]
        string _startTimeText;
        public string StartTimeText { get => _startTimeText; set => SetProperty(ref _startTimeText, value); }

        string _endTimeText;
        public string EndTimeText { get => _endTimeText; set => SetProperty(ref _endTimeText, value); }

        /// <summary>
        /// These are plain properties without change notification; Continue reads them together
        /// with the text properties.
        /// </summary>
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }

        string _selectedStomachConditionText;
        public string SelectedStomachConditionText { get => _selectedStomachConditionText; set => SetProperty(ref _selectedStomachConditionText, value); }

        #endregion
    }
}
