/*
 * Declares an event type whose payload is an EventParameter.
 */
using MireRa.Framework.Events;

namespace MireRa.Framework
{
    public class GeneralEvent : CompositePresentationEvent<EventParameter>
    {

    }
}
