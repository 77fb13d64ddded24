/*
 * Starts a separate board executable from the application folder, or brings it back through a
 * named-pipe command if the process it started earlier still exists. The caller window's handle is
 * passed as the command-line argument. The started process ID is kept so the presence check and
 * Exit can find it.
 */
using System;
using System.Threading;
using System.Windows;
using System.IO;
using System.Windows.Interop;
using System.Diagnostics;
using MireRa.Controls;
using MireRa.CommonUtils.Logger;

namespace MireRa.Core
{
    public static class WithInnerBoardHelper
    {
        /// <summary>
        /// 0 means this class has not started the board process in this run.
        /// </summary>
        private static int WithinterBoardPid = 0;
        /// <summary>
        /// 判断随写板程序是否有进程存在
        /// </summary>
        /// <returns></returns>
        private static bool IsExistProcess()
        {
            if (WithinterBoardPid == 0)
            {
                return false;
            }
            try
            {
                // GetProcessById throws for an ID with no running process, which the catch turns
                // into false.
                Process p = Process.GetProcessById(WithinterBoardPid);
                return p != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public static void Show(Window win)
        {
            // The handle is created on the calling thread before the work moves to the thread
            // pool.
            IntPtr handle = new WindowInteropHelper(win).EnsureHandle();
            ThreadPool.QueueUserWorkItem(o =>
                {
                    if (IsExistProcess())//原来有进程
                    {
                        //发送命名管道，让原有的进程呼出
                        GlobalMethod.PipeSendCmdForWithInnerBoard("WithInnerBoardShow", "", null);
                    }
                    else
                    {
                        try
                        {
                            // The handle as a decimal number, followed by a space and an empty
                            // second argument.
                            String parameter = String.Format("{0} {1}", handle.ToInt32().ToString(), "");
                            string exePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MireRa.WithInnerBoard.exe");
                            if (File.Exists(exePath))
                            {
                                Process pro = Process.Start(new ProcessStartInfo
                                {
                                    FileName = exePath,
                                    Arguments = parameter
                                });
                                // Recorded only after a successful start, so failed starts leave
                                // the presence check false.
                                WithinterBoardPid = pro.Id;//随写板程序ID
                            }
                            else
                            {
                                MessageNotifier.Show(String.Format("随写板可执行文件丢失!"), NotifyType.Error);
                                Log.Error(exePath + "not found");
                            }

                        }
                        catch (Exception)
                        {

                        }
                    }
                });
        }

        /// <summary>
        /// Closes the side board this class started, when it still runs (the program's exit).
        /// </summary>
        public static void Exit()
        {
            // Nothing is sent when no started process is found.
            if (IsExistProcess())
            {
                GlobalMethod.PipeSendCmdForWithInnerBoard("WithInnerBoardExit", "", null);
            }
        }
    }
}
