/*
 * A process-wide keyboard hook watches for the Win key followed by D and responds on the board
 * window's UI thread. Left and right Win count the same, and the order matters: Win must already
 * be held when D goes down. Nothing happens while a ConfirmPopWindow is open. Otherwise the board
 * window is minimized, unless a named tool window or a CompareResultWindow is open. In that case a
 * short notice is shown instead, and the tool-window notices are limited to one per three seconds.
 * The hook is created at construction but delivers nothing until Register starts it.
 */
using MireRa.CommonUtils.PopWindow;
using MireRa.Common;
using System;
using System.Windows;
using MireRa.CommonUtils;

namespace MireRa.Core
{
    public class KeyboardMonitor
    {
        /// <summary>
        /// The single instance is built when the type initializes; the private constructor prevents
        /// others.
        /// </summary>
        public static KeyboardMonitor Instance = new KeyboardMonitor();

        private GlobalHook hook;
        /// <summary>
        /// True only when Win went down while D was not held, so D-then-Win never triggers; it is
        /// reassigned only on a Win press, not on key up.
        /// </summary>
        private bool isFirstWinDown;
        private bool isWinDown;
        private bool isDDown;

        /// <summary>
        /// Tick count of the last throttled notice; seeded at construction, so no tool-window
        /// notice can appear in the first three seconds.
        /// </summary>
        private long currentTime;

        private KeyboardMonitor()
        {
            hook = new GlobalHook();
            hook.KeyDown += hook_KeyDown;
            hook.KeyUp += hook_KeyUp;
            currentTime = DateTime.Now.Ticks;
        }

        public void SetCallNext(bool isCallNext)
        {
            hook.IsCallNext = isCallNext;
        }

        /// <summary>
        /// Starts the hook's event delivery; until then the KeyDown/KeyUp subscriptions receive
        /// nothing.
        /// </summary>
        public void Register()
        {
            hook.Start();
        }

        public void UnRegister()
        {
            hook.Stop();
        }

        private void hook_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Records whether D was already held at the moment Win went down.
            if (e.KeyCode == System.Windows.Forms.Keys.LWin || e.KeyCode == System.Windows.Forms.Keys.RWin)
            {
                isWinDown = true;
                if (!isDDown)
                {
                    isFirstWinDown = true;
                }
                else
                {
                    isFirstWinDown = false;
                }
            }

            if (e.KeyCode == System.Windows.Forms.Keys.D)
            {
                isDDown = true;
                // isDDown was just set, so in practice this requires a Win press that came before
                // D and is still held.
                if (isFirstWinDown && isWinDown && isDDown)
                {
                    if (App.BoardWindow != null)
                    {
                        // Invoke runs the block synchronously on the board window's dispatcher
                        // thread, because WPF windows can only be touched from the thread that
                        // owns them.
                        App.BoardWindow.Dispatcher.Invoke(new Action(() =>
                        {
                            bool isMessageWindow = false;
                            foreach (Window window in App.Current.Windows)
                            {
                                if (window.GetType() == typeof(ConfirmPopWindow))
                                {
                                    isMessageWindow = true;
                                    break;
                                }
                            }

                            if (!isMessageWindow)
                            {
                                bool isHaveWindow = false;
                                if (ToolWinowManage.Instance.GetWindow("高拍仪") != null)
                                {
                                    isHaveWindow = true;
                                    // Ticks are 100 ns units, so dividing by 10000 gives
                                    // milliseconds; e.g. 25,000,000 ticks since the last notice is
                                    // 2500 ms, under 3000, so no notice is shown.
                                    if ((DateTime.Now.Ticks - currentTime) / 10000 >= 3000)
                                    {
                                        currentTime = DateTime.Now.Ticks;
                                        MessageWindowAutoHide msgWindow = new MessageWindowAutoHide("请关闭高拍仪后再执行此操作！");
                                        msgWindow.Show();
                                    }
                                }
                                // Runs only if the first tool window was not found, so at most one
                                // of these two notices appears per press.
                                if (ToolWinowManage.Instance.GetWindow("聚光灯") != null && !isHaveWindow)
                                {
                                    isHaveWindow = true;
                                    if ((DateTime.Now.Ticks - currentTime) / 10000 >= 3000)
                                    {
                                        currentTime = DateTime.Now.Ticks;
                                        MessageWindowAutoHide msgWindow = new MessageWindowAutoHide("请关闭聚光灯后再执行此操作！");
                                        msgWindow.Show();
                                    }
                                }

                                // This check is not throttled and runs even when a tool window
                                // already matched, showing one notice per open comparison window.
                                foreach (Window window in App.Current.Windows)
                                {
                                    if (window.GetType() == typeof(Modules.InterVote.CompareResultWindow))
                                    {
                                        isHaveWindow = true;
                                        MessageWindowAutoHide msgWindow = new MessageWindowAutoHide("请关闭对比查看窗口后再执行此操作！");
                                        msgWindow.Show();
                                    }
                                }

                                if (!isHaveWindow)
                                {
                                    // The board window is used as a MainWindow here, and minimize
                                    // is only requested when it is not already minimized.
                                    IWindow boardWindow = App.BoardWindow;
                                    MainWindow window = boardWindow as MainWindow;
                                    if (window.WindowState != WindowState.Minimized)
                                    {
                                        window.Minimize();
                                    }
                                }
                            }
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Releasing either key clears its held flag, which blocks a later D press until Win is
        /// pressed again.
        /// </summary>
        private void hook_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.D)
            {
                isDDown = false;
            }

            if (e.KeyCode == System.Windows.Forms.Keys.LWin || e.KeyCode == System.Windows.Forms.Keys.RWin)
            {
                isWinDown = false;
            }
        }
    }
}
