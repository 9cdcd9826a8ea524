/*
 * View model for the calculator screen; it adds nothing to the base class and only passes on its
 * constructor dependencies.
 */
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;

namespace Velbezo.Core.ViewModel
{
    public class CalculatorViewModel : BaseViewModel
    {
        public CalculatorViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {

        }
    }
}
