using System;
using System.Collections.Generic;

namespace MireRa.Framework.Events
{
    /// <summary>
    /// Hands out one shared instance per event type. Create it on the UI thread: UI-thread subscribers
    /// are run on the dispatcher captured here.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();
        private readonly IDispatcherFacade uiDispatcher = new DispatcherFacade();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                EventBase existing;
                if (!events.TryGetValue(typeof(TEventType), out existing))
                {
                    existing = new TEventType();
                    existing.UIDispatcher = uiDispatcher;
                    events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }

        public void AddMapping<TEventType>(TEventType mockEvent) where TEventType : EventBase, new()
        {
            lock (events)
            {
                if (mockEvent.UIDispatcher == null)
                    mockEvent.UIDispatcher = uiDispatcher;
                events[typeof(TEventType)] = mockEvent;
            }
        }
    }
}
