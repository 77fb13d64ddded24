/*
 * Drives the answer-card server, login, workspace address, resource download and edge-server
 * fallback against fakes. A FakeReceiver stands in for the card hardware, and a JsonServer on a
 * loopback port stands in for the platform. The card tests install the fake through the static
 * AnswerCardReceivers.Find hook, start the AnswerCardServer singleton, inject reports with Send,
 * and then check what the server raised or wrote. Both the singleton and the hook are shared, so
 * each card test removes its handlers, stops the server and resets Find to return null in finally.
 * The HTTP tests point the real agents at JsonServer's URL and read back the recorded request
 * bodies.
 */
using System;
using System.Collections.Generic;
using MireRa.Device;
using MireRa.Device.AnswerCard;
using MireRa.Device.CKAnswerCard;
using Xunit;

namespace MireRa.Tests
{
    /// <summary>
    /// The main program's services. The answer-card receivers are reached through a fake receiver line handed to
    /// the server's discovery (the hardware is not here).
    /// </summary>
    public class ServicesTests
    {
        /// <summary>
        /// Write records each outgoing report and, if Reply is set, raises Received with the answer
        /// before Write returns, so the server gets a synchronous reply. Send injects a report as
        /// if the device had sent it unprompted.
        /// </summary>
        private sealed class FakeReceiver : IAnswerCardReceiver
        {
            public readonly List<byte[]> Written = new List<byte[]>();
            public Func<byte[], byte[]> Reply;

            public string Name => "fake";

            public event Action<byte[]> Received;

            public void Write(byte[] report)
            {
                Written.Add(report);
                var reply = Reply?.Invoke(report);
                if (reply != null)
                    Received?.Invoke(reply);
            }

            public void Send(params byte[] report) => Received?.Invoke(report);

            public void Dispose()
            {
            }
        }

        /// <summary>
        /// Builds a frame from header, command, payload length, payload, a checksum byte and the
        /// fixed trailing byte 0xCA. The checksum is the low byte of command plus length plus every
        /// payload byte, so CkFrame(0x5C, 0x12) gives 5C 12 00 12 CA.
        /// </summary>
        private static byte[] CkFrame(byte header, byte command, params byte[] payload)
        {
            var frame = new byte[payload.Length + 5];
            frame[0] = header;
            frame[1] = command;
            frame[2] = (byte)payload.Length;
            Array.Copy(payload, 0, frame, 3, payload.Length);
            int sum = command + payload.Length;
            foreach (var b in payload) sum += b;
            frame[frame.Length - 2] = (byte)sum;
            frame[frame.Length - 1] = 0xCA;
            return frame;
        }

        [Fact]
        public void AnswerCard_TbVoteAndStudentListGoThroughTheServer()
        {
            var tb = new FakeReceiver();
            // The receiver acknowledges every command except adding card 7.
            tb.Reply = report => new byte[] { (byte)(report[0] == 0x70 && BitConverter.ToUInt32(report, 1) == 7 ? 0xF5 : 0xF3), report[0] };
            // Only the TB type finds a receiver, so the server comes up with this one device, and
            // the test expects DeviceArrived to have fired by the time Start returns.
            AnswerCardReceivers.Find = type => type == DeviceType.TB ? tb : null;
            var server = AnswerCardServer.GetInstance();
            CardReceiverEventArgs arrived = null;
            VoteEventArgs vote = null;
            EventHandler<CardReceiverEventArgs> onArrived = (s, e) => arrived = e;
            EventHandler<VoteEventArgs> onVote = (s, e) => vote = e;
            server.DeviceArrived += onArrived;
            server.ReceiveVote += onVote;
            try
            {
                server.Start();
                Assert.True(server.IsRunning);
                Assert.Equal(DeviceType.TB, arrived.DeviceType);

                // A vote report: bytes 0x39, 0x30 read low byte first are 0x3039 = 12345, the card
                // number, and the last byte holds the vote flags, here C1 and C3 combined.
                tb.Send(0x20, 0x39, 0x30, 0, 0, (byte)(VoteType.C1 | VoteType.C3));
                Assert.Equal(12345, vote.CardNumber);
                Assert.Equal(VoteType.C1 | VoteType.C3, vote.Vote);

                // Both cards in {5, 6} get the acknowledging reply. {5, 7} returns false for the
                // whole batch because card 7's report draws the other reply byte.
                Assert.True(server.BatchInstallAccept(new long[] { 5, 6 }));
                Assert.False(server.BatchInstallAccept(new long[] { 5, 7 }));
            }
            finally
            {
                server.DeviceArrived -= onArrived;
                server.ReceiveVote -= onVote;
                server.Stop();
                // Resets the hook so that later tests find no device.
                AnswerCardReceivers.Find = type => null;
            }
        }

