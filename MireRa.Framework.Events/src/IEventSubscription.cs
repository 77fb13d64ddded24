using System;

namespace MireRa.Framework.Events
{
    /// <summary>
    /// Define the behavior of a subscription from an <see cref="EventBase"/>.
    /// </summary>
    public interface IEventSubscription
    {
        /// <summary>
        /// Gets or sets the <see cref="SubscriptionToken"/> for this subscription.
        /// </summary>
        SubscriptionToken SubscriptionToken { get; set; }

        /// <summary>
        /// Gets the execution strategy that will invoke the delegate passed to the
        /// <see cref="EventBase"/> on subscription.
        /// </summary>
        /// <returns>An action that invokes the subscribed delegate with the event arguments.</returns>
        Action<object[]> GetExecutionStrategy();
    }
}
