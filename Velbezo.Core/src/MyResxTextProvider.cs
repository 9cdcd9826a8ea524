/*
 * Resx text provider that starts in the given culture, or in the base default when the string is
 * empty. It switches CurrentLanguage whenever a LanguageChangedMessage arrives.
 */
using Velbezo.Core.Localization;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Plugin.ResxLocalization;
using System;
using System.Resources;

namespace Velbezo.Core
{
    public class MyResxTextProvider : MvxResxTextProvider
    {
        /// <summary>
        /// Kept in a field because the MvvmCross messenger drops a subscription once its token is
        /// collected.
        /// </summary>
        private readonly MvxSubscriptionToken _token;
        private readonly IMvxMessenger _messenger;

        public MyResxTextProvider(ResourceManager resourceManager, string cultureInfoString) : base(resourceManager)
        {
            if(!string.IsNullOrEmpty(cultureInfoString))
            {
                CurrentLanguage = new System.Globalization.CultureInfo(cultureInfoString);
            }

            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            if (_messenger != null)
            {
                _token = _messenger.Subscribe<LanguageChangedMessage>(obj => {
                    CurrentLanguage = new System.Globalization.CultureInfo(obj.LangId);
                });
            }
        }
    }
}
