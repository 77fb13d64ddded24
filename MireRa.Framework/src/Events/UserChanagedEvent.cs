/*
 * Declares an event type whose payload is an IUser.
 */
using MireRa.Framework.Events;
using MireRa.Interface;

namespace MireRa.Framework
{
    public class UserChanagedEvent : CompositePresentationEvent<IUser>
    {
    }
}
