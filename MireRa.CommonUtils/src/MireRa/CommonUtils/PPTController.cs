/*
 * Finds, opens, starts and steers PowerPoint and WPS slide shows on the local desktop by combining
 * Win32 window enumeration with the running COM automation objects. RefreshPPTList walks every
 * top-level window and, through EnumWindow_GetPPTWindow, sorts the visible titled windows of
 * POWERPNT, wpp, wpsoffice and wps processes into PPTList (editing windows) and PPTList_Show
 * (slide-show windows); most other methods refresh first and then read those lists. ShowCommand
 * brings a chosen window forward and GetPPTApplication then binds _pptApplication, which the page
 * methods (NextPage, GoToPage, GetPageCount and the rest) drive. A 30-second thread-pool timer
 * reports newly shown files through presentationShown. A 1.5-second DispatcherTimer, restarted
 * after a show is launched, closes Office security-option dialogs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Threading;
using MireRa.CommonUtils.Logger;
using MireRa.Controls;
using MireRa.Framework;
using AppContext = MireRa.Framework.AppContext;
using MireRa.Framework.Events;
using MireRa.Globalization;
using MireRa.Windows;
using Microsoft.Office.Core;
using Microsoft.Win32;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using System.Threading;


namespace MireRa.CommonUtils
{
    /// <summary>
    /// One shared object is exposed through Instance, and all window lists and COM references are
    /// instance fields. Only RefreshPPTList and the statistics timer tick take syncRoot, so every
    /// other method reads PPTList and PPTList_Show without holding the lock.
    /// </summary>
    public class PPTController
    {
        #region 定义
        /// <summary>
        /// Signature of the EnumWindows callback. EnumWindow_GetPPTWindow matches it and does not
        /// read the string argument.
        /// </summary>
        public delegate bool CallBack(int hwnd, string lParam);//定义回调方法
        /// <summary>
        /// Holds the Office COM object fetched by StatisticsPPTShow and StatisticsPPTWindowForVote;
        /// only those two methods read it.
        /// </summary>
        public Microsoft.Office.Interop.PowerPoint.Application ppt_show; // ppt 客户端(OFFICE)
        /// <summary>
        /// Created during type initialization, so the constructor, and with it the DispatcherTimer,
        /// runs on whichever thread first touches PPTController.
        /// </summary>
        public static PPTController Instance = new PPTController();
        /// <summary>
        /// Holds the WPS COM object fetched in the two statistics methods, read only while walking
        /// their SlideShowWindows.
        /// </summary>
        public PowerPoint.Application ppt_wps;// ppt 客户端(WPS)
        /// <summary>
        /// Sent through SendMessage to close security dialogs, a bare "Microsoft Office PowerPoint"
        /// window, and slide-show windows in PPTClose and CloseCommand.
        /// </summary>
        private const int WM_CLOSE = 0x0010;
        private const int WM_SYSKEYUP = 0x0105;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int SC_MINIMIZE = 0xF020;
        private const int WM_SYSCOMMAND = 0x0112;
        /// <summary>
        /// Stays null until StatisticsPPTShow creates it. Dispose and a failed construction set it
        /// back to null, which lets StatisticsPPTShow start a new timer.
        /// </summary>
        public System.Threading.Timer Timer;
        /// <summary>
        /// Receives the full path of each newly seen slide-show file. It must be assigned before
        /// StatisticsPPTShow runs, because the tick invokes it without a null check.
        /// </summary>
        public System.Action<string> presentationShown;
        /// <summary>
        /// Full names already passed to presentationShown. Only Dispose clears it, so each distinct
        /// file is reported once until then.
        /// </summary>
        public List<string> list_ppt = new List<string>();
        /// <summary>
        /// Serializes rebuilding of PPTList and PPTList_Show. The timer tick holds it for its whole
        /// body and then calls RefreshPPTList, which locks it again on the same thread; this works
        /// because Monitor locks are reentrant.
        /// </summary>
        private object syncRoot = new object();
        #region Office,WPS模式
        /// <summary>
        /// The application whose active presentation every page method drives. PPTShow and
        /// GetPPTApplication set it, and ShowCommand clears it first. The page methods dereference
        /// it inside their try blocks, so a null value ends in their catch path.
        /// </summary>
        public PowerPoint.Application _pptApplication;//当前放映ppt
        /// <summary>
        /// Tick handler stops it, so each Start in EnumWindow_PPTShow yields a single tick about
        /// 1.5 s later.
        /// </summary>
        public DispatcherTimer _hideMouseTimer;
        /// <summary>
        /// Set to true when an Office window with the "Microsoft PowerPoint - [" title form is
        /// seen; this class only ever sets it to true.
        /// </summary>
        public bool isoffice2007;
        /// <summary>
        /// Gates the Office branch of the statistics tick. It is turned off after the first COM
        /// failure there, and no code in this class turns it back on, so Office shows stop being
        /// polled for the life of the object.
        /// </summary>
        private bool ppt_on = true;
        #endregion 
        /// <summary>
        /// Rebuilt on each RefreshPPTList. For WPS windows one entry is added per open WPS document
        /// window, all with the same Hwnd, so several entries can share a handle.
        /// </summary>
        private List<PPTApplication> PPTList = new List<PPTApplication>();//放映窗号集合
        /// <summary>
        /// Slide-show windows from the last RefreshPPTList; WPS shows are marked with IsWpsShow.
        /// </summary>
        public List<PPTApplication> PPTList_Show = new List<PPTApplication>();
        /// <summary>
        /// WPS application object captured during window enumeration. WPSSelectMethod needs it set
        /// by an earlier refresh that saw a WPS window.
        /// </summary>
        public PowerPoint.Application sdx;        //WPS 客户端
        /// <summary>
        /// Written by EnumWindow_PPTShow. When nonzero, Default_PPTShow goes back to this window
        /// through ShowCommand.
        /// </summary>
        public int latestpptshow_hwnd;//最近一次放映窗口的hwnd
        /// <summary>
        /// The window title with its application marker removed by ReplaceHouzui.
        /// </summary>
        public string latestpptshow_name = "";//最近一次放映窗口的名称
        public bool latestiswps;//是否为WPS演示
        /// <summary>
        /// Office application objects collected by GetPPTApplication and walked by PPTClose.
        /// Entries are only ever added, so the same object can appear many times.
        /// </summary>
        private List<PowerPoint.Application> lsApplication = new List<PowerPoint.Application>();//全局Office,Wps进程
        #endregion 定义

        /// <summary>
        /// EnumWindows calls the callback synchronously on the calling thread for each top-level
        /// window and stops early only if the callback returns false.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern int EnumWindows(CallBack x, string s);  // API枚举窗口
        /// <summary>
        /// Declared with CharSet.Unicode, so titles in any language come back intact.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int GetWindowText(int hWnd, StringBuilder lpString, int nMaxCount);// API获取窗口 text

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd); //API 设置活动窗口的前台


        /// <summary>
        /// Used here only with WM_CLOSE. Because this is SendMessage, each call blocks until the
        /// target window's thread has handled the message.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int SendMessage(int hwnd, // handle to destination window 
            int wMsg, // message 
            int wParam, // first message parameter
            int lParam // second message parameter
            );


        //Declaration of the ShowWindow API method
        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow); // API窗口显示 window移到后台

        /// <summary>
        /// Used by the enumeration callback to skip hidden windows.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern bool IsWindowVisible(int hWnd); //API窗口是否可见

        [DllImport("user32.dll")]
        public static extern IntPtr SetFocus(IntPtr hWnd);  //API设置焦点

        //Declaration of the SetWindowPos API method
        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, int uFlags);
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool BringWindowToTop(IntPtr hWnd);

        /// <summary>
        /// 获取窗口的进程ID
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="lpdwProcessId"></param>
        /// <returns></returns>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);
        [DllImport("user32.dll")]
        public static extern IntPtr SetActiveWindow(IntPtr hWnd);


        /// <summary>
        /// 统计PPT放映的list_ppt
        /// </summary>
        public void StatisticsPPTShow()
        {
            // This try only covers creating the timer. The callback later runs on a thread-pool
            // thread, so exceptions raised inside it are not caught here.
            try
            {
                // A second call while the timer exists does nothing, so there is never more than
                // one polling timer.
                if (Timer == null)
                {
                    // Starts at once and repeats every 30 s. Each file being shown is reported to
                    // presentationShown once per lifetime of list_ppt, and only if it exists on disk, so unsaved
                    // or network presentations without a local file are never reported.
                    Timer = new System.Threading.Timer(o =>
                      {
                          // Holding the lock stops RefreshPPTList on other threads from clearing
                          // the lists while this tick reads them. The COM calls below run inside
                          // the lock as well.
                          lock (syncRoot)
                          {
                              RefreshPPTList();  //获取PPT进程里所有窗口
                              // Files are only looked up when the enumeration found at least one
                              // slide-show window.
                              if (PPTList_Show.Count > 0)
                              {
                                  // The process lists decide which COM server to query.
                                  // GetActiveObject would fail if the program had no registered
                                  // running instance.
                                  var ds_ppt = Process.GetProcessesByName("POWERPNT");
                                  var wpp = Process.GetProcessesByName("wpp");
                                  var wpsoffice = Process.GetProcessesByName("wpsoffice");
                                  var wps = Process.GetProcessesByName("wps");
                                  // Office is queried only while a POWERPNT process exists and no
                                  // earlier tick has failed.
                                  if (ds_ppt.Count() != 0 && ppt_on) //Office
                                  {
                                      if (PPTList_Show.Count(p => !p.IsWps) > 0)
                                      {
                                          try
                                          {
                                              // Attaches to the running PowerPoint instance
                                              // registered in the running object table. If no
                                              // instance is registered it throws, which lands in
                                              // the catch below.
                                              ppt_show = Marshal.GetActiveObject("PowerPoint.Application") as Microsoft.Office.Interop.PowerPoint.Application;
                                              if (ppt_show != null && ppt_show.SlideShowWindows != null && ppt_show.SlideShowWindows.Count > 0)  //调用OFFICE的对象,还是会启动一个PPT
                                              {
                                                  // SlideShowWindows is a 1-based COM collection, so
                                                  // index i + 1 addresses items 1 through Count.
                                                  for (int i = 0; i < ppt_show.SlideShowWindows.Count; i++) //for
                                                  {
                                                      //PPT放映文件全名
                                                      string fullname = ppt_show.SlideShowWindows[i + 1].Presentation.FullName;
                                                      // File.Exists filters out names that are not local
                                                      // paths, so such shows are never reported, even
                                                      // though they do appear in
                                                      // StatisticsPPTWindowForVote.
                                                      if (!list_ppt.Contains(fullname) && File.Exists(fullname))
                                                      {
                                                          // presentationShown is called before the name is recorded; if presentationShown
                                                          // throws, the tick is abandoned and the same file is
                                                          // reported again on the next tick.
                                                          presentationShown(fullname);
                                                          list_ppt.Add(fullname);
                                                      }
                                                  }
                                              }
                                          }
                                          catch (Exception ex)
                                          {
                                              // One failure disables Office polling for good, so
                                              // the warning below appears at most once per
                                              // instance.
                                              ppt_on = false;
                                              MessageNotifier.Show("Office运行出现异常，无法生成PPT板书，请修复或者下载完整版Office重新安装！", NotifyType.Warning);
                                              Log.Error("StatisticsPPTShow12:" + ex);
                                          }
                                      }
                                  }
                                  // Entries with IsWpsShow come from slide-show-titled windows of
                                  // wpp, wpsoffice or wps processes.
                                  if (PPTList_Show.Count(p => p.IsWpsShow) > 0)
                                  {
                                      if (wpp.Count() != 0 || wpsoffice.Count() != 0 || wps.Count() != 0)  //WPS
                                      {
                                          // WPS registers its application under the
                                          // Kwpp.Application ProgID. The object exposes the same
                                          // PowerPoint interop interface, so the same loop reads
                                          // its shows.
                                          ppt_wps = Marshal.GetActiveObject("Kwpp.Application") as PowerPoint.Application;
                                          try
                                          {
                                              // Unlike the Office branch, a WPS failure is only
                                              // logged, and WPS is polled again on the next tick.
                                              for (int i = 0; i < ppt_wps.SlideShowWindows.Count; i++) //for
                                              {
                                                  //PPT放映文件全名
                                                  string fullname = ppt_wps.SlideShowWindows[i + 1].Presentation.FullName;
                                                  if (!list_ppt.Contains(fullname) && File.Exists(fullname))
                                                  {
                                                      presentationShown(fullname);
                                                      list_ppt.Add(fullname);
                                                  }
                                              }
                                          }
                                          catch (Exception ex)
                                          {
                                              Log.Error("StatisticsPPTShow11:" + ex);
                                          }
                                      }
                                  }
                              }
                          }
                      },
                        null, 0, 30 * 1000);
                }
            }
            catch (Exception ex)
            {
                // Drops a half-built timer so a later call can try again.
                if (Timer != null)
                {
                    Timer.Dispose();
                    Timer = null;
                }
                Log.Error("StatisticsPPTShow2:" + ex);
            }
        }


        /// <summary>
        /// Stops polling and forgets COM references and reported files, so after a new
        /// StatisticsPPTShow call the same files are reported again. Clearing presentationShown
        /// means it must be assigned again before the next start.
        /// </summary>
        public void Dispose()
        {
            _pptApplication = null;
            sdx = null;
            list_ppt.Clear();
            if (Timer != null)
            {
                Timer.Dispose();
                Timer = null;
            }
            presentationShown = null;
        }
        /// <summary>
        /// Returns the distinct full names of all running Office and WPS slide shows. It does not
        /// check whether the files exist and does not touch list_ppt. The result is never null: it
        /// is empty when nothing is found or when an error happens before any name is collected.
        /// </summary>
        public List<string> StatisticsPPTWindowForVote()
        {
            List<string> lpPPT = new List<string>();
            try
            {
                RefreshPPTList();  //获取PPT进程里所有窗口
                // The gate is the count of editing windows, not slide-show windows, so shows with
                // no visible editing window give an empty list.
                if (PPTList.Count > 0)
                {
                    var ds_ppt = Process.GetProcessesByName("POWERPNT");
                    var wpp = Process.GetProcessesByName("wpp");
                    var wpsoffice = Process.GetProcessesByName("wpsoffice");
                    var wps = Process.GetProcessesByName("wps");
                    // Unlike the timer, this path ignores ppt_on and tries Office every time.
                    if (ds_ppt.Count() != 0)
                    {
                        try
                        {
                            ppt_show = Marshal.GetActiveObject("PowerPoint.Application") as Microsoft.Office.Interop.PowerPoint.Application;
                            if (ppt_show != null && ppt_show.SlideShowWindows != null && ppt_show.SlideShowWindows.Count > 0)  //调用OFFICE的对象,还是会启动一个PPT
                            {
                                for (int i = 0; i < ppt_show.SlideShowWindows.Count; i++) //for
                                {
                                    //PPT放映文件全名
                                    string fullname = ppt_show.SlideShowWindows[i + 1].Presentation.FullName;
                                    // Deduplicates by exact full name, so a file shown in both
                                    // Office and WPS appears once.
                                    if (!lpPPT.Contains(fullname))
                                    {
                                        lpPPT.Add(fullname);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error("StatisticsPPTWindowForVote:" + ex);
                            MessageNotifier.Show("Office运行出现异常，无法生成PPT板书，请修复或者下载完整版Office重新安装！", NotifyType.Warning);
                        }
                    }
                    if (wpp.Count() != 0 || wpsoffice.Count() != 0 || wps.Count() != 0)  //WPS
                    {
                        // This lookup sits in the outer try. If it fails, the outer catch logs the
                        // error and the Office names already collected are still returned.
                        ppt_wps = Marshal.GetActiveObject("Kwpp.Application") as PowerPoint.Application;
                        try
                        {
                            for (int i = 0; i < ppt_wps.SlideShowWindows.Count; i++) //for
                            {
                                //PPT放映文件全名
                                string fullname = ppt_wps.SlideShowWindows[i + 1].Presentation.FullName;
                                if (!lpPPT.Contains(fullname))
                                {
                                    lpPPT.Add(fullname);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error("StatisticsPPTWindowForVote:" + ex);
                            MessageNotifier.Show("WPS运行出现异常，无法生成板书，请修复或者下载完整版WPS重新安装！", NotifyType.Warning);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("StatisticsPPTWindowForVote:" + ex);
            }
            return lpPPT;
        }
        /// <summary>
        /// Fire-and-forget. The work runs on a thread-pool task, a missing file is silently
        /// ignored, and failures reach the user only through the NotifierShow event.
        /// </summary>
        public void ShowPPTFormTeacherAssistant(string filepath)
        {
            Task.Run(() =>
            {
                if (!System.IO.File.Exists(filepath))
                {
                    return;
                }
                try
                {
                    ProcessStartInfo StartInfo = new ProcessStartInfo { FileName = filepath };
                    try
                    {
                        // If launching the file fails, the shell's Open With dialog is offered for
                        // it instead.
                        Process.Start(StartInfo);
                    }
                    catch
                    {
                        Process.Start("rundll32.exe", "shell32,OpenAs_RunDLL " + StartInfo.FileName);
                    }
                    try
                    {
                        int result = 0;
                        // Looks for an editing window whose title contains the file name without
                        // its extension, and shows it once found.
                        result = DefaultResourceList_PPTShow(Path.GetFileNameWithoutExtension(filepath));
                        if (result != 1)
                        {
                            // Each poll sleeps 400 ms before checking, so the 8500 ms limit allows
                            // about 21 retries after the first try.
                            SpinWait.SpinUntil(() =>
                            {
                                Thread.Sleep(400);
                                result = DefaultResourceList_PPTShow(Path.GetFileNameWithoutExtension(filepath));
                                return result == 1;
                            }, 8500);
                        }
                        if (result != 1)
                        {
                            // No matching window appeared in time, so PPTShow starts or resumes
                            // whatever presentation is available.
                            PPTShow();
                        }
                    }
                    catch (Win32Exception we)
                    {
                        Log.Warn("打开本地PPT出错：" + we.Message);
                        PPTShow();
                    }
                }
                catch (Exception ex)
                {
                    AppContext.EventFacade.Func<bool>("NotifierShow", "放映本地PPT文件出错，请检查Microsoft Office程序安装状态！");
                    Log.Error("打开本地PPT出错：" + ex.Message);
                }
            });
        }

        /// <summary>
        /// 打开PPT课件
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public int ShowPPTFormJXB(string filepath)
        {
            // Synchronous counterpart of ShowPPTFormTeacherAssistant. It returns 3 when the file
            // is missing, 1 when its window is found and shown, and otherwise PPTShow's result. A
            // failure of the Open With fallback is not caught here.
            int result;
            if (!System.IO.File.Exists(filepath))
            {
                return 3;
            }
            ProcessStartInfo StartInfo = new ProcessStartInfo { FileName = filepath };
            try
            {
                Process.Start(StartInfo);
            }
            catch
            {
                Process.Start("rundll32.exe", "shell32,OpenAs_RunDLL " + StartInfo.FileName);
            }
            try
            {
                result = 0;
                result = DefaultResourceList_PPTShow(Path.GetFileNameWithoutExtension(filepath));
                if (result != 1)
                {
                    // With a 3500 ms limit and a 400 ms sleep per poll, this makes about 8 retries
                    // after the first lookup.
                    SpinWait.SpinUntil(() =>
                    {
                        System.Threading.Thread.Sleep(400);
                        result = DefaultResourceList_PPTShow(Path.GetFileNameWithoutExtension(filepath));
                        return result == 1;
                    }, 3500);
                }
                if (result == 1)
                {
                    return result;
                }
                return PPTShow();
            }
            catch (Win32Exception we)
            {
                Log.Warn("打开本地PPT出错：" + we.Message);
                return PPTShow();
            }
        }
        #region Office,WPS模式
        /// <summary>
        /// A DispatcherTimer fires only on the thread that created it and only while that thread
        /// runs a dispatcher loop, so first use of Instance should happen on a UI thread.
        /// </summary>
        public PPTController()  //构造函数定义 定时器
        {
            _hideMouseTimer = new DispatcherTimer();
            _hideMouseTimer.Interval = TimeSpan.FromSeconds(1.5);
            _hideMouseTimer.Tick += _hideMouseTimer_Tick;
        }
        #region 通用方法

        /// <summary>
        /// Returns 1 after stepping back, and 0 when there is no active presentation or any COM
        /// call fails. A null _pptApplication also ends in the catch and returns 0.
        /// </summary>
        public int PreviousPage() //上一页
        {
            try
            {
                if (_pptApplication.ActivePresentation != null)
                {
                    // The show window is activated before navigating so that it is the window the
                    // command acts on.
                    _pptApplication.ActivePresentation.SlideShowWindow.Activate();
                    _pptApplication.ActivePresentation.SlideShowWindow.View.Previous();
                    return 1;
                }
                return 0;
            }

            catch (Exception ex)
            {
                Log.Error("跳转到上一页错误:" + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Same contract as PreviousPage: 1 after advancing, 0 on no presentation or on any
        /// failure.
        /// </summary>
        public int NextPage() //下一页
        {
            try
            {
                if (_pptApplication.ActivePresentation != null)
                {
                    _pptApplication.ActivePresentation.SlideShowWindow.Activate();
                    _pptApplication.ActivePresentation.SlideShowWindow.View.Next();
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                Log.Error("跳转到下一页错误:" + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Errors are logged and swallowed, and there is no return value to report success.
        /// </summary>
        public void FirstPage() //第一页
        {
            try
            {
                if (_pptApplication.ActivePresentation != null)
                {
                    _pptApplication.ActivePresentation.SlideShowWindow.Activate();
                    _pptApplication.ActivePresentation.SlideShowWindow.View.First();
                }
            }
            catch (Exception ex)
            {
                Log.Error("跳转到首页错误:" + ex.Message);
            }
        }

        public void LastPage() //最后一页
        {
            try
            {
                if (_pptApplication.ActivePresentation != null)
                {
                    _pptApplication.ActivePresentation.SlideShowWindow.Activate();
                    _pptApplication.ActivePresentation.SlideShowWindow.View.Last();
                }
            }
            catch (Exception ex)
            {
                Log.Error("跳转到最末一页错误:" + ex.Message);
            }
        }

        /// <summary>
        /// Polls CurrentShowPosition for up to one second until it is nonzero and returns the last
        /// value read, so it can still return 0. An exception thrown inside the poll leaves
        /// SpinUntil and is handled by the catch.
        /// </summary>
        public int GetCurrentPageNumSpinWait() //当前第几页
        {
            try
            {
                if (_pptApplication.ActivePresentation != null)
                {
                    int i = 0;
                    SpinWait.SpinUntil(() =>
                    {
                        i = _pptApplication.ActivePresentation.SlideShowWindow.View.CurrentShowPosition;
                        return i != 0;
                    }, 1000);
                    return i;
                }
                return 0;
            }
            catch (Exception ex)
            {
                Log.Warn("获取当前PPT播放的页码错误:" + ex.ToString());
                // Only the English COM error text maps to 1, which stands for "no show running
                // yet, treat as first slide". Any other message, including the same error in
                // another language, returns 0.
                return ex.Message.Contains("There is currently no slide show view for this presentation.") ? 1 : 0;
            }
        }

        /// <summary>
        /// Switches the slide-show pointer to the pen. Any failure, including a null application,
        /// is silently ignored.
        /// </summary>
        public void PenTool() //笔刷
        {
            try
            {
                if (_pptApplication.ActivePresentation != null)
                    _pptApplication.ActivePresentation.SlideShowWindow.View.PointerType = PowerPoint.PpSlideShowPointerType.ppSlideShowPointerPen;
            }
            catch
            {
            }
        }

        /// <summary>
        /// 获取当前ppt对象全名
        /// </summary>
        /// <returns></returns>
        public string GetCurrentPPTFullName()
        {
            // Returns null when no application is bound.
            if (_pptApplication != null && _pptApplication.ActivePresentation != null)
            {
                return _pptApplication.ActivePresentation.FullName;
            }
            return null;
        }
        #endregion
        #region 方法

        /// <summary>
        /// 打开或继续PPT
        /// </summary>
        /// <returns></returns>
        public int PPTShow()
        {
            // Removes entries with a repeated Hwnd and keeps the first occurrence, because
            // FindIndex returns the earliest match. For handles [5, 7, 5], indices 0 and 1 are
            // kept and index 2 is dropped. It replaces PPTList with a new list outside syncRoot
            // and works on whatever the last refresh left.
            PPTList = PPTList.Where((x, i) => PPTList.FindIndex(z => z.Hwnd == x.Hwnd) == i).ToList();
            if (PPTList.Count > 0)
            {
                // An existing editing window takes priority. The first entry is shown through
                // ShowCommand, and its result is returned.
                return ShowCommand(PPTList[0].Name, PPTList[0].Hwnd);
            }
            try
            {
                _pptApplication = Marshal.GetActiveObject("PowerPoint.Application") as PowerPoint.Application;
                int spri = 0;
                try
                {
                    // Remembers the slide selected in the editing view. When the view has no
                    // slide, the cast or property access throws and spri stays 0, so the show
                    // starts at its default position.
                    spri = (_pptApplication.ActiveWindow.View.Slide as PowerPoint.Slide).SlideIndex;
                }
                catch
                {
                    spri = 0;
                }
                // SlideShowSettings.Run opens the show window. Activating it and jumping back to
                // the remembered slide resumes where the user was editing.
                _pptApplication.ActivePresentation.SlideShowSettings.Run();
                _pptApplication.ActivePresentation.SlideShowWindow.Activate();
                if (spri != 0)
                {
                    GoToPage(spri);
                }
                return 1;
            }
            catch
            {
                try
                {
                    // Reached when Office is not running or any Office step fails. The same resume
                    // sequence is tried against WPS, and 0 is returned if that fails too.
                    _pptApplication = Marshal.GetActiveObject("Kwpp.Application") as PowerPoint.Application;//WPS
                    int spri = 0;
                    try
                    {
                        spri = (_pptApplication.ActiveWindow.View.Slide as PowerPoint.Slide).SlideIndex;
                    }
                    catch
                    {
                        spri = 0;
                    }
                    _pptApplication.ActivePresentation.SlideShowSettings.Run();
                    _pptApplication.ActivePresentation.SlideShowWindow.Activate();
                    if (spri != 0)
                    {
                        GoToPage(spri);
                    }
                    return 1;
                }
                catch (Exception)
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// 指定第N页开始播放PPT 放映可用
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public int GoToPage(int i)
        {
            // Returns 1 after jumping and 0 when there is no active presentation.
            try
            {
                #region Application
                if (_pptApplication.ActivePresentation != null)
                {
                    // The second argument is GotoSlide's ResetSlide flag, so the slide's
                    // animations restart on arrival.
                    _pptApplication.ActivePresentation.SlideShowWindow.View.GotoSlide(i, MsoTriState.msoTrue);
                    return 1;
                }
                return 0;
                #endregion
            }
            catch
            {
                // On failure it falls back to re-showing the last known window, so a 1 from this
                // path does not mean the jump happened.
                return Default_PPTShow();
            }
        }
        /// <summary>
        /// 获取总页数
        /// </summary>
        /// <returns></returns>
        public int GetPageCount()
        {
            try
            {
                if (_pptApplication.ActivePresentation != null)
                {
                    // Counts the presentation's slides, whether or not a show is running.
                    return _pptApplication.ActivePresentation.Slides.Count;
                }
                return 0;
            }
            catch (Exception ex)
            {
                Log.Error(" 获得PPT总页数:" + ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// Single read without waiting or logging. It uses the same error-text mapping to 1 as
        /// GetCurrentPageNumSpinWait.
        /// </summary>
        public int GetCurrentPageNum()
        {
            try
            {
                if (_pptApplication.ActivePresentation != null)
                {
                    return _pptApplication.ActivePresentation.SlideShowWindow.View.CurrentShowPosition;
                }
                return 0;
            }
            catch (Exception ex)
            {
                return ex.Message.Contains("There is currently no slide show view for this presentation.") ? 1 : 0;
            }
        }
        #endregion
        #region 事件

        /// <summary>
        /// 关闭Office安全选项窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _hideMouseTimer_Tick(object sender, EventArgs e)
        {
            // Rebuilds the lists and closes any window whose title exactly equals one of three
            // localized Office security-options titles. Such dialogs belong to the POWERPNT
            // process and fall into PPTList through the generic editing-window branch.
            RefreshPPTList();  //获取PPT进程里所有窗口
            foreach (PPTApplication ap in PPTList.Cast<PPTApplication>().Where(ap => ap.Name == "Microsoft Office 安全选项" || ap.Name == "Microsoft Office Security Options" || ap.Name == "Microsoft Office 安全性選項"))
            {
                SendMessage(ap.Hwnd, WM_CLOSE, 0, 0);
            }


            // Stopping here turns each Start into a single delayed check.
            if (_hideMouseTimer != null)
            {
                _hideMouseTimer.Stop();
            }
        }
        #endregion
        #endregion
        #region CallBack()
        /// <summary>
        /// Called once per top-level window by EnumWindows, always returning true so enumeration
        /// never stops early. The string parameter shadows the _pptApplication field and is not
        /// used.
        /// </summary>
        public bool EnumWindow_GetPPTWindow(int hwnd, string _pptApplication)
        {
            //判断该窗口是否属于本程序进程,是的话就跳过
            int lpdwProcessId = 0;
            // Windows owned by this application are skipped, so its own windows never enter the
            // lists.
            GetWindowThreadProcessId((IntPtr)hwnd, out lpdwProcessId);
            if (Process.GetCurrentProcess().Id == lpdwProcessId)
            {
                return true;
            }
            string sbname = "";
            // Titles longer than 499 characters are truncated, because the buffer holds 500
            // characters including the terminator.
            StringBuilder sb = new StringBuilder(500);
            if (GetWindowText(hwnd, sb, 500) > 0)
            {
                sbname = sb.ToString();
            }
            // Only visible windows with a nonempty title are classified; everything else returns
            // true untouched.
            if (sbname.Length > 0 && IsWindowVisible(hwnd)) //PPT窗口
            {
                // The four process lists are fetched again for every qualifying window, so
                // enumeration cost grows with the number of visible windows.
                var ds_ppt = Process.GetProcessesByName("POWERPNT");
                var wpp = Process.GetProcessesByName("wpp");
                var wpsoffice = Process.GetProcessesByName("wpsoffice");
                var wps = Process.GetProcessesByName("wps");
                int office_id = 0;
                int PPTList_wps_id = 0;
                int PPTList_et_id = 0;
                int PPTList_et1_id = 0;
                GetWindowThreadProcessId((IntPtr)hwnd, out lpdwProcessId);
                // Only the first POWERPNT process is compared, so windows of any further
                // PowerPoint instance are not classified here.
                if (ds_ppt.Count() > 0)
                {
                    office_id = ds_ppt[0].Id;
                    if (lpdwProcessId == office_id)
                    {
                        // Slide-show titles in simplified Chinese, English and traditional
                        // Chinese. One variant has two spaces before the dash.
                        if (sbname.Contains("PowerPoint 幻灯片放映 -") || sbname.Contains("PowerPoint Slide Show -") || sbname.Contains("PowerPoint 投影片放映 -") || sbname.Contains("PowerPoint 幻灯片放映  -"))//放映
                        {
                            PPTList_Show.Add(new PPTApplication { Name = sbname, Hwnd = hwnd });
                        }
                        else if (sbname.Contains("Microsoft PowerPoint - ["))
                        {
                            isoffice2007 = true;
                            PPTList.Add(new PPTApplication { Name = sbname, Hwnd = hwnd, Isoffice2007 = true });  //Office 2007
                        }
                        else if (sbname == "Microsoft Office PowerPoint")
                        {
                            // A window titled exactly "Microsoft Office PowerPoint" is closed
                            // synchronously during enumeration and is not listed.
                            SendMessage(hwnd, WM_CLOSE, 0, 0);
                        }
                        else
                        {
                            // Every other titled, visible window of the PowerPoint process counts
                            // as an editing window, dialogs included.
                            PPTList.Add(new PPTApplication { Name = sbname, Hwnd = hwnd });//非放映状态
                        }
                    }
                }
                // As with Office, only the first wpp process is matched.
                if (wpp.Count() > 0)
                {
                    PPTList_wps_id = wpp[0].Id;
                    if (lpdwProcessId == PPTList_wps_id)
                    {
                        if (sbname.Contains("WPS演示 幻灯片放映 -") || sbname.Contains("WPS Presentation 投影片放映 -") || sbname.Contains("WPS Presentation Slide Show -"))
                        {
                            PPTList_Show.Add(new PPTApplication { Name = sbname, Hwnd = hwnd, IsWpsShow = true });//wps放映
                        }
                        else
                        {
                            try
                            {
                                // If WPS has no registered object, the outer empty catch skips
                                // this window silently.
                                sdx = Marshal.GetActiveObject("Kwpp.Application") as PowerPoint.Application;  //这个不是Server
                                // Suffix-style titles such as "name - WPS 演示". One entry is added
                                // per WPS document window, each with this window's handle and the
                                // presentation name followed by the same marker, so ReplaceHouzui
                                // can later strip it back to the bare name.
                                if (sbname.Contains("- WPS 演示") || sbname.Contains("- Presentation"))
                                {
                                    try
                                    {
                                        for (int i = 0; i < sdx.Windows.Count; i++) //for
                                        {
                                            if (sbname.Contains("- WPS 演示"))
                                            {
                                                PPTList.Add(new PPTApplication { Name = sdx.Windows[i + 1].Presentation.Name + "- WPS 演示", Hwnd = hwnd, IsWps = true });//名称
                                            }
                                            else if (sbname.Contains("- Presentation"))
                                            {
                                                PPTList.Add(new PPTApplication { Name = sdx.Windows[i + 1].Presentation.Name + "- Presentation", Hwnd = hwnd, IsWps = true });//名称
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        // On a COM failure while listing windows, this path reads
                                        // the default value of the wpp.exe App Paths key and
                                        // derives ksomisc.exe in the same folder by string
                                        // replacement. It then notifies the user, kills all wpp,
                                        // wps and et processes, and launches that program. Nothing
                                        // happens if the key has no value.
                                        object regValue = Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\wpp.exe", null, null);
                                        if (regValue != null && !String.IsNullOrEmpty(regValue.ToString()))
                                        {
                                            string wpspro = regValue.ToString().Replace("wpp.exe", "ksomisc.exe");
                                            AppContext.EventFacade.Func<bool>("NotifierShow", R.Get("Board_Tip41"));
                                            try
                                            {
                                                foreach (var process in Process.GetProcessesByName("wpp"))
                                                {
                                                    process.Kill();
                                                }
                                                foreach (var process in Process.GetProcessesByName("wps"))
                                                {
                                                    process.Kill();
                                                }
                                                foreach (var process in Process.GetProcessesByName("et"))
                                                {
                                                    process.Kill();
                                                }
                                                Process.Start(wpspro);
                                            }
                                            catch
                                            {
                                                Process.Start("rundll32.exe", "shell32,OpenAs_RunDLL " + wpspro);
                                            }
                                        }
                                    }
                                }
                                else if (sbname.Contains("WPS 演示 -") || sbname.Contains("Presentation -"))
                                {
                                    try
                                    {
                                        for (int i = 0; i < sdx.Windows.Count; i++) //for
                                        {
                                            if (sbname.Contains("WPS 演示 -"))
                                            {
                                                PPTList.Add(new PPTApplication { Name = "WPS 演示 -" + sdx.Windows[i + 1].Presentation.Name, Hwnd = hwnd, IsWps = true });//名称
                                            }
                                            else if (sbname.Contains("Presentation -"))
                                            {
                                                PPTList.Add(new PPTApplication { Name = "Presentation -" + sdx.Windows[i + 1].Presentation.Name, Hwnd = hwnd, IsWps = true });//名称
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        object regValue = Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\wpp.exe", null, null);
                                        if (regValue != null && !String.IsNullOrEmpty(regValue.ToString()))
                                        {
                                            string wpspro = regValue.ToString().Replace("wpp.exe", "ksomisc.exe");
                                            AppContext.EventFacade.Func<bool>("NotifierShow", R.Get("Board_Tip41"));
                                            try
                                            {
                                                foreach (var process in Process.GetProcessesByName("wpp"))
                                                {
                                                    process.Kill();
                                                }
                                                foreach (var process in Process.GetProcessesByName("wps"))
                                                {
                                                    process.Kill();
                                                }
                                                foreach (var process in Process.GetProcessesByName("et"))
                                                {
                                                    process.Kill();
                                                }
                                                Process.Start(wpspro);
                                            }
                                            catch
                                            {
                                                Process.Start("rundll32.exe", "shell32,OpenAs_RunDLL " + wpspro);
                                            }
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                // Unlike wpp, every wpsoffice process is compared, so windows of any of them are
                // classified.
                if (wpsoffice.Count() > 0)
                {
                    for (var i = 0; i < wpsoffice.Count(); i++)
                    {
                        PPTList_et1_id = wpsoffice[i].Id;
                        if (lpdwProcessId == PPTList_et1_id)
                        {
                            if (sbname.Contains("WPS演示 幻灯片放映 -") || sbname.Contains("WPS Presentation 投影片放映 -") || sbname.Contains("WPS Presentation Slide Show -"))
                            {
                                PPTList_Show.Add(new PPTApplication { Name = sbname, Hwnd = hwnd, IsWpsShow = true });//wps放映
                            }
                            else
                            {
                                try
                                {
                                    sdx = Marshal.GetActiveObject("Kwpp.Application") as PowerPoint.Application;  //这个不是Server
                                    // A title containing ".pptx" also contains ".ppt", so the
                                    // second test alone decides this branch.
                                    if (sbname.Contains(".pptx") || sbname.Contains(".ppt"))
                                    {
                                        try
                                        {
                                            object regValue = Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\wpsoffice.exe", null, null);
                                            if (regValue != null && !String.IsNullOrEmpty(regValue.ToString()))
                                            {
                                                string wpspro = regValue.ToString().Replace("wpsoffice.exe", "ksomisc.exe");
                                                AppContext.EventFacade.Func<bool>("NotifierShow", R.Get("Board_Tip41"));
                                                try
                                                {
                                                    foreach (var process in Process.GetProcessesByName("wpsoffice"))
                                                    {
                                                        process.Kill();
                                                    }
                                                    Process.Start(wpspro);
                                                }
                                                catch
                                                {
                                                    Process.Start("rundll32.exe", "shell32,OpenAs_RunDLL " + wpspro);
                                                }
                                            }
                                            // Entries from this process use the bare presentation
                                            // name with no marker.
                                            for (int l = 0; l < sdx.Windows.Count; l++)
                                            {
                                                PPTList.Add(new PPTApplication { Name = sdx.Windows[l + 1].Presentation.Name, Hwnd = hwnd, IsWps = true });//名称
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            object regValue = Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\wpsoffice.exe", null, null);
                                            if (regValue != null && !String.IsNullOrEmpty(regValue.ToString()))
                                            {
                                                string wpspro = regValue.ToString().Replace("wpsoffice.exe", "ksomisc.exe");
                                                AppContext.EventFacade.Func<bool>("NotifierShow", R.Get("Board_Tip41"));
                                                try
                                                {
                                                    foreach (var process in Process.GetProcessesByName("wpsoffice"))
                                                    {
                                                        process.Kill();
                                                    }
                                                    Process.Start(wpspro);
                                                }
                                                catch
                                                {
                                                    Process.Start("rundll32.exe", "shell32,OpenAs_RunDLL " + wpspro);
                                                }
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
                // Same handling as the wpsoffice branch, but for windows owned by wps processes,
                // still using the wpsoffice.exe App Paths entry.
                if (wps.Count() > 0)
                {
                    for (var i = 0; i < wps.Count(); i++)
                    {
                        PPTList_et_id = wps[i].Id;
                        if (lpdwProcessId == PPTList_et_id)
                        {
                            if (sbname.Contains("WPS演示 幻灯片放映 -") || sbname.Contains("WPS Presentation 投影片放映 -") || sbname.Contains("WPS Presentation Slide Show -"))
                            {
                                PPTList_Show.Add(new PPTApplication { Name = sbname, Hwnd = hwnd, IsWpsShow = true });  //wps放映
                            }
                            else
                            {
                                try
                                {
                                    sdx = Marshal.GetActiveObject("Kwpp.Application") as PowerPoint.Application;  //这个不是Server
                                    if (sbname.Contains(".pptx") || sbname.Contains(".ppt"))
                                    {
                                        try
                                        {
                                            object regValue = Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\wpsoffice.exe", null, null);
                                            if (regValue != null && !String.IsNullOrEmpty(regValue.ToString()))
                                            {
                                                string wpspro = regValue.ToString().Replace("wpsoffice.exe", "ksomisc.exe");
                                                AppContext.EventFacade.Func<bool>("NotifierShow", R.Get("Board_Tip41"));
                                                try
                                                {
                                                    foreach (var process in Process.GetProcessesByName("wpsoffice"))
                                                    {
                                                        process.Kill();
                                                    }
                                                    Process.Start(wpspro);
                                                }
                                                catch
                                                {
                                                    Process.Start("rundll32.exe", "shell32,OpenAs_RunDLL " + wpspro);
                                                }
                                            }
                                            for (int l = 0; l < sdx.Windows.Count; l++)
                                            {
                                                PPTList.Add(new PPTApplication { Name = sdx.Windows[l + 1].Presentation.Name, Hwnd = hwnd, IsWps = true });
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            object regValue = Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\wpsoffice.exe", null, null);
                                            if (regValue != null && !String.IsNullOrEmpty(regValue.ToString()))
                                            {
                                                string wpspro = regValue.ToString().Replace("wpsoffice.exe", "ksomisc.exe");
                                                AppContext.EventFacade.Func<bool>("NotifierShow", R.Get("Board_Tip41"));
                                                try
                                                {
                                                    foreach (var process in Process.GetProcessesByName("wpsoffice"))
                                                    {
                                                        process.Kill();
                                                    }
                                                    Process.Start(wpspro);
                                                }
                                                catch
                                                {
                                                    Process.Start("rundll32.exe", "shell32,OpenAs_RunDLL " + wpspro);
                                                }
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// True only for Windows NT version 5.1; in that case EnumWindow_PPTShow accepts two
        /// show-title forms without brackets.
        /// </summary>
        public bool IsWindowsXP { get { return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor == 1; } }

        /// <summary>
        /// Given an editing window's handle and title, this first looks for an already running show
        /// of the same file and brings it forward. Otherwise it brings the editing window forward
        /// and triggers KeyHook.Show. It returns 1 on success and 3 when a window call reports
        /// false or an exception occurs.
        /// </summary>
        public int EnumWindow_PPTShow(int hwnd, string lParam, bool iswps = false)  //显示指定窗口
        {
            try
            {
                foreach (PPTApplication ps in PPTList_Show)
                {
                    if (IsWindowsXP)
                    {
                        // Each candidate is the marker-stripped title inserted into a localized
                        // show-title pattern, compared for exact equality with the enumerated show
                        // window title.
                        if (ps.Name == string.Format("PowerPoint 幻灯片放映 - {0}", ReplaceHouzui(lParam)) || ps.Name == string.Format("WPS演示 幻灯片放映 - {0}", ReplaceHouzui(lParam)) || ps.Name == string.Format("PowerPoint Slide Show - [{0}]", ReplaceHouzui(lParam)) || ps.Name == string.Format("PowerPoint 投影片放映 - [{0}]", ReplaceHouzui(lParam)) || ps.Name == string.Format("WPS Presentation 投影片放映 - [{0}]", ReplaceHouzui(lParam)) || ps.Name == string.Format("WPS Presentation Slide Show - [{0}]", ReplaceHouzui(lParam)))
                        {
                            // Recording the latest window lets Default_PPTShow return to this show
                            // later through ShowCommand.
                            latestpptshow_name = ReplaceHouzui(lParam);
                            latestpptshow_hwnd = hwnd;
                            latestiswps = iswps;
                            // Command 1 is SW_SHOWNORMAL, which restores a minimized or hidden
                            // show window before it is brought to the foreground.
                            if (!ShowWindow((IntPtr)ps.Hwnd, 1))
                            {
                                return 3;
                            }
                            if (!SetForegroundWindow((IntPtr)ps.Hwnd))
                            {
                                return 3;
                            }
                            // Refreshing right away means callers see the lists as they are after
                            // the window change.
                            RefreshPPTList();
                            return 1;
                        }
                    }
                    else
                    {
                        if (ps.Name == string.Format("PowerPoint 幻灯片放映 - [{0}]", ReplaceHouzui(lParam)) || ps.Name == string.Format("WPS演示 幻灯片放映 - [{0}]", ReplaceHouzui(lParam)) || ps.Name == string.Format("PowerPoint Slide Show - [{0}]", ReplaceHouzui(lParam)) || ps.Name == string.Format("PowerPoint 投影片放映 - [{0}]", ReplaceHouzui(lParam)) || ps.Name == string.Format("WPS Presentation 投影片放映 - [{0}]", ReplaceHouzui(lParam)) || ps.Name == string.Format("WPS Presentation Slide Show - [{0}]", ReplaceHouzui(lParam)))
                        {
                            latestpptshow_name = ReplaceHouzui(lParam);
                            latestpptshow_hwnd = hwnd;
                            latestiswps = iswps;
                            if (!ShowWindow((IntPtr)ps.Hwnd, 1))
                            {
                                return 3;
                            }
                            if (!SetForegroundWindow((IntPtr)ps.Hwnd))
                            {
                                return 3;
                            }
                            RefreshPPTList();
                            return 1;
                        }
                    }
                }
                // No show matched, so the editing window is shown and brought to the foreground.
                // It is done once, then again after a 100 ms pause with the results checked, and
                // then a third time, before KeyHook.Show is called.
                ShowWindow((IntPtr)hwnd, 1);
                SetForegroundWindow((IntPtr)hwnd);
                Thread.Sleep(100);
                if (!ShowWindow((IntPtr)hwnd, 1))
                {
                    return 3;
                }
                if (!SetForegroundWindow((IntPtr)hwnd))
                {
                    return 3;
                }

                //第二次再执行一次设置窗口
                ShowWindow((IntPtr)hwnd, 1);//设置为正常显示
                SetForegroundWindow((IntPtr)hwnd);//使窗口获得焦点
                Log.Info("EnumWindow_PPTShow:准备开启放映!");
                KeyHook.Show();
                Log.Info("EnumWindow_PPTShow:键盘事件发送完毕!");
                latestpptshow_name = ReplaceHouzui(lParam);
                latestpptshow_hwnd = hwnd;
                latestiswps = iswps;
                RefreshPPTList();

                // Stop followed by Start restarts the full 1.5 s countdown, so the security-dialog
                // check runs once, about 1.5 s after this launch.
                if (_hideMouseTimer != null)
                {
                    _hideMouseTimer.Stop();
                    _hideMouseTimer.Start();
                }
                return 1;
            }
            catch (Exception ex)
            {
                Log.Error("PPT放映失败:" + ex.ToString());
                return 3;
            }
        }

        #region 刷新所有PPT窗口
        /// <summary>
        /// 刷新所有PPT窗口
        /// </summary>
        public void RefreshPPTList()
        {
            // Both lists are cleared and refilled synchronously, because EnumWindows runs the
            // callback on this thread before returning. The lists are therefore complete when the
            // lock is released.
            lock (syncRoot)
            {
                PPTList.Clear();
                PPTList_Show.Clear();
                EnumWindows(EnumWindow_GetPPTWindow, ""); //统计Process的资源管理器里所有窗口
            }
        }
        #endregion 刷新所有PPT窗口

        #region 查找并设置活动的窗口
        /// <summary>
        /// 查找并设置活动的窗口
        /// </summary>
        /// <returns></returns>
        public int Default_PPTShow()
        {
            // Waits up to 1.5 s for PPTList to become non-empty, which can happen only through a
            // refresh on another thread. The outcome of that wait does not change the branch taken
            // below.
            try
            {
                List<PPTApplication> lp = new List<PPTApplication>();
                SpinWait.SpinUntil(() =>
                {
                    lp = PPTList;
                    return lp.Count != 0;
                }, 1500);
                // If a show was launched before, that window is restored with its recorded WPS
                // flag; otherwise PPTShow starts or resumes one.
                if (latestpptshow_hwnd != 0)
                {
                    return ShowCommand(latestpptshow_name, latestpptshow_hwnd, latestiswps);
                }
                else
                {
                    return PPTShow();
                }
            }
            catch
            {
                return PPTShow();
            }
        }
        #endregion 刷新所有PPT窗口
        #region 查找并设置活动的窗口PPTList
        /// <summary>
        /// 刷新所有PPT窗口PPTList_show
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public int DefaultResourceList_PPTShow(string filename)
        {
            // After a refresh, the first editing window whose title contains filename as a
            // substring is shown. For "Lesson", a window titled "Lesson2.pptx - PowerPoint" also
            // matches. It returns ShowCommand's result, or 3 when nothing matches or an error
            // occurs.
            try
            {
                RefreshPPTList();
                foreach (PPTApplication ds in PPTList)
                {
                    if (ds.Name.Contains(filename))
                    {
                        return ShowCommand(ds.Name, ds.Hwnd);
                    }

                }
                return 3;
            }
            catch
            {
                return 3;
            }
        }
        #endregion 刷新所有PPT窗口


        /// <summary>
        /// Removes only the first marker in list order that the name contains, replacing every
        /// occurrence of that marker. "X - Microsoft PowerPoint" becomes "X " because the longer
        /// marker is checked before "- PowerPoint". "Lesson1.pptx - PowerPoint" becomes
        /// "Lesson1.pptx ", keeping the space before the dash.
        /// </summary>
        private string ReplaceHouzui(string name)
        {
            List<string> list_string = new List<string>();
            list_string.Add("- Microsoft PowerPoint");
            list_string.Add("Microsoft PowerPoint -");
            list_string.Add("- PowerPoint");
            list_string.Add("- WPS 演示");
            list_string.Add("WPS 演示 -");
            list_string.Add("- Presentation");
            list_string.Add("Presentation -");
            foreach (string st in list_string)
            {
                if (name.Contains(st))
                {
                    return name.Replace(st, "");
                }
            }
            return name;
        }

        /// <summary>
        /// 关闭PPT放映
        /// </summary>
        /// <param name="hwnd"></param>
        public void CloseCommand(int hwnd)
        {
            // Blocks until the target window has processed WM_CLOSE.
            SendMessage(hwnd, WM_CLOSE, 0, 0);
        }
        #region 打开选择知道窗口
        /// <summary>
        /// 第一步打开放映窗口
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="Hwnd"></param>
        /// <returns></returns>
        public int ShowCommand(string Name, int Hwnd, bool iswps = false, bool isfromphone = false)
        {
            // Chooses Office or WPS handling from markers in the title, brings the window forward
            // and binds _pptApplication. It returns 1 even when the inner show call reports 3, and
            // returns 3 only when an exception escapes.
            try
            {
                // Cleared so that GetPPTApplication fetches the application object again instead
                // of reusing one from an earlier window.
                _pptApplication = null;

                // When isfromphone is true, the title is not parsed and the iswps argument alone
                // picks the path.
                if (!isfromphone)
                {
                    if (Name.Contains("- Microsoft PowerPoint"))
                    {
                        EnumWindow_PPTShow(Hwnd, Name, false);
                        GetPPTApplication(false);
                    }
                    else if (Name.Contains("- PowerPoint"))
                    {
                        EnumWindow_PPTShow(Hwnd, Name, false);
                        GetPPTApplication(false);
                    }
                    else if (Name.Contains("Microsoft PowerPoint -"))
                    {
                        EnumWindow_PPTShow(Hwnd, Name, false);
                        GetPPTApplication(false);
                    }
                    else if (Name.Contains("- WPS 演示"))
                    {
                        // Chinese WPS titles go through WPSSelectMethod, which activates the
                        // matching WPS document window before the show starts.
                        WPSSelectMethod(Name, Hwnd);
                        GetPPTApplication(true);
                    }
                    else if (Name.Contains("WPS 演示 -"))
                    {
                        WPSSelectMethod(Name, Hwnd);
                        GetPPTApplication(true);
                    }
                    else
                    {
                        // Titles with no known marker, such as English WPS titles or bare Office
                        // 2007 names, rely on the caller's iswps flag.
                        EnumWindow_PPTShow(Hwnd, Name, iswps);
                        GetPPTApplication(iswps);//Wps/Office 2007
                    }
                }
                else
                {
                    if (!iswps)
                    {
                        EnumWindow_PPTShow(Hwnd, Name, false);
                        GetPPTApplication(false);
                    }
                    else
                    {
                        WPSSelectMethod(Name, Hwnd);
                        GetPPTApplication(true); //Wps
                    }
                }

                Log.Info("ShowCommand:开始放映!");
                return 1;
            }
            catch
            {
                return 3;
            }
        }

        /// <summary>
        /// 获取PPT OFFICE或WPS对象
        /// </summary>
        /// <param name="_IsWps"></param>
        /// <returns></returns>
        private void GetPPTApplication(bool _IsWps)
        {
            // Tries at most six times, sleeping one second before each attempt: i counts 1 to 6
            // and the loop breaks after the sixth. That gives about 6 s when nothing can be bound.
            // It ends earlier once _pptApplication is non-null and does nothing at all if it is
            // already set.
            int i = 0;
            while (_pptApplication == null)
            {
                i++;
                System.Threading.Thread.Sleep(1000);
                if (_IsWps)
                {
                    try
                    {
                        _pptApplication = Marshal.GetActiveObject("Kwpp.Application") as PowerPoint.Application;//WPS
                    }
                    catch (Exception)
                    {
                        // This fallback call has no catch of its own. If both servers fail, the
                        // exception leaves this method and callers handle it in their catch.
                        _pptApplication = Marshal.GetActiveObject("PowerPoint.Application") as PowerPoint.Application; //exception 导致卡死
                        // Only objects obtained through the PowerPoint.Application ProgID are
                        // added to lsApplication, whichever branch fetched them.
                        lsApplication.Add(_pptApplication);
                    }
                }
                else
                {
                    try
                    {
                        _pptApplication = Marshal.GetActiveObject("PowerPoint.Application") as PowerPoint.Application;
                        lsApplication.Add(_pptApplication);

                    }
                    catch (Exception)
                    {
                        _pptApplication = Marshal.GetActiveObject("Kwpp.Application") as PowerPoint.Application;//WPS
                    }
                }
                if (i > 5)
                {
                    break;
                }
            }
        }
        #endregion

        #region wps
        /// <summary>
        /// 找到WPS档的窗口名称
        /// </summary>
        /// <param name="name"></param>
        /// <param name="hwnd"></param>
        /// <returns></returns>
        public int WPSSelectMethod(string name, int hwnd)
        {
            // Walks WPS document windows 1 to Count and activates the first one whose presentation
            // name contains the marker-stripped title. It returns the show result, 3 when no
            // window matches, and Default_PPTShow's result if anything throws, including when sdx
            // is null.
            try
            {
                int i = 1;
                while (i < sdx.Windows.Count + 1)
                {
                    if (sdx.Windows[i].Presentation.Name.Contains(ReplaceHouzui(name)))
                    {
                        sdx.Windows[i].Activate();
                        // If activation has not yet made this the active presentation, activating,
                        // showing and binding are repeated until ActivePresentation.Name equals
                        // name exactly or 3.5 s pass. The last show result is returned.
                        if (!sdx.ActivePresentation.Name.Contains(ReplaceHouzui(name)))
                        {
                            int rs = 0;
                            SpinWait.SpinUntil(() =>
                            {
                                sdx.Windows[i].Activate();
                                rs = EnumWindow_PPTShow(hwnd, name, true);
                                GetPPTApplication(true);
                                return name == sdx.ActivePresentation.Name;
                            }, 3500);
                            return rs;
                        }
                        int res = EnumWindow_PPTShow(hwnd, name, true);
                        GetPPTApplication(true);
                        return res;
                    }
                    i++;
                }
                return 3;
            }
            catch
            {
                return Default_PPTShow();
            }
        }
        #endregion WPS
        /// <summary>
        /// 根据放映窗体和ppt的ppt对象
        /// </summary>
        /// <returns></returns>
        public List<PPTInfoo> GetPPTList(bool isnewversion = false)
        {
            // Builds the list offered to callers: editing windows first, then running shows marked
            // IsShow. It returns null on any error.
            try
            {
                List<PPTInfoo> ls = new List<PPTInfoo>();
                RefreshPPTList();
                var t = PPTList.ToList();
                // Drops one editing entry whose whole title is a bare slide-show caption. When
                // there is no such entry, Find returns null and Remove does nothing.
                t.Remove(t.Find(p => p.Name == "幻灯片放映" || p.Name == "Slide Show" || p.Name == "投影片放映"));
                foreach (var p1 in t)
                {
                    // A lone editing window is always kept.
                    if (t.Count == 1)
                    {
                        ls.Add(new PPTInfoo { Name = p1.Name, Hwnd = p1.Hwnd, IsShow = false, IsWps = p1.IsWps });
                    }
                    else
                    {
                        int wpscount = t.Count(p => p.IsWps);
                        int office2007 = t.Count(p => p.Isoffice2007);
                        // Entries with the Office 2007 title form are dropped only when mixed with
                        // other kinds. With A (2007), B (Office) and C (WPS), wpscount 1 plus
                        // office2007 1 is 2, which is not 3, so A is dropped and B and C are kept.
                        if (wpscount + office2007 == t.Count)
                        {
                            ls.Add(new PPTInfoo { Name = p1.Name, Hwnd = p1.Hwnd, IsShow = false, IsWps = p1.IsWps });
                        }
                        else
                        {
                            if (!p1.Isoffice2007)
                            {
                                ls.Add(new PPTInfoo { Name = p1.Name, Hwnd = p1.Hwnd, IsShow = false, IsWps = p1.IsWps });
                            }
                        }
                    }
                }
                foreach (var p2 in PPTList_Show)
                {
                    ls.Add(new PPTInfoo { Name = p2.Name, Hwnd = p2.Hwnd, IsShow = true });
                }
                #region Application
                // Keeps the first of any entries equal in both handle and name. (5, "A") twice
                // becomes one entry, while (5, "A") and (5, "B") both stay, so WPS documents
                // sharing one window survive.
                ls = ls.Where((x, i) => ls.FindIndex(z => z.Hwnd == x.Hwnd && z.Name == x.Name) == i).ToList(); ;

                if (isnewversion)
                {
                    // Names are stripped after deduplication, so two entries can end up with the
                    // same display name.
                    ls.ForEach(p => { p.Name = ReplaceHouzui(p.Name); });
                }
                // If filtering removed everything but editing windows existed, the first one is
                // returned so the list is not empty.
                if (ls.Count == 0 && t.Count > 0)//WPS Presentation Slide Show 问题
                {
                    ls.Add(new PPTInfoo { Name = t[0].Name, Hwnd = t[0].Hwnd, IsShow = false, IsWps = t[0].IsWps });
                }
                #endregion
                return ls;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// With a show window present, the first one is activated, focused and brought to the
        /// foreground, and KeyHook.Next is called. It returns 0 if either window call reports
        /// false. Without a show window it falls back to COM navigation through NextPage.
        /// </summary>
        public int NextPage_Click()
        {
            RefreshPPTList();
            List<PPTApplication> ps = PPTList_Show;
            if (ps.Count > 0)
            {
                SetActiveWindow((IntPtr)ps[0].Hwnd);
                SetFocus((IntPtr)ps[0].Hwnd);
                if (!ShowWindow((IntPtr)ps[0].Hwnd, 1))
                {
                    return 0;
                }
                if (!SetForegroundWindow((IntPtr)ps[0].Hwnd))
                {
                    return 0;
                }
                KeyHook.Next();
                return 1;
            }
            return NextPage();
        }

        /// <summary>
        /// Mirror of NextPage_Click: it uses KeyHook.Up on the first show window, or PreviousPage
        /// when no show window exists.
        /// </summary>
        public int PreviewPage_Click()
        {
            RefreshPPTList();
            List<PPTApplication> ps = PPTList_Show;
            if (ps.Count > 0)
            {
                SetActiveWindow((IntPtr)ps[0].Hwnd);
                SetFocus((IntPtr)ps[0].Hwnd);
                if (!ShowWindow((IntPtr)ps[0].Hwnd, 1))
                {
                    return 0;
                }
                if (!SetForegroundWindow((IntPtr)ps[0].Hwnd))
                {
                    return 0;
                }
                KeyHook.Up();
                return 1;
            }
            return PreviousPage();
        }
        public void PPTClose()
        {
            // Ends the show in every collected Office application, ignoring per-object errors,
            // such as for shows that already ended. Only when none was collected is
            // _pptApplication used instead. Finally it sends WM_CLOSE to the show windows from the
            // last refresh, which is not refreshed here.
            try
            {
                foreach (var p1 in lsApplication)
                {
                    try
                    {
                        if (p1.ActivePresentation != null && p1.ActivePresentation.SlideShowWindow!=null && p1.ActivePresentation.SlideShowWindow.View!=null)
                        {
                            p1.ActivePresentation.SlideShowWindow.View.Exit();
                            System.GC.Collect();
                        }
                    }
                    catch
                    {
                    }
                }
                if (lsApplication.Count==0)
                {
                    try
                    {
                        if (_pptApplication.ActivePresentation != null && _pptApplication.ActivePresentation.SlideShowWindow != null && _pptApplication.ActivePresentation.SlideShowWindow.View != null)
                        {
                            _pptApplication.ActivePresentation.SlideShowWindow.View.Exit();
                            System.GC.Collect();
                        }
                    }
                    catch
                    {
                    }
                }

                foreach (var p2 in PPTList_Show)
                {
                    SendMessage(p2.Hwnd, WM_CLOSE, 0, 0);
                }
            }
            catch (Exception)
            {
            }
        }
        public void PPTShowMin()
        {
            // hWndInsertAfter -2 is HWND_NOTOPMOST and flag 0x0001 is SWP_NOSIZE. Each show window
            // therefore loses topmost status and moves to screen position (0, 0) at its current
            // size; no minimize command is sent.
            try
            {
                foreach (var p2 in PPTList_Show)
                {
                    SetWindowPos((IntPtr)p2.Hwnd, -2, 0, 0, 0, 0, 0x0001);
                }
            }
            catch (Exception)
            {
            }
        }
        public PPTPresentationAgent GetCurrentPPTPresentation()
        {
            // Wraps whatever _pptApplication holds at the moment, which may be null.
            return new PPTPresentationAgent(_pptApplication);
        }
        #endregion
    }
}
