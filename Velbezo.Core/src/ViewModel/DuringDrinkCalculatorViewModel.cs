/*
 * Tracks the drinks logged during a session and turns them into a minute-by-minute per-mille
 * curve, a peak-grams figure and a time at which the level reaches zero. Drinks and results are
 * restored from SettingsService as JSON in ViewCreated, and ViewAppearing fills in empty defaults
 * or runs a first calculation. After that, messenger messages add, edit, delete or clear drinks,
 * and each change recounts the drink types, reruns Calculate and raises RefreshChartEvent.
 * Calculate writes both lists back to settings, so the next view creation starts from the latest
 * state. Commands either show an interstitial ad or navigate through Continue, using the
 * selectedProcess string as the shared hand-off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velbezo.Core.Model;
using Velbezo.Data.Enums;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Velbezo.Core.ViewModel
{
    public class DuringDrinkCalculatorViewModel : BaseInterstitialAdViewModel
    {
        /// <summary>
        /// Body measurements are copied from settings once in ViewCreated, so changes made in
        /// settings later are not seen until the view model is created again.
        /// </summary>
        private int age;
        private double weight;
        private double height;
        private double totalBodyWater;
        /// <summary>
        /// The tokens are kept only so ViewDestroy can unsubscribe; the handlers are registered
        /// with strong references and stay alive until then.
        /// </summary>
        private MvxSubscriptionToken calculateMessageToken;
        private MvxSubscriptionToken clearAlcoholsMessageToken;
        private MvxSubscriptionToken updateSelectedAlcoholMessageToken;
        private MvxSubscriptionToken deleteItemMessageToken;
        private IMvxAsyncCommand _clearDataCommand;
        private IMvxAsyncCommand _showSelectAlcoholCommand;
        private IMvxAsyncCommand _editSelectedAlcoholsCommand;
        private IMvxAsyncCommand _showDetailsCommand;
        private string _currentPromil;
        private string _gramsOfAlcohol;
        private string _soberTime;
        private string _beerCount;
        private string _wineCount;
        private string _strongCount;
        private bool _isCalculated;

        /// <summary>
        /// Holds every drink the user has added. Calculate reads it, and the message handlers and
        /// ClearData change it in place.
        /// </summary>
        public List<AlcoholModel> SelectedAlcohols { get; set; }
        /// <summary>
        /// A thinned sample of the computed curve for the chart, rebuilt by Calculate and persisted
        /// with the drinks.
        /// </summary>
        public List<ResultValueModel> Results { get; set; }
        /// <summary>
        /// Raised with a null sender after each data change so the view can redraw its chart.
        /// </summary>
        public EventHandler RefreshChartEvent { get; set; }

        public DuringDrinkCalculatorViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService)
            : base(logProvider, navigationService)
        {

        }

        public override void ViewCreated()
        {
            base.ViewCreated();

            // If deserialization yields null, the property is left unset, and ViewAppearing then
            // replaces it with an empty list.
            var results = JsonConvert.DeserializeObject<List<ResultValueModel>>(SettingsService.Results);
            if (results != null)
                this.Results = results;

            var selectedAlcohols = JsonConvert.DeserializeObject<List<AlcoholModel>>(SettingsService.SelectedAlcohols);
            if (selectedAlcohols != null)
                this.SelectedAlcohols = selectedAlcohols;

            this.age = SettingsService.Age;
            this.weight = SettingsService.WeightKg;
            this.height = SettingsService.HeightCm;
            // Computed once from the values just read, so it must come after the age, weight and
            // height assignments.
            this.totalBodyWater = GetTotalBodyWater();

            // An Add message appends the drink, refreshes the per-type counts, marks the data as
            // calculated and recomputes the curve; other actions are ignored.
            this.calculateMessageToken = messenger.Subscribe<CalculateMessage>(message =>
            {
                if (message.MessageAction == MessageAction.Add)
                {
                    this.SelectedAlcohols.Add(message.Alcohol);

                    this.BeerCount = this.SelectedAlcohols.Count(x => x.AlcoholType == AlcoholType.Beer).ToString();
                    this.WineCount = this.SelectedAlcohols.Count(x => x.AlcoholType == AlcoholType.Wine).ToString();
                    this.StrongCount = this.SelectedAlcohols.Count(x => x.AlcoholType == AlcoholType.StrongAlcohol).ToString();

                    this.IsCalculated = true;

                    this.Calculate();

                    this.RefreshChartEvent?.Invoke(null, EventArgs.Empty);
                }
            }, MvxReference.Strong);

            // Copies every field of the incoming drink onto the matching stored instance, so the
            // list keeps the same object. An Id with no match is ignored, and nothing is
            // recalculated.
            this.updateSelectedAlcoholMessageToken = messenger.Subscribe<UpdateSelectedAlcoholMessage>(message =>
            {
                var alcohol = this.SelectedAlcohols.FirstOrDefault(x => x.Id == message.Alcohol.Id);
                if (alcohol != null)
                {
                    alcohol.Name = message.Alcohol.Name;
                    alcohol.AlcoholContent = message.Alcohol.AlcoholContent;
                    alcohol.ContentText = message.Alcohol.ContentText;
                    alcohol.AmountInMl = message.Alcohol.AmountInMl;
                    alcohol.AmountInCl = message.Alcohol.AmountInCl;
                    alcohol.AmountInOzUs = message.Alcohol.AmountInOzUs;
                    alcohol.AmountInOzUk = message.Alcohol.AmountInOzUk;
                    alcohol.AmountText = message.Alcohol.AmountText;
                    alcohol.AlcoholType = message.Alcohol.AlcoholType;
                    alcohol.AlcoholTypeId = message.Alcohol.AlcoholTypeId;
                    alcohol.Icon = message.Alcohol.Icon;
                    alcohol.Id = message.Alcohol.Id;

                    this.BeerCount = this.SelectedAlcohols.Count(x => x.AlcoholType == AlcoholType.Beer).ToString();
                    this.WineCount = this.SelectedAlcohols.Count(x => x.AlcoholType == AlcoholType.Wine).ToString();
                    this.StrongCount = this.SelectedAlcohols.Count(x => x.AlcoholType == AlcoholType.StrongAlcohol).ToString();

                    this.Calculate();

                    this.RefreshChartEvent?.Invoke(null, EventArgs.Empty);
                }
            }, MvxReference.Strong);

            // Clearing empties the lists, resets the displayed texts and wipes the persisted JSON.
            this.clearAlcoholsMessageToken = messenger.Subscribe<ClearAlcoholsMessage>(message =>
            {
                this.ClearData();
            }, MvxReference.Strong);

            this.deleteItemMessageToken = messenger.Subscribe<DeleteItemMessage>(message =>
            {
                // If no drink has the Id, Remove gets null and the list is left unchanged, but the
                // counts and curve are still recomputed.
                this.SelectedAlcohols.Remove(this.SelectedAlcohols.FirstOrDefault(x => x.Id == message.Id));

                this.BeerCount = this.SelectedAlcohols.Count(x => x.AlcoholType == AlcoholType.Beer).ToString();
                this.WineCount = this.SelectedAlcohols.Count(x => x.AlcoholType == AlcoholType.Wine).ToString();
                this.StrongCount = this.SelectedAlcohols.Count(x => x.AlcoholType == AlcoholType.StrongAlcohol).ToString();

                this.Calculate();

                this.RefreshChartEvent?.Invoke(null, EventArgs.Empty);
            }, MvxReference.Strong);
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // If either list failed to restore, both are replaced by empty lists, so a restored
            // list whose partner is missing is discarded too.
            if (SelectedAlcohols == null || Results == null)
            {
                this.SelectedAlcohols = new List<AlcoholModel>();
                this.Results = new List<ResultValueModel>();

                this.CurrentPromil = "0.00 ‰";
                this.GramsOfAlcohol = "0 g";
                this.SoberTime = "-";
                this.WineCount = this.StrongCount = this.BeerCount = "0";
            }
            else
            {
                // Runs a first calculation for restored drinks. Because IsCalculated is not
                // persisted, this happens once per view model instance, and later appearances skip
                // it. CurrentPromil is reset first because Calculate only overwrites it when a
                // curve step matches the current minute.
                if (!IsCalculated && SelectedAlcohols.Any())
                {
                    this.CurrentPromil = "0.00 ‰";

                    this.BeerCount = this.SelectedAlcohols.Count(x => x.AlcoholType == AlcoholType.Beer).ToString();
                    this.WineCount = this.SelectedAlcohols.Count(x => x.AlcoholType == AlcoholType.Wine).ToString();
                    this.StrongCount = this.SelectedAlcohols.Count(x => x.AlcoholType == AlcoholType.StrongAlcohol).ToString();

                    this.Calculate();
                    this.IsCalculated = true;
                }
            }

            this.RefreshChartEvent?.Invoke(null, EventArgs.Empty);
        }

        public async Task Continue()
        {
            // Navigates according to the selectedProcess value stored by the commands. Clearing it
            // afterwards means a later call does nothing until a command sets it again.
            await ProcessIsBusy(async () =>
            {
                switch (this.selectedProcess)
                {
                    case "SelectAlcohol":
                        await this.NavigationService.Navigate<SelectAlcoholViewModel>();
                        break;
                    case "EditSelectedAlcohols":
                        await this.NavigationService.Navigate<SelectedAlcoholsViewModel, List<AlcoholModel>>(this.SelectedAlcohols);
                        break;
                }
                this.selectedProcess = string.Empty;
            });
        }

        /// <summary>
        /// Unsubscribes all four handlers before the base cleanup.
        /// </summary>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            messenger.Unsubscribe<UpdateSelectedAlcoholMessage>(updateSelectedAlcoholMessageToken);
            messenger.Unsubscribe<CalculateMessage>(calculateMessageToken);
            messenger.Unsubscribe<ClearAlcoholsMessage>(clearAlcoholsMessageToken);
            messenger.Unsubscribe<DeleteItemMessage>(deleteItemMessageToken);

            base.ViewDestroy(viewFinishing);
        }

        /// <summary>
        /// Shows an ad only after the view has appeared more than twice and at least two minutes
        /// have passed since the last interstitial. For example, with the last display at 10:00
        /// UTC, the result is false at 10:01:59 and true from 10:02. A true result means the
        /// caller's navigation is not done here.
        /// </summary>
        protected bool TryShowAd()
        {
            if (SettingsService.DuringDrinkCalculatorViewAppearedCount > 2)
            {
                if (SettingsService.LastInterstitialDisplayDate.AddMinutes(2).CompareTo(DateTime.UtcNow) <= 0)
                {
                    this.ShowAdEvent?.Invoke(null, EventArgs.Empty);
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Simulates the blood alcohol level one minute at a time, from the earliest drink until
        /// after the last drink and until the level drops to zero or below. All results go into a
        /// local list, and a thinned copy goes into Results. Exceptions are logged and swallowed,
        /// leaving the displayed values as they were.
        /// </summary>
        protected void Calculate()
        {
            try
            {
                this.Results.Clear();

                // With no drinks left, for example after the last one was deleted, everything is
                // reset instead of computing an empty curve.
                if (!SelectedAlcohols.Any())
                {
                    ClearData();
                    return;
                }

                List<ResultValueModel> results = new List<ResultValueModel>();

                // The list is non-empty here, so Min and Max are safe, and the loop below always
                // runs at least once.
                var dateTimeStart = this.SelectedAlcohols.Min(x => x.Date);
                var dateTimeEnd = this.SelectedAlcohols.Max(x => x.Date);

                double previousAlcoholInBlood = 0;
                double currentPromil = 0;

                double maxGramsOfAlcohol = 0;

                while (dateTimeStart <= dateTimeEnd || currentPromil > 0)
                {
                    var dateTimeHour = dateTimeStart.Hour;
                    var dateTimeMinute = dateTimeStart.Minute;

                    double mlOfAlcohol = 0;
                    double alcoholContent = 0;

                    // Picks the drinks logged in the same calendar minute as the current step;
                    // seconds are ignored.
                    var timeGroupedList = this.SelectedAlcohols.Where(x => x.Date.Year == dateTimeStart.Year)
                                                              .Where(x => x.Date.Month == dateTimeStart.Month)
                                                              .Where(x => x.Date.Day == dateTimeStart.Day)
                                                              .Where(x => x.Date.Hour == dateTimeHour)
                                                              .Where(x => x.Date.Minute == dateTimeMinute);

                    if (timeGroupedList.Any())
                    {
                        mlOfAlcohol = timeGroupedList.Sum(x => x.AmountInMl);
                        // Volume-weighted strength of the drinks in this minute. For example, 500
                        // ml at 5 and 100 ml at 40 give 6500 / 600 ≈ 10.83.
                        alcoholContent = mlOfAlcohol > 0 ? timeGroupedList.Sum(x => x.AmountInMl * x.AlcoholContent) / mlOfAlcohol : 0;
                    }

                    // For the example above: 600 × 0.1083 × 0.79 ≈ 51.35 g.
                    var alcoholInGrams = (mlOfAlcohol * (alcoholContent / 100)) * 0.79;

                    if(alcoholInGrams > maxGramsOfAlcohol)
                    {
                        maxGramsOfAlcohol = alcoholInGrams;
                    }

                    // The carried amount loses 0.0016 × weight each minute, but never below zero,
                    // before this minute's intake is added. With a weight of 80, that is 0.128 per
                    // step.
                    var alcoholInBlood = Math.Max(previousAlcoholInBlood - (0.0016 * this.weight), 0) + alcoholInGrams;

                    currentPromil = alcoholInBlood / this.totalBodyWater * 0.8;

                    // Only the step that falls on the current local minute updates the displayed
                    // per-mille. If now lies outside the simulated range, the previous text stays.
                    if (dateTimeStart.Year == DateTime.Now.Year)
                        if (dateTimeStart.Month == DateTime.Now.Month)
                            if (dateTimeStart.Day == DateTime.Now.Day)
                                if (dateTimeHour == DateTime.Now.Hour)
                                    if (dateTimeMinute == DateTime.Now.Minute)
                                        this.CurrentPromil = (currentPromil.ToString("0.00")).ToDoubleString() + " ‰";

                    results.Add(new ResultValueModel(dateTimeStart, currentPromil));
                    dateTimeStart = dateTimeStart.AddMinutes(1);
                    previousAlcoholInBlood = alcoholInBlood;
                }

                // Shows the largest single-minute intake, not the running total.
                GramsOfAlcohol = (Math.Round(maxGramsOfAlcohol, 2).ToString("0.0")).ToDoubleString() + " g";

                // The loop ends one minute past the last computed step, whose level was zero or
                // below, so this step back gives the sober time.
                dateTimeStart = dateTimeStart.AddMinutes(-1);

                SoberTime = dateTimeStart.ToShortDateString() + " " + dateTimeStart.ToShortTimeString();

                var counter = 0;

                // The span chooses the sampling interval. For example, 200 minutes gives a step of
                // 30, so entries 0, 30, …, 180 are kept. Spans under 25 minutes keep every entry.
                var totalDuration = (results.Max(x => x.Date) - results.Min(x => x.Date)).TotalMinutes;
                var resultCountStep = totalDuration >= 150 ? 30 : totalDuration >= 75 ? 15 : totalDuration >= 25 ? 5 : 1;

                foreach (var result in results)
                {
                    if (counter++ % resultCountStep == 0)
                        this.Results.Add(result);
                }

                // Makes sure the curve's final point, the sober moment, is always plotted even
                // when it falls between samples.
                if (!this.Results.Contains(results.Last()))
                    this.Results.Add(results.Last());

                // Persisting here lets ViewCreated restore the same drinks and curve next time.
                SettingsService.Results = JsonConvert.SerializeObject(this.Results);
                SettingsService.SelectedAlcohols = JsonConvert.SerializeObject(this.SelectedAlcohols);
            }
            catch (Exception ex)
            {
                analyticsService.LogError(ex.Message);
            }
        }

        /// <summary>
        /// Estimates total body water from height and weight; the male branch also uses age. Every
        /// value other than Male takes the first formula.
        /// </summary>
        private double GetTotalBodyWater()
        {
            if (SettingsService.Sex != Sex.Male)
                return -2.097 + 0.1069 * this.height + 0.2466 * this.weight;
            else
                return 2.447 - 0.09156 * this.age + 0.1074 * this.height + 0.3362 * this.weight;
        }

        /// <summary>
        /// Resets the lists, counts, texts and persisted JSON, and clears IsCalculated so
        /// ViewAppearing may calculate again once drinks exist.
        /// </summary>
        private void ClearData()
        {
            this.SelectedAlcohols.Clear();
            this.Results.Clear();

            this.IsCalculated = false;
            this.WineCount = this.StrongCount = this.BeerCount = "0";

            this.CurrentPromil = "0.00 ‰";
            this.GramsOfAlcohol = "0 g";
            this.SoberTime = "-";

            SettingsService.SelectedAlcohols = string.Empty;
            SettingsService.Results = string.Empty;

            this.RefreshChartEvent?.Invoke(null, EventArgs.Empty);
        }

        #region Commands

        public IMvxAsyncCommand ClearDataCommand
        {
            get
            {
                // The command is created on first access and cached. It clears the data and may
                // then show an ad; the ad result is not used.
                return _clearDataCommand ?? (_clearDataCommand = new MvxAsyncCommand(async () =>
                {
                    await ProcessIsBusy(() =>
                    {
                        ClearData();
                        TryShowAd();
                    });
                }));
            }
        }

        public IMvxAsyncCommand ShowSelectAlcoholCommand
        {
            get
            {
                return _showSelectAlcoholCommand ?? (_showSelectAlcoholCommand = new MvxAsyncCommand(async () =>
                {
                    this.selectedProcess = "SelectAlcohol";
                    // If the ad is shown, navigation is left to a later Continue call, which reads
                    // the stored selectedProcess.
                    if (!TryShowAd())
                    {
                        await Continue();
                    }
                }));
            }
        }

        public IMvxAsyncCommand EditSelectedAlcoholsCommand
        {
            get
            {
                return _editSelectedAlcoholsCommand ?? (_editSelectedAlcoholsCommand = new MvxAsyncCommand(async () =>
                {
                    this.selectedProcess = "EditSelectedAlcohols";
                    if (!TryShowAd())
                    {
                        await Continue();
                    }
                }));
            }
        }

        public IMvxAsyncCommand ShowDetailsCommand
        {
            get
            {
                return _showDetailsCommand ?? (_showDetailsCommand = new MvxAsyncCommand(async () =>
                {

                    // With no computed curve there is nothing to show, so a toast asks for at
                    // least one drink.
                    if (!this.Results.Any())
                    {
                        this.ShowToast(LanguageKey.AddAtLeastOneAlcohol, false);
                        return;
                    }

                    // Passes the sampled Results, not the full minute-by-minute list, to the
                    // details page.
                    var resultDetails = new ResultDetailsModel(Helpers.GetDateAndValueModels(this.Results), 0.0);

                    await ProcessIsBusy(async () => await this.NavigationService.Navigate<ResultDetailsViewModel, ResultDetailsModel>(resultDetails));
                }));
            }
        }

        #endregion

        #region Properties

        public string CurrentPromil
        {
            get => _currentPromil;
            set => SetProperty(ref _currentPromil, value);
        }

        public string GramsOfAlcohol
        {
            get => _gramsOfAlcohol;
            set => SetProperty(ref _gramsOfAlcohol, value);
        }

        public string SoberTime
        {
            get => _soberTime;
            set => SetProperty(ref _soberTime, value);
        }

        public string BeerCount
        {
            get => _beerCount;
            set => SetProperty(ref _beerCount, value);
        }

        public string WineCount
        {
            get => _wineCount;
            set => SetProperty(ref _wineCount, value);
        }

        public string StrongCount
        {
            get => _strongCount;
            set => SetProperty(ref _strongCount, value);
        }

        public bool IsCalculated
        {
            get => _isCalculated;
            set => SetProperty(ref _isCalculated, value);
        }

        #endregion
    }
}
