using Quanevel.Common.Events;

namespace Quanevel.Common.Data.Events
{
    /// <summary>
    /// Application-wide event carrying an EventParameter, so one event type serves many named
    /// notifications.
    /// </summary>
    public class GeneralEvent : CompositePresentationEvent<EventParameter>
    {

    }
}
