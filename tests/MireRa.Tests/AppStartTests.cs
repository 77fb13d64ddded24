/*
 * Runs the main program's start-up services against a licence server on this machine. The static
 * constructor starts an HTTP listener on a free loopback port that gives the same refusal body to
 * every request and records the latest request's path and body in LicenceRequest. It then points
 * AppConfig.LicenceValidate2 at that listener and installs an AppHost as AppContext.Current if
 * none is set. The tests share ModuleStatisticsManager.Instance and AppConfig, so they compare
 * against values read before acting or restore what they change.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MireRa.Core;
using MireRa.Core.Pipe;
using MireRa.Framework;
using MireRa.Interface;
using MireRa.Modules.Authorization;
using Xunit;
using AppContext = MireRa.Framework.AppContext;

namespace MireRa.Tests
{
    /// <summary>
    /// The main program's start-up services (App.OnStartup / BeginInitializeServices), without its windows.
    /// </summary>
    public class AppStartTests
    {
        private static readonly string LicenceServer;
        /// <summary>
        /// Path plus body of the latest request, written by the listener thread and read by
        /// RefusedLicenceSyncLeavesProgramUnauthorized after RemoteSync returns.
        /// </summary>
        private static string LicenceRequest;

        // The licence server stands on this machine and refuses every licence.
        static AppStartTests()
        {
            var listener = new HttpListener();
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            LicenceServer = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            listener.Prefixes.Add(LicenceServer);
            listener.Start();
            // This is a background thread, so its endless loop does not keep the test process
            // alive; it serves one request at a time.
            new Thread(() =>
            {
                while (true)
                {
                    var ctx = listener.GetContext();
                    using (var reader = new StreamReader(ctx.Request.InputStream))
                        LicenceRequest = ctx.Request.Url.AbsolutePath + " " + reader.ReadToEnd();
                    var body = Encoding.UTF8.GetBytes("{\"result\":\"100001\",\"resultDesc\":\"授权码无效\"}");
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                }
            }) { IsBackground = true }.Start();

            // The test host's settings name no licence server, so the URL the program builds from them
            // (AuthDomain + LicenceValidate2) is set here.
            typeof(AppConfig).GetField("LicenceValidate2").SetValue(null, LicenceServer + "licence/validate2");

            // The host is only set when none exists, so a host that an earlier test class
            // installed is kept.
            if (AppContext.Current == null)
                AppContext.Current = new AppHost();
        }

        [Fact]
        public void StatisticsEventIsCountedForTheModule()
        {
            // The manager is a singleton whose counts outlive each test, so Count sums the
            // Minimize_Show counts of the entries with an empty UserId and the test checks the
            // rise from before rather than an absolute number.
            BusinessEventManager.Register();
            int Count() => ModuleStatisticsManager.Instance.ModuleStatList
                .Where(m => m.UserId == string.Empty).SelectMany(m => m.StatisticsInfoList)
                .Where(i => i.WidgetId == (int)ICModuleEnum.Minimize_Show).Sum(i => i.Count);
            int before = Count();

            // App.Statistics.Behavior(...) as the modules report a use.
            AppContext.EventFacade.GetEvent<ModuleStatisticsEvent>().Behavior(ICModuleEnum.Minimize_Show);

            Assert.Equal(before + 1, Count());
        }

        [Fact]
        public void StatisticsAreSyncedEverySyncInterval()
        {
            var manager = ModuleStatisticsManager.Instance;
            // SyncInterval is a private instance field, reached by reflection and set to 0 so a
            // sync follows without waiting; the finally block puts the old value back for the
            // other tests.
            var interval = typeof(ModuleStatisticsManager).GetField("SyncInterval", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            object minutes = interval.GetValue(manager);
            interval.SetValue(manager, 0);
            try
            {
                manager.StartMonitor();
                // SpinUntil polls for up to 10000 ms until the in-memory list is empty.
                manager.Behavior(null, ICModuleEnum.Minimize_Show);

                // Sync moves the counts out of memory into the upload's backup file.
                Assert.True(SpinWait.SpinUntil(() => manager.ModuleStatList.Count == 0, 10000));
            }
            finally
            {
                interval.SetValue(manager, minutes);
            }
        }

        [Fact]
        public void StatisticsOfTwoUsersInTheBackupStaySeparate()
        {
            // Module.bak as Merge wrote it after a failed upload: one entry per user, its own UserId unset.
            var backup = new System.Collections.Generic.List<ModuleStatisticsManager.ModuleStatModel>();
            // u1 gets 2 and u2 gets 3, so each Single assertion can tell which user's entry it
            // found; Single also fails if a user shows up in more than one info.
            foreach (var user in new[] { "u1", "u2" })
            {
                var stat = new ModuleStatisticsManager.ModuleStatModel();
                stat.StatisticsInfoList.Add(new ModuleStatisticsManager.UserStatisticsInfo { UserId = user, WidgetId = (int)ICModuleEnum.Minimize_Show, CourseNum = "", Count = user == "u1" ? 2 : 3 });
                backup.Add(stat);
            }
            // Merge is private, so it is called through reflection with an empty current list
            // first and the backup list second.
            var merge = typeof(ModuleStatisticsManager).GetMethod("Merge", BindingFlags.NonPublic | BindingFlags.Instance);

            var merged = (System.Collections.Generic.List<ModuleStatisticsManager.ModuleStatModel>)merge.Invoke(ModuleStatisticsManager.Instance,
                new object[] { new System.Collections.Generic.List<ModuleStatisticsManager.ModuleStatModel>(), backup });

            var infos = merged.SelectMany(m => m.StatisticsInfoList).ToList();
            Assert.Equal(2, infos.Single(i => i.UserId == "u1").Count);
            Assert.Equal(3, infos.Single(i => i.UserId == "u2").Count);
        }

        [Fact]
        public void RefusedLicenceSyncLeavesProgramUnauthorized()
        {
            // IsActive is set true first, so the final check shows that RemoteSync's refused
            // answer turned it false.
            AppConfig.IsActive = true;

            // BeginInitializeServices' steps in order: the pen (PenManager.Init builds it) has no driver here.
            new ELBEBEX.Device.Pen.Impl.N2Impl();
            Authority3DES.Instance.RemoteSync();

            // The recorded request must be the /licence/validate2 path followed by a body that
            // contains machineCode.
            Assert.StartsWith("/licence/validate2 ", LicenceRequest);
            Assert.Contains("machineCode", LicenceRequest);
            // After the refused sync, IsVerified is true while Auth is null, IsActive is false and
            // MaxClientCount is 0.
            Assert.True(Authority3DES.Instance.IsVerified);
            Assert.Null(Authority3DES.Instance.Auth);
            Assert.False(AppConfig.IsActive);
            Assert.Equal(0, AppConfig.MaxClientCount);
        }

        [Fact]
        public void ProgramsLoadingThe32BitDllsRun32Bit()
        {
            foreach (var program in new[] { typeof(AppConfig).Assembly, typeof(MireRa.CommonUtils.FFmpegTool).Assembly })
            {
                // The test passes when either Preferred32Bit or Required32Bit is set, and the
                // message is the assembly name, so a failure names the program.
                program.ManifestModule.GetPEKind(out var kinds, out _);
                // Mono reports a 32-bit preferred program as Required32Bit.
                Assert.True((kinds & (PortableExecutableKinds.Preferred32Bit | PortableExecutableKinds.Required32Bit)) != 0, program.GetName().Name);
            }
        }

        [Fact]
        public void MainPipeAnswersWhileStarted()
        {
            // The pen host stays alive while this pipe answers.
            ICPipeService.Start();
            try
            {
                // The client must reach the pipe while the service is started, and Stop runs in
                // finally so the pipe does not outlive the test.
                Assert.True(new PipeClientService(PipeNames.MireRaPipeName).CanConnect);
            }
            finally
            {
                ICPipeService.Stop();
            }
        }
    }
}
