/*
 * Screen for choosing a drink and the time it was drunk. An autocomplete field fills the view
 * model from the chosen drink, and its end icon or an "add" item opens the add-drink screen. A
 * bottom-sheet date and time picker is built once in OnCreate and shown when the view model raises
 * SelectDrinkTimeEvent; the chosen date is written back through a listener. ShowAdEvent shows an
 * interstitial ad before the view model continues, and FinishEvent closes the activity. The event
 * handlers added in OnCreate are removed in OnDestroy.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using Velbezo.Core;
using Velbezo.Core.Model;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using Velbezo.Droid.Views;
using CheeseBind;
using Florent37.SingleDateAndTimePickerLib.Dialogs;
using Google.Android.Material.DatePicker;
using Microsoft.Extensions.Logging;
using System;

namespace Velbezo.Droid.Views
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleInstance)]
    public class SelectAlcoholActivity : BaseActivity<SelectAlcoholViewModel>, View.IOnClickListener, IMenuProvider
    {
        /// <summary>
        /// Built once in OnCreate and reused each time the drink time is chosen.
        /// </summary>
        public SingleDateAndTimePickerDialog? drinkTimePicker;

        [BindView(Resource.Id.autocomplete_search)]
        AutoCompleteTextView autocompleteTextView;
        [BindView(Resource.Id.autocomplete_show)]
        Google.Android.Material.TextField.TextInputLayout textInputLayout;

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_selectalcohol);

            Cheeseknife.Bind(this);

            // Registering this activity as menu provider makes OnCreateMenu and OnMenuItemSelected
            // handle the toolbar menu.
            AddMenuProvider(this);

            SetToolbar(ViewModel.GetTranslation(LanguageKey.what_drinktitle), true);

            ViewModel.SelectDrinkTimeEvent += SelectDrinkTimeEvent_Handler;
            ViewModel.ShowAdEvent += ShowAdEvent_Handler;

            // In night mode the background uses primary_light_color and the title and main color
            // use text_primary_light; in day mode the two colors swap.
            var lightColor = ContextCompat.GetColor(this, Resource.Color.primary_light_color);
            var darkColor = ContextCompat.GetColor(this, Resource.Color.text_primary_light);
            drinkTimePicker = new SingleDateAndTimePickerDialog.Builder(this)
                .BottomSheet()
                .Curved()
                .Title(ViewModel.GetTranslation(LanguageKey.drinkdate_title))
                .BackgroundColor(SettingsService.IsNightMode ? lightColor : darkColor)
                .TitleTextColor(SettingsService.IsNightMode ? darkColor : lightColor)
                .MainColor(SettingsService.IsNightMode ? darkColor : lightColor)
                .Listener(new StartDateSelectedListener(this))
                .Build();

            // Set OnItemClickListener
            autocompleteTextView.ItemClick += SearchAutocomplete_ItemClick;
            // Button
            textInputLayout.SetEndIconOnClickListener(this);

            ViewModel.FinishEvent += FinishEvent_Handler;
        }

        /// <summary>
        /// When the picker is showing, back only dismisses it and the activity stays open.
        /// </summary>
        public override void OnBackPressed()
        {
            if (drinkTimePicker != null && drinkTimePicker.IsDisplaying)
            {
                drinkTimePicker.Dismiss();
            }
            else
            {
                base.OnBackPressed();
            }
        }

        protected override void OnDestroy()
        {
            ViewModel.SelectDrinkTimeEvent -= SelectDrinkTimeEvent_Handler;
            ViewModel.ShowAdEvent -= ShowAdEvent_Handler;

            // Remove OnItemClickListener
            autocompleteTextView.ItemClick -= SearchAutocomplete_ItemClick;

            ViewModel.FinishEvent -= FinishEvent_Handler;

            base.OnDestroy();
        }

        #region Menu
        /// <summary>
        /// Any failure while inflating or tinting is logged and the menu is left as it is.
        /// </summary>
        public void OnCreateMenu(IMenu? menu, MenuInflater? inflater)
        {
            try
            {
                inflater.Inflate(Resource.Menu.selected_alcohol_menu, menu);

                AndroidHelper.SetColorFilter(this, menu.FindItem(Resource.Id.history)?.Icon, null);
            }
            catch (Exception ex)
            {
                Log.Error(TAG, ex.Message);
            }
        }

        /// <summary>
        /// Returns true only for the history item, so any other item is left to other handlers.
        /// </summary>
        public bool OnMenuItemSelected(IMenuItem item)
        {
            Log.Debug(TAG, $"OnMenuItemSelected: {item.ItemId}");

            if (item.ItemId == Resource.Id.history)
            {
                ViewModel.ShowHistoryCommand.Execute();
                return true;
            }

            return false;
        }
        #endregion

        #region Events
        /// <summary>
        /// Only the end icon of the text input layout is registered with this listener. The command
        /// runs only if it can currently execute.
        /// </summary>
        public void OnClick(View? v)
        {
            if (ViewModel.ShowAddAlcoholCommand.CanExecute())
            {
                ViewModel.ShowAddAlcoholCommand.Execute();
            }
        }

        private void SearchAutocomplete_ItemClick(object? sender, AdapterView.ItemClickEventArgs e)
        {
            // The adapter item at the clicked position is turned into an AlcoholModel.
            var drink = ObjectTypeHelper.Cast<AlcoholModel>(autocompleteTextView.Adapter.GetItem(e.Position));

            //remove selected drink from adapter
            autocompleteTextView.Text = string.Empty;

            // A normal drink fills the view model's fields, and the add-button entry opens the
            // add-drink screen instead.
            if (!drink.IsAddButton)
            {
                // The Id of the drink selected before is saved, and the new selection is given
                // that Id afterwards.
                var id = ViewModel.SelectedAlcohol?.Id;
                ViewModel.SelectedAlcohol = drink;
                ViewModel.SelectedAlcohol.SetAlcoholAmount();
                ViewModel.AmountText = drink.AmountText;
                ViewModel.ContentText = drink.ContentText;
                ViewModel.Name = drink.Name;
                ViewModel.IsAlcoholSelected = true;

                if (id != null)
                {
                    ViewModel.SelectedAlcohol.Id = (Guid)id;
                }
            }
            else
            {
                ViewModel.ShowAddAlcoholCommand.Execute();
            }

            //close virtual keyboard
            HideSoftKeyboard();
        }

        private void SelectDrinkTimeEvent_Handler(object? sender, EventArgs e)
        {
            // The picker opens on the current drink time, converted to UTC before it becomes a
            // Java date.
            drinkTimePicker.SetDefaultDate(ViewModel.DrinkTime.ToUniversalTime().ConvertToDate());
            drinkTimePicker.Display();
        }

        private void ShowAdEvent_Handler(object? sender, EventArgs e)
        {
            RunOnUiThread(() =>
            {
                try
                {
                    ViewModel.logger.LogTrace(nameof(ShowAdEvent_Handler));

                    // Show ad and execute continue after ad
                    if (!MainApplication.InterstitialAdManager.ShowAdIfAvailable(new Listeners.FullScreenContentCallback(ViewModel.ContinueCommand)))
                    {
                        ViewModel.ContinueCommand.Execute();
                    }
                }
                catch (Exception ex)
                {
                    // Any error is logged, and in that case ContinueCommand may never run.
                    ViewModel.logger.LogError(ex, "");
                }
            });
        }

        /// <summary>
        /// Finish is posted to the UI thread, so the event may be raised from any thread.
        /// </summary>
        private void FinishEvent_Handler(object? sender, EventArgs e)
        {
            RunOnUiThread(() =>
            {
                Finish();
            });
        }
        #endregion

        #region Listeners

        /// <summary>
        /// Gets the date picked in the dialog and writes it, with its display text, to the
        /// activity's view model.
        /// </summary>
        class StartDateSelectedListener : Java.Lang.Object, SingleDateAndTimePickerDialog.IListener
        {
            private readonly SelectAlcoholActivity _fragment;

            public StartDateSelectedListener(SelectAlcoholActivity fragment)
            {
                this._fragment = fragment;
            }

            public void OnDateSelected(Java.Util.Date? date)
            {
                // DrinkTime is set first, and the display text is then built from the same value.
                var dt = date.ConvertToDateTime();

                _fragment.ViewModel.DrinkTime = dt;
                _fragment.ViewModel.DrinkTimeText = _fragment.ViewModel.GetDateString(dt);
            }
        }
        #endregion
    }
}
