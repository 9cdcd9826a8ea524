/*
 * Edits one drink entry (its alcohol, strength, amount and drink time) and hands the result to
 * other screens through the messenger instead of returning it. Prepare loads an existing entry and
 * switches to edit mode. ViewCreated then loads the name suggestions, sets the time text and
 * subscribes to the message that brings back a newly added alcohol; ViewDestroy removes that
 * subscription. The content and amount popups write into SelectedAlcohol, and SaveCommand checks
 * the entry, fills its type, icon and date, publishes it and closes the screen.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velbezo.Data.Entity;
using Velbezo.Data.Enums;
using Velbezo.Data.Repository;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System.Linq;
using Velbezo.Core.Model;
using MvvmCross;

namespace Velbezo.Core.ViewModel
{
    public class SelectAlcoholViewModel : BaseViewModel, IMvxViewModel<AlcoholModel>
    {
        #region Fields
        private readonly IAlcoholRepository _alcoholRepository;
        /// <summary>
        /// Last result of the repository load; AutoCompleteList is rebuilt from it.
        /// </summary>
        private List<AlcoholEntity> allAlcohols;
        /// <summary>
        /// Picks edit or add behaviour in ViewCreated and SaveCommand. Prepare is the only place in
        /// this class that assigns it, and it sets Edit.
        /// </summary>
        private MessageAction action;
        /// <summary>
        /// Kept so that ViewDestroy can undo the strong subscription made in ViewCreated.
        /// </summary>
        private MvxSubscriptionToken refreshAlcoholMessageToken;
        #endregion Fields

        public SelectAlcoholViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService, IAlcoholRepository alcoholRepository) : base(logProvider, navigationService)
        {
            _alcoholRepository = alcoholRepository;
        }

        #region Properties
        /// <summary>
        /// Raised by SelectDrinkTimeCommand. Raising it changes neither DrinkTime nor DrinkTimeText
        /// in this class.
        /// </summary>
        public EventHandler SelectDrinkTimeEvent { get; set; }
        public AlcoholModel SelectedAlcohol { get; set; }
        /// <summary>
        /// SaveCommand copies this into the entry's Date and DateText.
        /// </summary>
        public DateTime DrinkTime { get; set; }
        #endregion Properties

        /// <summary>
        /// Keeps the caller's instance rather than a copy, so the popups later write straight into
        /// the caller's model. An empty name leaves IsAlcoholSelected false.
        /// </summary>
        public void Prepare(AlcoholModel parameter)
        {
            SelectedAlcohol = parameter;
            AmountText = SelectedAlcohol.AmountText;
            ContentText = SelectedAlcohol.ContentText;
            Name = SelectedAlcohol.Name;
            DrinkTime = parameter.Date;
            action = MessageAction.Edit;
            IsDeleteButtonVisible = true;
            IsAlcoholSelected = !string.IsNullOrEmpty(Name);
        }

        public override void ViewCreated()
        {
            base.ViewCreated();
            // Started without awaiting, so ViewCreated carries on before AutoCompleteList is
            // filled.
            RefreshAlcohols();
            // Skipped after Prepare, which sets Edit. In the other case the time defaults to now
            // and the entry to an unnamed beer.
            if (action == MessageAction.Add)
            {
                var dateTime = DateTime.Now;
                // Rounds the time down to a five-minute mark: 14:37:42 gives 37 / 5 * 5 = 35, so
                // 14:35:00. When the minute is already a multiple of five, the seconds stay as
                // they are.
                if (dateTime.Minute % 5 != 0)
                {
                    var minutes = (dateTime.Minute / 5) * 5;
                    dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day,
                        dateTime.Hour, minutes, 0);
                }
                DrinkTime = dateTime;
                // Runs after DrinkTime is set and keeps the Id of any entry that was already
                // selected.
                SetDefaultAlcoholData();
            }

            DrinkTimeText = GetDateString(DrinkTime);

            // Handles the result of the add-alcohol screen opened by ShowAddAlcoholCommand. Only
            // Add messages that carry an alcohol are used. They replace SelectedAlcohol with a
            // model built from the message alone, and the suggestions are reloaded so the new
            // alcohol appears in them.
            refreshAlcoholMessageToken = messenger.Subscribe<RefreshManageAlcoholMessage>(message => 
            {
                if (message.MessageAction == MessageAction.Add && message.Alcohol != null)
                {
                    SelectedAlcohol = new AlcoholModel(message.Alcohol);
                    SelectedAlcohol.SetAlcoholAmount();

                    AmountText = SelectedAlcohol.AmountText;
                    ContentText = SelectedAlcohol.ContentText;
                    Name = SelectedAlcohol.Name;
                    IsAlcoholSelected = true;
                    RefreshAlcohols();
                }
            }, MvxReference.Strong);

        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            // Without this, the strong subscription keeps the handler, and with it this view
            // model, alive after the screen closes.
            messenger.Unsubscribe<RefreshManageAlcoholMessage>(refreshAlcoholMessageToken);
            base.ViewDestroy(viewFinishing);
        }

        /// <summary>
        /// A time on today's date shows only the culture's short time. Any other day adds a
        /// zero-padded day and month, so day 5 of month 3 gives "05.03.", then the year and the
        /// time.
        /// </summary>
        public string GetDateString(DateTime date)
        {
            return date.Year == DateTime.Now.Year
                                && date.Month == DateTime.Now.Month
                                && date.Day == DateTime.Now.Day
                ? date.ToShortTimeString()
                : $"{date.Day:00}.{date.Month:00}.{date.Year} {date.ToShortTimeString()}";
        }

        #region Methods
        /// <summary>
        /// Assigns a new list instead of clearing the old one, so SetProperty raises a change for
        /// Items.
        /// </summary>
        private void SetSuggestionsEmpty()
        {
            Items = new List<AlcoholModel>();
        }

        /// <summary>
        /// Resets the entry to an unnamed beer model and carries over only the previous Id, if
        /// there was one. Because the name is empty, SaveCommand later picks the type from the
        /// content.
        /// </summary>
        private void SetDefaultAlcoholData()
        {
            var alcoholId = SelectedAlcohol?.Id;
            SelectedAlcohol = new AlcoholModel(new AlcoholEntity(string.Empty, "ic_beer", AlcoholType.Beer), isAddButton: false);
            if (alcoholId.HasValue)
            {
                SelectedAlcohol.Id = alcoholId.Value;
            }
            IsAlcoholSelected = false;
        }
        #endregion Methods

        #region Commands

        private IMvxAsyncCommand _showAddAlcoholCommand;
        public IMvxAsyncCommand ShowAddAlcoholCommand
        {
            get
            {
                // ProcessIsBusy with 50 guards against repeated taps while navigation runs; every
                // command on this screen uses the same pattern.
                return _showAddAlcoholCommand ??= new MvxAsyncCommand(async () =>
                {
                    await ProcessIsBusy(async () =>
                    {
                        // Passing null opens the add form empty. Its result comes back through
                        // RefreshManageAlcoholMessage rather than through this call.
                        await NavigationService.Navigate<AddOrUpdateAlcoholViewModel, CustomAlcoholModel>(null);
                    }, 50);
                });
            }
        }

        private IMvxAsyncCommand _setContentCommand;
        public IMvxAsyncCommand SetContentCommand
        {
            get
            {
                return _setContentCommand ??= new MvxAsyncCommand(async () =>
                {
                    await ProcessIsBusy(() =>
                {
                    // The popup is prefilled with the current content to one decimal, or left
                    // empty when the content is zero or there is no entry.
                    popupService.ShowInputPopup(GetTranslation(LanguageKey.AlcoholContent), GetTranslation(LanguageKey.InputTheAlcoholContent), GetTranslation(LanguageKey.Save), () =>
                    {
                        // The text is parsed with the invariant culture and AllowDecimalPoint. A
                        // failed parse leaves newValue at 0, which is stored here and refused
                        // later by SaveCommand.
                        double.TryParse(popupService.InputText_1.Trim().ToDoubleString(), System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out double newValue);
                        // Above 100, the callback returns without changing the entry or clearing
                        // InputText_1.
                        if (newValue > 100)
                        {
                            ShowToast(GetTranslation(LanguageKey.TheMaximumAlcoholContentIs) + " 100%", false);
                            return;
                        }

                        SelectedAlcohol.AlcoholContent = newValue;
                        // Commas become dots, so 4.5 formatted by a comma culture as "4,5 %" is
                        // shown as "4.5 %".
                        ContentText = SelectedAlcohol.ContentText = ($"{newValue} %").Replace(",", ".");
                        popupService.InputText_1 = string.Empty;
                    }, InputType.Decimal, SelectedAlcohol != null && SelectedAlcohol.AlcoholContent > 0 ?
                            SelectedAlcohol.AlcoholContent.ToString("0.0").ToDoubleString() : string.Empty);
                }, 50);
                });
            }
        }

        private IMvxAsyncCommand _setAmountCommand;
        public IMvxAsyncCommand SetAmountCommand
        {
            get
            {
                return _setAmountCommand ??= new MvxAsyncCommand(async () =>
                {
                    await ProcessIsBusy(() =>
                {
                    // Label used in the popup title and in AmountText; both imperial units show
                    // oz.
                    var unit = SettingsService.AlcoholUnit == AlcoholUnit.Metric ? "ml" : SettingsService.AlcoholUnit == AlcoholUnit.Centiliter ? "cl" : "oz";
                    popupService.ShowInputPopup(GetTranslation(LanguageKey.TheAmountOfAlcohol2) + " (" + unit + ")", GetTranslation(LanguageKey.InputTheAmountOfAlcohol), GetTranslation(LanguageKey.Save), () =>
                    {
                        double.TryParse(popupService.InputText_1.Trim().ToDoubleString(), System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out double newValue);

                        // Each branch caps the input for its unit (34 oz, 100 cl, 1000 ml), stores
                        // it in that unit's field and derives the other fields through
                        // millilitres. For example, 50 cl is stored as AmountInCl 50, AmountInMl
                        // comes from ConvertClToMl(50), and both ounce values come from that ml
                        // value.
                        if (SettingsService.AlcoholUnit == AlcoholUnit.ImperialUk)
                        {
                            if (newValue > 34)
                            {
                                ShowToast(GetTranslation(LanguageKey.TheMaximumAmountOfOneDrinkIs) + " 34 oz", false);
                                return;
                            }

                            SelectedAlcohol.AmountInOzUk = newValue;
                            var amountInMl = Common.ConvertOzUkToMl(newValue);
                            SelectedAlcohol.AmountInMl = amountInMl;
                            SelectedAlcohol.AmountInCl = Common.ConvertMlToCl(amountInMl);
                            SelectedAlcohol.AmountInOzUs = Common.ConvertMlToOzUs(amountInMl);
                        }
                        else if (SettingsService.AlcoholUnit == AlcoholUnit.ImperialUs)
                        {
                            if (newValue > 34)
                            {
                                ShowToast(GetTranslation(LanguageKey.TheMaximumAmountOfOneDrinkIs) + " 34 oz", false);
                                return;
                            }

                            SelectedAlcohol.AmountInOzUs = newValue;
                            var amountInMl = Common.ConvertOzUsToMl(newValue);
                            SelectedAlcohol.AmountInMl = amountInMl;
                            SelectedAlcohol.AmountInCl = Common.ConvertMlToCl(amountInMl);
                            SelectedAlcohol.AmountInOzUk = Common.ConvertMlToOzUk(amountInMl);
                        }
                        else if (SettingsService.AlcoholUnit == AlcoholUnit.Centiliter)
                        {
                            if (newValue > 100)
                            {
                                ShowToast(GetTranslation(LanguageKey.TheMaximumAmountOfOneDrinkIs) + " 100 cl", false);
                                return;
                            }

                            SelectedAlcohol.AmountInCl = newValue;
                            var amountInMl = Common.ConvertClToMl(newValue);
                            SelectedAlcohol.AmountInMl = amountInMl;
                            SelectedAlcohol.AmountInOzUs = Common.ConvertMlToOzUs(amountInMl);
                            SelectedAlcohol.AmountInOzUk = Common.ConvertMlToOzUk(amountInMl);
                        }
                        else
                        {
                            if (newValue > 1000)
                            {
                                ShowToast(GetTranslation(LanguageKey.TheMaximumAmountOfOneDrinkIs) + " 1000 ml", false);
                                return;
                            }

                            SelectedAlcohol.AmountInMl = newValue;
                            SelectedAlcohol.AmountInCl = Common.ConvertMlToCl(newValue);
                            SelectedAlcohol.AmountInOzUk = Common.ConvertMlToOzUk(newValue);
                            SelectedAlcohol.AmountInOzUs = Common.ConvertMlToOzUs(newValue);
                        }

                        // AmountText keeps the number as typed in the chosen unit, with commas
                        // turned into dots, so 330 in Metric gives "330 ml".
                        AmountText = SelectedAlcohol.AmountText = ($"{newValue} {unit}").Replace(",", ".");
                        popupService.InputText_1 = string.Empty;
                    }, InputType.Number, SelectedAlcohol != null && SelectedAlcohol.AmountInMl > 0 ?
                            SettingsService.AlcoholUnit == AlcoholUnit.ImperialUs ?
                            SelectedAlcohol.AmountInOzUs.ToString()
                            : SettingsService.AlcoholUnit == AlcoholUnit.ImperialUk ?
                            SelectedAlcohol.AmountInOzUk.ToString()
                            : SettingsService.AlcoholUnit == AlcoholUnit.Centiliter ?
                            SelectedAlcohol.AmountInCl.ToString()
                            : SelectedAlcohol.AmountInMl.ToString("0.0").ToDoubleString()
                            : string.Empty);
                }, 50);
                });
            }
        }

        private IMvxAsyncCommand _saveCommand;
        public IMvxAsyncCommand SaveCommand
        {
            get
            {
                return _saveCommand ??= new MvxAsyncCommand(async () =>
                {
                    await ProcessIsBusy(async () =>
                    {
                        // The checks stop at the first toast, content first and then amount, so
                        // either value left at 0 keeps the screen open.
                        if (SelectedAlcohol.AlcoholContent == 0)
                        {
                            ShowToast(GetTranslation(LanguageKey.InputTheAlcoholContent2), false);
                            return;
                        }

                        if (SelectedAlcohol.AmountInMl == 0)
                        {
                            ShowToast(GetTranslation(LanguageKey.InputTheAmountOfAlcohol), false);
                            return;
                        }

                        // Only an unnamed entry gets its type and icon from the content: below 10
                        // is beer, 10 up to under 28 is wine, and 28 or more is strong alcohol, so
                        // 12 gives wine. A named entry keeps the type it came with.
                        if (string.IsNullOrEmpty(SelectedAlcohol.Name))
                        {
                            if (SelectedAlcohol.AlcoholContent < 10)
                            {
                                SelectedAlcohol.Icon = "ic_beer";
                                SelectedAlcohol.AlcoholType = AlcoholType.Beer;
                            }
                            else if (SelectedAlcohol.AlcoholContent >= 10 && SelectedAlcohol.AlcoholContent < 28)
                            {
                                SelectedAlcohol.Icon = "ic_wine";
                                SelectedAlcohol.AlcoholType = AlcoholType.Wine;
                            }
                            else if (SelectedAlcohol.AlcoholContent >= 28)
                            {
                                SelectedAlcohol.Icon = "ic_strong_alcohols";
                                SelectedAlcohol.AlcoholType = AlcoholType.StrongAlcohol;
                            }
                        }

                        // DateText is worked out at save time, so an entry saved for today shows
                        // only its time.
                        SelectedAlcohol.Date = DrinkTime;
                        SelectedAlcohol.DateText = GetDateString(DrinkTime);

                        // In edit mode the changed model goes to SelectedAlcoholsViewModel, which
                        // matches its row by Id. Any other action goes out as a CalculateMessage
                        // that carries that action.
                        if (action == MessageAction.Edit)
                        {
                            messenger.Publish(new UpdateSelectedAlcoholMessage(this, SelectedAlcohol));
                        }
                        else
                        {
                            messenger.Publish(new CalculateMessage(this, SelectedAlcohol, action));
                        }

                        // The screen closes after publishing, whether or not any screen has
                        // subscribed.
                        await NavigationService.Close(this);
                    }, 50);
                });
            }
        }

        private IMvxAsyncCommand _selectDrinkTimeCommand;
        public IMvxAsyncCommand SelectDrinkTimeCommand
        {
            get
            {
                return _selectDrinkTimeCommand ??= new MvxAsyncCommand(async () =>
                {
                    await ProcessIsBusy(() =>
                    {
                        // With no handler attached, the command does nothing.
                        SelectDrinkTimeEvent?.Invoke(this, EventArgs.Empty);
                    }, 50);
                });
            }
        }

        private IMvxAsyncCommand _deleteCommand;
        public IMvxAsyncCommand DeleteCommand
        {
            get
            {
                return _deleteCommand ??= new MvxAsyncCommand(async () =>
                {
                    await ProcessIsBusy(async () =>
                    {
                        // SelectedAlcoholsViewModel handles the message by removing the row with
                        // this Id. Nothing is deleted from a repository here.
                        messenger.Publish(new DeleteItemMessage(this, SelectedAlcohol.Id));
                        await NavigationService.Close(this);
                    }, 50);
                });
            }
        }

        #endregion Commands

        #region Data Management
        /// <summary>
        /// Replaces AutoCompleteList with a new collection holding one model per repository entry;
        /// the filter in CurrentTextHint reads it.
        /// </summary>
        private async Task RefreshAlcohols()
        {
            allAlcohols = await _alcoholRepository.GetAll(false);
            AutoCompleteList = new MvxObservableCollection<AlcoholModel>(allAlcohols.Select(x => new AlcoholModel(x)));
        }
        #endregion Data Management

        #region Getters/Setters

        MvxObservableCollection<AlcoholModel> _autoCompleteList;
        public MvxObservableCollection<AlcoholModel> AutoCompleteList { get { return _autoCompleteList; } set { SetProperty(ref _autoCompleteList, value); } }

        List<AlcoholModel> _items;
        /// <summary>
        /// Never returns null: the first read creates an empty list without raising a change.
        /// </summary>
        public List<AlcoholModel> Items { get { return _items ??= new List<AlcoholModel>(); } set { SetProperty(ref _items, value); } }

        string _currentTextHint;
        /// <summary>
        /// Empty text stores null and clears the suggestions. Text that is two characters or fewer
        /// after trimming, such as "ab ", only clears them. From three characters on, a background
        /// task waits 250 ms and then filters. The field is set directly, so no change is raised
        /// for CurrentTextHint itself.
        /// </summary>
        public string CurrentTextHint
        {
            get { return _currentTextHint; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _currentTextHint = null;
                    SetSuggestionsEmpty();
                    return;
                }

                _currentTextHint = value;
                if (_currentTextHint.Trim().Length <= 2)
                {
                    SetSuggestionsEmpty();
                    return;
                }

                _ = Task.Run(async () =>
                  {
                      await Task.Delay(250);
                      // The suggestions are loaded here when ViewCreated's load has not finished.
                      if (AutoCompleteList == null) await RefreshAlcohols();
                      // Reads _currentTextHint after the delay, so fast typing filters by the
                      // latest text. Each keystroke still starts its own run, so runs may finish
                      // out of order; each assigns a whole list of its own.
                      var filteredItems = AutoCompleteList.Where(i => i.Name.RemoveSpecialChars().Contains(_currentTextHint.RemoveSpecialChars()));
                      // The result always ends with an add-new entry, and when nothing matches
                      // that entry is the only item.
                      if (filteredItems.Count() > 0)
                      {
                          Items = filteredItems.Append(new AlcoholModel(new AlcoholEntity(GetTranslation(LanguageKey.AddNewAlcohol), "ic_add", AlcoholType.Beer), true)).ToList();
                      }
                      else
                      {
                          Items = new List<AlcoholModel>() { new AlcoholModel(new AlcoholEntity(GetTranslation(LanguageKey.AddNewAlcohol), "ic_add", AlcoholType.Beer), true) };
                      }
                  });
            }
        }

        string _drinkTimeText;
        public string DrinkTimeText { get { return _drinkTimeText; } set { SetProperty(ref _drinkTimeText, value); } }

        string _amountText;
        public string AmountText { get { return _amountText; } set { SetProperty(ref _amountText, value); } }

        string _contentText;
        public string ContentText { get { return _contentText; } set { SetProperty(ref _contentText, value); } }

        string _name;
        public string Name { get { return _name; } set { SetProperty(ref _name, value); } }

        bool _isAlcoholSelected;
        /// <summary>
        /// Set by Prepare, by the added-alcohol message and by SetDefaultAlcoholData.
        /// </summary>
        public bool IsAlcoholSelected { get { return _isAlcoholSelected; } set { SetProperty(ref _isAlcoholSelected, value); } }

        bool _isDeleteButtonVisible;
        /// <summary>
        /// Only Prepare sets it, so the delete button shows only when an entry is being edited.
        /// </summary>
        public bool IsDeleteButtonVisible { get { return _isDeleteButtonVisible; } set { SetProperty(ref _isDeleteButtonVisible, value); } }
        #endregion Getters/Setters
    }
}
