/*
 * Messenger message pairing an AlcoholModel with a MessageAction; it has the same shape as
 * AfterDrinkAlcoholMessage but carries the AlcoholModel type.
 */
using Velbezo.Core.Model;
using Velbezo.Data.Enums;
using MvvmCross.Plugin.Messenger;

namespace Velbezo.Core
{
    public class CalculateMessage : MvxMessage
    {
        public MessageAction MessageAction { get; set; }
        public AlcoholModel Alcohol { get; set; }

        public CalculateMessage(object sender, AlcoholModel alcohol, MessageAction messageAction)
            : base(sender)
        {
            this.Alcohol = alcohol;
            this.MessageAction = messageAction;
        }
    }
}
