/*
 * Tests the main program's module logic directly, using real loopback sockets, JSON and temp files
 * rather than the UI. The page-agent test sends a raw HTTP request to a CefXHRAgent on a free port
 * and reads the stored parameters back through CefBrowserHelper. The result tests check how
 * TestAnswerResult turns answer counts or a score into a band, and the homework test deserializes
 * a guidance detail by reflection. The download test pushes a file from a local test server
 * through TransportService and the DownloadManager singleton.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MireRa.CommonUtils;
using MireRa.Core.Transports;
using MireRa.Modules.FuncMenu;
using MireRa.Transports;
using Xunit;

namespace MireRa.Tests
{
    /// <summary>
    /// The main program's module logic that has no WPF fields: the agent the local exercise pages talk
    /// to, the score bands of HTML exercise results, the marked state of a homework answer, and the
    /// courseware download hand-off.
    /// </summary>
    public class ModulesTests
    {
        /// <summary>
        /// Binds to port 0 so the OS assigns an unused loopback port, reads the number from the
        /// bound endpoint, and releases it so the caller can listen on it.
        /// </summary>
        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public void PageRequest_ReachesTheViewWithItsParameters()
        {
            int port = FreePort();
            // The agent takes its port as text, and OnDataChanged is how it signals that a page
            // request's parameters are now in Data.
            CefXHRAgent agent = new CefXHRAgent(port.ToString());
            ManualResetEventSlim received = new ManualResetEventSlim();
            agent.OnDataChanged += () => received.Set();

            string status;
            using (TcpClient client = new TcpClient("127.0.0.1", port))
            {
                NetworkStream stream = client.GetStream();
                // A minimal HTTP/1.1 request with the parameters in the query string; only the
                // status line of the reply is read.
                byte[] request = Encoding.ASCII.GetBytes("GET /?op=2&question_id=q1&ot=B HTTP/1.1\r\nHost: 127.0.0.1\r\n\r\n");
                stream.Write(request, 0, request.Length);
                status = new StreamReader(stream).ReadLine();
            }

            Assert.Equal("HTTP/1.1 200 OK", status);
            // The event is awaited only after the reply arrives, with a 5 s limit, so a request
            // that never reaches the view fails instead of hanging.
            Assert.True(received.Wait(5000));
            // As ExerciseAnalysisControlVM reads it: option "B" of question "q1" was clicked (op 2).
            Assert.Equal("2", CefBrowserHelper.GetParameter(agent.Data, "op"));
            Assert.Equal("B", CefBrowserHelper.GetParameter(agent.Data, "ot"));
        }

        [Fact]
        public void ExerciseResult_BandFollowsShareOfRightAnswers()
        {
            // 8 right of 10 is 80%: the 80-89 band (C). A TAuthor exercise is banded by its score.
            TestAnswerResult result = new TestAnswerResult(null) { TrueNum = "8", ErrorNum = "2" };
            Assert.Equal(0.8, result.RightPercent);
            Assert.Equal(ScoreLevel.C, result.Level);
            // These results carry only Score and FullMarks: 100 of 100 lands in A and 59 of 100 in
            // F.
            Assert.Equal(ScoreLevel.A, new TestAnswerResult(null) { Score = "100", FullMarks = 100 }.Level);
            Assert.Equal(ScoreLevel.F, new TestAnswerResult(null) { Score = "59", FullMarks = 100 }.Level);
        }

        [Fact]
        public void ExerciseResult_WithoutAnswerCountsIsLowestBand()
        {
            // A result the tablet sent without trueNum/errorNum must not divide by zero.
            TestAnswerResult result = new TestAnswerResult(null);
            // With both counts missing, RightPercent comes out as 0 rather than NaN, and that 0
            // bands as F.
            Assert.Equal(0, result.RightPercent);
            Assert.Equal(ScoreLevel.F, result.Level);
        }

        [Fact]
        public void ExerciseResultList_CanBeClearedAndSetAgain()
        {
            // As the result panels' Loaded sets null when nobody answered, and a bar click sets a list.
            var single = new MireRa.Modules.FuncMenu.InnerResultView.SingleTypeControlVM { CurrentTestAnswerResult = null };
            single.CurrentTestAnswerResult = new System.Collections.Generic.List<TestAnswerResult>();
            Assert.NotNull(single.CurrentTestAnswerResult);
            var subjective = new MireRa.Modules.FuncMenu.InnerResultView.SubjectiveTypeControlVM { CurrentTestAnswerResult = null };
            subjective.CurrentTestAnswerResult = new System.Collections.Generic.List<TestAnswerResult>();
            Assert.NotNull(subjective.CurrentTestAnswerResult);
            var author = new MireRa.Modules.FuncMenu.InnerResultView.TAuthorTypeControlVM { CurrentTestAnswerResult = null };
            author.CurrentTestAnswerResult = new System.Collections.Generic.List<TestAnswerResult>();
            Assert.NotNull(author.CurrentTestAnswerResult);
            var other = new MireRa.Modules.FuncMenu.InnerResultView.OtherTypeControlVM { CurrentTestAnswerResult = null };
            other.CurrentTestAnswerResult = new System.Collections.Generic.List<TestAnswerResult>();
            Assert.NotNull(other.CurrentTestAnswerResult);
            var link = new MireRa.Modules.FuncMenu.InnerResultView.LinkTypeControlVM { CurrentTestAnswerResult = null };
            link.CurrentTestAnswerResult = new System.Collections.Generic.List<TestAnswerResult>();
            Assert.NotNull(link.CurrentTestAnswerResult);
        }

        [Theory]
        [InlineData("[]", 0, true)]
        [InlineData("[]", 1, false)]
        [InlineData("[{}]", 1, true)]
        [InlineData("[{}]", 2, false)]
        public void GuidanceStudent_MarkValueIsReadByWhetherTheAnswerHasAttachments(string files, int mark, bool marked)
        {
            // As HomeworkService reads a guidance detail: mark means marked as 1 with attachments, as 0 without.
            Type type = typeof(TestAnswerResult).Assembly.GetType("MireRa.Models.Homework.GuidanceDetailStudent");
            // Worked rows: fileList [{}] with mark 1 gives true, [] with mark 0 gives true, and
            // [{}] with mark 2 or [] with mark 1 gives false.
            object student = Newtonsoft.Json.JsonConvert.DeserializeObject(
                "{\"userId\":\"s1\",\"answerList\":[{\"userName\":\"Li\",\"mark\":" + mark + ",\"fileList\":" + files + "}]}", type);
            Assert.Equal(marked, type.GetProperty("IsMarked").GetValue(student));
        }

        [Fact]
        public void CoursewareDownload_IsQueuedStartedAndCompleted()
        {
            // A GUID in the name keeps each run's target file apart from any other in the temp
            // folder.
            string saveFile = Path.Combine(Path.GetTempPath(), "mirera-down-" + Guid.NewGuid().ToString("N") + ".edux");
            using (TestCmsServer server = new TestCmsServer())
            {
                try
                {
                    // As MyCoursewareVM.StartDownLoad hands a courseware to the transport library.
                    DownloadInfo info = new DownloadInfo().Create(server.Url + "file.bin", "课件", saveFile, null, Guid.NewGuid().ToString());
                    ManualResetEventSlim completed = new ManualResetEventSlim();
                    INetTask task = TransportService.AddToDownload(info, t => completed.Set());

                    // AddToDownload returns the Downloader it registered in the DownloadManager
                    // singleton, so the cast succeeds and the task is listed straight away.
                    Assert.Contains((Downloader)task, DownloadManager.Instance.TaskList);
                    // The state in the failure message shows where a download that never completed
                    // had stopped.
                    Assert.True(completed.Wait(30000), "download state " + task.State);
                    // The task is removed from the shared manager before the content check, so a
                    // failed comparison does not leave it listed for later tests.
                    DownloadManager.Instance.Remove((Downloader)task);
                    Assert.Equal(server.Content, File.ReadAllBytes(saveFile));
                }
                finally
                {
                    // Runs whether or not an assertion failed, so no temp file is left behind.
                    File.Delete(saveFile);
                }
            }
        }
    }
}
