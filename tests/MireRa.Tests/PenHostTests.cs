/*
 * Starts the pen host executable from the test output folder and drives it over its named pipe. A
 * long-lived client asks GetDefaultWidth and waits for a server message carrying the same Id. It
 * then sends the shutdown message and expects the process to exit with code 0, after which the
 * pipe can no longer be connected. The finally block kills the process if a failed assertion left
 * it running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using MireRa.Core.Pipe;
using NamedPipeWrapper;
using Xunit;

namespace MireRa.Tests
{
    public class PenHostTests
    {
        [Fact]
        public void HostAnswersByMessageIdAndExitsOnShutdown()
        {
            // Started and driven as the main program's ICPenServiceController does: start the exe, open
            // the long connection, ask, match the reply by Id, then send the shutdown.
            var host = Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ICPenHost.exe"));
            try
            {
                // A separate client used only to probe CanConnect, once while the host runs and
                // once after it has exited.
                var service = new PipeClientService(PipeNames.BuletoothPenPipeName);
                var longConnect = new NamedPipeClient<PipeMessage, PipeMessage>(PipeNames.BuletoothPenPipeName);
                longConnect.Start();
                Assert.True(longConnect.WaitForConnection(10000));

                var replied = new AutoResetEvent(false);
                // Replies are matched by Id, so messages with other Ids do not complete the wait.
                longConnect.ServerMessage += (c, e) =>
                {
                    if (e.Id == "GetDefaultWidth")
                        replied.Set();
                };
                longConnect.PushMessage(new PipeMessage { Id = "GetDefaultWidth" });
                Assert.True(replied.WaitOne(5000));

                Assert.True(service.CanConnect);
                longConnect.PushMessage(new PipeMessage { Id = "BuletoothPenShutdown" });
                Assert.True(host.WaitForExit(5000));
                Assert.Equal(0, host.ExitCode);
                Assert.False(service.CanConnect);
            }
            finally
            {
                if (!host.HasExited)
                    host.Kill();
            }
        }
    }
}
