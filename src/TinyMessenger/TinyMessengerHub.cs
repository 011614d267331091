/*
 * Subscribe wraps a typed action in a Subscription with a fresh token, and Unsubscribe removes
 * every subscription holding that token. Publish delivers to each subscription whose type the
 * message is an instance of, so subscribers to a base type or interface also receive derived
 * messages. The list is locked only while read or changed, and handlers run on the publisher's
 * thread.
 */
namespace TinyMessenger
{
    public sealed class TinyMessengerHub : ITinyMessengerHub
    {
        readonly List<Subscription> _subscriptions = new List<Subscription>();

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : class, ITinyMessage
        {
            // The cast cannot fail, because Publish delivers only messages that passed
            // IsInstanceOfType for this same type.
            var subscription = new Subscription(typeof(TMessage), message => deliveryAction((TMessage)message));
            lock (_subscriptions)
                _subscriptions.Add(subscription);
            return subscription.SubscriptionToken;
        }

        public void Unsubscribe(TinyMessageSubscriptionToken subscriptionToken)
        {
            lock (_subscriptions)
                _subscriptions.RemoveAll(s => s.SubscriptionToken == subscriptionToken);
        }

        public void Publish<TMessage>(TMessage message) where TMessage : class, ITinyMessage
        {
            Subscription[] subscriptions;
            lock (_subscriptions)
                subscriptions = _subscriptions.Where(s => s.ShouldAttemptDelivery(message)).ToArray();
            foreach (var subscription in subscriptions)
                subscription.Deliver(message);
        }

        sealed class Subscription : ITinyMessageSubscription
        {
            readonly Type _messageType;
            readonly Action<ITinyMessage> _deliveryAction;

            public Subscription(Type messageType, Action<ITinyMessage> deliveryAction)
            {
                _messageType = messageType;
                _deliveryAction = deliveryAction;
            }

            public TinyMessageSubscriptionToken SubscriptionToken { get; } = new TinyMessageSubscriptionToken();

            public bool ShouldAttemptDelivery(ITinyMessage message) => _messageType.IsInstanceOfType(message);

            public void Deliver(ITinyMessage message) => _deliveryAction(message);
        }
    }
}
