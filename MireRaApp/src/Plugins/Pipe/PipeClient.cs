using MireRa.Core.Pipe;

namespace MireRa.Plugins.Pipe
{
    /// <summary>
    /// Client of a plug-in process's pipe (its PluginName): the same client as the other processes use
    /// (PipeClientService: CanConnect, PushMessage with an optional reply callback).
    /// </summary>
    public class PipeClient : PipeClientService
    {
        public PipeClient(string pipeName) : base(pipeName)
        {
        }
    }
}
