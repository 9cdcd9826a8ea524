/*
 * Shared base for the app's view models. The constructor resolves the text provider and the
 * analytics, popup, helper, loader, billing and messenger services from the MvvmCross IoC
 * container, so each must be registered before any derived view model is built. Translations look
 * up a LanguageKey by its enum name. When that lookup throws, the error is logged and an empty
 * string is returned. The toast and snackbar helpers pass their text through that lookup and the
 * popup service. ProcessIsBusy guards actions with the IsBusy flag, so a second tap is ignored
 * while one is running.
 */
using System;
using Velbezo.Core.Service;
using Velbezo.Data.Enums;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace Velbezo.Core.ViewModel
{
	public abstract class BaseViewModel : MvxNavigationViewModel
    {
        private readonly IMvxTextProvider _textProvider;
        public readonly IFirebaseAnalyticsService analyticsService;
        public readonly IPopupService popupService;
        public readonly IHelperService helperService;
        public readonly ILoaderService loaderService;
        public readonly IBillingService billingService;
        public readonly IMvxMessenger messenger;

        private string _title;
        private bool _isEmptyListVisible;
        private bool _isAdsDisabled;

        public IMvxLanguageBinder TextSource
        {
            get { return new MvxLanguageBinder(null, null); }
        }

		public EventHandler HideKeyboardEvent { get; set; }

		/// <summary>
		/// Plain auto-property that raises no change notification. It serves as the re-entry flag
		/// for both ProcessIsBusy overloads.
		/// </summary>
		public bool IsBusy { get; set; }

        public BaseViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {
			_textProvider = Mvx.IoCProvider.Resolve<IMvxTextProvider>();
			analyticsService = Mvx.IoCProvider.Resolve<IFirebaseAnalyticsService>();
			popupService = Mvx.IoCProvider.Resolve<IPopupService>();
			helperService = Mvx.IoCProvider.Resolve<IHelperService>();
			loaderService = Mvx.IoCProvider.Resolve<ILoaderService>();
			billingService = Mvx.IoCProvider.Resolve<IBillingService>();
			messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
        }

		public void ShowSnackbar(object view, string message, int lengthIndefinite, LanguageKey? actionKey = null, Action action = null)
		{
			// A null actionKey becomes an empty action label and no translation is looked up.
			popupService.ShowSnackBar(view, message, lengthIndefinite, actionKey == null ? string.Empty : GetTranslation(actionKey.Value), action);
		}

		public void ShowToast(LanguageKey key, bool isLongToast = false)
		{
			popupService.ShowToast(GetTranslation(key), isLongToast);
		}

		public void ShowToast(string message, bool isLongToast = false)
		{
			popupService.ShowToast(message, isLongToast);
		}

        public string GetTranslation(LanguageKey key)
		{
			try
			{
				// Namespace and type keys are empty, so the lookup is by the enum member name
				// alone; for example, LanguageKey.Save is looked up as "Save".
				return _textProvider.GetText(string.Empty, string.Empty, key.ToString());
			}
			catch (Exception e)
			{
				analyticsService.LogError(e.Message);
				return string.Empty;
			}
		}

		public async System.Threading.Tasks.Task ProcessIsBusy(Func<System.Threading.Tasks.Task> task, int delay = 50)
		{
			// The flag is checked after the delay. A call that arrives while another task holds
			// IsBusy returns without invoking its own task; it is not queued.
			await System.Threading.Tasks.Task.Delay(delay);

			if (IsBusy)
			{
				return;
			}

			IsBusy = true;

			await task.Invoke();

			IsBusy = false;
		}

		public async System.Threading.Tasks.Task ProcessIsBusy(Action task, int delay = 50)
		{
			await System.Threading.Tasks.Task.Delay(delay);

			if (IsBusy)
			{
				return;
			}

			IsBusy = true;

			task.Invoke();

			IsBusy = false;
		}

		public string Title
		{
			get => _title;
			set
			{
				SetProperty(ref _title, value);
			}
		}

        public bool IsEmptyListVisible
		{
			get => _isEmptyListVisible;
			set
			{
				SetProperty(ref _isEmptyListVisible, value);
			}
		}

        public bool IsAdsDisabled
        {
            get => _isAdsDisabled;
            set
            {
                SetProperty(ref _isAdsDisabled, value);
            }
        }
    }
}
