namespace MireRa.Framework.Events
{
    /// <summary>
    /// <see cref="IEventFacade"/> over a <see cref="FuncAggregator"/> (named functions) and an
    /// <see cref="EventAggregator"/> (events). Create it on the UI thread.
    /// </summary>
    public class EventFacade : FuncAggregator, IEventFacade
    {
        private readonly IEventAggregator events = new EventAggregator();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            return events.GetEvent<TEventType>();
        }

        public void AddMapping<TEventType>(TEventType mockEvent) where TEventType : EventBase, new()
        {
            events.AddMapping(mockEvent);
        }
    }
}
