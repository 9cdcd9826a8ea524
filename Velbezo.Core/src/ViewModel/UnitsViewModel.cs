/*
 * Lets the user pick weight, height and alcohol units through radio popups. Each pick is saved to
 * SettingsService at once and published as a ClearAlcoholsMessage. The radio lists are built in
 * the constructor with the stored units preselected. ViewCreated points the working lists at those
 * same instances and sets the labels. Continue, shown only before initialization, navigates to
 * DataViewModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velbezo.Core.Model;
using Velbezo.Data.Enums;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Velbezo.Core.ViewModel
{
	public class UnitsViewModel : BaseInitViewModel
	{
		readonly List<RadioModel> _defaultWeightUnits;
		readonly List<RadioModel> _defaultHeightUnits;
		readonly List<RadioModel> _defaultAlcoholUnits;

		List<RadioModel> weightUnits;
		List<RadioModel> heightUnits;
		List<RadioModel> alcoholUnits;

		IMvxAsyncCommand _continueCommand;
		IMvxAsyncCommand _setWeightUnitsCommand;
		IMvxAsyncCommand _setHeightUnitsCommand;
		IMvxAsyncCommand _setAlcoholUnitsCommand;

		string _unitOfWeight;
		string _unitOfHeight;
		string _unitOfAlcoholCapacity;

		public UnitsViewModel(
			ILoggerFactory logProvider,
			IMvxNavigationService navigationService)
			: base(logProvider, navigationService)
		{
			// Weight and height labels are fixed strings, while alcohol labels are translated.
			_defaultWeightUnits = new List<RadioModel>
			{
				new RadioModel("kg", (int)Unit.Kg, SettingsService.WeightUnit == Unit.Kg),
				new RadioModel("lb", (int)Unit.Lb, SettingsService.WeightUnit == Unit.Lb),
			};
			_defaultHeightUnits = new List<RadioModel>
			{
				new RadioModel("cm", (int)Unit.Cm, SettingsService.HeightUnit == Unit.Cm),
				new RadioModel("ft in", (int)Unit.FtIn, SettingsService.HeightUnit == Unit.FtIn),
			};
			_defaultAlcoholUnits = new List<RadioModel>
			{
				new RadioModel(GetTranslation(LanguageKey.Metric), (int)AlcoholUnit.Metric, SettingsService.AlcoholUnit == AlcoholUnit.Metric),
				new RadioModel(GetTranslation(LanguageKey.Centiliter), (int)AlcoholUnit.Centiliter, SettingsService.AlcoholUnit == AlcoholUnit.Centiliter),
				new RadioModel(GetTranslation(LanguageKey.ImperialUs), (int)AlcoholUnit.ImperialUs, SettingsService.AlcoholUnit == AlcoholUnit.ImperialUs),
				new RadioModel(GetTranslation(LanguageKey.ImperialUk), (int)AlcoholUnit.ImperialUk, SettingsService.AlcoholUnit == AlcoholUnit.ImperialUk)
			};
		}

		public override void ViewCreated()
		{
			base.ViewCreated();

			// These are the same instances as the defaults, so popup selections change both.
			weightUnits = _defaultWeightUnits;
			heightUnits = _defaultHeightUnits;
			alcoholUnits = _defaultAlcoholUnits;

			// Each label comes from whichever entry is currently preselected from settings.
			UnitOfWeight = _defaultWeightUnits.FirstOrDefault(x => x.IsSelected).Name;
			UnitOfHeight = _defaultHeightUnits.FirstOrDefault(x => x.IsSelected).Name;
			UnitOfAlcoholCapacity = _defaultAlcoholUnits.FirstOrDefault(x => x.IsSelected).Name;
		}

		public IMvxAsyncCommand ContinueCommand
		{
			get
			{
				return _continueCommand ?? (_continueCommand = new MvxAsyncCommand(async () =>
				{
					await ProcessIsBusy(async () =>
					{
						// Nothing is saved here, because every popup already stored its choice on
						// confirm.
						await NavigationService.Navigate<DataViewModel>();
					});
				}));
			}
		}

		public IMvxAsyncCommand SetWeightUnitsCommand
		{
			get
			{
				return _setWeightUnitsCommand ?? (_setWeightUnitsCommand = new MvxAsyncCommand(async () =>
				{
					await ProcessIsBusy(() =>
					{
						popupService.ShowRadioGroupPopup(GetTranslation(LanguageKey.UnitOfWeight), weightUnits, () =>
						{
							var unit = weightUnits.FirstOrDefault(x => x.IsSelected);
							UnitOfWeight = unit.Name;
							SettingsService.WeightUnit = (Unit)unit.Value;
							// Published only after the new unit has been stored, so receivers see
							// the updated setting.
							messenger.Publish(new ClearAlcoholsMessage(this));
						}, () =>
						 {
							 // On cancel the selection is reset to the stored unit.
							 weightUnits.ForEach(x => x.IsSelected = x.Value == (int)SettingsService.WeightUnit);
						 });
					});
				}));
			}
		}

		public IMvxAsyncCommand SetHeightUnitsCommand
		{
			get
			{
				return _setHeightUnitsCommand ?? (_setHeightUnitsCommand = new MvxAsyncCommand(async () =>
				{
					await ProcessIsBusy(() =>
					{
						popupService.ShowRadioGroupPopup(GetTranslation(LanguageKey.UnitOfHeight), heightUnits, () =>
						{
							var unit = heightUnits.FirstOrDefault(x => x.IsSelected);
							UnitOfHeight = unit.Name;
							SettingsService.HeightUnit = (Unit)unit.Value;
							messenger.Publish(new ClearAlcoholsMessage(this));
						}, () =>
						 {
							 // On cancel, the radio selection is reset to the stored height unit.
							 heightUnits.ForEach(x => x.IsSelected = x.Value == (int)SettingsService.HeightUnit);
						 });
					});
				}));
			}
		}

		public IMvxAsyncCommand SetAlcoholUnitsCommand
		{
			get
			{
				return _setAlcoholUnitsCommand ?? (_setAlcoholUnitsCommand = new MvxAsyncCommand(async () =>
				{
					await ProcessIsBusy(() =>
					{
						popupService.ShowRadioGroupPopup(GetTranslation(LanguageKey.UnitOfAlcoholCapacity), alcoholUnits, () =>
						{
							var unit = alcoholUnits.FirstOrDefault(x => x.IsSelected);
							UnitOfAlcoholCapacity = unit.Name;
							SettingsService.AlcoholUnit = (AlcoholUnit)unit.Value;
							messenger.Publish(new ClearAlcoholsMessage(this));
						}, () =>
						 {
							 // On cancel, the radio selection is reset to the stored alcohol unit.
							 alcoholUnits.ForEach(x => x.IsSelected = x.Value == (int)SettingsService.AlcoholUnit);
						 });
					});
				}));
			}
		}

		public string UnitOfWeight
		{
			get => _unitOfWeight;
			set => SetProperty(ref _unitOfWeight, value);
		}
		public string UnitOfHeight
		{
			get => _unitOfHeight;
			set => SetProperty(ref _unitOfHeight, value);
		}
		public string UnitOfAlcoholCapacity
		{
			get => _unitOfAlcoholCapacity;
			set => SetProperty(ref _unitOfAlcoholCapacity, value);
		}

		/// <summary>
		/// Continue is shown only during first-run setup. The value is read fresh from settings on
		/// every get.
		/// </summary>
		public bool IsContinueButtonVisible
		{
			get => !SettingsService.IsAppInitialized;
		}
	}
}
