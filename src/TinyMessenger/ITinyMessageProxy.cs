namespace TinyMessenger
{
    /// <summary>
    ///     Proxy delivery handler for a message
    /// </summary>
    public interface ITinyMessageProxy
    {
        /// <summary>
        /// Delivers through the subscription, which lets the proxy control how delivery happens.
        /// </summary>
        void Deliver(ITinyMessage message, ITinyMessageSubscription subscription);
    }
}
