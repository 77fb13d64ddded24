using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using MireRa.Model;
using MireRa.Services;
using TeachingChapter = MireRa.TaskService.ClassroomTask.TeachingChapter;

namespace MireRa.Modules.Login
{
    /// <summary>
    /// Shown in place of the login view when the teacher's textbook chapters could not be loaded
    /// ("Empty": none found, "Error": the request failed). Reload asks again; once chapters arrive
    /// they are in ChapterDict and the waiting login goes on (loginReset).
    /// </summary>
    public partial class ChapterErrorView : UserControl
    {
        private readonly AutoResetEvent loginReset;
        private readonly User user;

        public ChapterErrorView(AutoResetEvent loginReset, string state, User user)
        {
            InitializeComponent();
            this.loginReset = loginReset;
            this.user = user;
            txtMessage.Text = state == "Empty" ? "未获取到教材章节信息，请在平台设置教材后重试" : "获取教材章节信息失败，请检查网络后重试";
        }

        public Dictionary<string, TeachingChapter> ChapterDict { get; private set; }

        private void btnReload_Click(object sender, RoutedEventArgs e)
        {
            btnReload.IsEnabled = false;
            ThreadPool.QueueUserWorkItem(o =>
            {
                Dictionary<string, TeachingChapter> chapters = null;
                try
                {
                    chapters = UserManager.Instance.GetAllTeachingChapter(user);
                }
                catch (Exception ex)
                {
                    Logger.Log.Warning("重新获取教材章节信息失败", ex);
                }
                if (chapters != null && chapters.Count > 0)
                {
                    ChapterDict = chapters;
                    loginReset.Set();
                    return;
                }
                Dispatcher.BeginInvoke(new Action(() => btnReload.IsEnabled = true));
            });
        }
    }
}
