/*
 * A view model that holds the address and title of a page to show in a browser view, both taken
 * from its navigation parameter.
 */
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;

namespace Velbezo.Core.ViewModel
{
    public class BrowserViewModel : BaseViewModel, MvvmCross.ViewModels.IMvxViewModel<KeyValuePair<string, string>>
    {
        public string Url { get; set; }
        public string BrowserTitle { get; set; }

        #region Constructor
        public BrowserViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {
        }

        /// <summary>
        /// The pair's key becomes the Url and its value becomes BrowserTitle.
        /// </summary>
        public void Prepare(KeyValuePair<string, string> parameter)
        {
            Url = parameter.Key;
            BrowserTitle = parameter.Value;
        }
        #endregion
    }
}
