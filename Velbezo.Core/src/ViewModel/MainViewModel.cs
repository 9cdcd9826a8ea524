/*
 * Main screen view model whose one command opens the two drink calculators, the alcohol list and
 * the settings screen together. All four Navigate calls start before any of them is awaited.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Velbezo.Core.Model;
using Velbezo.Data.Repository;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Velbezo.Core.ViewModel
{
    public class MainViewModel : BaseViewModel
    {
        public IMvxAsyncCommand ShowInitialViewModelsCommand { get; }

        public MainViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {
            ShowInitialViewModelsCommand = new MvxAsyncCommand(ShowInitialViewModels);
        }

        private Task ShowInitialViewModels()
        {
            // The command completes only when all four navigations have completed, and it faults
            // if any one of them faults.
            return Task.WhenAll(
            new List<Task>()
            {
                NavigationService.Navigate<DuringDrinkCalculatorViewModel>(),
                NavigationService.Navigate<AfterDrinkCalculatorViewModel>(),
                NavigationService.Navigate<ManageAlcoholsViewModel>(),
                NavigationService.Navigate<SettingsViewModel>(),                
            });
        }
    }
}
