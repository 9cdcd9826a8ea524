/*
 * Fragment for the after-drink calculator that lets the user pick a drinking start time in a
 * bottom-sheet date-time picker. OnCreate subscribes to SelectStartTimeEvent and resolves the two
 * theme colors. OnCreateView then builds the picker with those colors, so OnCreate must run first.
 * When the event fires, the picker is preset to the view model's StartTime, or to the last chosen
 * time, and shown. The nested listener writes the picked value back to both the fragment and the
 * view model.
 */
using Android.Runtime;
using Velbezo.Core;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using CheeseBind;
using Florent37.SingleDateAndTimePickerLib.Dialogs;
using Google.Android.Material.TextField;
using Java.Lang;
using Java.Util;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System;
using AndroidX.Core.Content;

namespace Velbezo.Droid.Views
{
    [Register("AfterDrinkCalculatorFragment")]
    public class AfterDrinkCalculatorFragment : BaseFragment<AfterDrinkCalculatorViewModel>
    {
        /// <summary>
        /// Color ints resolved once in OnCreate. Night mode decides which one is the background and
        /// which the text.
        /// </summary>
        int sharkColor;
        int whiteColor;

        /// <summary>
        /// Default for the picker when the view model has no StartTime. It is updated on every
        /// selection, so reopening the picker starts at the previous choice.
        /// </summary>
        public DateTime lastDateTimeSelected = DateTime.Now;

        #region GUI
        #endregion

        #region Lifecycle
        protected override int FragmentId => Resource.Layout.FragmentAfterDrinkCalculator;

        /// <summary>
        /// Rebuilt on each OnCreateView, so the event handler uses a builder tied to the current
        /// Activity.
        /// </summary>
        public SingleDateAndTimePickerDialog.Builder startDateTimePicker;

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.SelectStartTimeEvent += SelectStartTimeEvent_Handler;

            sharkColor = ContextCompat.GetColor(Activity, Resource.Color.shark);
            whiteColor = ContextCompat.GetColor(Activity, Resource.Color.white);
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // In night mode the sheet is dark with white title and main color; otherwise it is
            // white with dark text.
            startDateTimePicker = new SingleDateAndTimePickerDialog.Builder(Activity)
                                                              .BottomSheet()
                                                              .Curved()
                                                              .Title(ViewModel.GetTranslation(LanguageKey.Calculator_StartTime_PopUp_Title))
                                                              .BackgroundColor(SettingsService.IsNightMode ? sharkColor : whiteColor)
                                                              .TitleTextColor(SettingsService.IsNightMode ? whiteColor : sharkColor)
                                                              .MainColor(SettingsService.IsNightMode ? whiteColor : sharkColor)
                                                              .Listener(new StartDateSelectedListener(this));

            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        public override void OnDestroy()
        {
            ViewModel.SelectStartTimeEvent -= SelectStartTimeEvent_Handler;

            base.OnDestroy();
        }
        #endregion

        #region Events
        private void SelectStartTimeEvent_Handler(object sender, EventArgs e)
        {
            if (ViewModel.StartTime != null)
            {
                // The time is converted to UTC before AndroidHelper.ConvertToDate turns it into a
                // Java Date for the picker.
                startDateTimePicker.DefaultDate(AndroidHelper.ConvertToDate(ViewModel.StartTime.Value.ToUniversalTime()));
            }
            else
            {
                startDateTimePicker.DefaultDate(AndroidHelper.ConvertToDate(lastDateTimeSelected.ToUniversalTime()));
            }
            startDateTimePicker.Display();
        }
        #endregion

        #region Methods
        private class StartDateSelectedListener : Java.Lang.Object, SingleDateAndTimePickerDialog.IListener
        {
            private readonly AfterDrinkCalculatorFragment _fragment;

            public StartDateSelectedListener(AfterDrinkCalculatorFragment fragment)
            {
                _fragment = fragment;
            }

            public void OnDateSelected(Date date)
            {
                var selectedDateTime = AndroidHelper.ConvertToDateTime(date);
                _fragment.lastDateTimeSelected = selectedDateTime;
                _fragment.ViewModel.StartTime = selectedDateTime;
                // Day and month are zero-padded (5 becomes 05), the year is written in full, and
                // the time uses the current culture's short time format after a " | " separator.
                _fragment.ViewModel.StartTimeText = $"{selectedDateTime.Day:00}.{selectedDateTime.Month:00}.{selectedDateTime.Year} | {selectedDateTime.ToShortTimeString()}";
            }
        }
        #endregion
    }
}
