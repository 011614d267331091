namespace TinyMessenger
{
    /// <summary>
    ///     Base interface for all subscriptions
    /// </summary>
    /// <seealso cref="ITinyMessageSubscription" />
    public interface ITinyMessageSubscription
    {
        /// <summary>
        ///     Token for this Susbcription
        /// </summary>
        /// <value>Subscription token</value>
        TinyMessageSubscriptionToken SubscriptionToken { get; }

        /// <summary>
        ///     Does this subscription require the calling of the filter function?
        /// </summary>
        /// <param name="message">Message instance to test</param>
        /// <returns>True if the filter should be called</returns>
        bool ShouldAttemptDelivery(ITinyMessage message);

        /// <summary>
        ///     Deliver <paramref name="message"/> to the subscriber
        /// </summary>
        /// <param name="message">Message to deliver</param>
        void Deliver(ITinyMessage message);
    }
}
