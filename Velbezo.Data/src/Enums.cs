/*
 * Holds the enums shared by the data layer and the app, covering message actions, measurement
 * units, user details, purchase outcomes, drink kinds and text keys. No member has an explicit
 * value, so each number follows declaration order.
 */
namespace Velbezo.Data.Enums
{
		public enum MessageAction
		{
			Add,
			AddAlcohol,
			AddNewAlcohol,
			Delete,
			Edit,
			EditAmount,
			EditContent,
			Sub,
			Update
		}

		/// <summary>
		/// Mixes weight units (Lb, Kg) and height units (FtIn, Cm) in one enum.
		/// </summary>
		public enum Unit
		{
			Lb,
			Kg,
			FtIn,
			Cm
		}

		public enum InputType
		{
			Number,
			Decimal,
			Text
		}

		public enum Sex
		{
			Male,
			Female
		}

		public enum Stomach
		{
			Empty,
			HalfFull,
			Full
		}

		/// <summary>
		/// Covers one success and seven failure outcomes of a purchase.
		/// </summary>
		public enum PurchaseResult
		{
			Purchased,
			BillingUnavailable,
			UserCancelled,
			AppStoreUnavailable,
			PaymentNotAllowed,
			PaymentInvalid,
			ServiceUnavailable,
			GeneralError
		}

		/// <summary>
		/// AlcoholEntity stores this enum, and sqlite-net saves it as its integer value, so
		/// reordering or inserting members changes what saved rows mean; for example, Wine is
		/// stored as 2.
		/// </summary>
		public enum AlcoholType
		{
			Beer,
			StrongAlcohol,
			Wine
		}

		public enum AlcoholUnit
		{
			ImperialUk,
			ImperialUs,
			Metric,
			Centiliter
		}

		/// <summary>
		/// Keys are looked up by name, so renaming a member needs the same change wherever the text
		/// for it is defined.
		/// </summary>
		public enum LanguageKey
		{
			/// <summary>
			/// Has a member spelled like every member of Sex, Stomach, PurchaseResult and
			/// AlcoholUnit, so that name match holds only if a rename there is repeated here.
			/// </summary>
			SelectedDrinks,
			AddTheDrink,
			Beer,
			Wine,
			StrongAlcohols,
			Filter,
			InputTheAlcoholContent2,
			TheAmountOfAlcohol2,
			InputTheAmountOfAlcohol,
			AlcoholContent,
			AddNewAlcohol,
			Age,
			AlcoholRemoved,
			AppVersion,
			Cancel,
			ChooseCountry,
			ChooseTheUnits,
			ClickAgainToExit,
			Close,
			CompleteYourDetails,
			ConsentContinueInfo,
			Continue,
			Error,
			Female,
			FillInAllFields,
			HeightCm,
			HeightFt,
			HeightFtIn,
			HeightIn,
			ImperialUk,
			ImperialUs,
			InputTheAlcoholContent,
			InputTheAge,
			InputTheHeight,
			InputTheWeight,
			Male,
			ManageAlcohols,
			Metric,
			NewAlcohol,
			PrivacyPolicy,
			RestartApp,
			Save,
			SelectStartTimeOfDrinking,
			SelectedCountry,
			Settings,
			Sex,
			Undo,
			UnitOfAlcoholCapacity,
			UnitOfHeight,
			UnitOfWeight,
			WeightKg,
			WeightLb,
			TheMaximumAmountOfOneDrinkIs,
			TheMaximumAlcoholContentIs,
			ReviewApp,
			StartTimeMustBeOlderThanEndTime,
			Empty,
			HalfFull,
			Full,
			AfterDrinkCalculator,
			DuringDrinkCalculator,
			SelectEndTimeOfDrinking,
			StomachCondition,
			AddAtLeastOneAlcohol,
			TimeToFullSobriety,
			TheAmountOfPureAlcoholDrunk,
			Details,
			Result,
			SelectDrinks,
			Centiliter,
			InputTheAlcoholName,
			AlcoholName,
			EnterTheDurationInHours,
			IncorrectDataEntered,
			Calculator,
			DuringDrinking,
			AfterDrinking,
			AlcoholType,
			CheckingThePurchase,
			NoAdAvailableAtTheMoment,
			AdsWereBlockedFor10min,
			Loading,
			NetworkConnectionError,
			NetworkRequired,
			TryAgain,
			PurchaseHasBeenRestored,
			PurchaseCouldNotBeRestored,
			RemovingAds,
			AdsHaveBeenRemoved,
			ChangesHaveBeenSaved,
			Purchased,
			BillingUnavailable,
			UserCancelled,
			AppStoreUnavailable,
			PaymentNotAllowed,
			PaymentInvalid,
			ServiceUnavailable,
			GeneralError,
			Information,
			WatchRewardedAdToRemoveAdsFor10min,
			Ok
		}
}
