using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using MireRa.ClassManager.Model;
using MireRa.Common;
using MireRa.CommonUtils;
using MireRa.Core;
using MireRa.Core.Config;
using MireRa.Model;
using MireRa.Modules.Resource;
using MireRa.Modules.StudentManage;
using MireRa.Services;
using Newtonsoft.Json.Linq;
using AppContext = MireRa.Framework.AppContext;

namespace MireRa.Modules.Login
{
    /// <summary>
    /// The signed-in teacher's panel of the login window: the class and chapter chosen last, the
    /// teacher's courseware, class management, and the start of the lesson (the current class is set,
    /// StartLessonEvent is published and the login window closes with true, after which the board
    /// opens). After a scan login the phone's session is watched: signing out on the phone closes
    /// the login window (exitQRLoginaction).
    /// </summary>
    public class UserViewModel : ViewModelBase
    {
        private Timer onlineCheckTimer;
        private string className;
        private string userName;

        /// <summary>
        /// Raised (on the UI thread) when the phone of a scan login signed out.
        /// </summary>
        public event Action<int> exitQRLoginaction;

        public UserViewModel()
        {
            MyCoursewareViewModel = new MyCoursewareVMPad();
            ClassManageCommand = new DelegateCommand(OnClassManage);
            StartCommand = new DelegateCommand(OnStart);
        }

        /// <summary>
        /// The teacher's courseware for the chosen chapter; the selected one is opened with the lesson.
        /// </summary>
        public MyCoursewareVM MyCoursewareViewModel { get; private set; }

        public ICommand ClassManageCommand { get; private set; }

        public ICommand StartCommand { get; private set; }

        public string UserName
        {
            get { return userName; }
            private set
            {
                if (userName == value) return;
                userName = value;
                RaisePropertyChanged("UserName");
            }
        }

        /// <summary>
        /// The class chosen last; empty when none was chosen yet.
        /// </summary>
        public string ClassName
        {
            get { return className; }
            private set
            {
                if (className == value) return;
                className = value;
                RaisePropertyChanged("ClassName");
            }
        }

        /// <summary>
        /// Shows the signed-in teacher and the class chosen last.
        /// </summary>
        public override void InitializeData()
        {
            UserName = App.User != null ? App.User.Name : string.Empty;
            ClassName = CustomConfiguration.LastClassName;
        }

        private void OnClassManage()
        {
            var view = new StudentManagerView(App.User, AppConfig.IsOnline);
            view.Closed += (s, e) => InitializeData();
            view.ShowDialog(null, true);
        }

        private void OnStart()
        {
            if (string.IsNullOrEmpty(ClassName))
            {
                OnClassManage();
                return;
            }
            try
            {
                ClassModel.CurrentClass = CreateCurrentClass();
            }
            catch (Exception ex)
            {
                Logger.Log.Error("开始上课失败", ex);
                Msg.ShowError("开始上课失败：" + ex.Message);
                return;
            }
            AppContext.EventFacade.GetEvent<StartLessonEvent>().Publish(true);
            LauncherWindow.ForceClose(true);
        }

        /// <summary>
        /// The lesson's class: the teacher, the class and the textbook chapter chosen last.
        /// </summary>
        private static ClassModel CreateCurrentClass()
        {
            var user = App.User;
            var chapterRoot = UserManager.Instance.GetAllRootTeachingChapter().FirstOrDefault(r => r.TextbookId == CustomConfiguration.LastTextBookId);
            var chapter = UserManager.Instance.GetTeachingChapterByRoot(chapterRoot, user).FirstOrDefault(r => r.ChapterId == CustomConfiguration.LastChapterId);
            if (chapter == null) throw new ApplicationException("章节未设置!");
            var classes = ClassManager.StudentManger.GetInstance().GetClasssByLoad(user, AppConfig.IsOnline);
            var lastClass = classes == null ? null : classes.FirstOrDefault(r => r.Id == CustomConfiguration.LastClassId) as ClassModel;
            if (lastClass == null) throw new ApplicationException("班级未设置!");

            var current = new ClassModel(new TeacherModel(user.UserId, user.Name, user.UserName), lastClass.Name, ClassType.Public,
                new SubjectModel { Id = chapter.SubjectId, FullName = chapter.SubjectName, ShortName = chapter.SubjectName });
            current.TeachingChapter = chapter;
            current.ClassID = lastClass.Id;
            current.IsRealClass = lastClass.Source == StoreSource.Remote;
            current.TeacherLoginInfo = new Model.Base.TeacherLoginInfo
            {
                LoginMode = AppConfig.IsOnline ? Model.Base.LoginMode.Trial : Model.Base.LoginMode.Offline,
                TeacherId = user.UserId,
                TeacherName = user.Name,
                TeacherLoginName = user.UserName,
                SessionId = user.USessionId,
                LoginPlantFormCode = user.LoginPlatformCode,
                PlatformCode = user.PlatformCode,
            };
            current.BookId = chapter.TextbookId;
            current.BookName = chapter.TextbookName;
            current.ChapterId = chapter.ChapterId;
            current.ChapterName = chapter.ChapterName;
            return current;
        }

        /// <summary>
        /// Watches the scan login's session every 3 seconds until the phone signs out.
        /// </summary>
        public void StartIsOnlineCheck()
        {
            string loginFlag = GlobalConstantCU.LatestLoginFlag;
            StopIsOnlineCheck();
            onlineCheckTimer = new Timer(o =>
            {
                try
                {
                    var info = UserManager.Instance.GetQRCLoginInfo(loginFlag);
                    if (info == null || info.LoginStatus != "0") return;
                    StopIsOnlineCheck();
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => exitQRLoginaction?.Invoke(0)));
                }
                catch (Exception ex)
                {
                    Logger.Log.Error(ex);
                }
            }, null, 3000, 3000);
        }

        /// <summary>
        /// Tells the login server that the scan login of the flag ended.
        /// </summary>
        public void ExitQRLogin(string loginFlag)
        {
            StopIsOnlineCheck();
            try
            {
                var status = new JObject(new JProperty("guid", loginFlag), new JProperty("loginStatus", "0"));
                HttpHelperEx.HttpPost(AppConfig.PostQRLoginStatus, status.ToString(), 10000, "application/json;charset=utf-8");
            }
            catch (Exception ex)
            {
                Logger.Log.Error("上报扫码登录退出状态失败", ex);
            }
        }

        private void StopIsOnlineCheck()
        {
            var timer = onlineCheckTimer;
            onlineCheckTimer = null;
            if (timer != null) timer.Dispose();
        }
    }
}
