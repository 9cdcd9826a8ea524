/*
 * Shows the stored drink history as an observable list and lets the user clear it or pick an
 * entry. The list is loaded from SettingsService when the view is created, along with the flag
 * that shows the empty-list view. Picking an entry publishes it as an AddHistoricalAlcoholMessage
 * and closes this screen. Clearing replaces both the stored history and the displayed list with
 * empty ones.
 */
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velbezo.Core.Model;
using Velbezo.Core.Service;
using MvvmCross.Plugin.Messenger;

namespace Velbezo.Core.ViewModel
{
    public class HistoryViewModel : BaseViewModel
    {
        public HistoryViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {

        }

        public override void ViewCreated()
        {
            base.ViewCreated();

            // The list is built once per view creation, so later changes to the stored history
            // appear only when the view is created again.
            Alcohols = new MvxObservableCollection<AlcoholModel>(SettingsService.HistoricalAlcohols);

            IsEmptyListVisible = !Alcohols.Any();
        }

        private IMvxCommand _clearCommand;
        public IMvxCommand ClearCommand
        {
            get
            {
                _clearCommand = _clearCommand ?? new MvxCommand(() =>
                {
                    // A new empty list is assigned rather than clearing in place, so the stored
                    // setting itself is replaced.
                    SettingsService.HistoricalAlcohols = new List<AlcoholModel>();

                    Alcohols = new MvxObservableCollection<AlcoholModel>();
                    IsEmptyListVisible = true;
                });

                return _clearCommand;
            }
        }

        private IMvxAsyncCommand<AlcoholModel> _selectAlcoholCommand;
        public IMvxAsyncCommand<AlcoholModel> SelectAlcoholCommand
        {
            get
            {
                _selectAlcoholCommand = _selectAlcoholCommand ?? new MvxAsyncCommand<AlcoholModel>(async (alcohol) =>
                {
                    // The selection is published before the close is awaited, so subscribers
                    // receive it while this screen is still open.
                    messenger.Publish(new AddHistoricalAlcoholMessage(this, alcohol));
                    await NavigationService.Close(this, new CancellationToken());
                });

                return _selectAlcoholCommand;
            }
        }

        private MvxObservableCollection<AlcoholModel> _alcohols;
        public MvxObservableCollection<AlcoholModel> Alcohols
        {
            get { return _alcohols; }
            set { SetProperty(ref _alcohols, value); }
        }
    }
}