        [Fact]
        public void AnswerCard_CkAnswersAreReportedOnlyWithinAnAnswerSession()
        {
            var ck = new FakeReceiver();
            AnswerCardReceivers.Find = type => type == DeviceType.CK ? ck : null;
            var server = AnswerCardServer.GetInstance();
            var answers = new List<Tuple<uint, List<MultiAnswerQuestionData>>>();
            Action<uint, List<MultiAnswerQuestionData>> onAnswer = (card, list) => answers.Add(Tuple.Create(card, list));
            server.CKAnswerCardMsgReceived += onAnswer;
            try
            {
                server.StartCKServer();
                // Card 0x0102 (bytes 02 01, low byte first, as the assertion below reads it)
                // answers question 1 with B. Sent before any session has started, it must be
                // ignored.
                byte[] answer = CkFrame(0x5A, 0x10, 0x02, 0x01, 0, 0, 1, 1, (byte)AnswerQuestionType.SingleChoice, (byte)AnswerChoiceItem.B);
                ck.Send(answer);
                Assert.Empty(answers);

                server.StartAnswerCardAnswer(new List<MultiAnswerQuestionData>
                {
                    new MultiAnswerQuestionData { QuestionNumber = 1, QuestionType = AnswerQuestionType.SingleChoice, QuestionChoiceRange = (AnswerChoiceItem)15 }
                });
                // Starting the session must write exactly this frame for the one question, checked
                // byte for byte, checksum included.
                Assert.Equal(CkFrame(0x5C, 0x10, 1, 1, (byte)AnswerQuestionType.SingleChoice, 15), ck.Written[0]);

                var corrupt = (byte[])answer.Clone();
                // Bumping the checksum byte makes the frame fail its check, so of the two frames
                // sent next only the intact one may be reported.
                corrupt[corrupt.Length - 2]++;
                ck.Send(corrupt);
                ck.Send(answer);
                var single = Assert.Single(answers);
                Assert.Equal(0x0102u, single.Item1);
                Assert.Equal(AnswerChoiceItem.B, Assert.Single(single.Item2).QuestionChoiceRange);

                // Once the session ends, the same frame is ignored again, and the server must have
                // written a second frame with command 0x12 and an empty payload.
                server.StopAnswerCardAnswer();
                ck.Send(answer);
                Assert.Single(answers);
                Assert.Equal(CkFrame(0x5C, 0x12), ck.Written[1]);
            }
            finally
            {
                server.CKAnswerCardMsgReceived -= onAnswer;
                server.StopCKServer();
                AnswerCardReceivers.Find = type => null;
            }
        }

        /// <summary>Serves one JSON reply per request on 127.0.0.1 and records the request bodies.</summary>
        private sealed class JsonServer : IDisposable
        {
            private readonly System.Net.HttpListener listener = new System.Net.HttpListener();
            public readonly List<string> Bodies = new List<string>();
            public readonly string Url;

            public JsonServer(string reply)
            {
                int port = FreePort();
                Url = "http://127.0.0.1:" + port + "/";
                listener.Prefixes.Add(Url);
                listener.Start();
                // A background thread answers requests one at a time with the same reply. It
                // records each body under a lock because the test reads Bodies from its own
                // thread. Dispose closes the listener, which makes the pending GetContext throw
                // and ends the loop through the empty catch.
                new System.Threading.Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            var context = listener.GetContext();
                            using (var reader = new System.IO.StreamReader(context.Request.InputStream))
                                lock (Bodies) Bodies.Add(reader.ReadToEnd());
                            var data = System.Text.Encoding.UTF8.GetBytes(reply);
                            context.Response.ContentType = "application/json";
                            context.Response.OutputStream.Write(data, 0, data.Length);
                            context.Response.Close();
                        }
                    }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();
            }

            /// <summary>
            /// The same port probe as in ModulesTests: port 0 lets the OS choose a port, and the
            /// listener is stopped so the caller can bind it.
            /// </summary>
            public static int FreePort()
            {
                var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                l.Start();
                int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
                l.Stop();
                return port;
            }

