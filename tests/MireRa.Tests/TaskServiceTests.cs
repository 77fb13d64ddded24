using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using MireRa.Core.Pipe;
using MireRa.Core.Transports;
using MireRa.TaskService;
using MireRa.TaskService.ClassroomTask;
using MireRa.TaskService.Common;
using MireRa.TaskService.Plugins;
using MireRa.Transports;
using Newtonsoft.Json;
using Xunit;

namespace MireRa.Tests
{
    public class TaskServiceTests
    {
        private static readonly string RunPath = Path.GetDirectoryName(typeof(ConfigHelper).Assembly.Location);
        // Kept for the whole run: the connectivity timer keeps polling its heartbeat, and a dead server would
        // report offline and pause every transfer of later tests.
        private static readonly TestCmsServer server = new TestCmsServer();

        static TaskServiceTests()
        {
            // The service reads the course server (heartbeat) from the main program's config beside it.
            File.WriteAllText(Path.Combine(RunPath, "MireRaApp.exe.config"),
                "<configuration><appSettings><add key=\"HDDomain\" value=\"" + server.Url.TrimEnd('/') + "\" /></appSettings></configuration>");
        }

        public TaskServiceTests()
        {
            Network.IsConnectedToInternet = true;
        }

        [Fact]
        public void HttpTaskQueuedBeforeARestartIsSentAfterIt()
        {
            string folder = Path.Combine(RunPath, "Task\\HttpTask");
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "broken"), "{not json");

            // Queued, then the service stops before sending it ...
            NewManager().AddTask(new HttpTask { Url = server.Url + "statistics", Data = "{\"useTaking\":62}", Method = HttpMethodType.Post });
            Assert.Equal(2, Directory.GetFiles(folder).Length);

