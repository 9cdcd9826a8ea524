/*
 * Wraps an AlcoholModel in an MvvmCross messenger message and records the publishing object as its
 * sender.
 */
using MvvmCross.Plugin.Messenger;
using Velbezo.Core.Model;

namespace Velbezo.Core
{
    public class AddHistoricalAlcoholMessage : MvxMessage
    {
        public AlcoholModel Alcohol { get; set; }

        public AddHistoricalAlcoholMessage(object sender, AlcoholModel alcohol) : base(sender)
        {
            Alcohol = alcohol;
        }
    }
}
