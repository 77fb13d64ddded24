/*
 * Exercises the update flow against an in-process HTTP server on a free loopback port that answers
 * version checks, package info and package downloads. Each test builds a real zip from a temporary
 * folder and serves it. The first test drives the static UpdateService through three check answers
 * in a row, so the state it keeps carries from one phase to the next. The second writes the
 * program's config so that the silent update fires in the current minute. The third seeds a
 * half-finished download to check resuming and the restart after a failed hash.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using MireRa.CommonUtils;
using Update;
using Xunit;

namespace MireRa.Tests
{
    public class UpdateTests
    {
        /// <summary>Update server on 127.0.0.1: /check, /info (JSON) and /zip (the package, honouring Range).</summary>
        private class UpdateServer : IDisposable
        {
            /// <summary>
            /// Runs on a background thread; Check, LastRange and ZipRequests are shared with the
            /// test thread, so tests set Check before triggering a request and read the others
            /// afterwards.
            /// </summary>
            private readonly HttpListener _listener = new HttpListener();
            private readonly byte[] _zip;
            public readonly string Url;
            public string Check;
            public string LastRange;
            public int ZipRequests;

            public UpdateServer(byte[] zip)
            {
                _zip = zip;
                // Binding port 0 lets the OS pick a free port, which is read and released so
                // HttpListener can claim it.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
                probe.Stop();
                _listener.Prefixes.Add(Url);
                _listener.Start();
                new Thread(Serve) { IsBackground = true }.Start();
            }

            private void Serve()
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext ctx;
                    // Closing the listener in Dispose makes GetContext throw, which ends the
                    // serving thread.
                    try { ctx = _listener.GetContext(); } catch { return; }
                    byte[] body;
                    if (ctx.Request.Url.AbsolutePath == "/zip")
                    {
                        Interlocked.Increment(ref ZipRequests);
                        LastRange = ctx.Request.Headers["Range"];
                        // Substring(6) skips the "bytes=" prefix, so "bytes=1500-3000" gives start
                        // 1500. The end of the range is ignored and the rest of the package is
                        // sent.
                        int start = LastRange == null ? 0 : int.Parse(LastRange.Substring(6).Split('-')[0]);
                        if (LastRange != null) ctx.Response.StatusCode = 206;
                        body = _zip.Skip(start).ToArray();
                    }
                    else
                    {
                        // Any path other than /check and /zip gets the info JSON, whose packageMd5
                        // is the hash of the served zip, so a client can verify what it downloads.
                        var json = ctx.Request.Url.AbsolutePath == "/check" ? Check
                            : "{\"result\":\"000000\",\"data\":{\"id\":\"v2\",\"packageId\":\"pkg\",\"packageMd5\":\"" + Md5(_zip) + "\",\"count\":\"1\",\"fileList\":[]}}";
                        body = System.Text.Encoding.UTF8.GetBytes(json);
                    }
                    ctx.Response.ContentLength64 = body.Length;
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                }
            }

            public void Dispose() => _listener.Close();
        }

        private class TestApp : IUpdateApp
        {
            private readonly string _url;
            public TestApp(string url) { _url = url; }
            public string UserId => "teacher1";
            public string PlatformCode => "p1";
            /// <summary>
            /// Each access builds a fresh config, and every URL is the server root plus one route.
            /// </summary>
            public UpdateCfg UpdateCfg => new UpdateCfg
            {
                SoftType = "1",
                UpgradeFlag = "1",
                NewVersionUrl = _url + "check",
                GetSoftUpdateInfoUrl = _url + "info",
                UpgradeZipFileUrl = _url + "zip"
            };
        }

        /// <summary>
        /// Lowercase hex, two characters per byte, matching the format placed in the info JSON.
        /// </summary>
        private static string Md5(byte[] data)
            => string.Concat(MD5.Create().ComputeHash(data).Select(b => b.ToString("x2")));

        private static byte[] MakePackage()
        {
            var dir = Path.Combine(Path.GetTempPath(), "upd-src-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The text begins with "new version", which the first test looks for after unpacking.
            File.WriteAllText(Path.Combine(dir, "readme.txt"), "new version " + new string('x', 2000));
            var zip = dir + ".zip";
            ZiplibHelper.Zip(dir, zip);
            return File.ReadAllBytes(zip);
        }

        /// <summary>
        /// force is placed into forceUpdate as "0" for an optional update or "1" for a forced one,
        /// with a version code of 3.2.1.1234.
        /// </summary>
        private static string CheckJson(string force)
            => "{\"result\":\"000000\",\"isNew\":\"1\",\"data\":{\"id\":\"v2\",\"versionCode\":\"3.2.1.1234\",\"updateContent\":\"fixes\",\"forceUpdate\":\"" + force + "\"}}";

        [Fact]
        public void StartupCheckDecidesNoneOptionalAndForce()
        {
            // Removes output left by earlier runs, so the readme assertion below can only pass on
            // a fresh unpack.
            var downloads = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "download");
            if (Directory.Exists(downloads)) Directory.Delete(downloads, true);
            using (var server = new UpdateServer(MakePackage()))
            {
                // UpdateService is static, so this registration and its Config and CheckState
                // persist through all three phases.
                UpdateService.RegisterApp(new TestApp(server.Url));

                // No new version: startup goes on, nothing to download.
                server.Check = "{\"result\":\"000000\",\"isNew\":\"0\"}";
                Assert.False(UpdateService.CheckForceUpdate());
                UpdateService.CheckAndDownload();
                // With isNew "0", the test expects the background check to end in the Error state
                // with no Config.
                Assert.True(SpinWait.SpinUntil(() => UpdateService.CheckState == UpdateService.CheckStateType.Error, 10000));
                Assert.Null(UpdateService.Config);

                // Optional version: startup goes on, the package is downloaded and unpacked in the background.
                server.Check = CheckJson("0");
                Assert.False(UpdateService.CheckForceUpdate());
                UpdateService.CheckAndDownload();
                Assert.True(SpinWait.SpinUntil(() => UpdateService.CheckState == UpdateService.CheckStateType.Downloaded, 15000));
                // The four-part code 3.2.1.1234 is expected to display as its first three parts.
                Assert.Equal("3.2.1", UpdateService.GetVersionText(UpdateService.Config.versionCode));
                Assert.StartsWith("new version", File.ReadAllText(Path.Combine(downloads, "update", "readme.txt")));

                // Forced version: startup stops.
                server.Check = CheckJson("1");
                Assert.True(UpdateService.CheckForceUpdate());
            }
        }

        [Fact]
        public void ServiceUpdatesAtItsMinuteAndStartsTheInstaller()
        {
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            var config = Path.Combine(Path.GetDirectoryName(typeof(MireRa.TaskService.Common.ConfigHelper).Assembly.Location), "MireRaApp.exe.config");
            // The existing config is saved so the finally block can restore it, or delete the file
            // if there was none.
            var kept = File.Exists(config) ? File.ReadAllText(config) : null;
            var installer = Path.Combine(bin, "Updater.exe");
            var ran = Path.Combine(bin, "updater-ran");
            File.Delete(ran);
            if (Directory.Exists(Path.Combine(bin, "download"))) Directory.Delete(Path.Combine(bin, "download"), true);
            // The installer stand-in marks that it was started.
            File.WriteAllText(installer, "#!/bin/sh\necho ran > updater-ran\n");
            // Without the execute bit the script written above could not be started as a process.
            System.Diagnostics.Process.Start("chmod", "+x " + installer).WaitForExit();
            using (var server = new UpdateServer(MakePackage()))
            {
                server.Check = CheckJson("0");
                // At second 59 the minute might roll over between writing HH:mm and the timer's
                // check. For example, at 10:14:59 a 1.5 second sleep moves the run to 10:15:00.5,
                // so both fall in the same minute.
                if (DateTime.Now.Second >= 59) Thread.Sleep(1500);
                // The program's config names the update server and the minute of the silent update.
                File.WriteAllText(config, "<configuration><appSettings>"
                    + "<add key=\"HDDomain\" value=\"" + server.Url.TrimEnd('/') + "\" /><add key=\"GetCheckNewUrl\" value=\"/check\" />"
                    + "<add key=\"GetNewVersionFilesUrl\" value=\"/info\" /><add key=\"GetUpgradeZipFileUrl\" value=\"/zip\" />"
                    + "<add key=\"SlientUpdateTime\" value=\"" + DateTime.Now.ToString("HH:mm") + "\" /></appSettings></configuration>");
                try
                {
                    // Returns at once; the test then polls for the marker file the script writes.
                    new WindowsServiceHost.SilentUpdate.SlientUpdateMain().StartTimer();

                    Assert.True(SpinWait.SpinUntil(() => File.Exists(ran), 15000));
                    // Exactly one package request means the update downloaded the zip once before
                    // starting the installer.
                    Assert.Equal(1, server.ZipRequests);
                }
                finally
                {
                    if (kept != null) File.WriteAllText(config, kept); else File.Delete(config);
                    File.Delete(installer);
                }
            }
        }

        [Fact]
        public void BreakDownloadResumesWithRangeAndRestartsOnMd5Mismatch()
        {
            var zip = MakePackage();
            // For a 3000-byte zip, half is 1500, and the expected resume header is
            // "bytes=1500-3000".
            int half = zip.Length / 2;
            using (var server = new UpdateServer(zip))
            {
                // The same server serves both rounds, each in its own fresh folder.
                foreach (var corrupt in new[] { false, true })
                {
                    var folder = Path.Combine(Path.GetTempPath(), "upd-" + Guid.NewGuid().ToString("N"));
                    var url = server.Url + "zip?packageId=pkg.zip";
                    // A broken-off earlier download: its state file and the first half of the package.
                    var earlier = new BreakDownloadManager(url, folder, Md5(zip)) { TotalSize = zip.Length };
                    // Saves the download state with the full size, as a broken-off run would leave
                    // it.
                    earlier.SaveConfig();
                    // In the corrupt round the half is zeros, so after resuming the whole file
                    // fails the MD5 check.
                    File.WriteAllBytes(earlier.LocalPath, corrupt ? new byte[half] : zip.Take(half).ToArray());
                    // Reset so each round counts only its own requests.
                    server.ZipRequests = 0;

                    // A new manager with the same URL, folder and hash picks up the state and
                    // partial file left above.
                    var manager = new BreakDownloadManager(url, folder, Md5(zip));
                    var done = new ManualResetEventSlim();
                    manager.DownloadCompleted += done.Set;
                    manager.StartDownload();

                    Assert.True(done.Wait(15000));
                    Assert.True(File.Exists(Path.Combine(folder, "update", "readme.txt")));
                    // Resumed from the first missing byte; a wrong MD5 throws the file away and fetches it whole.
                    Assert.Equal(corrupt ? 2 : 1, server.ZipRequests);
                    Assert.Equal(corrupt ? null : $"bytes={half}-{zip.Length}", server.LastRange);
                }
            }
        }
    }
}
