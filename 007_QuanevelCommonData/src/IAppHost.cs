using Quanevel.Common.Events;

namespace Quanevel.Common.Data
{
    /// <summary>
    /// Contract for the host stored once in AppContext.Current, exposing its event facade.
    /// </summary>
    public interface IAppHost
    {
        IEventFacade EventFacade { get; }
    }
}
