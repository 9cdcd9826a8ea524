/*
 * Messenger message that hands one CustomAlcoholModel, set once in the constructor, to every
 * subscriber of this type.
 */
using Velbezo.Core.Model;
using MvvmCross.Plugin.Messenger;

namespace Velbezo.Core
{
    public class EditAlcoholMessage : MvxMessage
    {
        public CustomAlcoholModel Alcohol { get; set; }

        public EditAlcoholMessage(object sender, CustomAlcoholModel alcohol)
            : base(sender)
        {
            this.Alcohol = alcohol;
        }
    }
}
