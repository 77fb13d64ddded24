/*
 * Runs the class-roster code against real objects: a TeacherServiceAgent writing and reading a
 * cache file, ClassModel grouping and merging rules, view models from ViewModelLocator, and two
 * HTTP requests answered by a loopback HttpListener. The free port comes from briefly binding a
 * TcpListener to port 0. The online-classes test makes its request inside a second AppDomain,
 * because that domain's configuration file is a copy of the built settings with ClassDomain
 * rewritten to the local server. The last test hands collection changes to a handler on its own
 * dispatcher thread, to check that a second Add does not disturb a reader that is still iterating.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Xml.Linq;
using MireRa.ClassManager.Locators;
using MireRa.ClassManager.Model;
using MireRa.ClassManager.Services;
using MireRa.ClassManager.ViewModel;
using Xunit;

namespace MireRa.Tests
{
    /// <summary>
    /// MireRa.ClassManager: the roster models, the group split, the local cache and the
    /// real-class roster request. Loading classes through StudentManger needs a WPF Application
    /// (it hands the teacher to the dispatcher), so it is not run here.
    /// </summary>
    public class ClassManagerTests
    {
        /// <summary>
        /// Builds a class whose students have Ids s0.., names 学生0.. and card numbers 1..n. For
        /// example, NewClass(3) gives cards 1, 2 and 3. No groups are added; tests that need groups
        /// add them.
        /// </summary>
        private static ClassModel NewClass(int students)
        {
            var classItem = new ClassModel { Id = "c1", Name = "七年级一班", CardNumberStart = 1 };
            for (int i = 0; i < students; i++)
            {
                classItem.Students.Add(new StudentModel { Id = "s" + i, Name = "学生" + i, CardNumber = i + 1 });
            }
            return classItem;
        }

        [Fact]
        public void Cache_RoundTripPutsStudentsBackIntoTheirGroups()
        {
            // The Guid-named folder keeps runs apart, and the whole folder is deleted at the end;
            // a failed assert skips that deletion and leaves it behind.
            string cachePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "ClassesInfo.Dat");
            var agent = new TeacherServiceAgent();
            // The session id given here is what the read-back teacher is expected to carry in
            // USessionId, even though the saved teacher never had it set.
            agent.Initialize("t1", cachePath, "session1", "p1", null, "lp1");

            var teacher = new TeacherModel { Id = "t1", Name = "王老师" };
            var classItem = NewClass(2);
            classItem.Groups.Add(new GroupModel { Id = "g1", Name = "第1组" });
            classItem.Groups.Add(new GroupModel { Id = "g2", Name = "第2组" });
            // Only the first student gets a group. The second is left without a GroupId so that
            // the fallback on read is checked.
            classItem.Students[0].GroupId = "g2";
            teacher.Classs.Add(classItem);
            agent.SaveCacheTeacher("t1", teacher);

            TeacherModel cached = agent.GetCacheTeacher();
            ClassModel read = Assert.Single(cached.Classs);
            Assert.Equal("session1", cached.USessionId);
            Assert.Equal(new[] { "s0", "s1" }, read.Students.Select(s => s.Id));
            // Same rather than Equal: reading back must link each student to the GroupModel
            // instance held in the read class's Groups, not to a copy.
            Assert.Same(read.Groups[1], read.Students[0].Group);
            // A student without a group goes to the first one.
            Assert.Same(read.Groups[0], read.Students[1].Group);
            // The student's back-reference must point at the class instance that was read, not at
            // the one that was saved.
            Assert.Same(read, read.Students[1].Class);
            Directory.Delete(Path.GetDirectoryName(cachePath), true);
        }

        [Fact]
        public void Groups_SplitTenStudentsIntoThreeGroupsOfThreeThreeFour()
        {
            var classItem = NewClass(10);
            // This existing group must be replaced by the split; the Id check further down proves
            // it did not survive.
            classItem.Groups.Add(new GroupModel { Id = "old", Name = "第1组" });
            var vm = ViewModelLocator.GetInstance().CreateGroupsViewModel(classItem);

            // Ten students in three groups: 10 / 3 = 3 per group, and the remainder of 1 goes to
            // the last group, giving sizes 3, 3 and 4, with s9 placed in the third group.
            vm.NewGroupCount = 3;
            vm.Save();

            Assert.Equal(new[] { "第1组", "第2组", "第3组" }, classItem.Groups.Select(g => g.Name));
            Assert.Equal(new[] { 3, 3, 4 }, classItem.Groups.Select(g => g.Students.Count));
            // Every new group must get a fresh, non-empty Id; the old Id must not survive.
            Assert.DoesNotContain(classItem.Groups, g => g.Id == "old" || string.IsNullOrEmpty(g.Id));
            Assert.Equal(classItem.Groups[2].Id, classItem.Students[9].GroupId);
        }

        [Fact]
        public void NewStudent_TakesNextNameAndCardAndJoinsClassAndFirstGroupOnSave()
        {
            var classItem = NewClass(3);
            classItem.Groups.Add(new GroupModel { Id = "g1", Name = "第1组" });
            // InitGroup links the three existing students to g1 before the new student is created.
            classItem.InitGroup();

            // With names 学生0..2 and cards 1..3, the next student is expected to be 学生3 with card
            // 4. It must stay outside Students until it is saved.
            StudentModel student = classItem.CreateNewStudent();
            Assert.Equal("学生3", student.Name);
            Assert.Equal(4, student.CardNumber);
            Assert.Equal(StoreSource.Local, student.Source);
            Assert.DoesNotContain(student, classItem.Students);

            // Saving through the detail view model is what commits the new student to the class
            // and to its first group.
            ViewModelLocator.GetInstance().CreateStudentDetailViewModel(student).Save();

            Assert.False(student.IsNew);
            Assert.Same(student, classItem.Students.Last());
            Assert.Contains(student, classItem.Groups[0].Students);
        }

        [Fact]
        public void InitGroup_RenumbersSharedCardsAboveTheHighestAndRegroupsStrays()
        {
            // Trace of the expected result. Students a and b share card 5, and c holds 9. The
            // first holder, a, is moved above the highest card and gets 10, while b keeps 5. The
            // group b names no longer exists, so b is moved to g1 and its GroupId is rewritten.
            // Student c has no group, so it also lands in g1.
            var classItem = new ClassModel { Id = "c1" };
            var g1 = new GroupModel { Id = "g1", Name = "第1组" };
            var g2 = new GroupModel { Id = "g2", Name = "第2组" };
            classItem.Groups.Add(g1);
            classItem.Groups.Add(g2);
            var a = new StudentModel { Id = "a", CardNumber = 5, GroupId = "g2" };
            var b = new StudentModel { Id = "b", CardNumber = 5, GroupId = "deleted" };
            var c = new StudentModel { Id = "c", CardNumber = 9 };
            classItem.Students.Add(a);
            classItem.Students.Add(b);
            classItem.Students.Add(c);

            classItem.InitGroup();

            Assert.Equal(new long[] { 10, 5, 9 }, classItem.Students.Select(s => s.CardNumber));
            Assert.Same(g2, a.Group);
            Assert.Same(g1, b.Group);
            Assert.Equal("g1", b.GroupId);
            // Student order within g1 follows the class's student order: b, then c.
            Assert.Equal(new[] { b, c }, g1.Students);
        }

        [Fact]
        public void MergeStudents_CloudKeepsServerNameLocalIsAddedOtherSourceThrows()
        {
            // The cloud entry matches the target by Id. The local entry matches nothing and has to
            // be appended.
            var from = new List<StudentModel>
            {
                new StudentModel { Id = "s1", Name = "旧名", CardNumber = 3, PenNumber = "P1", GroupId = "g2", Source = StoreSource.Cloud },
                new StudentModel { Id = "s9", Name = "本地", Source = StoreSource.Local },
            };
            var to = new List<StudentModel> { new StudentModel { Id = "s1", Name = "新名" } };

            // For the matched s1, the target keeps its own name but takes the card number, pen
            // number and group from the cloud entry.
            ClassModel.MergeStudents(from, to);

            Assert.Equal(new[] { "s1", "s9" }, to.Select(s => s.Id));
            Assert.Equal("新名", to[0].Name);
            Assert.Equal(3, to[0].CardNumber);
            Assert.Equal("P1", to[0].PenNumber);
            Assert.Equal("g2", to[0].GroupId);
            // A student whose Source is Real has no merge rule and is expected to throw.
            Assert.Throws<NotSupportedException>(() => ClassModel.MergeStudents(
                new List<StudentModel> { new StudentModel { Id = "r", Source = StoreSource.Real } }, to));
        }

        [Fact]
        public async Task RealStudents_AreReadFromTheSchoolPlatformRoster()
        {
            int port;
            // Port 0 lets the OS choose a free port. It is released right away so that
            // HttpListener can bind it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port + "/queryClassStudent/";
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                string posted = null;
                // The server answers exactly one request on a pool thread. It keeps the posted
                // body so the request's shape can be checked after the call returns.
                Task server = Task.Run(() =>
                {
                    HttpListenerContext context = listener.GetContext();
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        posted = reader.ReadToEnd();
                    }
                    // Each userinfo entry's personid and name are expected to become a student's
                    // Id and Name, in order.
                    byte[] reply = Encoding.UTF8.GetBytes("{\"result\":\"000000\",\"userinfo\":[{\"personid\":\"p1\",\"name\":\"张三\"},{\"personid\":\"p2\",\"name\":\"李四\"}]}");
                    context.Response.ContentType = "application/json;charset=utf-8";
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                    context.Response.Close();
                });

                var agent = new TeacherServiceAgent();
                agent.Initialize("t1", Path.Combine(Path.GetTempPath(), "unused.Dat"), "session1", "p1", url, "lp1");
                // GetRealStudents is called synchronously, and ToList makes the whole request
                // finish before the server task is awaited. Awaiting that task also rethrows any
                // error raised inside the handler.
                List<StudentModel> students = agent.GetRealStudents("class-7").ToList();
                await server;

                // The match includes the space after the colon, so the request body's formatting
                // matters, not just its content.
                Assert.Contains("\"classid\": \"class-7\"", posted);
                Assert.Equal(new[] { "p1", "p2" }, students.Select(s => s.Id));
                Assert.Equal(new[] { "张三", "李四" }, students.Select(s => s.Name));
            }
        }

        // The class server's classes, read through the program's own settings (bin/MireRaApp.exe.config, built from
        // MireRaApp/App.config) with ClassDomain set to this server, as App.xaml.cs sets it from the platform.
        [Fact]
        public async Task OnlineClasses_AreReadFromTheClassServerTheShippedSettingsName()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string classDomain = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string configPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
            // The settings are read from beside the test assembly. Single throws if the
            // ClassDomain key is missing or appears twice.
            XDocument config = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MireRaApp.exe.config"));
            config.Descendants("add").Single(a => (string)a.Attribute("key") == "ClassDomain").SetAttributeValue("value", classDomain);
            config.Save(configPath);
            AppDomainSetup setup = AppDomain.CurrentDomain.SetupInformation;
            // The child domain takes the current domain's setup, except that its settings come
            // from the rewritten copy.
            setup.ConfigurationFile = configPath;
            AppDomain domain = AppDomain.CreateDomain("classes", null, setup);
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(classDomain + "/");
                listener.Start();
                Task server = Task.Run(() =>
                {
                    HttpListenerContext context = listener.GetContext();
                    // Only the classes path gets a body and status 200. Any other path gets an
                    // empty 404, so a request sent to the wrong path fails the test.
                    bool classes = context.Request.Url.AbsolutePath == "/api/studentGetClassesUrl";
                    // The class list sits inside data.content as a JSON string within the JSON,
                    // hence the double escaping; it has to be parsed a second time.
                    byte[] reply = Encoding.UTF8.GetBytes("{\"result\":\"000000\",\"data\":{\"content\":\"{\\\"classlist\\\":[{\\\"classId\\\":\\\"c1\\\",\\\"className\\\":\\\"七年级一班\\\"}]}\"}}");
                    context.Response.StatusCode = classes ? 200 : 404;
                    context.Response.OutputStream.Write(reply, 0, classes ? reply.Length : 0);
                    context.Response.Close();
                });
                try
                {
                    // LoadOnlineClasses runs in the child domain, and its result comes back
                    // through domain data as a plain string.
                    domain.DoCallBack(LoadOnlineClasses);
                    await server;
                    Assert.Equal("c1 七年级一班", domain.GetData("classes"));
                }
                finally
                {
                    // The domain is unloaded and the temporary config deleted even when the call
                    // or the assert fails.
                    AppDomain.Unload(domain);
                    File.Delete(configPath);
                }
            }
        }

        /// <summary>
        /// A static method, so the callback delegate carries no instance across the domain
        /// boundary.
        /// </summary>
        private static void LoadOnlineClasses()
        {
            var agent = new TeacherServiceAgent();
            // The URL is null here, so only ClassDomain from the rewritten settings directs the
            // request.
            agent.Initialize("t1", Path.Combine(Path.GetTempPath(), "unused.Dat"), "session1", "p1", null, "lp1");
            ClassModel classItem = Assert.Single(agent.GetOnlineClasses().Classs);
            AppDomain.CurrentDomain.SetData("classes", classItem.Id + " " + classItem.Name);
        }

        // StudentManagerView lists SelectedClass.Students, so a class click must tell the binding.
        [Fact]
        public void SelectedClass_TellsTheStudentListOfTheClassClicked()
        {
            StudentMangerViewModel vm = ViewModelLocator.GetInstance().StudentMangerViewModel;
            var changed = new List<string>();
            // The handler is attached before the assignment so that the notification is recorded.
            vm.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            vm.SelectedClass = NewClass(1);

            Assert.Contains("SelectedClass", changed);
        }

        // A roster from the server may carry "penNumber": null; the pen number must still be settable.
        [Fact]
        public void PenNumber_CanBeSetAfterANullFromTheServer()
        {
            // The JSON sets penNumber to null explicitly; the setter must still take a later
            // value.
            var student = Newtonsoft.Json.JsonConvert.DeserializeObject<StudentModel>("{\"studentId\":\"s1\",\"penNumber\":null}");
            student.PenNumber = "P7";
            Assert.Equal("P7", student.PenNumber);
        }

        // Students added to an existing class in its detail dialog are dropped again when the dialog is cancelled.
        [Fact]
        public void ClassDetail_CancelledNewStudentsLeaveTheClass()
        {
            var classItem = NewClass(3);
            var vm = ViewModelLocator.GetInstance().CreateClassDetailViewModel(classItem);
            // Setting the count adds the new students to the class straight away, 3 + 2 = 5,
            // before anything is saved.
            vm.NewStudentsCount = 2;
            Assert.Equal(5, classItem.Students.Count);

            // Cancel, then Dispose: afterwards only the original three students may remain, in
            // their original order.
            vm.CancelSaveCommand.Execute(null);
            vm.Dispose();

            Assert.Equal(new[] { "s0", "s1", "s2" }, classItem.Students.Select(s => s.Id));
        }

        // A worker adding students while the UI thread handles the queued Reset must not change the list it reads.
        [Fact]
        public void Students_AddedOffTheUiThreadWaitForTheQueuedResetToBeRead()
        {
            var classItem = NewClass(10);
            var created = new TaskCompletionSource<SlowReader>();
            // The thread's dispatcher is made first: Mono's DispatcherObject only takes one that exists.
            var ui = new Thread(() => { Dispatcher.CurrentDispatcher.VerifyAccess(); created.SetResult(new SlowReader()); Dispatcher.Run(); });
            ui.Start();
            // Result blocks until the UI thread has built the reader.
            SlowReader reader = created.Task.Result;
            classItem.Students.CollectionChanged += reader.OnChanged;

            classItem.Students.Add(new StudentModel { Id = "s10" });
            // The wait confirms that the handler has started walking the list, so the next Add
            // lands while iteration is under way.
            Assert.True(reader.Reading.Wait(5000));
            classItem.Students.Add(new StudentModel { Id = "s11" });
            // Shutdown is queued at Background priority so that it runs after the work already
            // waiting at higher priority.
            reader.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() => reader.Dispatcher.InvokeShutdown()));
            // The timeout keeps a hung dispatcher from blocking the run forever.
            Assert.True(ui.Join(10000));

            // A change made during iteration would surface here as the exception the enumerator
            // threw.
            Assert.Null(reader.Error);
        }

        // A WPF handler on its own dispatcher thread that reads the whole list slowly.
        private class SlowReader : DispatcherObject
        {
            /// <summary>
            /// Set on the first item read, which tells the test that iteration has begun.
            /// </summary>
            public readonly ManualResetEventSlim Reading = new ManualResetEventSlim();
            public Exception Error;

            /// <summary>
            /// Sleeping 20 ms per item stretches the walk over 11 items to about 220 ms, leaving a
            /// window for the test's second Add.
            /// </summary>
            public void OnChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                try
                {
                    foreach (object student in (IEnumerable)sender)
                    {
                        Reading.Set();
                        Thread.Sleep(20);
                    }
                }
                catch (Exception ex)
                {
                    // The exception is stored rather than rethrown, because it arises on the
                    // dispatcher thread, where the test cannot catch it.
                    Error = ex;
                }
            }
        }
    }
}
