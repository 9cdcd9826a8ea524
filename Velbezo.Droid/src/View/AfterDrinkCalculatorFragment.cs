/*
 * A tab fragment inside MainActivity's tab layout that hosts the after-drink calculator view
 * model. The view model raises events that open two bottom-sheet date/time pickers. The pickers
 * are built in OnCreateView and coloured from values read in OnCreate, so OnCreate must run first.
 * A shared listener writes the chosen time back to the view model, both as a DateTime and as
 * display text. Each time the tab becomes visible it updates the toolbar and bottom navigation,
 * bumps a counter and preloads an interstitial ad. ShowAdEvent then shows that ad, or continues
 * without it.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using AndroidX.Core.Content;
using Velbezo.Core;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using CheeseBind;
using Firebase.Crashlytics;
using Google.Android.Material.Behavior;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Velbezo.Droid.View
{
    /// <summary>
    /// Two tab presentations use the same tab layout and view pager IDs. One is keyed on the host
    /// view model type, the other on the host activity type.
    /// </summary>
    [MvxTabLayoutPresentation(
        ActivityHostViewModelType = typeof(MainViewModel),
        TabLayoutResourceId = Resource.Id.TabLayout,
        ViewPagerResourceId = Resource.Id.viewpager)]
    [MvxTabLayoutPresentation(
        FragmentHostViewType = typeof(MainActivity),
        TabLayoutResourceId = Resource.Id.TabLayout,
        ViewPagerResourceId = Resource.Id.viewpager)]
    [Android.Runtime.Register(nameof(AfterDrinkCalculatorFragment))]
    public class AfterDrinkCalculatorFragment : BaseFragment<AfterDrinkCalculatorViewModel>
    {
        /// <summary>
        /// This is a direct cast, so it throws if the hosting activity is not a MainActivity.
        /// </summary>
        public MainActivity MainActivity => (MainActivity)Activity;

        protected override int FragmentId => Resource.Layout.after_drink_calculator_fragment;

        /// <summary>
        /// Resolved once in OnCreate and used only to theme the pickers. They stay zero until
        /// OnCreate runs.
        /// </summary>
        private int sharkColor, whiteColor;
        public Florent37.SingleDateAndTimePickerLib.Dialogs.SingleDateAndTimePickerDialog.Builder startDateTimePicker;
        public Florent37.SingleDateAndTimePickerLib.Dialogs.SingleDateAndTimePickerDialog.Builder endDateTimePicker;
        /// <summary>
        /// One listener type serves both pickers. The isStartTime flag decides whether the start or
        /// the end properties of the view model are written.
        /// </summary>
        private class StartDateSelectedListener : Java.Lang.Object, Florent37.SingleDateAndTimePickerLib.Dialogs.SingleDateAndTimePickerDialog.IListener
        {
            private readonly AfterDrinkCalculatorFragment _fragment;
            private readonly bool _isStartTime;

            public StartDateSelectedListener(AfterDrinkCalculatorFragment fragment, bool isStartTime = false)
            {
                _fragment = fragment;
                _isStartTime = isStartTime;
            }

            /// <summary>
            /// Both branches store the chosen time in lastDateTimeSelected, which becomes the
            /// default for the next picker that has no value yet. The text pads day and month to
            /// two digits: day 5, month 3 gives "05.03." followed by the year, " | " and the
            /// culture's short time.
            /// </summary>
            public void OnDateSelected(Java.Util.Date date)
            {
                var dateTime = date.ConvertToDateTime();
                if (_isStartTime)
                {
                    _fragment.lastDateTimeSelected = dateTime;

                    _fragment.ViewModel.StartTime = dateTime;
                    _fragment.ViewModel.StartTimeText =
                       $"{dateTime.Day:00}.{dateTime.Month:00}.{dateTime.Year} | {dateTime.ToShortTimeString()}";
                }
                else
                {
                    _fragment.lastDateTimeSelected = dateTime;

                    _fragment.ViewModel.EndTime = dateTime;
                    _fragment.ViewModel.EndTimeText =
                       $"{dateTime.Day:00}.{dateTime.Month:00}.{dateTime.Year} | {dateTime.ToShortTimeString()}";
                }
            }
        }
        /// <summary>
        /// Starts as the time the fragment was created. It is only the fallback default for a
        /// picker whose view model time is still null.
        /// </summary>
        public DateTime lastDateTimeSelected = DateTime.Now;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // All three handlers are removed again in OnDestroy, so the view model does not keep
            // calling into a destroyed fragment.
            ViewModel.SelectStartTimeEvent += SelectStartTimeEvent_Handler;
            ViewModel.SelectEndTimeEvent += SelectEndTimeEvent_Handler;
            ViewModel.ShowAdEvent += ShowAdEvent_Handler;

            sharkColor = ContextCompat.GetColor(Activity, Resource.Color.progressColor);
            whiteColor = ContextCompat.GetColor(Activity, Resource.Color.white);
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The builders are rebuilt each time the view is created. Night mode swaps the roles
            // of the two colours: shark background with white text at night, and the reverse by
            // day.
            startDateTimePicker = new Florent37.SingleDateAndTimePickerLib.Dialogs.SingleDateAndTimePickerDialog.Builder(Activity)
                .BottomSheet()
                .Curved()
                .Title(ViewModel.GetTranslation(LanguageKey.SelectStartTime))
                .BackgroundColor(SettingsService.IsNightMode ? sharkColor : whiteColor)
                .TitleTextColor(SettingsService.IsNightMode ? whiteColor : sharkColor)
                .MainColor(SettingsService.IsNightMode ? whiteColor : sharkColor)
                .Listener(new StartDateSelectedListener(this, true));

            // The listener is built with isStartTime false, so a selection here fills EndTime and
            // EndTimeText.
            endDateTimePicker = new Florent37.SingleDateAndTimePickerLib.Dialogs.SingleDateAndTimePickerDialog.Builder(Activity)
               .BottomSheet()
               .Curved()
               .Title(ViewModel.GetTranslation(LanguageKey.SelectEndTime))
               .BackgroundColor(SettingsService.IsNightMode ? sharkColor : whiteColor)
               .TitleTextColor(SettingsService.IsNightMode ? whiteColor : sharkColor)
               .MainColor(SettingsService.IsNightMode ? whiteColor : sharkColor)
               .Listener(new StartDateSelectedListener(this));

            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        public override void OnDestroy()
        {
            ViewModel.SelectStartTimeEvent -= SelectStartTimeEvent_Handler;
            ViewModel.SelectEndTimeEvent -= SelectEndTimeEvent_Handler;
            ViewModel.ShowAdEvent -= ShowAdEvent_Handler;
            base.OnDestroy();
        }

        public override bool UserVisibleHint
        {
            get => base.UserVisibleHint;
            // The view pager sets this when the tab changes. Only the true case does anything.
            set
            {
                base.UserVisibleHint = value;

                if (value == true)
                {
                    MainActivity.SetToolbar(GetTranslation(LanguageKey.AfterDrink), false);
                    MainActivity.bottomNavigation.SelectedItemId = Resource.Id.after_drink_menu_item;
                    // The prefix ++ reads the property, adds one and writes it back, then the same
                    // value is assigned again. For example, a stored 3 ends as 4.
                    SettingsService.AfterDrinkCalculatorViewAppearedCount = ++SettingsService.AfterDrinkCalculatorViewAppearedCount;
                    // The ad is loaded in advance, so it can already be available when ShowAdEvent
                    // later fires.
                    MainActivity.LoadInterstitialAd();
                }
            }
        }

        private void SelectStartTimeEvent_Handler(object sender, EventArgs e)
        {
            // The picker opens on the stored start time if there is one, otherwise on the last
            // selected time. The value is converted to UTC before ConvertToDate.
            if (ViewModel.StartTime.HasValue)
                startDateTimePicker.DefaultDate(ViewModel.StartTime.Value.ToUniversalTime().ConvertToDate());
            else
                startDateTimePicker.DefaultDate(lastDateTimeSelected.ToUniversalTime().ConvertToDate());
            startDateTimePicker.Display();
        }

        private void SelectEndTimeEvent_Handler(object sender, EventArgs e)
        {
            // Same default rule as the start picker, but using EndTime.
            if (ViewModel.EndTime.HasValue)
                endDateTimePicker.DefaultDate(ViewModel.EndTime.Value.ToUniversalTime().ConvertToDate());
            else
                endDateTimePicker.DefaultDate(lastDateTimeSelected.ToUniversalTime().ConvertToDate());
            endDateTimePicker.Display();
        }

        private void ShowAdEvent_Handler(object sender, EventArgs e)
        {
            // Both showing the ad and continuing the flow run on the UI thread.
            Activity.RunOnUiThread(() =>
            {
                try
                {
                    ViewModel.analyticsService.LogEvent(nameof(ShowAdEvent_Handler));
                    if (MainActivity.interstitialAd != null)
                    {
                        // The callback is attached before Show, so
                        // FullScreenAfterDrinkContentCallback handles what happens after the ad
                        // for this fragment.
                        MainActivity.interstitialAd.FullScreenContentCallback = new Listeners.FullScreenAfterDrinkContentCallback(this);
                        MainActivity.interstitialAd.Show(Activity);
                    }
                    else
                    {
                        // No ad is loaded, so the flow continues at once.
                        ViewModel.Continue();
                    }
                }
                catch (Exception ex)
                {
                    // Only the message is logged, and the flow goes on without the ad.
                    ViewModel.analyticsService.LogError(ex.Message);
                    ViewModel.Continue();
                }
            });
        }
    }
}
