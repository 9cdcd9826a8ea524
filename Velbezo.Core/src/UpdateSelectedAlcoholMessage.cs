/*
 * Messenger message carrying one AlcoholModel, set in the constructor, with no action; subscribers
 * receive only the model.
 */
using Velbezo.Core.Model;
using MvvmCross.Plugin.Messenger;

namespace Velbezo.Core
{
    public class UpdateSelectedAlcoholMessage : MvxMessage
    {
        public AlcoholModel Alcohol { get; set; }

        public UpdateSelectedAlcoholMessage(object sender, AlcoholModel alcohol) : base(sender)
        {
            this.Alcohol = alcohol;
        }
    }
}
