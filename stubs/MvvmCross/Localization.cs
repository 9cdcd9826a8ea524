// Stand-in for MvvmCross's localization and MvvmCross.Plugin.ResxLocalization; written from the
// calls in Velbezo.Core.
using System.Globalization;
using System.Linq;
using System.Resources;

namespace MvvmCross.Localization
{
    public interface IMvxTextProvider
    {
        string GetText(string namespaceKey, string typeKey, string name);
    }

    public interface IMvxLanguageBinder
    {
    }

    public class MvxLanguageBinder : IMvxLanguageBinder
    {
        public MvxLanguageBinder(string namespaceName, string typeName)
        {
        }
    }
}

namespace MvvmCross.Plugin.ResxLocalization
{
    /// <summary>
    /// Looks the key (namespace, type and name joined by dots, empty parts left out) up in the
    /// resource manager for CurrentLanguage; a missing key gives null.
    /// </summary>
    public class MvxResxTextProvider : MvvmCross.Localization.IMvxTextProvider
    {
        private readonly ResourceManager _resourceManager;

        public MvxResxTextProvider(ResourceManager resourceManager)
        {
            _resourceManager = resourceManager;
        }

        public CultureInfo CurrentLanguage { get; set; }

        public string GetText(string namespaceKey, string typeKey, string name)
        {
            var key = string.Join(".", new[] { namespaceKey, typeKey, name }.Where(part => !string.IsNullOrEmpty(part)));
            return _resourceManager.GetString(key, CurrentLanguage);
        }
    }
}
