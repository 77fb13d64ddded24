using System;
using System.IO;
using System.Linq;
using System.Threading;
using MireRa.Core.Pipe;
using MireRa.TaskService;
using MireRa.TaskService.ClassroomTask;
using MireRa.TaskService.Common;
using MireRa.TaskService.Plugins;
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

                Assert.True(TestCmsServer.WaitUntil(() => server.Requests.Any(r => r.StartsWith("POST /classroom")), 30000));
                string registration = server.Requests.First(r => r.StartsWith("POST /classroom")).Substring("POST /classroom ".Length);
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

        private static HttpTaskManager NewManager()
        {
            return (HttpTaskManager)Activator.CreateInstance(typeof(HttpTaskManager), true);
        }
    }
}
