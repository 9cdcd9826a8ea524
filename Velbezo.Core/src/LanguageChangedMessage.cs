/*
 * Messenger message carrying a culture name; MyResxTextProvider switches to that culture on
 * receipt.
 */
using MvvmCross.Plugin.Messenger;

namespace Velbezo.Core
{
    public class LanguageChangedMessage : MvxMessage
    {
        public string LangId { get; set; }

        public LanguageChangedMessage(object sender, string langId)
                : base(sender)
        {
            this.LangId = langId;
        }
    }
}
