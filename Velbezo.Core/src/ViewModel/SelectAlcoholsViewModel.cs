/*
 * Screen logic for choosing drinks and turning them into a timed per-mille curve. Prepare reads
 * the drinking window and the stomach state from a JSON parameter. ViewCreated subscribes to
 * messenger messages that delete drinks, change their count or amount, or add them to
 * SelectedAlcohols, and it starts loading the repository's drinks as autocomplete suggestions.
 * Typing into CurrentTextHint filters those suggestions into Items after a short pause.
 * CalculateAndShowResultCommand divides the grams of alcohol by GetLiquidWeight's estimate, builds
 * timestamped values and navigates to the result screen with them. ViewDestroy drops both
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velbezo.Core.Model;
using Velbezo.Data.Entity;
using Velbezo.Data.Enums;
using Velbezo.Data.Repository;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Velbezo.Core.ViewModel
{
    public class SelectAlcoholsViewModel : BaseViewModel, IMvxViewModel<string>
    {
        private readonly IAlcoholRepository _alcoholRepository;

        /// <summary>
        /// Kept so ViewDestroy can unsubscribe. Both subscriptions use strong references, so
        /// without unsubscribing the messenger would keep this view model and its handlers alive.
        /// </summary>
        private MvxSubscriptionToken alcoholMessageToken;
        private MvxSubscriptionToken refreshAlcoholMessageToken;

        public EventHandler SearchItemSelectEvent { get; set; }

        /// <summary>
        /// Last list loaded by RefreshAlcohols; it stays null until the first load finishes.
        /// </summary>
        List<AlcoholEntity> allAlcohols;

        private IMvxAsyncCommand _calculateAndShowResultCommand;
        private IMvxAsyncCommand _showAddAlcoholCommand;

        /// <summary>
        /// Reused across calculations and cleared at the start of each one.
        /// </summary>
        private readonly List<ResultValueModel> results = new List<ResultValueModel>();

        private Stomach stomachState;
        private DateTime startTime;
        /// <summary>
        /// Length of the drinking window. Prepare raises it to at least one interval.
        /// </summary>
        private TimeSpan duration;
        private Sex sex;

        private MvxObservableCollection<AfterDrinkAlcoholModel> _selectedAlcohols;
        private MvxObservableCollection<AfterDrinkAlcoholModel> _autoCompleteList;

        private List<AfterDrinkAlcoholModel> _items;
        private string _currentTextHint;

        /// <summary>
        /// Step of the result curve in minutes. It is also the minimum window length and the unit
        /// of the stomach delay.
        /// </summary>
        private static readonly int intervalMinutes = 30;

        public SelectAlcoholsViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService, IAlcoholRepository alcoholRepository) : base(logProvider, navigationService)
        {
            _alcoholRepository = alcoholRepository;
        }

        /// <summary>
        /// The parameter must be a JSON object with StartTime, EndTime and selectedStomachCondition
        /// keys; a missing key makes the indexer return null and the ToObject call throw.
        /// </summary>
        public void Prepare(string parameter)
        {
            // Sex is read once here and stored. Height and weight, by contrast, are read from
            // settings each time the calculation runs.
            sex = SettingsService.Sex;

            var items = JsonConvert.DeserializeObject<JObject>(parameter);
            startTime = items["StartTime"].ToObject<DateTime>();
            var endTime = items["EndTime"].ToObject<DateTime>();
            stomachState = items["selectedStomachCondition"].ToObject<Stomach>();

            // E.g. 20:00 to 21:10 gives 70 minutes. 20:00 to 20:10 gives 10 minutes and is raised
            // to 30 below. An end before the start gives a negative span, which is also raised to
            // 30.
            duration = TimeSpan.FromMinutes((endTime - startTime).TotalMinutes);

            if (duration.TotalMinutes < intervalMinutes)
            {
                duration = TimeSpan.FromMinutes(intervalMinutes);
            }
        }

        public override void ViewCreated()
        {
            base.ViewCreated();

            // An existing collection is kept, so drinks already chosen survive a repeated
            // ViewCreated call.
            if (SelectedAlcohols == null)
            {
                SelectedAlcohols = new MvxObservableCollection<AfterDrinkAlcoholModel>();
            }

            // Add, Sub and EditAmount act on message.Alcohol itself. AddAlcohol instead finds the
            // selected entry with the same Id and copies only the amount and its text onto it.
            alcoholMessageToken = messenger.Subscribe<AfterDrinkAlcoholMessage>((message) =>
            {
                switch (message.MessageAction)
                {
                    case MessageAction.Delete:
                        DeleteAlcohol(message.Alcohol);
                        break;
                    case MessageAction.Add:
                        message.Alcohol.Count += 1;
                        message.Alcohol.CountText = $"{message.Alcohol.Count}x";
                        break;
                    case MessageAction.Sub:
                        // The count never drops below 1 here; a drink is removed only through
                        // Delete.
                        if (message.Alcohol.Count > 1)
                        {
                            message.Alcohol.Count -= 1;
                            message.Alcohol.CountText = $"{message.Alcohol.Count}x";
                        }
                        break;
                    case MessageAction.EditAmount:
                        // Not awaited. The popup runs under ProcessIsBusy, so it is skipped while
                        // another busy action holds the flag.
                        ShowEditAmount(message.Alcohol);
                        break;
                    case MessageAction.AddAlcohol:
                        var selectedAlcohol = SelectedAlcohols.FirstOrDefault(x => x.Id == message.Alcohol.Id);
                        if (selectedAlcohol != null)
                        {
                            selectedAlcohol.AmountInMl = message.Alcohol.AmountInMl;
                            selectedAlcohol.AmountText = message.Alcohol.AmountText; 
                        }
                        break;
                }
            }, MvxReference.Strong);

            refreshAlcoholMessageToken = messenger.Subscribe<RefreshManageAlcoholMessage>((message) =>
            {
                if (message.MessageAction == MessageAction.Add)
                {
                    if (message.Alcohol != null)
                    {
                        // A newly created drink is appended with its amount set. The suggestions
                        // are then reloaded so the new drink can be found by search.
                        var alcohol = new AfterDrinkAlcoholModel(message.Alcohol);
                        alcohol.SetAlcoholAmount();
                        SelectedAlcohols.Add(alcohol);
                        RefreshAlcohols();
                    }
                }
            }, MvxReference.Strong);

            // Not awaited, so AutoCompleteList stays null until the repository call completes.
            RefreshAlcohols();
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            messenger.Unsubscribe<RefreshManageAlcoholMessage>(refreshAlcoholMessageToken);
            messenger.Unsubscribe<AfterDrinkAlcoholMessage>(alcoholMessageToken);

            base.ViewDestroy(viewFinishing);
        }

        /// <summary>
        /// The command is built on first access and cached in its backing field.
        /// </summary>
        public IMvxAsyncCommand CalculateAndShowResultCommand => _calculateAndShowResultCommand ?? (_calculateAndShowResultCommand = new MvxAsyncCommand(async () =>
        {
            await ProcessIsBusy(async () =>
            {
                try
                {
                    // Cleared before the empty check, so values from an earlier run never carry
                    // over.
                    results.Clear();

                    if (SelectedAlcohols.Count == 0)
                    {
                        ShowToast(LanguageKey.AddAtLeastOneAlcohol, false);
                        return;
                    }

                    var liquidWeight = GetLiquidWeight();
                    var gAlcohol = GetGramsOfAlcohol();
                    // The first timestamp is pushed later by the stomach enum's integer value
                    // times one interval, so the curve's start depends on the enum's numeric order.
                    var endTime = startTime.AddMinutes((int)stomachState * intervalMinutes);

                    // intervalCount can be fractional. For example, 70 minutes gives 2.33, so the
                    // loop below runs for i = 1 and 2 only.
                    var intervalCount = duration.TotalMinutes / intervalMinutes;
                    var promille = 0.0;

                    for (int i = 1; i <= intervalCount; i++)
                    {
                        // Each step adds the share of alcohol absorbed so far and subtracts the
                        // hours elapsed so far times the burn rate. Example: 40 g, divisor 49 (70
                        // kg, 180 cm, male), 120 minutes, empty stomach gives intervalCount 4; at
                        // i = 2 the value is 20 / 49 - 1 * 0.115 = 0.293, stored as 0.29.
                        promille = (gAlcohol / intervalCount * i) / liquidWeight - duration.TotalMinutes / 60 / intervalCount * i * GetStomachBurnValue(stomachState);

                        if (promille < 0.0)
                        {
                            promille = 0.0;
                        }

                        // Timestamps are added before each value, so the first point lies at
                        // startTime + (stomach value + 1) * 30 minutes.
                        endTime = endTime.AddMinutes(intervalMinutes);

                        results.Add(new ResultValueModel(endTime, Math.Round(promille, 2)));
                    }

                    // After the window the value falls by 0.065 per 30-minute step. E.g. 0.10
                    // falls to about 0.035, which is stored rounded; the next step goes below
                    // zero, is stored as 0 and ends the loop. A value that already rounds to 0
                    // adds no steps.
                    while (Math.Round(promille, 2) > 0)
                    {
                        promille -= 0.065;
                        endTime = endTime.AddMinutes(intervalMinutes);

                        results.Add(new ResultValueModel(endTime, promille < 0.0 ? 0 : Math.Round(promille, 2)));

                        if (promille < 0)
                        {
                            break;
                        }
                    }

                    // A full stomach halves the first value by the second, so it needs at least
                    // two results; a short window with no decay step leaves one, which is kept.
                    if (stomachState == Stomach.Full && results.Count > 1)
                    {
                        results.First().Value = Math.Round(results[1].Value / 2, 2);
                        // The extra point one hour after the start, worth a third of the new first
                        // value, is appended after the later points rather than placed at its time
                        // position.
                        results.Add(new ResultValueModel(startTime.AddHours(1), Math.Round(results.First().Value / 3, 2)));
                    }

                    var models = Helpers.GetDateAndValueModels(results);
                    // Same total as GetGramsOfAlcohol: count times millilitres times ABV fraction
                    // times 0.79 g/ml. For example, one 500 ml drink at 5 % gives 19.75 g.
                    var gramsOfAlcohol = SelectedAlcohols.Sum(x => x.Count * ((x.AmountInMl * (x.AlcoholContent / 100)) * 0.79));

                    await NavigationService.Navigate<AfterDrinkResultViewModel, ResultDetailsModel>(new ResultDetailsModel(models, gramsOfAlcohol));
                }
                catch (Exception e)
                {
                    // A failure is logged by its message only and shown as a generic error toast.
                    // IsBusy is still cleared, because the exception is caught inside the
                    // ProcessIsBusy task.
                    analyticsService.LogError(e.Message);
                    ShowToast(LanguageKey.Error);
                }
            });

        }));

        public IMvxAsyncCommand ShowAddAlcoholCommand => _showAddAlcoholCommand ?? (_showAddAlcoholCommand = new MvxAsyncCommand(async () =>
        {
            await ProcessIsBusy(async () =>
            {
                // Opened with a null model. This screen adds a new drink when a
                // RefreshManageAlcoholMessage with Add arrives.
                await NavigationService.Navigate<AddOrUpdateAlcoholViewModel, CustomAlcoholModel>(null);
            });
        }));

        public async Task ShowEditAmount(AfterDrinkAlcoholModel alcoholModel)
        {
            await ProcessIsBusy(() =>
            {
                // Any unit other than metric or centiliter is labelled oz, which covers both
                // imperial settings.
                var unit = SettingsService.AlcoholUnit == AlcoholUnit.Metric ? "ml" : SettingsService.AlcoholUnit == AlcoholUnit.Centiliter ? "cl" : "oz";

                // The last argument pre-fills the field with the current amount in the chosen
                // unit. It leaves the field empty when there is no model or the amount is not
                // above 0.
                popupService.ShowInputPopup($"{GetTranslation(LanguageKey.TheAmountOfAlcohol2)} ({unit})", GetTranslation(LanguageKey.InputTheAmountOfAlcohol), GetTranslation(LanguageKey.Save), () =>
                {
                    // Under these styles only digits and a '.' decimal point parse. A failed parse
                    // leaves input at 0, which passes every limit check and sets the amount to
                    // zero.
                    double.TryParse(popupService.InputText_1.Trim().ToDoubleString(), System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out var input);

                    if (SettingsService.AlcoholUnit == AlcoholUnit.ImperialUk)
                    {
                        // Each unit has its own cap per drink: 34 oz, 100 cl or 1000 ml. A value
                        // over the cap shows a toast and leaves the model unchanged.
                        if (input > 34)
                        {
                            ShowToast(GetTranslation(LanguageKey.TheMaximumAmountOfOneDrinkIs) + " 34 oz");
                            return;
                        }

                        // The entered unit is stored as typed, and the other units are derived
                        // from the millilitre value.
                        alcoholModel.AmountInOzUk = input;
                        var ml = Common.ConvertOzUkToMl(input);
                        alcoholModel.AmountInMl = ml;
                        alcoholModel.AmountInCl = Common.ConvertMlToCl(ml);
                        alcoholModel.AmountInOzUs = Common.ConvertMlToOzUs(ml);
                    }
                    else if (SettingsService.AlcoholUnit == AlcoholUnit.ImperialUs)
                    {
                        if (input > 34)
                        {
                            ShowToast(GetTranslation(LanguageKey.TheMaximumAmountOfOneDrinkIs) + " 34 oz");
                            return;
                        }

                        alcoholModel.AmountInOzUs = input;
                        var ml = Common.ConvertOzUsToMl(input);
                        alcoholModel.AmountInMl = ml;
                        alcoholModel.AmountInCl = Common.ConvertMlToCl(ml);
                        alcoholModel.AmountInOzUk = Common.ConvertMlToOzUk(ml);
                    }
                    else if (SettingsService.AlcoholUnit == AlcoholUnit.Centiliter)
                    {
                        if (input > 100)
                        {
                            ShowToast(GetTranslation(LanguageKey.TheMaximumAmountOfOneDrinkIs) + " 100 cl");
                            return;
                        }

                        alcoholModel.AmountInCl = input;
                        var ml = Common.ConvertClToMl(input);
                        alcoholModel.AmountInMl = ml;
                        alcoholModel.AmountInCl = Common.ConvertMlToCl(ml);
                        alcoholModel.AmountInOzUk = Common.ConvertMlToOzUk(ml);
                        alcoholModel.AmountInOzUs = Common.ConvertMlToOzUs(ml);
                    }
                    else
                    {
                        if (input > 1000)
                        {
                            ShowToast(GetTranslation(LanguageKey.TheMaximumAmountOfOneDrinkIs) + " 1000 ml");
                            return;
                        }

                        alcoholModel.AmountInMl = input;
                        alcoholModel.AmountInCl = Common.ConvertMlToCl(input);
                        alcoholModel.AmountInOzUk = Common.ConvertMlToOzUk(input);
                        alcoholModel.AmountInOzUs = Common.ConvertMlToOzUs(input);
                    }

                    // E.g. 1.5 in centiliter mode becomes "1.5 cl". The replace keeps a culture's
                    // decimal comma out of the label.
                    alcoholModel.AmountText = $"{input} {unit}".Replace(",", ".");
                    popupService.InputText_1 = string.Empty;
                }, InputType.Decimal, alcoholModel != null && alcoholModel.AmountInMl > 0 ? SettingsService.AlcoholUnit == AlcoholUnit.ImperialUs ? alcoholModel.AmountInOzUs.ToString() : SettingsService.AlcoholUnit == AlcoholUnit.ImperialUk ? alcoholModel.AmountInOzUk.ToString() : SettingsService.AlcoholUnit == AlcoholUnit.Centiliter ? alcoholModel.AmountInCl.ToString() : alcoholModel.AmountInMl.ToString("0.0").ToDoubleString() : string.Empty);
            });
        }

        public void DeleteAlcohol(AfterDrinkAlcoholModel alcohol)
        {
            SelectedAlcohols.Remove(alcohol);
        }

        /// <summary>
        /// Per-hour reduction subtracted in the absorption loop. Any stomach state other than Full
        /// uses the Empty value.
        /// </summary>
        private double GetStomachBurnValue(Stomach stomach)
        {
            switch (stomach)
            {
                case Stomach.Empty:
                    return 0.115;
                case Stomach.Full:
                    return 0.120;
                default:
                    return 0.115;
            }
        }

        /// <summary>
        /// Adds millilitres times ABV fraction times 0.79 once per counted serving. For example, 2x
        /// 330 ml at 5 % gives 2 * 13.035 = 26.07 g.
        /// </summary>
        private double GetGramsOfAlcohol()
        {
            double gAlcohol = 0.0;

            foreach (var alcohol in SelectedAlcohols)
            {
                var alcoholFraction = alcohol.AlcoholContent * 0.01;

                for (int i = 0; i < alcohol.Count; i++)
                {
                    gAlcohol += (alcohol.AmountInMl * alcoholFraction * 0.79);
                }
            }

            return gAlcohol;
        }

        /// <summary>
        /// Body weight times the sex factor, corrected by 0.15 times the weight lying outside the
        /// 18.5 to 25 BMI band. E.g. 90 kg at 180 cm is BMI 27.78, so the excess is 2.78 * 3.24 = 9
        /// kg and the result is 63 + 1.35 = 64.35. Below 18.5 the correction is negative.
        /// </summary>
        private double GetLiquidWeight()
        {
            var heightInMeters = SettingsService.HeightCm * 0.01;
            var bmiValue = SettingsService.WeightKg / (heightInMeters * heightInMeters);
            var weightValue = SettingsService.WeightKg * GetSexFactor(sex);

            if (bmiValue > 25)
            {
                var excessWeight = (bmiValue - 25) * (heightInMeters * heightInMeters);
                var correction = 0.15 * excessWeight;
                weightValue += correction;
            }

            if (bmiValue < 18.5)
            {
                var excessWeight = (bmiValue - 18.5) * (heightInMeters * heightInMeters);
                var correction = 0.15 * excessWeight;
                weightValue += correction;
            }

            return weightValue;
        }

        /// <summary>
        /// Any value other than Female uses the factor 0.7.
        /// </summary>
        private double GetSexFactor(Sex sex)
        {
            switch (sex)
            {
                case Sex.Male:
                    return 0.7;
                case Sex.Female:
                    return 0.6;
                default:
                    return 0.7;
            }
        }

        private async Task RefreshAlcohols()
        {
            allAlcohols = await _alcoholRepository.GetAll(false);
            // Each entity is wrapped in a new model, so suggestions are separate objects from the
            // entries in SelectedAlcohols.
            AutoCompleteList = new MvxObservableCollection<AfterDrinkAlcoholModel>(allAlcohols.Select(x => new AfterDrinkAlcoholModel(x)));
        }

        private void SetSuggestionsEmpty()
        {
            Items = new List<AfterDrinkAlcoholModel>();
        }

        public MvxObservableCollection<AfterDrinkAlcoholModel> SelectedAlcohols
        {
            get => _selectedAlcohols;
            set
            {
                SetProperty(ref _selectedAlcohols, value);
            }
        }

        public MvxObservableCollection<AfterDrinkAlcoholModel> AutoCompleteList
        {
            get => _autoCompleteList;
            set
            {
                SetProperty(ref _autoCompleteList, value);
            }
        }

        public List<AfterDrinkAlcoholModel> Items
        {
            // The getter never returns null. A null backing field is replaced with an empty list
            // without a change notification.
            get => _items ?? (_items = new List<AfterDrinkAlcoholModel>());
            set
            {
                SetProperty(ref _items, value);
            }
        }

        public string CurrentTextHint
        {
            get => _currentTextHint;
            set
            {
                // Empty text clears the suggestions at once. Text of two or fewer characters after
                // trimming also clears them, so only three or more start a search.
                if (value == "")
                {
                    _currentTextHint = null;
                    SetSuggestionsEmpty();
                    return;
                }

                _currentTextHint = value;

                if (_currentTextHint.Trim().Length <= 2)
                {
                    SetSuggestionsEmpty();
                }
                else
                {
                    // The search runs on a worker thread after a 250 ms pause. It reads
                    // _currentTextHint at that point, so it filters by the latest text rather than
                    // the text that started it.
                    Task.Run(async () =>
                    {
                        await Task.Delay(250);
                        // The suggestions are loaded here when ViewCreated's load has not finished.
                        if (AutoCompleteList == null) await RefreshAlcohols();

                        // Both the name and the typed text go through RemoveSpecialChars before
                        // the substring test.
                        var filteredItems = AutoCompleteList.Where(i => i.Name.RemoveSpecialChars().Contains(_currentTextHint.RemoveSpecialChars()));

                        if (filteredItems.Count() > 0)
                        {
                            // The "add alcohol" entry always ends the list so the user can create
                            // a drink that wasn't found; it is added before the list is assigned,
                            // so overlapping searches never add to each other's list.
                            Items = filteredItems.Append(new AfterDrinkAlcoholModel(new AlcoholEntity(GetTranslation(LanguageKey.AddNewAlcohol), "ic_add", AlcoholType.Beer), true)).ToList();
                        }
                        else
                        {
                            // With no match, the list holds only the add entry.
                            Items = new List<AfterDrinkAlcoholModel>
                            {
                                new AfterDrinkAlcoholModel(new AlcoholEntity(GetTranslation(LanguageKey.AddNewAlcohol), "ic_add", AlcoholType.Beer), true)
                            };
                        }
                    });
                }
            }
        }
    }
}
