/*
 * Messenger message carrying an AlcoholEntity and a MessageAction; unlike the other alcohol
 * messages, its constructor takes the action before the entity.
 */
using Velbezo.Data.Entity;
using Velbezo.Data.Enums;
using MvvmCross.Plugin.Messenger;

namespace Velbezo.Core
{
    public class RefreshManageAlcoholMessage : MvxMessage
    {
        public MessageAction MessageAction { get; set; }
        public AlcoholEntity Alcohol { get; set; }

        public RefreshManageAlcoholMessage(object sender, MessageAction messageAction, AlcoholEntity alcohol)
            : base(sender)
        {
            this.MessageAction = messageAction;
            this.Alcohol = alcohol;
        }
    }
}
