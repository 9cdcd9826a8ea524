/*
 * Turns a series of dated alcohol values, passed in through Prepare, into what the result screen
 * binds to. That covers whether the user is already sober, a countdown, the current per-mille
 * value, the sober time and the grams of alcohol. Entries valued -1 are left out of the peak and
 * sober search but still appear in Results. The received ResultDetailsModel is kept so
 * ShowDetailsCommand can hand it unchanged to the details screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velbezo.Core.Model;
using Velbezo.Data.Enums;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Velbezo.Core.ViewModel
{
    public class AfterDrinkResultViewModel : BaseViewModel, IMvxViewModel<ResultDetailsModel>
    {
        ResultDetailsModel parameter;
        public List<ResultValueModel> Results { get; set; }

        public AfterDrinkResultViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {
        }

        public void Prepare(ResultDetailsModel parameter)
        {
            this.parameter = parameter;

            // Entries with Value -1 are dropped for the searches below.
            var newResults = parameter.Results.Where(x => x.Value != -1).ToList();
            // The maximum is taken over all entries, -1 included. If every entry is -1, no
            // filtered entry matches and peakResult is null; IndexOf then gives -1 and Skip(-1)
            // skips nothing.
            var peakResult = newResults.FirstOrDefault(x => x.Value == parameter.Results.Max(y => y.Value));

            // For example, values 0.2, 0.5, 0.3, 0.1 with a limit of 0.2 give index 1, so the
            // search starting at 0.5 finds 0.1, not the earlier 0.2.
            var index = newResults.IndexOf(peakResult);

            // The first point at or after the peak whose value is at or below the user's selected
            // limit; without one, the last point; without any point, none.
            var soberResult = newResults.Skip(index).FirstOrDefault(x => x.Value <= SettingsService.SelectedLimit) ?? newResults.LastOrDefault();

            // Compared in local time; a sober time already passed counts as sober, and InfoText is
            // then left unchanged.
            IsSober = soberResult == null || soberResult.Date < DateTime.Now;

            if(!IsSober)
            {
                // The countdown runs to soberResult, the shown sober time. For example, a gap of
                // 3 h 5 min shows as "3 h 05 min".
                var diff = soberResult.Date - DateTime.Now;

                // (int)TotalHours truncates and does not roll over into days, so a gap of 27 hours
                // 40 minutes shows as "27 h 40 min".
                InfoText = $"{GetTranslation(LanguageKey.TimeToFullSobriety)} {(int)diff.TotalHours} h {diff.Minutes:00} min.";
            }


            // The latest point not in the future gives the current value; before the first point
            // the text falls back to 0 ‰.
            var currentResult = newResults.LastOrDefault(x => x.Date <= DateTime.Now);
            CurrentPromil = currentResult != null ? $"{currentResult.Value.ToString("0.00").ToDoubleString()} ‰" : "0 ‰";
            SoberTime = soberResult != null ? $"{soberResult.Date.ToShortDateString()} {soberResult.Date.ToShortTimeString()}" : "-";
            GramsOfAlcohol = $"{Math.Round(parameter.GramsOfAlcohol, 2).ToString("0.0").ToDoubleString()} g";

            Results = new List<ResultValueModel>();
            // Iterates the list with -1 entries still in it, so those entries are also scaled by
            // SetProgress against MaxBacValue and listed; the type test skips null entries.
            for (int i = 0; i < parameter.Results.Count; i++)
            {
                if (parameter.Results[i] is ResultValueModel model)
                {
                    model.SetProgress(parameter.MaxBacValue);
                    Results.Add(model);
                }
            }
        }

        #region [ COMMANDS ]
        IMvxAsyncCommand _showDetailsCommand;
        public IMvxAsyncCommand ShowDetailsCommand => _showDetailsCommand ?? (_showDetailsCommand = new MvxAsyncCommand(async () =>
        {
            await ProcessIsBusy(async () =>
            {
                // Passes on the same parameter that Prepare received.
                await NavigationService.Navigate<ResultDetailsViewModel, ResultDetailsModel>(parameter);
            });
        }));
        #endregion

        #region [ FIELDS ]
        bool _isSober;
        public bool IsSober { get => _isSober; set => SetProperty(ref _isSober, value); }

        string _infoText;
        public string InfoText { get => _infoText; set => SetProperty(ref _infoText, value); }

        string _currentPromil;
        public string CurrentPromil { get => _currentPromil; set => SetProperty(ref _currentPromil, value); }

        string _gramsOfAlcohol;
        public string GramsOfAlcohol { get => _gramsOfAlcohol; set => SetProperty(ref _gramsOfAlcohol, value); }

        string _soberTime;
        public string SoberTime { get => _soberTime; set => SetProperty(ref _soberTime, value); }
        #endregion
    }
}
