/*
 * Checks the resumable upload, cancel and ranged download tasks against TestCmsServer, an
 * HttpListener on a loopback port that records every request. Upload tests build an UploaderInfo,
 * point its settings at the server and add the task to the shared UploadManager. They poll the
 * task state and then compare the bytes the server assembled from resume posts with the file on
 * disk. The download test seeds a partial file and checks both the Range request and the finished
 * file. TestCmsServer answers each route with fixed JSON, writes resume chunks into Uploaded at
 * their posted position and serves a 100000-byte Content with byte ranges.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using MireRa.Transports;
using Xunit;

namespace MireRa.Tests
{
    public class TransportsTests
    {
        [Fact]
        public void UploadSendsTheFileChunkByChunkAtTheServersPositions()
        {
            // A seeded random payload of 150000 bytes, large enough that the uploader sends it in
            // three resume posts, as asserted below.
            byte[] data = new byte[150000];
            new Random(1).NextBytes(data);
            string file = Path.Combine(Path.GetTempPath(), "mirera-up-" + Guid.NewGuid().ToString("N") + ".mp4");
            File.WriteAllBytes(file, data);

            using (var server = new TestCmsServer())
            {
                var info = new UploaderInfo().Create(file, "up1", "u1", "Lesson.mp4");
                info.Setting = server.Setting;
                var task = (Uploader)info.CreateTask();
                UploadManager.Instance.Add(task, true);

                Assert.True(TestCmsServer.WaitUntil(() => task.State == TaskState.Ended, 30000), "upload state " + task.State);
                // Removed from the shared singleton manager so that it does not linger into later
                // tests.
                UploadManager.Instance.Remove(task);
                // Matches only if every chunk was written at the position the uploader posted.
                Assert.Equal(data, server.Uploaded.ToArray());
                Assert.Equal(3, server.Requests.Count(r => r.StartsWith("POST /resume")));
                Assert.Equal(100, task.Progress);
            }
        }

        [Fact]
        public void RestoredUploadWhoseFidTheServerNoLongerListsStartsOverAndCompletes()
        {
            byte[] data = new byte[150000];
            new Random(3).NextBytes(data);
            string file = Path.Combine(Path.GetTempPath(), "mirera-up-" + Guid.NewGuid().ToString("N") + ".mp4");
            File.WriteAllBytes(file, data);

            using (var server = new TestCmsServer())
            {
                var info = new UploaderInfo().Create(file, "up2", "u1", "Lesson.mp4");
                var setting = server.Setting;
                // Routed to /nofiles, which lists no uncompleted files, so the saved fid OLD at
                // position 65536 is unknown to the server and the whole file must still arrive.
                setting.UncompletedFilesUrl = server.Url + "nofiles";
                info.Setting = setting;
                info.UploadFileInfo = new UploadFileInfo { FId = "OLD", FileLength = data.Length, FilePos = 65536 };
                var task = (Uploader)info.CreateTask();
                UploadManager.Instance.Add(task, true);

                // Also stops on Error so that a failure is reported at once instead of after the
                // timeout.
                Assert.True(TestCmsServer.WaitUntil(() => task.State == TaskState.Ended || task.State == TaskState.Error, 30000), "upload state " + task.State);
                UploadManager.Instance.Remove(task);
                Assert.Equal(TaskState.Ended, task.State);
                Assert.Equal(data, server.Uploaded.ToArray());
            }
        }

        [Fact]
        public void CancelAsksTheServerToDeleteTheUploadsFid()
        {
            using (var server = new TestCmsServer())
            {
                // An empty temp file; the upload is cancelled before it ever runs, so its content
                // does not matter.
                var info = new UploaderInfo().Create(Path.GetTempFileName(), "up3", "u1");
                var setting = server.Setting;
                // A task not started yet still addresses the edge server.
                setting.Edge_UncompletedFilesUrl = setting.UncompletedFilesUrl;
                // Both the edge and the regular delete address point to /delete, so the request is
                // caught whichever one the task uses.
                setting.DeleteUncompleteFiles = setting.Edge_DeleteUncompleteFiles = server.Url + "delete";
                info.Setting = setting;
                info.UploadFileInfo = new UploadFileInfo { FId = "F7", FileLength = 10 };
                var task = (Uploader)info.CreateTask();

                task.Cancel();

                // On failure the message lists every recorded request.
                Assert.True(TestCmsServer.WaitUntil(() => server.Requests.Any(r => r.StartsWith("POST /delete") && r.Contains("F7")), 10000),
                    string.Join("\n", server.Requests));
            }
        }

        [Fact]
        public void RestoredDownloadAsksForTheRestByRangeAndCompletesTheFile()
        {
            string file = Path.Combine(Path.GetTempPath(), "mirera-down-" + Guid.NewGuid().ToString("N") + ".bin");
            using (var server = new TestCmsServer())
            {
                // As NetTaskStore restores it: 40000 bytes already on disk, the server takes ranges.
                File.WriteAllBytes(file, server.Content.Take(40000).ToArray());
                var info = new DownloadInfo().Create(server.Url + "file.bin", "file", file, "down1", "u1");
                info.FileSize = server.Content.Length;
                // LastFileLength 40000 with AcceptRanges lets the downloader continue from byte
                // 40000 instead of starting over.
                info.DownloadFileInfo = new DownloadFileInfo { FileSize = server.Content.Length, LastFileLength = 40000, AcceptRanges = true };
                var task = (Downloader)info.CreateTask();
                DownloadManager.Instance.Add(task, true);

                Assert.True(TestCmsServer.WaitUntil(() => task.State == TaskState.Ended, 30000), "download state " + task.State);
                DownloadManager.Instance.Remove(task);
                // The record format is "GET path range", so this proves an open-ended range
                // request from byte 40000.
                Assert.Contains("GET /file.bin bytes=40000-", server.Requests);
                Assert.Equal(server.Content, File.ReadAllBytes(file));
            }
        }
    }

    /// <summary>
    /// The course/CMS server of the tests on 127.0.0.1: the resumable upload (fid, resume), a file
    /// served with ranges, the heartbeat, and any other POST answered {"result":"000000"} with a lesson
    /// id. Requests are recorded as "METHOD path range-or-body".
    /// </summary>
    internal sealed class TestCmsServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Written from the serving thread and read from tests, so every access takes a lock on the
        /// list.
        /// </summary>
        private readonly List<string> requests = new List<string>();

        public string Url { get; }

        /// <summary>
        /// Byte i*7 wraps modulo 256, e.g. i = 40 gives 280, stored as 24.
        /// </summary>
        public byte[] Content { get; } = Enumerable.Range(0, 100000).Select(i => (byte)(i * 7)).ToArray();

        /// <summary>
        /// Resume chunks are written here at their posted offsets under a lock on the stream.
        /// </summary>
        public MemoryStream Uploaded { get; } = new MemoryStream();

        /// <summary>
        /// A new object on each read, so a test can change its copy without touching the server.
        /// </summary>
        public ServerSetting Setting => new ServerSetting { CreateFidUrl = Url + "fid", FileResumeUrl = Url + "resume", UncompletedFilesUrl = Url + "uncompleted" };

        /// <summary>
        /// A snapshot taken under the lock, safe to enumerate while requests keep arriving.
        /// </summary>
        public string[] Requests { get { lock (requests) return requests.ToArray(); } }

        public TestCmsServer()
        {
            // Binding port 0 and releasing it yields a free port for the HttpListener prefix.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Checks the condition before each 100 ms sleep, returning true at once if it already
        /// holds and false once the deadline has passed.
        /// </summary>
        public static bool WaitUntil(Func<bool> condition, int timeout)
        {
            var end = DateTime.Now.AddMilliseconds(timeout);
            while (!condition())
            {
                if (DateTime.Now > end) return false;
                Thread.Sleep(100);
            }
            return true;
        }

        /// <summary>
        /// The loop ends when Dispose closes the listener and GetContext throws; errors from Handle
        /// are swallowed and the response is still closed, so the client is not left waiting.
        /// </summary>
        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(context); }
                catch (Exception) { }
                context.Response.Close();
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var body = new MemoryStream();
            request.InputStream.CopyTo(body);
            // ISO-8859-1 maps each byte to one character, so string offsets in text equal byte
            // offsets in body, which /resume depends on.
            string text = Encoding.GetEncoding("ISO-8859-1").GetString(body.ToArray());
            string path = request.Url.AbsolutePath;
            // GET requests record the Range header, empty when absent; other methods record the
            // body as UTF-8.
            lock (requests) requests.Add(request.HttpMethod + " " + path + " " + (request.HttpMethod == "GET" ? request.Headers["Range"] : Encoding.UTF8.GetString(body.ToArray())));

            if (path == "/file.bin")
            {
                // Only open-ended ranges: "bytes=40000-" gives from 40000, status 206,
                // Content-Range "bytes 40000-99999/100000" and 60000 bytes sent.
                var range = Regex.Match(request.Headers["Range"] ?? "", @"bytes=(\d+)-");
                int from = range.Success ? int.Parse(range.Groups[1].Value) : 0;
                context.Response.AddHeader("Accept-Ranges", "bytes");
                if (range.Success)
                {
                    context.Response.StatusCode = 206;
                    context.Response.AddHeader("Content-Range", "bytes " + from + "-" + (Content.Length - 1) + "/" + Content.Length);
                }
                context.Response.ContentLength64 = Content.Length - from;
                context.Response.OutputStream.Write(Content, from, Content.Length - from);
            }
            else if (path == "/hdcourse/heartBeat/check")
            {
                Reply(context, "ok");
            }
            else if (path == "/fid")
            {
                // Echoes the posted fileLength and always issues fid F1 starting at position 0.
                string length = Regex.Match(text, @"fileLength=(\d+)").Groups[1].Value;
                Reply(context, "{\"result\":\"000000\",\"data\":{\"fid\":\"F1\",\"fileLength\":" + length + ",\"filePos\":0}}");
            }
            else if (path == "/nofiles")
            {
                Reply(context, "{\"result\":\"000000\",\"data\":{\"uncompletedFiles\":[]}}");
            }
            else if (path == "/resume")
            {
                long pos = long.Parse(Field(text, "filePos"));
                // The chunk starts after the blank line that follows the part's headers and ends
                // before the last boundary; a chunk at pos 0 with count 65536 makes the reply's
                // filePos 65536.
                int start = text.IndexOf("\r\n\r\n", text.IndexOf("name=\"part\"")) + 4;
                int count = text.LastIndexOf("\r\n--") - start;
                lock (Uploaded)
                {
                    Uploaded.Position = pos;
                    Uploaded.Write(body.ToArray(), start, count);
                }
                Reply(context, "{\"result\":\"000000\",\"data\":{\"fid\":\"F1\",\"fileLength\":" + Field(text, "fileLength") + ",\"filePos\":" + (pos + count) + "}}");
            }
            else
            {
                // Any other route gets success with cid C1.
                Reply(context, "{\"result\":\"000000\",\"data\":{\"cid\":\"C1\"}}");
            }
        }

        private static string Field(string multipart, string name)
        {
            // Takes the form field's value up to the first carriage return.
            return Regex.Match(multipart, "name=\"" + name + "\"\r\n\r\n([^\r]*)").Groups[1].Value;
        }

        private static void Reply(HttpListenerContext context, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            // Closing the listener makes Serve's pending GetContext throw and ends its thread.
            listener.Close();
        }
    }
}
