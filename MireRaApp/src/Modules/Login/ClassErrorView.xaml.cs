using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using MireRa.ClassManager;
using MireRa.ClassManager.Model;
using MireRa.Core;
using MireRa.Model;
using MireRa.Services;

namespace MireRa.Modules.Login
{
    /// <summary>
    /// Shown in place of the login view when the teacher's classes could not be loaded ("Empty": none
    /// found, "Error": the request failed). Reload asks again; once classes arrive they are in
    /// ClassList and the waiting login goes on (loginReset).
    /// </summary>
    public partial class ClassErrorView : UserControl
    {
        private readonly AutoResetEvent loginReset;
        private readonly User user;
        private readonly string realStuQuery;

        public ClassErrorView(AutoResetEvent loginReset, string state, User user, string realStuQuery)
        {
            InitializeComponent();
            this.loginReset = loginReset;
            this.user = user;
            this.realStuQuery = realStuQuery;
            txtMessage.Text = state == "Empty" ? "未获取到班级学生信息，请在平台设置班级后重试" : "获取班级学生信息失败，请检查网络后重试";
        }

        public ClassCollection ClassList { get; private set; }

        private void btnReload_Click(object sender, RoutedEventArgs e)
        {
            btnReload.IsEnabled = false;
            ThreadPool.QueueUserWorkItem(o =>
            {
                ClassCollection classes = null;
                try
                {
                    classes = StudentManger.GetInstance().GetClasssByLoad1(user, UserManager.Instance.ClassList, realStuQuery, AppConfig.IsOnline) as ClassCollection;
                }
                catch (Exception ex)
                {
                    Logger.Log.Warning("重新获取班级学生信息失败", ex);
                }
                if (classes != null && classes.Count > 0)
                {
                    ClassList = classes;
                    loginReset.Set();
                    return;
                }
                Dispatcher.BeginInvoke(new Action(() => btnReload.IsEnabled = true));
            });
        }
    }
}
