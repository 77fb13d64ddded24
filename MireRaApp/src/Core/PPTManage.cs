/*
 * Turns a PowerPoint file into whiteboard pages. The slides are exported as JPEG images into a
 * per-file folder under the course working path, and each image is then loaded as the background
 * of a board page. Callers check the slide count with CheckPPTsize, then call Exportppt, which
 * works out the page budget from the current boards, runs ExportPic and adds the pages. ExportPic
 * opens the deck through GetPowerPoint, which tries late binding by ProgID, then a new interop
 * Application, then a retry after optionally closing running PowerPoint. The export folder and the
 * slide count in PageSize are state shared between these steps.
 */
using System;
using System.Linq;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Core;
using System.IO;
using System.Windows;
using System.Reflection;
using MireRa.CommonUtils.Logger;
using System.Windows.Threading;
using MireRa.CommonUtils;
using MireRa.DrawingBoard.Core.PageManager;
using PageManager = MireRa.DrawingBoard.Core.PageManager;
using MireRa.CommonUtils.PopWindow;
using MireRa.Controls;
namespace MireRa.Core
{
    public class PPTManage
    {
        #region 属性定义
        /// <summary>
        /// Optional watcher that is paused while a presentation is opened; GetPowerPoint only
        /// touches it when it is not null.
        /// </summary>
        private DelayFileSystemWatcher watcher;
        //ppt位置
        public string FileName = "";
        //图片地址
        private string PicPath = "";
        /// <summary>
        /// Folder name for the exported images, built in the constructor; it follows the last
        /// segment of PicPath when a suffix is added.
        /// </summary>
        public string PicDir = "";
        /// <summary>
        /// Slide count of the last opened deck, set by ExportPic and read by Exportppt to decide
        /// how many pages to add.
        /// </summary>
        public int PageSize;

        /// <summary>
        /// PPT文件名称
        /// </summary>
        public string PptName = "";

        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="filename">PPT文件名</param>
        public PPTManage(string filename)
        {
            // Joins the base name and the extension without its dot, so "Unit 1.pptx" gives "Unit
            // 1pptx"; the regex then turns each run of characters outside ASCII letters, digits,
            // the listed CJK range and space into one underscore. The file name needs an
            // extension, since Substring(1) on an empty extension throws.
            PicDir = Path.GetFileNameWithoutExtension(filename) + Path.GetExtension(filename).Substring(1);
            //清理，去除特殊符号
            PicDir = System.Text.RegularExpressions.Regex.Replace(PicDir, @"[^a-zA-Z0-9一-鿿 ]+", "_");


            FileName = filename;
            // Export target is RootPath\WorkingPath\Resources\PPTPic\<PicDir>.
            PicPath = Path.Combine(PageManager.Course.Instance.RootPath, PageManager.Course.Instance.WorkingPath, @"Resources\PPTPic", PicDir);
           
            //有重名则添加一位序号
            int i = 0;
            // Each pass appends the next counter value to the path as it stands, so a taken "abc"
            // becomes "abc0", then "abc01", then "abc012", until the name is free; PicDir takes
            // the new last segment.
            while (Directory.Exists(PicPath))
            {
                PicPath += (i++).ToString();
                PicDir = Path.GetFileName(PicPath);
            }

        }
        #endregion