            public void Dispose() => listener.Close();
        }

        [Fact]
        public void Login_UserInfoComesFromThePlatformLoginServer()
        {
            using (var server = new JsonServer("{\"result\":\"000000\",\"usessionid\":\"S1\",\"userinfo\":{}}"))
            {
                // The last argument is the full login URL. A result of "000000" yields a user
                // whose USessionId comes from usessionid.
                var user = new MireRa.TerminalServices.UserServiceAgent().GetPlatFormUserInfo("teacher", "pw", "P1", "P2", server.Url + "login");
                Assert.Equal("S1", user.USessionId);
                // The request body is JSON containing the account, written with a space after the
                // colon.
                Assert.Contains("\"account\": \"teacher\"", server.Bodies[0]);
            }
            using (var server = new JsonServer("{\"result\":\"301003\",\"desc\":\"wrong\"}"))
            {
                // A result code of 301003 is raised as a LoginException carrying that code, rather
                // than returned as a user.
                var e = Assert.Throws<MireRa.Core.LoginException>(() => new MireRa.TerminalServices.UserServiceAgent().GetPlatFormUserInfo("teacher", "bad", "P1", "P2", server.Url + "login"));
                Assert.Equal("301003", e.Code);
            }
        }

        [Fact]
        public void Login_EachInterfaceKeepsItsOwnWorkspaceAddress()
        {
            var current = new MireRa.Model.ClientInterfaceInfo { WorkspaceUrl = "http://a/ws?x=1&uid=old" };
            var user = new MireRa.Model.User { Personid = "U1", USessionId = "S1", ClientCurrentInterfaceInfo = current };
            // The address passed in wins over the current interface's WorkspaceUrl. Its uid is
            // replaced by Personid, and usid from USessionId is appended, giving
            // x=2&uid=U1&usid=S1.
            Assert.Equal("http://b/ws?x=2&uid=U1&usid=S1", MireRa.Services.UserManager.Instance.GetWorkspaceUrl("http://b/ws?x=2&uid=old", user));
            // Without a uid in the address, both uid and usid are appended, with the same result.
            Assert.Equal("http://b/ws?x=2&uid=U1&usid=S1", MireRa.Services.UserManager.Instance.GetWorkspaceUrl("http://b/ws?x=2", user));
        }

        [Fact]
        public void LocalUser_SemesterTypeIsReadFromTheServerKey()
        {
            var user = Newtonsoft.Json.JsonConvert.DeserializeObject<MireRa.Model.LocalUser>("{\"userName\":\"teacher\",\"semesterType\":\"2\"}");
            // The JSON key semesterType must map to SemesterType as a string.
            Assert.Equal("2", user.SemesterType);
        }

        /// <summary>Holds the first report long enough for a small loopback download to finish.</summary>
        private sealed class FirstReportHeld : IProgress<int>
        {
            private int calls;

            /// <summary>
            /// The first call blocks for 1 s, and later calls return at once. Interlocked keeps the
            /// count right if reports arrive on several threads.
            /// </summary>
            public void Report(int value)
            {
                if (System.Threading.Interlocked.Increment(ref calls) == 1)
                    System.Threading.Thread.Sleep(1000);
            }
        }

        [Fact]
        public void ResourceDownload_ReturnsWhenTheFileFinishesBeforeTheWait()
        {
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".json");
            using (var server = new JsonServer("{}"))
            {
                var resource = new MireRa.Model.ResourceModel { ResDownloadUrl = server.Url + "res" };
                var item = new MireRa.Services.ResourceAgent.DownloadItem(resource, path, System.Threading.CancellationToken.None, new FirstReportHeld());
                // Runs on a worker thread with a 10 s limit, so a Download that keeps waiting
                // after the file is done fails the test instead of hanging it.
                var download = System.Threading.Tasks.Task.Run(() => item.Download(resource));
                Assert.True(download.Wait(10000));
                Assert.True(download.Result);
                // The saved file holds exactly the server's reply body.
                Assert.Equal("{}", System.IO.File.ReadAllText(path));
                item.Dispose();
                System.IO.File.Delete(path);
            }
        }

        [Fact]
        public void EdgeServer_RequestFallsBackToTheCloudWhenTheEdgeServerIsDown()
        {
            using (var cloud = new JsonServer("{\"result\":\"000000\",\"data\":{}}"))
            {
                // A free port with nothing listening on it, so the edge request is refused.
                string deadEdge = "http://127.0.0.1:" + JsonServer.FreePort() + "/edge";
                // Posts to the edge address first. With the edge down, the agent must succeed
                // against the cloud address and report that URL as the one it used.
                var agent = MireRa.EdgeServ.EdgeServHttp.HttpPostAgent(true, deadEdge, cloud.Url + "cloud", "{\"q\":1}");
                Assert.True(agent.IsSucceed);
                Assert.Equal(cloud.Url + "cloud", agent.Url);
            }
        }
    }
}
