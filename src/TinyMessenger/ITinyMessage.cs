namespace TinyMessenger
{
    /// <summary>
    ///     Base interface for all messages
    /// </summary>
    public interface ITinyMessage
    {
        /// <summary>
        ///     Reference for the sender
        /// </summary>
        /// <value>Message sender</value>
        object Sender { get; }
    }
}