        /// <summary>
        /// Opens the deck read-only only to count slides and closes it again. With an empty canvas
        /// the slides alone must fit MaxBoardNum; otherwise the existing boards plus the slides
        /// must. Returns false after the limit message when they don't, and also without a message
        /// when the deck cannot be opened.
        /// </summary>
        public bool CheckPPTsize()
        {
            #region 判断课件页码数 
            PowerPoint.Presentation pp = this.GetPowerPoint(true);
            if (pp == null)
            {
                return false;
            }
            //获取ppt页面数
            int packageBoardCount = pp.Slides.Count;
            pp.Close();
            //当前白板为空
            if (App.BoardWindow.BoardView.IsCanvasEmpty())
            {
                //超出最大页数
                if (packageBoardCount > GlobalConstant.MaxBoardNum)
                {
                    MessageWindowAutoHide msg = new MessageWindowAutoHide(GlobalConstant.BoardNumMsg, EMessageType.Information);
                    msg.ShowDialog();
                    return false;
                }
            }
            else
            {
                //页码数超出最大页数
                if (PageManager.Course.Instance.BoardList.Count + packageBoardCount > GlobalConstant.MaxBoardNum)
                {
                    MessageWindowAutoHide msg = new MessageWindowAutoHide(GlobalConstant.BoardNumMsg, EMessageType.Information);
                    msg.ShowDialog();
                    return false;
                }
            }
            #endregion
            return true;
        }

        /// <summary>
        /// 导出PPT，保存为图片到PPTPic目录
        /// </summary>
        public bool Exportppt(string md5)
        {
            Log.Info("准备导入PPT");
            // Only an unexpected exception makes this false; a failed export or an over-limit deck
            // still returns true after the user is told.
            bool result = true;
            try
            {
                // The budget follows the same rule as CheckPPTsize: the full MaxBoardNum for an
                // empty canvas, else what is left after the existing boards. ExportPic throws
                // ApplicationException when the deck exceeds it.
                int maxPageSize = 0;
                if (App.BoardWindow.BoardView.IsCanvasEmpty())
                {
                    maxPageSize = GlobalConstant.MaxBoardNum;
                }
                else
                {
                    maxPageSize = GlobalConstant.MaxBoardNum - PageManager.Course.Instance.BoardList.Count;
                }
                // KillPPT is passed in as the recovery step, so a failed export can close
                // PowerPoint processes and retry once.
                if (ExportPic(maxPageSize, KillPPT))
                {

                    //导出ppt成功
                    if (PageSize > 0 && new DirectoryInfo(PicPath).GetFiles().Count() > 0)
                    {
                        // Pages are added only when slides were counted and the folder actually
                        // holds files.
                        ModuleStatisticsManager._PPtCounts += PageSize;

                        bool isNotEmpty = !(App.BoardWindow.BoardView.IsCanvasEmpty());
                        // Taken before any page is added: with 3 boards and a non-empty canvas it
                        // is 4, with an empty canvas it is 3. BoardIndex is set back to it after
                        // the loop, while the jump to BoardCount below puts new pages after the
                        // last board.
                        int beforCount = isNotEmpty ? (PageManager.Course.Instance.BoardCount + 1) : PageManager.Course.Instance.BoardCount;
                        PageManager.Course.Instance.BoardIndex = PageManager.Course.Instance.BoardCount;
                        bool begingWithZero = false;
                        // Numbering starts at zero only if a 幻灯片0.jpg exists; ExportPic itself
                        // writes names from 1 to the slide count.
                        if (File.Exists(PicPath + "\\幻灯片0.jpg"))
                        {
                            begingWithZero = true;
                        }
                        for (int i = 0; i < PageSize; i++)
                        {
                            int filenameNum = begingWithZero ? i : (i + 1);
                            string filename = PicPath + "\\幻灯片" + filenameNum + ".jpg";
                            // An empty canvas is reused for the first slide instead of getting a
                            // new page; every later slide gets a new page.
                            if (isNotEmpty)
                            {
                                //不再调用转页方法，防止更换背景等
                                App.BoardWindow.BoardView.bottomFuncControl.turnPageControl.AddPage();
                            }
                            else
                            {
                                isNotEmpty = true;
                            }
                            //加载PPT背景
                            if (File.Exists(filename))
                                App.BoardWindow.BoardView.ViewModel.AddResourseForPPT(filename,
                                  md5: md5);

                           // Thumbnails are saved once, after the last page has been added.
                           if (i == PageSize - 1)
                            {
                                //设置缩略图
                                App.BoardWindow.BoardView.bottomFuncControl.turnPageControl.SaveThumbnailImages();
                            }
                        }
                        //切回原来白板页码
                        PageManager.Course.Instance.BoardIndex = beforCount;

                    }
                }
                else
                {
                    Controls.MessageNotifier.Show("您未安装Office或PPT已损坏，导入失败，重新安装或在任务管理器关闭PowerPoint残留进程", NotifyType.Error);
                }
            }
            catch (ApplicationException)
            {
                // Reached when the deck has more slides than the budget: the limit message is
                // shown, then DesingerCanvas_OnCanvasClick runs.
                MessageWindowAutoHide msg = new MessageWindowAutoHide(
                    GlobalConstant.BoardNumMsg,
                    EMessageType.Information);
                msg.ShowDialog();
                //取消导入课件
                App.BoardWindow.BoardView.DesingerCanvas_OnCanvasClick();
            }
            catch (Exception ex)
            {
                // Any other failure clears the importing flag and makes the method return false.
                GlobalConstant.IsImporting = false;
                result = false;
                Log.Error(ex);
            }
            return result;
        }

