/*
 * Runs the board process as a single instance tied to its host process. It exits at once if
 * another process with its name is running, and it exits later once both host process names stop
 * appearing. Otherwise it shows a topmost MainWindow and listens on a named pipe whose commands
 * close the window or play its opening animation. The `win` field is shared by the startup code,
 * the pipe handler and the Closed handler.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Interop;
using MireRa.CommonUtils;
using MireRa.Core.Pipe;
using MireRa.Plugins;
using NamedPipeWrapper;

namespace MireRa.WithInnerBoard
{
    public partial class App : Application
    {
        private PluginContextEx _pipe;
        private MainWindow win;
        private StartupEventArgs args;
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            GlobalConstantCU.InvalidateMeasure();

            #region 冲突检测
            // A second process with this process name means another instance is running, so this
            // one quits before any window or pipe exists.
            var currentProcess = Process.GetCurrentProcess();
            var runningProcess = from process in Process.GetProcessesByName(currentProcess.ProcessName)
                                 where process.Id != currentProcess.Id
                                 select process;
            if (runningProcess.Count() > 0)
            {
                Environment.Exit(0);
                return;
            }
            // The System.Timers.Timer raises this event on a thread-pool thread every 5 seconds,
            // and nothing here stops it.
            Timer watchTimer = new Timer { Interval = 5000.0 };
            watchTimer.Elapsed += (object o, ElapsedEventArgs ev) =>
            {
                if (Process.GetProcessesByName("MireRaApp").Count() == 0
                && Process.GetProcessesByName("MireRaApp.vshost").Count() == 0)
                {
                    Environment.Exit(0);
                }
            };
            watchTimer.Start();
            #endregion
            if (win == null)
            {
                this.win = new MainWindow();
                win.Closed += win_Closed;
                this.win.Topmost = true;
            }

            this.win.Show();

            // With two or more arguments, the first is parsed as a window handle and set with
            // SetWindowLong index -8 (GWL_HWNDPARENT) as this window's owner; a non-numeric first
            // argument makes Convert.ToInt32 throw.
            if (e.Args != null && e.Args.Length > 1)
            {
                Win32.SetWindowLong(new WindowInteropHelper(this.win).EnsureHandle().ToInt32(), -8, (Convert.ToInt32(e.Args[0])));
            }


            this._pipe = new PluginContextEx(PluginName.WithInnerBoard);
            this._pipe.Register(new Action<PipeMessage>(ReceiveMessage));
            this._pipe.StartServer();
            WpfHelperHacks.FixPopupBug();
        }

        /// <summary>
        /// Each command is sent to the UI thread with BeginInvoke because WPF windows may only be
        /// touched there; unknown commands are ignored.
        /// </summary>
        private void ReceiveMessage(PipeMessage msg)
        {
            switch (msg.Command)
            {
                case "WithInnerBoardExit":
                    App.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        win.Close();
                    }));
                    break;
                case "WithInnerBoardShow":
                    this.win.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.win.OpenBoard();
                    }));
                    break;
                default:
                    break;
            }
        }

        void win_Closed(object sender, EventArgs e)
        {
            this.win.Closed -= win_Closed;
            this.win = null;
        }


    }
}
