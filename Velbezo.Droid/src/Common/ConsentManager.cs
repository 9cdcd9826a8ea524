/*
 * Runs the User Messaging Platform consent flow for one activity and records the outcome in
 * SettingsService. The object is its own listener at every step. RequestConsentInfoUpdate returns
 * at once if consent is already recorded, otherwise it requests fresh consent information. On
 * success, a form is loaded when the status is required or obtained. A loaded form is shown at
 * once, and its dismissal derives Npa from the stored TCF purposes and marks consent granted.
 * Failures are only logged, so settings stay unchanged and the flow runs again on the next
 * request.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using AndroidX.Lifecycle;
using Velbezo.Core;
using Microsoft.Extensions.Logging;
using MvvmCross;
using System;
using Xamarin.Google.UserMesssagingPlatform;


namespace Velbezo.Droid.Common
{
	public class ConsentManager : Java.Lang.Object, IConsentInformationOnConsentInfoUpdateSuccessListener, IConsentInformationOnConsentInfoUpdateFailureListener, global::Xamarin.Google.UserMesssagingPlatform.UserMessagingPlatform.IOnConsentFormLoadSuccessListener, global::Xamarin.Google.UserMesssagingPlatform.UserMessagingPlatform.IOnConsentFormLoadFailureListener, IConsentFormOnConsentFormDismissedListener
	{
		private const string TAG = nameof(ConsentManager);
		/// <summary>
		/// These are compared against the integer ConsentStatus read back after an update.
		/// </summary>
		private const int ConsentStatusRequired = 2;
		private const int ConsentStatusObtained = 3;
		private readonly ILogger _logger;
		private readonly Activity _context;

		public ConsentManager(Activity context)
		{
			var loggerFactory = Mvx.IoCProvider.Resolve<ILoggerFactory>();
			_logger = loggerFactory.CreateLogger(GetType().Name);
			this._context = context;
		}

		public void RequestConsentInfoUpdate()
		{
			_logger.LogTrace($"{nameof(ConsentManager)}.{nameof(RequestConsentInfoUpdate)}");
			if (SettingsService.IsConsentGranted)
				return;

			// Users are declared not under the age of consent for every request.
			var parameters = new ConsentRequestParameters.Builder().SetTagForUnderAgeOfConsent(false).Build();
			UserMessagingPlatform
				.GetConsentInformation(_context)
				.RequestConsentInfoUpdate(_context, parameters,this,this);
		}

		public void OnConsentFormLoadSuccess(IConsentForm form)
		{
			_logger.LogInformation($"{nameof(ConsentManager)}.{nameof(OnConsentFormLoadSuccess)}");
			// The cast makes this object the listener that receives the dismissal.
			form.Show(_context, (IConsentFormOnConsentFormDismissedListener)this);
		}

		public void OnConsentInfoUpdateSuccess()
		{
			_logger.LogInformation($"{nameof(ConsentManager)}.{nameof(OnConsentInfoUpdateSuccess)}");
			int consentStatus = UserMessagingPlatform.GetConsentInformation(_context).ConsentStatus;

			// Including Obtained shows the form again to a user whose earlier choice is not
			// recorded locally, because dismissal is the only step here that sets Npa.
			if (consentStatus == ConsentStatusRequired || consentStatus == ConsentStatusObtained)
				UserMessagingPlatform.LoadConsentForm(_context, this, this);
		}

		public void OnConsentInfoUpdateFailure(FormError error)
		{
			var exception = new Exception($"{nameof(ConsentManager)}.{nameof(OnConsentInfoUpdateFailure)}: {error.Message}");
			// The error text travels in the exception and the log message itself is empty.
			_logger.LogError(exception, "");
		}

		public void OnConsentFormLoadFailure(FormError error)
		{
			var exception = new Exception($"{nameof(ConsentManager)}.{nameof(OnConsentFormLoadFailure)}: {error.Message}");
			_logger.LogError(exception, "");
		}

		public void OnConsentFormDismissed(FormError error)
		{
			if (error != null)
			{
				var exception = new Exception($"{nameof(ConsentManager)}.{nameof(OnConsentFormDismissed)}: {error.Message}");
				_logger.LogError(exception, "");
			}
			else
			{
				// The status tells only that a choice was made, not which. The form stores the
				// choice as the IAB TCF purpose consents ("1" per consented purpose, from purpose
				// 1); Npa is "0" (personalised) only with consent to purposes 1, 3 and 4, else "1".
				var purposes = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(_context).GetString("IABTCF_PurposeConsents", string.Empty);
				// Worked example: "1011" has '1' at indexes 0, 2 and 3, so Npa becomes "0". "1101"
				// has '0' at index 2, so Npa becomes "1". An empty or missing value is shorter
				// than 4, so Npa becomes "1".
				SettingsService.Npa = purposes.Length >= 4 && purposes[0] == '1' && purposes[2] == '1' && purposes[3] == '1' ? "0" : "1";
				// Setting this after Npa makes later RequestConsentInfoUpdate calls return early.
				SettingsService.IsConsentGranted = true;
			}
		}
	}
}
