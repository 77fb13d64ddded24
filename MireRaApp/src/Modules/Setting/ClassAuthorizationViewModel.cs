/*
 * Drives the licence page of ClassAuthorizationView: ReInit switches between the licence details
 * and the code entry panel depending on whether Authority3DES holds a licence, and Activate binds
 * an entered code in the background, then refreshes.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using MireRa.CommonUtils;
using MireRa.Modules.Authorization;

namespace MireRa.Modules.Setting
{
    /// <summary>
    /// The licence page: shows the licence in force, or the code entry that binds a licence code to
    /// this machine through Authority3DES.
    /// </summary>
    public class ClassAuthorizationViewModel : ViewModelBase
    {
        private readonly ClassAuthorizationView view;

        public ClassAuthorizationViewModel(ClassAuthorizationView view)
        {
            this.view = view;
            view.btnActive.Click += (s, e) => Activate();
            // Re-activate opens the code entry even while a licence is in force.
            view.btnReActive.Click += (s, e) => ShowActivation();
            ReInit();
        }

        /// <summary>
        /// Shows the licence in force, or the code entry when there is none.
        /// </summary>
        public void ReInit()
        {
            var auth = Authority3DES.Instance.Auth;
            if (auth == null)
            {
                ShowActivation();
                return;
            }
            // CurrentTime is read as milliseconds since the Unix epoch in UTC; 86,400,000 gives
            // 1970-01-02 UTC before the local conversion.
            var expiry = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(auth.CurrentTime).ToLocalTime();
            view.txtInfoText.Text = string.Format("已授权，授权教室数：{0}，有效期至：{1:yyyy-MM-dd}", auth.MaxClientCount, expiry);
            view.stackShow.Visibility = Visibility.Visible;
            view.stackActive.Visibility = Visibility.Collapsed;
        }

        private void ShowActivation()
        {
            view.stackShow.Visibility = Visibility.Collapsed;
            view.stackActive.Visibility = Visibility.Visible;
        }

        private void Activate()
        {
            string code = view.tb_code.Text.Trim();
            if (string.IsNullOrEmpty(code))
            {
                view.txtInfo.Text = "请输入授权码";
                return;
            }
            // Disabled until the bind finishes, so the code cannot be submitted twice meanwhile.
            view.btnActive.IsEnabled = false;
            view.txtInfo.Text = "正在激活...";
            // The continuation runs on the synchronization context captured here, so Activate must
            // be called on the UI thread for the view updates to work.
            Task.Factory.StartNew(() => Authority3DES.Instance.Bind(code)).ContinueWith(t =>
            {
                view.btnActive.IsEnabled = true;
                // Bind returns null on success and a message otherwise; only success reloads the
                // page.
                view.txtInfo.Text = t.Result ?? "激活成功";
                if (t.Result == null) ReInit();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
