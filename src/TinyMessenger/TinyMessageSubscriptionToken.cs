namespace TinyMessenger
{
    /// <summary>
    ///     Identifies one subscription
    /// </summary>
    public sealed class TinyMessageSubscriptionToken
    {
    }
}
