namespace MireRa.Framework.Events
{
    /// <summary>
    /// The program's one entry point for pub/sub events (GetEvent) and for named functions and actions
    /// (Func/Action/AddFunc/AddAction/Remove).
    /// </summary>
    public interface IEventFacade : IEventAggregator, IFuncAggregator
    {
    }
}
