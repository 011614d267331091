namespace TinyMessenger
{
    /// <summary>
    ///     Delivers each published message to every subscriber of its type
    /// </summary>
    public interface ITinyMessengerHub
    {
        TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : class, ITinyMessage;

        void Unsubscribe(TinyMessageSubscriptionToken subscriptionToken);

        void Publish<TMessage>(TMessage message) where TMessage : class, ITinyMessage;
    }
}
