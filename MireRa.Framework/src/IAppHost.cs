/*
 * Host contract: it exposes an event facade and resolves instances by type.
 */
using MireRa.Framework.Events;

namespace MireRa.Framework
{
    public interface IAppHost
    {
        IEventFacade EventFacade { get; }

        T Resolve<T>();
    }
}
