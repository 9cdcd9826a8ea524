/*
 * Abstract BaseViewModel subclass that only adds a ShowAdEvent handler property and a protected
 * selectedProcess string for derived view models to set and raise.
 */
using System;
using Velbezo.Core.Service;
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;

namespace Velbezo.Core.ViewModel
{
	public abstract class BaseInterstitialAdViewModel : BaseViewModel
	{
        protected string selectedProcess;

        public EventHandler ShowAdEvent { get; set; }

        public BaseInterstitialAdViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
		{
		}
	}
}
