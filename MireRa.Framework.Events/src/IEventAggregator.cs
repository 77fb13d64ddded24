namespace MireRa.Framework.Events
{
    /// <summary>
    /// This interface is the main entry point for the EventAggregator.
    /// Classes requiring access to the pub/sub events will depend on
    /// this interface to retrieve instances of events.
    /// The instances are shared instances, meaning different modules can
    /// depend on this interface and retrieve a specific event and 
    /// have a shared/global type to send messages throughout the app.
    /// </summary>
    public interface IEventAggregator
    {
        /// <summary>
        /// Gets the single instance of the event managed by this EventAggregator. Multiple
        /// calls to this method with the same <typeparamref name="TEventType"/> will return the same instance.
        /// </summary>
        /// <typeparam name="TEventType">The type of event to get. This must inherit from <see cref="EventBase"/>.</typeparam>
        /// <returns>A singleton instance of an event object of type <typeparamref name="TEventType"/>.</returns>
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();

        /// <summary>
        /// Registers a mapping for a derived event type to use the instance of another event type.
        /// This enables gateway and hub patterns of communication within a composite application.
        /// The type of event to map must inherit from <see cref="EventBase"/>
        /// </summary>
        /// <typeparam name="TEventType">The type of event being intercepted/replaced.</typeparam>
        /// <param name="mockEvent">The event instance to publish or subscribe to in lieu of <typeparamref name="TEventType"/>.</param>
        void AddMapping<TEventType>(TEventType mockEvent)
            where TEventType : EventBase, new();
    }
}
