/*
 * Messenger message with no payload: its arrival alone is the signal, and only the sender is
 * carried.
 */
using MvvmCross.Plugin.Messenger;

namespace Velbezo.Core
{
    public class ClearAlcoholsMessage : MvxMessage
    {
        public ClearAlcoholsMessage(object sender) : base(sender)
        {
        }
    }
}
