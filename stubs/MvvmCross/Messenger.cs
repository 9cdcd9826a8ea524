// Stand-in for MvvmCross.Plugin.Messenger; written from the calls in Velbezo.Core and the example host.
// Messages are delivered on the publishing thread, in order of subscription.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender ?? throw new ArgumentNullException(nameof(sender));
        }

        public object Sender { get; }
    }

    /// <summary>
    /// Weak and Strong subscriptions are both held until Unsubscribe in this stand-in.
    /// </summary>
    public enum MvxReference
    {
        Weak,
        Strong
    }

    public class MvxSubscriptionToken
    {
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;
        void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionToken) where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    public class MvxMessengerHub : IMvxMessenger
    {
        private readonly List<(MvxSubscriptionToken Token, Type MessageType, Action<MvxMessage> Deliver)> _subscriptions = new();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
        {
            var token = new MvxSubscriptionToken();
            lock (_subscriptions)
            {
                _subscriptions.Add((token, typeof(TMessage), message => deliveryAction((TMessage)message)));
            }
            return token;
        }

        public void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionToken) where TMessage : MvxMessage
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.Token == subscriptionToken);
            }
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            List<Action<MvxMessage>> deliveries;
            lock (_subscriptions)
            {
                // Subscribers to a base message type also get every derived message here, because
                // the match uses IsInstanceOfType. The MvvmCross hub keys subscriptions by the
                // exact message type and only delivers to subscribers of the type the message is
                // published as.
                deliveries = _subscriptions.Where(s => s.MessageType.IsInstanceOfType(message)).Select(s => s.Deliver).ToList();
            }

            foreach (var deliver in deliveries)
            {
                deliver(message);
            }
        }
    }
}
