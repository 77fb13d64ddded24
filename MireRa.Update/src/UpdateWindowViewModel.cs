/*
 * Holds the update info that the window binds to; InstallCommand hides the window before calling
 * UpdateService.Install, which starts Updater.exe and shuts the program down.
 */
using MireRa.CommonUtils;

namespace Update
{
    /// <summary>
    /// 更新窗口的视图模型：InstallCommand 隐藏窗口后交给 Updater.exe 安装并退出程序
    /// </summary>
    public class UpdateWindowViewModel
    {
        private IUpdateWin _win;

        public UpdateWindowViewModel(IUpdateWin win, UpdateConfig config)
        {
            _win = win;
            Config = config;
            InstallCommand = new DelegateCommand(() =>
            {
                _win.Hide();
                UpdateService.Install();
            });
        }

        public UpdateConfig Config { get; private set; }

        public DelegateCommand InstallCommand { get; private set; }
    }
}
