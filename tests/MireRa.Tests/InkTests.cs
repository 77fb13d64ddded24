/*
 * Starts a pipe server under the side board's plugin name, sends a WithInnerBoardShow message
 * through a pipe client with the same name, and waits up to five seconds for the registered
 * handler to get it with its command and id intact.
 */
using System.Threading;
using MireRa.Core.Pipe;
using MireRa.Plugins;
using Xunit;

namespace MireRa.Tests
{
    /// <summary>
    /// The side board (MireRa.WithInnerBoard.exe) and the main program's pipe commands to it.
    /// </summary>
    public class WithInnerBoardTests
    {
        [Fact]
        public void ShowCommandSentTheMainProgramsWayReachesTheBoardsHandler()
        {
            var received = new ManualResetEventSlim();
            PipeMessage message = null;
            var pipe = new PluginContextEx(PluginName.WithInnerBoard);
            // The handler stores the message and then signals, so the asserts read message only
            // after the wait below succeeds.
            pipe.Register(m =>
            {
                message = m;
                received.Set();
            });
            pipe.StartServer();

            // As GlobalMethod.PipeSendCmdForWithInnerBoard sends it.
            var client = new PipeClientService(PluginName.WithInnerBoard);
            Assert.True(client.CanConnect);
            client.PushMessage(new PipeMessage { Id = PluginName.WithInnerBoard, Command = "WithInnerBoardShow", Message = "" }, null);

            Assert.True(received.Wait(5000));
            Assert.Equal("WithInnerBoardShow", message.Command);
            Assert.Equal(PluginName.WithInnerBoard, message.Id);
        }
    }
}
