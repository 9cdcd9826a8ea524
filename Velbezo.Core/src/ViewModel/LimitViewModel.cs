/*
 * Shows the country limits sorted by name, filters them by search text, and records the chosen
 * country's limit and id. Initialize loads the master list once, and Search rebuilds Countries
 * from it, so filtering never loses entries. On first run, picking a country asks for confirmation
 * before marking the app initialized and navigating to MainViewModel. Later, a pick applies
 * immediately and moves the check mark.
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
	public class LimitViewModel : BaseInitViewModel
	{
		List<LimitModel> allCountries;

		IMvxAsyncCommand<LimitModel> _selectCountryCommand;

		MvxObservableCollection<LimitModel> _countries;

		public LimitViewModel(
			ILoggerFactory logProvider,
			IMvxNavigationService navigationService)
			: base(logProvider, navigationService)
		{
		}
		public override System.Threading.Tasks.Task Initialize()
		{
			allCountries = Common.GetLimits().OrderBy(x => x.Name).ToList();
			Countries = new MvxObservableCollection<LimitModel>(allCountries);

			if (SettingsService.IsAppInitialized)
			{
				// Checks the stored country so the current choice is visible when the screen
				// opens.
				Countries.FirstOrDefault(x => x.Id == SettingsService.SelectedCountryId).IsChecked = true;
			}

			return base.Initialize();
		}

		public void Search(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				Countries = new MvxObservableCollection<LimitModel>(allCountries);
			}
			else
			{
				// Both the name and the query pass through RemoveSpecialChars before Contains,
				// which compares ordinally and is case-sensitive.
				Countries = new MvxObservableCollection<LimitModel>(allCountries
						.Where(x => x.Name.RemoveSpecialChars().Contains(value.RemoveSpecialChars())));
			}
		}

		public IMvxAsyncCommand<LimitModel> SelectCountryCommand
		{
			get
			{
				return _selectCountryCommand ?? (_selectCountryCommand = new MvxAsyncCommand<LimitModel>(async (LimitModel countryLimit) =>
				{
					await ProcessIsBusy(() =>
					{
						if (!SettingsService.IsAppInitialized)
						{
							HideKeyboardEvent?.Invoke(this, EventArgs.Empty);
							popupService.ShowPopup(GetTranslation(LanguageKey.SelectedCountry), countryLimit.Name, GetTranslation(LanguageKey.Continue), async () =>
							{
								SettingsService.SelectedLimit = countryLimit.Limit;
								SettingsService.SelectedCountryId = countryLimit.Id;
								// Initialization is recorded only on confirm; the cancel callback
								// leaves the settings unchanged.
								SettingsService.IsAppInitialized = true;
								await NavigationService.Navigate<MainViewModel>();
							}, GetTranslation(LanguageKey.Cancel), () =>
							 {
							 }, true);
						}
						else
						{
							// Unchecks every country in both lists before checking the chosen one,
							// so at most one stays checked.
							allCountries.ForEach(x => x.IsChecked = false);
							for (int i = 0; i < Countries.Count; ++i)
							{
								Countries[i].IsChecked = false;
							}
							countryLimit.IsChecked = true;
							SettingsService.SelectedLimit = countryLimit.Limit;
							SettingsService.SelectedCountryId = countryLimit.Id;
						}
					});
				}));
			}
		}

		public MvxObservableCollection<LimitModel> Countries
		{
			get => _countries;
			set => SetProperty(ref _countries, value);
		}
	}
}