        #region ppt生成图片
        /// <summary>
        /// 将PPT输出为JEPG图片格式
        /// </summary>
        /// <param name="maxPageSize">允许导入的最大页数</param>
        /// <param name="killPPT">关闭PPT进程的方法</param>
        /// <returns>是否导出成功</returns>
        /// <remarks>
        /// 先记录PowerPoint的进程数
        /// 调用PowerPoint程序打开文件
        /// 记录PPT的页面数以及文件尺寸
        /// 循环将每一页输出为图片
        /// 关闭文档
        /// 失败时关闭PPT进程后重试一次
        /// </remarks>
        private bool ExportPic(int maxPageSize, Func<bool, bool> killPPT)
        {
            // Clears the target folder first, so images left from an earlier export are not picked
            // up as slides.
            DeletePic();

            // Records whether PowerPoint was already running before this call. The value becomes
            // KillPPT's showMessage argument, so the user is asked before processes they may be
            // using are killed.
            bool isPPTOpened = true;
            int killPptCount = 0;
            try
            {
                //记录系统PPT进程总数
                if (isPPTOpened)
                    isPPTOpened = GetPptProcessCount() > 0; //记录系统PPT进程总数
                PowerPoint.Presentation pp = this.GetPowerPoint(true);
                if (pp == null)
                {
                    return false;
                }
                //获取ppt页面数
                PageSize = pp.Slides.Count;
                // An empty deck counts as a failed export.
                if (PageSize == 0)
                {
                    pp.Close();
                    return false;
                }

                // ApplicationException marks the page limit; it is rethrown below, so it skips the
                // retry path and reaches Exportppt.
                if (PageSize > maxPageSize)
                {
                    pp.Close();
                    throw new ApplicationException();
                }

                //获取ppt尺寸
                double width = (int)pp.PageSetup.SlideWidth;
                double height = (int)pp.PageSetup.SlideHeight;
                //进行缩放
                double scale = GetScale(width, height);

                width = scale * width;
                height = scale * height;

                App.BoardWindow.BoardView.BusyMessage.Text = "正在导入PPT......";
                Log.Info("正在导入PPT");
                // DoEvents lets the busy message render before the blocking export loop; the loop
                // pumps it again after each slide.
                MireRa.CommonUtils.WpfApplication.DoEvents();
                //循环输出PPT页面，保存文件
                for (int i = 1; i <= pp.Slides.Count; i++)
                {
                    // Interop Slides are 1-based, so the files are named 幻灯片1.jpg through
                    // 幻灯片N.jpg, at the scaled pixel size.
                    pp.Slides[i].Export(PicPath + "\\幻灯片" + i + ".jpg", "jpg", Convert.ToInt32(width), Convert.ToInt32(height)); //导出
                    WpfApplication.DoEvents();
                }

                //关闭PPT文件，避免占用
                pp.Close();

                Log.Info("导入PPT成功");
                return true;
            }
            catch (ApplicationException)
            {
                throw;
            }
            catch (Exception ex)
            {

                // The recursive call below passes null for killPPT, so at most one retry happens;
                // a failure in that retry returns false at the null check.
                Log.Error("导入PPT图片失败", ex);
                if (killPptCount++ >= 1)
                {
                    return false;
                }
                if (killPPT == null)
                {
                    return false;
                }
                // False from killPPT means the user declined or killing failed, so no retry is
                // made.
                if (!killPPT(isPPTOpened))
                {
                    return false;
                }
                else
                {
                    return ExportPic(maxPageSize, null);
                }

            }

        }
        /// <summary>
        ///  获取PPT演示文稿
        /// </summary>
        /// <returns></returns>
        public PowerPoint.Presentation GetPowerPoint(bool readOnly = false)
        {
            // Three attempts run in order: late binding by ProgID, a new interop Application, and,
            // after a 500 ms pause and optional closing of running PowerPoint, a second new
            // Application. Returns null if all three fail. The watcher is paused throughout and
            // resumed in finally, even when an attempt throws.
            MsoTriState pptReadOnly = readOnly ? MsoTriState.msoTrue : MsoTriState.msoFalse;
            try
            {
                if (watcher != null)
                {
                    watcher.Pause = true;
                }

                // Returns at once when the ProgID route succeeds.
                PowerPoint.Presentation pp = GetPowerPoint(pptReadOnly);
                if (pp != null)
                    return pp;

                try
                {
                    var app = new PowerPoint.Application();
                    // The Presentations.Open arguments are file, read-only flag, Untitled and
                    // WithWindow, so the deck opens without a window.
                    var newPpt = app.Presentations.Open(FileName, pptReadOnly, MsoTriState.msoFalse, MsoTriState.msoFalse);
                    Log.Info("已通过new获取Presentation");
                    return newPpt;
                }
                catch
                {
                    System.Threading.Thread.Sleep(500);
                    try
                    {
                        // Running decks are closed only when the user agrees; the dialog runs on the UI thread.
                        bool kill = GetPptProcessCount() == 0;
                        // With no PowerPoint running, kill stays true and KillPPTProcess runs
                        // without a prompt; a dialog closed without a result counts as declining.
                        if (!kill)
                            App.Current.Dispatcher.Invoke(new Action(() => kill = new ConfirmPopWindow(ConfirmMessageType.Warning, "当前PPT已被占用，确定关闭后继续导入？", "关  闭").ShowDialog() == true));
                        if (kill)
                            GlobalConstantCU.KillPPTProcess();
                        var app = new PowerPoint.Application();
                        var newPpt = app.Presentations.Open(FileName, pptReadOnly, MsoTriState.msoFalse, MsoTriState.msoFalse);
                        Log.Info("已通过new获取Presentation");
                        return newPpt;
                    }
                    catch (Exception ex)
                    {
                        Log.Info("通过new获取Presentation失败：" + ex.Message);
                        return null;
                    }
                }
            }
            finally
            {
                if (watcher != null)
                {
                    watcher.Pause = false;
                }
            }
        }

