/*
 * Roll-call window for the current class. It lists the class's students and lets the teacher enter
 * a management mode, select online students, and send remote actions or open a terminal app.
 * Commands bind through DataContext set to this window. Every per-student action goes through
 * TerminalManagement, which collects the selected IDs, runs the action on a background task,
 * reports success and then calls OnCancel to leave management mode and clear selections. A static
 * answer-card handler marks a student active when their card number arrives, and OnShutdown
 * detaches it and stops answer collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using MireRa.CommonUtils;
using MireRa.Controls;
using MireRa.Core;
using MireRa.Device.AnswerCard;
using MireRa.Device.CKAnswerCard;
using MireRa.Model;
using MireRa.Net;
using MireRa.RemoteControl;
using MireRa.Threading.Tasks;
using BelraTro.MireRa.Communication.Data.Command;

namespace MireRa.Modules.More
{
    internal sealed partial class StudentRollcallWindow : ITopmostWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// This is a read-only view over the current class's StudentInfo, so changes in the class
        /// model appear here, but this window cannot add or remove students.
        /// </summary>
        private readonly ReadOnlyObservableCollection<StudentModel> students;

        private ObservableCollection<TerminalApp> terminalApps;
        public ICommand Management { get; private set; }
        public ICommand SwitchPopup { get; private set; }
        public ICommand OpenTerminalApp { get; private set; }
        public ICommand Select { get; private set; }
        public ICommand SelectAll { get; private set; }
        public ICommand ForceQuit { get; private set; }
        public ICommand LockScreen { get; private set; }
        public ICommand BlackScreen { get; private set; }
        public ICommand Reboot { get; private set; }
        public ICommand Desktop { get; private set; }
        public ICommand Cancel { get; private set; }
        public ICommand Shutdown { get; private set; }
        public ObservableCollection<TerminalApp> TerminalApps
        {
            get { return this.terminalApps; }
            private set
            {
                // ObservableCollection does not override Equals, so only reassigning the same
                // instance is skipped.
                if (Equals(this.terminalApps, value))
                    return;
                this.terminalApps = value;
                this.OnPropertyChanged("TerminalApps");
            }
        }

        private bool isManagementing;
        /// <summary>
        /// This is true from a successful OnManagement until OnCancel runs. The setter raises
        /// PropertyChanged only when the value really changes.
        /// </summary>
        public bool IsManagementing
        {
            get { return this.isManagementing; }
            private set
            {
                if (this.isManagementing == value)
                    return;
                this.isManagementing = value;
                this.OnPropertyChanged("IsManagementing");
            }
        }

        private bool showTerminalApps;
        public bool ShowTerminalApps
        {
            get { return this.showTerminalApps; }
            private set
            {
                if (this.showTerminalApps == value)
                    return;
                this.showTerminalApps = value;
                this.OnPropertyChanged("ShowTerminalApps");
            }
        }

        /// <summary>
        /// Tracks whether every online student is selected. OnSelect, OnSelectAll and ResetSelected
        /// keep it up to date, and OnLockScreen uses it to choose the class-wide path.
        /// </summary>
        private bool isSelectedAll;
        public bool IsSelectedAll
        {
            get { return this.isSelectedAll; }
            private set
            {
                if (this.isSelectedAll == value)
                    return;
                this.isSelectedAll = value;
                this.OnPropertyChanged("IsSelectedAll");
            }
        }


        /// <summary>
        /// The trailing slash matters, because relative image names resolve against this URI and
        /// are appended to the folder instead of replacing its last segment.
        /// </summary>
        private static readonly Uri baseUri = new Uri("pack://application:,,,/MireRaApp;component/Images/More/", UriKind.Absolute);

        public StudentRollcallWindow()
        {
            this.InitializeComponent();
            this.InitializeTerminalApps();
            // A readonly field can be passed as an out argument only inside a constructor.
            // InitializeContext throws InvalidOperationException when no class is current, so the
            // window cannot be built without one.
            this.InitializeContext(out this.students);
            this.listStudents.ItemsSource = this.students;
            this.Management = new DelegateCommand(this.OnManagement);
            this.SwitchPopup = new DelegateCommand(this.OnSwitchPopup);
            this.OpenTerminalApp = new DelegateCommand<TerminalApp>(this.OnOpenTerminalApp);
            this.Select = new DelegateCommand(this.OnSelect);
            this.SelectAll = new DelegateCommand<bool>(this.OnSelectAll);
            this.ForceQuit = new DelegateCommand(this.OnForceQuit);
            this.LockScreen = new DelegateCommand(this.OnLockScreen);
            this.BlackScreen = new DelegateCommand(this.OnBlackScreen);
            this.Reboot = new DelegateCommand(this.OnReboot);
            this.Desktop = new DelegateCommand(this.OnDesktop);
            this.Cancel = new DelegateCommand(this.OnCancel);
            this.Shutdown = new DelegateCommand(this.OnShutdown);
            // The command properties raise no change notification, so they are all assigned before
            // DataContext is set, letting the bindings see them on first evaluation.
            this.DataContext = this;
        }

        /// <summary>
        /// The preview event tunnels down from the window first, so the mobile controller hears of
        /// the press before any child control handles it. This happens only while
        /// AppConfig.IsActive.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (AppConfig.IsActive)
            {
                MobilePlatformController.Instance.OnMouseButtonStatusHooked();
            }
            base.OnPreviewMouseLeftButtonDown(e);
        }

        private void OnManagement()
        {
            // If no student is online, the window warns and stays out of management mode. For
            // example, with 30 students and none active, IsManagementing stays false.
            if (this.students.Count(student => student.IsActived) == 0)
            {
                MessageNotifier.Show("当前没有任何学生在线！", NotifyType.Warning);
                return;
            }

            this.IsManagementing = true;
        }

        private void OnSwitchPopup()
        {
            this.ShowTerminalApps = !this.ShowTerminalApps;
        }

        private async void OnOpenTerminalApp(TerminalApp app)
        {
            if (app == null)
            {
                MessageNotifier.Show("打开终端应用失败，参数错误！", NotifyType.Error);
                return;
            }

            // The request runs on a background task with a one-entry map from this app's type to
            // Open. After it finishes, success is reported and the popup closes.
            await TaskEx.Run(() => ReserveModulesHelper.ManageTerminalApps
                (
                    true,
                    null,
                    new Dictionary<TerminalAppType, TerminalAppManageType>
                    {
                        { app.TerminalAppType, TerminalAppManageType.Open }
                    }
                ));

            MessageNotifier.Show("操作成功！", NotifyType.Success);
            this.ShowTerminalApps = false;
        }

        private void OnSelect()
        {
            // Compares the number of online students with the number selected. With 5 online, 5
            // selected gives true and 4 gives false. With nobody online, 0 <= n is always true.
            this.IsSelectedAll = this.students.Count(student => student.IsActived) <= this.students.Count(student => student.IsSelected);
        }

        private void OnSelectAll(bool isChecked)
        {
            this.IsSelectedAll = isChecked;
            // Only online students are toggled, so offline students keep their current selection.
            foreach (var student in this.students)
            {
                if (student.IsActived)
                {
                    student.IsSelected = isChecked;
                }
            }
        }

        private void OnForceQuit()
        {
            // ResetStudent is passed directly as the action to run on the selected student IDs.
            this.TerminalManagement(Net.ClassManager.Instance.ResetStudent);
        }

        private void OnLockScreen()
        {
            // When every online student is selected, the lock goes through the class-wide
            // StudentLockScreen feature after leaving management mode. Otherwise only the selected
            // students are locked.
            if (this.IsSelectedAll)
            {
                this.OnCancel();
                MoreMenu.Request(Features.StudentLockScreen, true);
                MessageNotifier.Show("操作成功！", NotifyType.Success);
            }
            else
            {
                this.TerminalManagement(studentIDs => RemoteController.LockScreen(false, studentIDs, LockScreenType.Default));
            }
        }

        private void OnBlackScreen()
        {
            this.TerminalManagement(studentIDs => RemoteController.LockScreen(false, studentIDs, LockScreenType.BlackScreen));
        }

        private void OnReboot()
        {
            this.TerminalManagement(studentIDs => RemoteController.Restart(false, studentIDs, 3000u));
        }

        private void OnDesktop()
        {
            this.TerminalManagement(studentIDs => ReserveModulesHelper.ControlTerminalDesktop(false, studentIDs, DesktopControlType.RestoreDesktop));
        }

        private async void TerminalManagement(Action<List<string>> action)
        {
            // Null entries are skipped, and any selected student counts, including one that is
            // offline.
            var studentIDs = this.students.Where
            (
                student => student != null && student.IsSelected
            ).Select(student => student.Id).ToList();
            // With nothing selected, the window warns and stays in management mode with its
            // selections intact.
            if (studentIDs.Count == 0)
            {
                MessageNotifier.Show("温馨提示：请至少选择一个学生！", NotifyType.Warning);
                return;
            }

            // The action and ID list travel as tuple state to StartNew. The await resumes on the
            // UI context, so the notification and OnCancel run on the UI thread.
            await TaskFactoryExtensions.StartNew(Task.Factory, state => state.Item1(state.Item2), Tuple.Create(action, studentIDs));
            MessageNotifier.Show("操作成功！", NotifyType.Success);
            this.OnCancel();
        }

        private void OnCancel()
        {
            this.IsManagementing = false;
            this.ResetSelected();
        }

        /// <summary>
        /// The window is hidden, not closed, so it can be shown again. Owner must be set here,
        /// because it is activated to take focus back.
        /// </summary>
        private void OnShutdown()
        {
            this.Hide();

            this.Owner.Activate();
            this.OnCancel();
            // Detaching the static handler stops card messages from marking students active once
            // the window is hidden.
            AnswerCardServer.GetInstance().CKAnswerCardMsgReceived -= OnCKAnswerCardMsgReceived;
            AnswerCardServer.GetInstance().StopAnswerCardAnswer();
        }

        private void ResetSelected()
        {
            this.IsSelectedAll = false;

            // Clears every student, whether online or offline, which undoes selections that
            // OnSelectAll left alone.
            foreach (var student in this.students)
            {
                student.IsSelected = false;
            }
        }

        private void InitializeTerminalApps()
        {
            // Only the browser is offered as a terminal app, with its icon resolved under baseUri.
            this.TerminalApps = new ObservableCollection<TerminalApp>
            {
                new TerminalApp(new Uri(baseUri, "更多.学生点名.终端应用.浏览器.tiff"), "浏览器", TerminalAppType.Browser)
            };
        }

        private void InitializeContext(out ReadOnlyObservableCollection<StudentModel> students)
        {
            if (ClassModel.CurrentClass == null)
            {
                throw new InvalidOperationException();
            }

            ClassModel classModel = ClassModel.CurrentClass;
            students = new ReadOnlyObservableCollection<StudentModel>(classModel.StudentCollectionModel.StudentInfo);
            // For example, 40 students with 32 active gives an OfflineCount of 8.
            classModel.OfflineCount = students.Count - students.Count(student => student.IsActived);
        }

        /// <summary>
        /// The handler is static so it can be attached and detached without a window instance. The
        /// answer data is ignored, and only the card number is used, widened from uint to long.
        /// </summary>
        public static void OnCKAnswerCardMsgReceived(UInt32 cardNumber, List<MultiAnswerQuestionData> answerDataList)
        {
            ProcessAnswerCardData(cardNumber);
        }

        private static void ProcessAnswerCardData(long cardNumber)
        {
            StudentModel student = null;
            // BeginInvoke queues the work on the UI dispatcher and returns without waiting. The
            // current class is checked inside the callback because it may have changed before the
            // callback runs.
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                if (ClassModel.CurrentClass != null)
                {
                    student = ClassModel.CurrentClass.StudentCollectionModel.GetStudent(cardNumber);
                    if (student != null)
                    {
                        string id = student.Id;
                        // A card with no matching student is ignored. Otherwise the student is
                        // looked up by card number and marked active by their ID.
                        ClassModel.CurrentClass.StudentCollectionModel.SetStudentActivity(id, true);
                    }
                }
            }));
        }

        /// <summary>
        /// 事件在对象更改值时发生。
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 通知属性值已更改。
        /// </summary>
        /// <param name="propertyName">被通知的属性名。</param>
        /// <remarks><see cref="System.ComponentModel.INotifyPropertyChanged"/></remarks>
        public void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local means a subscriber removed between the null check and
            // the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
