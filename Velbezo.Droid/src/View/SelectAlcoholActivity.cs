/*
 * Activity for choosing an alcohol and a drink time. Picking an entry from the autocomplete list
 * copies its amount, content and name into the view model. The special add-button entry, or the
 * field's end icon, opens the add-alcohol flow instead. When the view model raises
 * SelectDrinkTimeEvent, a bottom-sheet date-time picker opens at the current DrinkTime, and its
 * listener writes the chosen time and its display text back.
 */
using System;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Velbezo.Core;
using Velbezo.Core.ViewModel;
using Velbezo.Droid.Extensions;
using Velbezo.Extensions;
using CheeseBind;
using Florent37.SingleDateAndTimePickerLib.Dialogs;
using Google.Android.Material.TextField;
using Java.Lang;
using Java.Util;
using MvvmCross.Commands;

namespace Velbezo.Droid.View
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class SelectAlcoholActivity : BaseActivity<SelectAlcoholViewModel>, Android.Views.View.IOnClickListener
    {
        /// <summary>
        /// Derives from Java.Lang.Object so it can be handed to the Java picker as its listener.
        /// </summary>
        private class StartDateSelectedListener : Java.Lang.Object, SingleDateAndTimePickerDialog.IListener
        {
            private readonly SelectAlcoholActivity _activity;
            public StartDateSelectedListener(SelectAlcoholActivity activity)
            {
                _activity = activity;
            }

            public void OnDateSelected(Date p0)
            {
                var date = p0.ConvertToDateTime();
                _activity.ViewModel.DrinkTime = date;
                // DrinkTimeText is recomputed from the same converted value, so the time and its
                // text stay in step.
                _activity.ViewModel.DrinkTimeText = _activity.ViewModel.GetDateString(date);
            }
        }

        public SingleDateAndTimePickerDialog drinkTimePicker;

        [BindView(Resource.Id.search_autocomplete)]
        private AutoCompleteTextView autocompleteTextView;

        [BindView(Resource.Id.textInputLayout)]
        private TextInputLayout textInputLayout;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.select_alcohol_activity);

            toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolBar);
            Cheeseknife.Bind(this);

            SetToolbar(ViewModel.GetTranslation(Data.Enums.LanguageKey.SELECT_ALCOHOL), true);

            ViewModel.SelectDrinkTimeEvent += SelectDrinkTimeEvent_Handler;

            int nightModeColor = ContextCompat.GetColor(this, Resource.Color.light_black_color);
            int dayModeColor = ContextCompat.GetColor(this, Resource.Color.light_theme_primary_color);

            // The picker is built once here and reused. Its colours swap with the theme: in night
            // mode the background uses the dark colour while the title and accents use the light
            // one, and the reverse applies by day.
            drinkTimePicker = new SingleDateAndTimePickerDialog.Builder(this)
               .BottomSheet()
               .Curved()
               .Title(ViewModel.GetTranslation(Data.Enums.LanguageKey.SELECT_DRINK_TIME))
               .BackgroundColor(SettingsService.IsNightMode ? nightModeColor : dayModeColor)
               .TitleTextColor(SettingsService.IsNightMode ? dayModeColor : nightModeColor)
               .MainColor(SettingsService.IsNightMode ? dayModeColor : nightModeColor)
               .Listener(new StartDateSelectedListener(this))
               .Build();

            autocompleteTextView.ItemClick += SearchAutocomplete_ItemClick;
            textInputLayout.SetEndIconOnClickListener(this);
        }

        public override void OnBackPressed()
        {
            // Back first closes an open picker, and only leaves the activity when no picker is
            // showing.
            if (drinkTimePicker.IsDisplaying)
            {
                drinkTimePicker.Dismiss();
                return;
            }

            base.OnBackPressed();
        }

        protected override void OnDestroy()
        {
            ViewModel.SelectDrinkTimeEvent -= SelectDrinkTimeEvent_Handler;
            autocompleteTextView.ItemClick -= SearchAutocomplete_ItemClick;

            base.OnDestroy();
        }

        public void OnClick(Android.Views.View v)
        {
            // The text field's end icon runs the add-alcohol command only when the command can
            // execute.
            if (ViewModel.ShowAddAlcoholCommand.CanExecute())
            {
                ViewModel.ShowAddAlcoholCommand.Execute();
            }
        }

        private void SearchAutocomplete_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var alcohol = ObjectTypeHelper.Cast<Core.Model.AlcoholModel>(autocompleteTextView.Adapter.GetItem(e.Position));
            // The search text is cleared whichever entry was picked.
            autocompleteTextView.Text = string.Empty;
            if (!alcohol.IsAddButton)
            {
                var lastSelectedAlcoholId = ViewModel.SelectedAlcohol?.Id;

                ViewModel.SelectedAlcohol = alcohol;
                // SetAlcoholAmount is called before the amount and content texts are copied from
                // the model.
                ViewModel.SelectedAlcohol.SetAlcoholAmount();
                ViewModel.AmountText = alcohol.AmountText;
                ViewModel.ContentText = alcohol.ContentText;
                ViewModel.Name = alcohol.Name;
                ViewModel.IsAlcoholSelected = true;

                // The Id of the previously selected alcohol, if any, is written onto the newly
                // selected one, so replacing a selection keeps the earlier Id.
                if (lastSelectedAlcoholId.HasValue)
                {
                    ViewModel.SelectedAlcohol.Id = lastSelectedAlcoholId.Value;
                }
            }
            else
            {
                ViewModel.ShowAddAlcoholCommand.Execute();
            }

            HideSoftKeyboard();
        }

        private void SelectDrinkTimeEvent_Handler(object sender, EventArgs e)
        {
            // The picker's default is the current DrinkTime, converted to UTC and then to a Java
            // Date.
            drinkTimePicker.SetDefaultDate(ViewModel.DrinkTime.ToUniversalTime().ConvertToDate());
            drinkTimePicker.Display();
        }
    }
}
