using MireRa.Core.Pipe;

namespace MireRa.Plugins.Pipe
{
    /// <summary>
    /// Checks whether a helper process listens on its pipe (the side board, the recorder).
    /// </summary>
    public static class NamedPipeClientHelper
    {
        public static bool CanConnectPipe(string pipeName)
        {
            return new PipeClientService(pipeName).CanConnect;
        }
    }
}
