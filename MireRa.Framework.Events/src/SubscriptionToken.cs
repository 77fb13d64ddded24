namespace MireRa.Framework.Events
{
    /// <summary>
    /// Identifies one subscription to an <see cref="EventBase"/>; pass it back to Unsubscribe or Contains.
    /// </summary>
    public class SubscriptionToken
    {
    }
}
