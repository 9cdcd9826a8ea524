/*
 * Collects the user's sex, age, weight and height through popups, keeping display strings bound to
 * the view and writing parsed integers into SettingsService. When the app is already initialized,
 * ViewAppeared fills the fields from stored settings and formats them for the chosen weight and
 * height units. Each popup command copies the entered text into a property and then calls the
 * matching Save method. SaveWeight and SaveHeight derive the other unit through Common, so both
 * units are always stored together. ContinueCommand reruns all three saves and, only if every one
 * succeeds, closes the screen or moves on to LimitViewModel on first run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Velbezo.Core.Model;
using Velbezo.Data.Enums;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Velbezo.Core.ViewModel
{
	public class DataViewModel : BaseInitViewModel
	{
		/// <summary>
		/// Built once with the stored sex preselected. The sex field points to this same list, so
		/// selections made in the popup change it too, and ViewAppeared reads SexText from it.
		/// </summary>
		readonly List<RadioModel> _defaultSex;

		List<RadioModel> sex;
		IMvxAsyncCommand _setSexCommand;
		IMvxAsyncCommand _setAgeCommand;
		IMvxAsyncCommand _setWeightCommand;
		IMvxAsyncCommand _setHeightCommand;
		IMvxAsyncCommand _continueCommand;

		string _sexText;
		string _age;
		string _weightText;
		string _weight;
		string _height;
		string _heightText;
		public string _heightCm;
		public string _heightFt;
		public string _heightIn;

		public DataViewModel(
			ILoggerFactory logProvider,
			IMvxNavigationService navigationService)
			: base(logProvider, navigationService)
		{
			_defaultSex = new List<RadioModel> 
			{ 
				new RadioModel(GetTranslation(LanguageKey.Male), (int)Sex.Male, SettingsService.Sex == Sex.Male),
				new RadioModel(GetTranslation(LanguageKey.Female), (int)Sex.Female, SettingsService.Sex == Sex.Female)
			};

			sex = _defaultSex;
		}
		public override void ViewAppeared()
		{
			base.ViewAppeared();

			// On first run the fields keep their defaults, so the popups open without prefilled
			// text.
			if (SettingsService.IsAppInitialized)
			{
				Age = SettingsService.Age.ToString();
				HeightCm = SettingsService.HeightCm.ToString();
				HeightFt = SettingsService.HeightFt.ToString();
				HeightIn = SettingsService.HeightIn.ToString();
				Weight = SettingsService.WeightUnit == Unit.Kg ? SettingsService.WeightKg.ToString() : SettingsService.WeightLb.ToString();
				// Height is display-only. For example, FtIn with HeightFt 5 and HeightIn 11 shows
				// 5' 11". The save methods read HeightCm or HeightFt/HeightIn, never Height.
				Height = SettingsService.HeightUnit == Unit.Cm ? HeightCm : HeightFt;
				if (SettingsService.HeightUnit == Unit.FtIn)
				{
					Height = Height + "' " + HeightIn + "\"";
				}
			}

			SexText = _defaultSex.FirstOrDefault(x => x.IsSelected).Name;
			WeightText = SettingsService.WeightUnit == Unit.Kg ? GetTranslation(LanguageKey.WeightKg) : GetTranslation(LanguageKey.WeightLb);
			HeightText = SettingsService.HeightUnit == Unit.Cm ? GetTranslation(LanguageKey.HeightCm) : GetTranslation(LanguageKey.HeightFtIn);
		}

		bool SaveAge()
		{
			// A failed parse leaves age at 0, so empty, non-numeric and "0" input are all rejected
			// by the check below. Unlike weight and height, this parse uses the current culture.
			int.TryParse(Age, out int age);
			if (age == 0)
			{
				ShowToast(LanguageKey.FillInAllFields);
				return false;
			}

			SettingsService.Age = age;
			return true;
		}

		/// <summary>
		/// Parses Weight in the selected unit and derives the other unit through Common. Both
		/// values are stored only if neither is 0. No toast is shown here; callers decide how to
		/// report failure.
		/// </summary>
		bool SaveWeight()
		{
			int weightKg, weightLb;

			if (SettingsService.WeightUnit == Unit.Kg)
			{
				int.TryParse(Weight, NumberStyles.Integer, CultureInfo.InvariantCulture, out weightKg);
				weightLb = Common.ConvertKgToLb(weightKg);
			}
			else
			{
				int.TryParse(Weight, NumberStyles.Integer, CultureInfo.InvariantCulture, out weightLb);
				weightKg = Common.ConvertLbToKg(weightLb);
			}

			// This also rejects input whose conversion comes out as 0, not only input that failed
			// to parse.
			if (weightKg == 0 || weightLb == 0)
			{
				return false;
			}

			SettingsService.WeightKg = weightKg;
			SettingsService.WeightLb = weightLb;
			return true;
		}

		/// <summary>
		/// In cm mode it reads HeightCm and splits it into the feet (Key) and inches (Value) pair
		/// from Common. Otherwise it reads both feet and inches text and converts to cm.
		/// </summary>
		bool SaveHeight()
		{
			int heightCm, heightIn, heightFt;

			if (SettingsService.HeightUnit == Unit.Cm)
			{
				int.TryParse(HeightCm, NumberStyles.Integer, CultureInfo.InvariantCulture, out heightCm);
				var ftIn = Common.ConvertCmToFtIn(heightCm);
				heightFt = ftIn.Key;
				heightIn = ftIn.Value;
			}
			else
			{
				int.TryParse(HeightFt, NumberStyles.Integer, CultureInfo.InvariantCulture, out heightFt);
				int.TryParse(HeightIn, NumberStyles.Integer, CultureInfo.InvariantCulture, out heightIn);
				heightCm = Common.ConvertFtInToCm(heightFt, heightIn);
			}

			// Rejects when cm is 0 or when both feet and inches are 0. For example, 0 ft 11 in
			// passes the second test and is saved if its cm value is non-zero.
			if (heightCm == 0 || (heightFt == 0 && heightIn == 0))
			{
				return false;
			}
			SettingsService.HeightCm = heightCm;
			SettingsService.HeightFt = heightFt;
			SettingsService.HeightIn = heightIn;
			return true;
		}

		public IMvxAsyncCommand SetSexCommand
		{
			get
			{
				// Created on the first get and cached, so the binding always sees one command
				// instance.
				return _setSexCommand ?? (_setSexCommand = new MvxAsyncCommand(async () =>
				{
					await ProcessIsBusy(() =>
					{
						// The popup toggles IsSelected directly on the shared list. The confirm
						// callback then reads whichever entry is selected.
						popupService.ShowRadioGroupPopup(GetTranslation(LanguageKey.Sex), sex, () =>
						{
							var newSex = sex.FirstOrDefault(x => x.IsSelected);
							// The label is translated again from the numeric value rather than
							// copied from the entry's Name.
							SexText = GetTranslation(newSex.Value == (int)Sex.Male ? LanguageKey.Male : LanguageKey.Female);
							SettingsService.Sex = (Sex)newSex.Value;
						}, () =>
						{
							// On cancel the selection is reset to the stored sex.
							sex.ForEach(x => x.IsSelected = x.Value == (int)SettingsService.Sex);
						});
					});
				}));
			}
		}

		public IMvxAsyncCommand SetAgeCommand
		{
			get
			{
				return _setAgeCommand ?? (_setAgeCommand = new MvxAsyncCommand(async () =>
				{
					await ProcessIsBusy(() =>
					{
						// The final argument prefills the popup with the current Age. InputText_1
						// is cleared after reading so the next popup does not show stale text.
						popupService.ShowInputPopup(GetTranslation(LanguageKey.Age), GetTranslation(LanguageKey.InputTheAge), GetTranslation(LanguageKey.Save), () =>
						{
							Age = popupService.InputText_1;
							popupService.InputText_1 = string.Empty;
							// The return value is ignored here; an invalid age shows its toast
							// from inside SaveAge.
							SaveAge();
						}, InputType.Text, Age);
					});
				}));
			}
		}

		public IMvxAsyncCommand SetWeightCommand
		{
			get
			{
				return _setWeightCommand ?? (_setWeightCommand = new MvxAsyncCommand(async () =>
				{
					await ProcessIsBusy(() =>
					{
						popupService.ShowInputPopup(GetTranslation(LanguageKey.InputTheWeight), WeightText, GetTranslation(LanguageKey.Save), () =>
						{
							Weight = popupService.InputText_1;
							popupService.InputText_1 = string.Empty;
							SaveWeight();
						}, InputType.Text, Weight);
					});
				}));
			}
		}

		public IMvxAsyncCommand SetHeightCommand
		{
			get
			{
				return _setHeightCommand ?? (_setHeightCommand = new MvxAsyncCommand(async () =>
				{
					await ProcessIsBusy(() =>
					{
						// The popup shape follows HeightUnit: one field for cm, two fields for
						// feet and inches.
						if (SettingsService.HeightUnit == Unit.Cm)
						{
							popupService.ShowInputPopup(GetTranslation(LanguageKey.InputTheHeight), GetTranslation(LanguageKey.HeightCm), GetTranslation(LanguageKey.Save), () =>
							{
								// A chained assignment puts the same text into both the display
								// string and HeightCm.
								Height = HeightCm = popupService.InputText_1;
								popupService.InputText_1 = string.Empty;
								SaveHeight();
							}, InputType.Text, HeightCm);
						}
						else
						{
							popupService.ShowInputPopup2(GetTranslation(LanguageKey.InputTheHeight), GetTranslation(LanguageKey.HeightFt), GetTranslation(LanguageKey.HeightIn), GetTranslation(LanguageKey.Save), () =>
							{
								// Height first takes the feet text, and the next lines append
								// inches to it in the 5' 11" form.
								Height = HeightFt = popupService.InputText_1;
								HeightIn = popupService.InputText_2;
								Height = Height + "' " + HeightIn + "\"";

								popupService.InputText_1 = popupService.InputText_2 = string.Empty;
								// Saved on confirm, as weight is; failure is silent here and
								// ContinueCommand repeats the check.
								SaveHeight();
							}, InputType.Text, InputType.Text, HeightFt, HeightIn);
						}
					});
				}));
			}
		}

		public IMvxAsyncCommand ContinueCommand
		{
			get
			{
				return _continueCommand ?? (_continueCommand = new MvxAsyncCommand(async () =>
				{
					await ProcessIsBusy(async () =>
					{
						// Short-circuit order is age, then weight, then height. The first failure
						// stops the later saves, so their values are not written.
						if (!SaveAge() || !SaveWeight() || !SaveHeight())
						{
							ShowToast(LanguageKey.FillInAllFields);
							return;
						}
						else if (SettingsService.IsAppInitialized)
						{
							// The app is already set up, so this screen was opened for editing and
							// simply closes.
							await NavigationService.Close(this);
						}
						else
						{
							// On first run, setup continues to choosing a country limit.
							await NavigationService.Navigate<LimitViewModel>();
						}
					});
				}));
			}
		}

		public string SexText
		{
			get => _sexText;
			set => SetProperty(ref _sexText, value);
		}
		public string Age
		{
			get => _age;
			set => SetProperty(ref _age, value);
		}
		public string WeightText
		{
			get => _weightText;
			set => SetProperty(ref _weightText, value);
		}
		public string Weight
		{
			get => _weight;
			set => SetProperty(ref _weight, value);
		}
		public string Height
		{
			get => _height;
			set => SetProperty(ref _height, value);
		}
		public string HeightText
		{
			get => _heightText;
			set => SetProperty(ref _heightText, value);
		}
		public string HeightCm
		{
			get => _heightCm;
			set => SetProperty(ref _heightCm, value);
		}
		public string HeightFt
		{
			get => _heightFt;
			set => SetProperty(ref _heightFt, value);
		}
		public string HeightIn
		{
			get => _heightIn;
			set => SetProperty(ref _heightIn, value);
		}

		/// <summary>
		/// Evaluated on every read. No property-change notification is raised here when
		/// IsAppInitialized changes.
		/// </summary>
		public bool IsContinueButtonVisible
		{
			get => !SettingsService.IsAppInitialized;
		}
	}
}
