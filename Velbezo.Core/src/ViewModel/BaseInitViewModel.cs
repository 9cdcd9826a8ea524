/*
 * Closes a start-up screen once the app begins navigating to the main screen. ViewCreated
 * subscribes to the navigation service's WillNavigate event, but only while
 * SettingsService.IsAppInitialized is false. The handler then raises FinishActivityEvent when the
 * pending target is a MainViewModel.
 */
using System;
using Velbezo.Core.Service;
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;

namespace Velbezo.Core.ViewModel
{
	public abstract class BaseInitViewModel : BaseViewModel
	{
		/// <summary>
		/// Raised with empty args when a navigation to MainViewModel starts. Nothing is raised when
		/// no listener is attached.
		/// </summary>
		public EventHandler FinishActivityEvent { get; set; }

		public BaseInitViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
		{
		}

        public override void ViewCreated()
        {
            base.ViewCreated();

            // The handler is hooked only before initialization; ViewDestroy always unhooks it,
            // because initialization usually finishes while the screen is shown.
            if (!SettingsService.IsAppInitialized)
            {
                NavigationService.WillNavigate += NavigationService_WillNavigate;
            }
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            NavigationService.WillNavigate -= NavigationService_WillNavigate;

            base.ViewDestroy(viewFinishing);
        }

        private void NavigationService_WillNavigate(object sender, MvvmCross.Navigation.EventArguments.IMvxNavigateEventArgs e)
        {
            if (e.ViewModel is MainViewModel)
            {
                FinishActivityEvent?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