            // ... and the manager of the next start reads the folder and sends it.
            NewManager().Start();
            Assert.True(TestCmsServer.WaitUntil(() => server.Requests.Contains("POST /statistics {\"useTaking\":62}"), 20000));
            Assert.True(TestCmsServer.WaitUntil(() => Directory.GetFiles(folder).Length == 1, 5000));
            Assert.True(File.Exists(Path.Combine(folder, "broken")));
        }

        [Fact]
        public void ClassroomPipeMessageReachesThePluginWhichUploadsTheLesson()
        {
            string lesson = Path.Combine(Path.GetTempPath(), "mirera-lesson-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(lesson, "Videos"));
            File.WriteAllBytes(Path.Combine(lesson, "Videos", "board.mp4"), new byte[70000]);
            File.WriteAllText(Path.Combine(lesson, "IntelligetClass.json"), "{}");

            // As PluginsManager does for the TaskConfig entry of the service's config.
            var plugin = new PluginMain();
            plugin.Initialize();
            PluginsManager.Instance.PluginModuleList.Add(plugin);
            string saved = Path.Combine(RunPath, "Task\\ResumeTask\\UploadTask.dat");
            if (File.Exists(saved)) File.Delete(saved);
            // The service's host (ICService makes it); the upload asks it whether the school's edge server is there.
            if (MireRa.Framework.AppContext.Current == null)
                MireRa.Framework.AppContext.Current = new MireRa.Framework.AppHost();
            Network.EdgeServer = server.Url;
            // The first connectivity check of the start (which reloads saved uploads) is let through first.
            var online = new ManualResetEventSlim();
            EventHandler<NetworkStateChangedEventArgs> onChanged = (s, e) => { if (e.IsConnectedToInternet && e.IsConnectedToEdgeServer) online.Set(); };
            Network.StateChanged += onChanged;
            int before = server.Requests.Length;
            NetTaskService.Start();
            try
            {
                Assert.True(online.Wait(10000));
                Thread.Sleep(500);
                // Only the edge server's addresses answer: the upload goes there when the service says it is up.
                var setting = new ClassroomSettings { Edge_CreateFidUrl = server.Url + "fid", Edge_FileResumeUrl = server.Url + "resume", Edge_UncompletedFilesUrl = server.Url + "uncompleted", UploadClassroomUrl = server.Url + "classroom" };
                var args = new ClassroomTaskArgs
                {
                    FilePath = lesson, ClassId = "c1", ClassName = "Class 1", Setting = setting,
                    Chapter = new TeachingChapter { ChapterId = "ch1", ChapterName = "Fractions" },
                    User = new User { Personid = "u1", Name = "Teacher", PlatformData = new PlantForm { LoginPlantFormCode = "p1" } },
                };
                NetTaskService.PushMessage(PipeNames.TaskServicePipeName, "Uploader_ClassroomTask", JsonConvert.SerializeObject(args));

                Assert.True(TestCmsServer.WaitUntil(() => server.Requests.Skip(before).Any(r => r.StartsWith("POST /classroom")), 30000));
                string registration = server.Requests.Skip(before).First(r => r.StartsWith("POST /classroom")).Substring("POST /classroom ".Length);
                var body = Newtonsoft.Json.Linq.JObject.Parse(registration);
                Assert.Equal("F1", (string)body["resourceId"]);
                Assert.Equal("Fractions", (string)body["chapterName"]);
                Assert.Equal("u1", (string)body["createUserid"]);
                Assert.True(server.Uploaded.Length > 0);
            }
            finally
            {
                Network.StateChanged -= onChanged;
                Network.EdgeServer = null;
                NetTaskService.Stop();
                PluginsManager.Instance.PluginModuleList.Remove(plugin);
            }
        }

        [Fact]
        public void SavedLessonUploadRestoredAtStartAndAgainWhenOnlineIsSentOnce()
        {
            string lesson = Path.Combine(Path.GetTempPath(), "mirera-lesson-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(lesson, "Videos"));
            byte[] video = new byte[150000];
            new Random(2).NextBytes(video);
            File.WriteAllBytes(Path.Combine(lesson, "Videos", "board.mp4"), video);
            if (MireRa.Framework.AppContext.Current == null)
                MireRa.Framework.AppContext.Current = new MireRa.Framework.AppHost();
            string saved = Path.Combine(RunPath, "Task\\ResumeTask\\UploadTask.dat");
            if (File.Exists(saved)) File.Delete(saved);

            // A check of its own first, so that no connectivity change left by an earlier test fires during this one.
            var online = new ManualResetEventSlim();
            EventHandler<NetworkStateChangedEventArgs> onChanged = (s, e) => { if (e.IsConnectedToInternet) online.Set(); };
            Network.StateChanged += onChanged;
            Network.InvalidateState();
            Assert.True(online.Wait(10000));
            Network.StateChanged -= onChanged;
            Thread.Sleep(500);

            // The lesson as the service's Stop leaves it: paused, and saved as SaveUploads writes it.
            var setting = new ClassroomSettings { CreateFidUrl = server.Url + "fid", FileResumeUrl = server.Url + "resume", UncompletedFilesUrl = server.Url + "uncompleted", UploadClassroomUrl = server.Url + "classroom" };
            var info = new ClassroomTaskInfo().Create(lesson, Guid.NewGuid().ToString(), "Fractions", "c1", "Class 1",
                new User { Personid = "u1", Name = "Teacher", PlatformData = new PlantForm { LoginPlantFormCode = "p1" } },
                new TeachingChapter { ChapterId = "ch1", ChapterName = "Fractions" }, setting);
            info.State = TaskState.Paused;
            Directory.CreateDirectory(Path.GetDirectoryName(saved));
            File.WriteAllText(saved, JsonConvert.SerializeObject(new List<UploaderInfo> { info }));

            // The worker asks "ConfigParam" before it reaches Working (the service's first answer takes about 90 ms);
            // here the answer waits until the online event's restore has taken out the task the start restored.
            Uploader first = null;
            var restoredAgain = new ManualResetEventSlim();
            Action<INetTask> onRemoved = t => { if (t == first) restoredAgain.Set(); };
            UploadManager.Instance.Removed += onRemoved;
            MireRa.Framework.AppContext.EventFacade.AddFuncT<string, string>("ConfigParam", name => { restoredAgain.Wait(); return null; });
            int before = server.Requests.Length;
            try
            {
                NetTaskStoreManager.Start();
                first = UploadManager.Instance.TaskList.Single();
                // The first online event, the heartbeat answering at once.
                Network.InvalidateState();

                Assert.True(restoredAgain.Wait(10000));
                Assert.True(TestCmsServer.WaitUntil(() => UploadManager.Instance.TaskList.Count == 1 && UploadManager.Instance.TaskList[0] != first
                    && UploadManager.Instance.TaskList[0].State == TaskState.Ended, 30000));
                var sent = server.Requests.Skip(before).ToList();
                var chunks = sent.Where(r => r.StartsWith("POST /resume")).Select(r => Regex.Match(r, "name=\"filePos\"\r\n\r\n(\\d+)").Groups[1].Value).ToList();
                Assert.Equal(3, chunks.Distinct().Count());
                Assert.Equal(chunks.Distinct(), chunks);
                Assert.Single(sent, r => r.StartsWith("POST /classroom"));
            }
            finally
            {
                UploadManager.Instance.Removed -= onRemoved;
                MireRa.Framework.AppContext.EventFacade.Remove("ConfigParam");
                UploadManager.Instance.Clear();
            }
        }

        private static HttpTaskManager NewManager()
        {
            return (HttpTaskManager)Activator.CreateInstance(typeof(HttpTaskManager), true);
        }
    }
}