        /// <summary>
        /// Opens the deck late-bound through the registered ProgID with the same Open arguments as
        /// the interop route. Returns null, after logging the message, when PowerPoint is not
        /// registered or any step throws.
        /// </summary>
        public PowerPoint.Presentation GetPowerPoint(MsoTriState pptReadOnly)
        {
            //此处避免直接使用PowerPoint.Application，否则异常退出后，进程会残留
            try
            {
                System.Type app_type = System.Type.GetTypeFromProgID("PowerPoint.Application");
                if (app_type == null) return null;
                object pptInstance = Activator.CreateInstance(app_type);
                object pps = app_type.InvokeMember("Presentations", System.Reflection.BindingFlags.GetProperty, null, pptInstance, null);
                PowerPoint.Presentation pp = (PowerPoint.Presentation)
                    pps.GetType().InvokeMember("Open", System.Reflection.BindingFlags.InvokeMethod, null, pps,
                     new object[] { FileName, pptReadOnly, MsoTriState.msoFalse, MsoTriState.msoFalse });
                Log.Info("已通过GetTypeFromProgID获取Presentation");
                return pp;
            }
            catch (Exception ex)
            {
                Log.Info("通过GetTypeFromProgID获取ppt失败:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Counts running processes named powerpnt, the PowerPoint executable name without
        /// extension.
        /// </summary>
        public int GetPptProcessCount()
        {
            return System.Diagnostics.Process.GetProcessesByName("powerpnt").Length;
        }

        /// <summary>
        /// 清空目录下的所有文件
        /// </summary>
        public void DeletePic()
        {
            // An existing folder with no top-level files is left as it is; a folder with files is
            // deleted recursively and created again, and a missing folder is created. Errors are
            // swallowed.
            try
            {
                if (Directory.Exists(PicPath))
                {
                    if (Directory.GetFiles(PicPath).Length == 0)
                    {
                        return;
                    }
                    Directory.Delete(PicPath, true);
                }
                Directory.CreateDirectory(PicPath);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 获取ppt图片的缩放比例 尺寸
        /// </summary>
        /// <param name="prewidth">pptpage</param>
        /// <param name="preheight"></param>
        /// <returns>返回缩放比例</returns>
        public static double GetScale(double prewidth, double preheight)
        {
            // Fits the slide inside the primary screen less 28 pixels per dimension, keeping its
            // aspect ratio and scaling by whichever side limits it. Example: on 1920x1080 the box
            // is 1892x1052. A 960x540 slide would be 1892*540/960 = 1064.25 tall, which is over
            // 1052, so scale = 1052/540 ≈ 1.948, giving about 1870x1052.
            double scale = 1;
            double width = SystemParameters.PrimaryScreenWidth - 28;
            double height = SystemParameters.PrimaryScreenHeight - 28;
            if (width * preheight / prewidth > height)
            {
                scale = 1.0 * height / preheight;
            }
            else
            {
                scale = 1.0 * width / prewidth;
            }
            return scale;
        }

        /// <summary>
        /// 关闭ppt进程，方法有问题，当系统有多个ppt文件被打开时，会关闭所有打开的文件，以及占用的进程
        /// </summary>
        //此种方法不够完美，无法完整关闭由Activator.CreateInstance和Assembly.GetTypeFromProgID创建的对象，会残留
        public bool KillPPT(bool showMessage)
        {
            // Returns true without killing anything when not running as administrator or when no
            // PowerPoint is running, so the caller still retries. With showMessage the user must
            // confirm on the UI thread first, and declining returns false. After killing it waits
            // 1 s. Any exception, including a dialog closed without a result, is logged and
            // returns false.
            try
            {
                if (!(DllRegister.IsAdministrator()))
                {
                    return true;
                }
                System.Diagnostics.Process[] p = System.Diagnostics.Process.GetProcessesByName("powerpnt");
                if (p.Length == 0)
                {
                    return true;
                }

                if (showMessage)
                {
                    bool result = false;
                    App.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        result = new ConfirmPopWindow(
                            ConfirmMessageType.Warning,
                            "当前PPT已被占用，确定关闭后继续导入？",
                            "关  闭").ShowDialog().Value;
                    }));
                    if (!result)
                    {
                        return false;
                    }
                }

                foreach (System.Diagnostics.Process process in p)
                {
                    process.Kill();
                }

                System.Threading.Thread.Sleep(1000);
            }
            catch (Exception ex)
            {
                Log.Error("关闭PPT进程失败", ex);
                return false;
            }

            return true;
        }
        #endregion ppt生成图片
    }
}
