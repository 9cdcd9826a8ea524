/*
 * Messenger message that carries an after-drink alcohol model together with a MessageAction, so
 * subscribers know which model changed and what to do with it.
 */
using Velbezo.Core.Model;
using Velbezo.Data.Enums;
using MvvmCross.Plugin.Messenger;

namespace Velbezo.Core
{
    public class AfterDrinkAlcoholMessage : MvxMessage
    {
        public MessageAction MessageAction { get; set; }
        public AfterDrinkAlcoholModel Alcohol { get; set; }

        public AfterDrinkAlcoholMessage(object sender, AfterDrinkAlcoholModel alcohol, MessageAction messageAction)
            : base(sender)
        {
            this.Alcohol = alcohol;
            this.MessageAction = messageAction;
        }
    }
}
