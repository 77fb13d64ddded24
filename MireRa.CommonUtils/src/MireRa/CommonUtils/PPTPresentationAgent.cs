/*
 * Wraps one presentation open in a PowerPoint Application that is reached through COM interop. The
 * constructor records the active presentation's full name. Every later call finds the presentation
 * and its slide show window again by matching that name, so the agent follows the file rather than
 * holding a reference to it. Slides can be exported as JPG files into the temp folder, and the
 * running show can be paged, jumped to a slide or queried. CheckShow throws when either the
 * presentation or its show window is gone.
 */
namespace MireRa.CommonUtils
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using PPT = Microsoft.Office.Interop.PowerPoint;
    using System.IO;
    using Logger;
    using System.Threading.Tasks;
    using System.Diagnostics;

    /// <summary>
    /// PPT 访问代理类
    /// </summary>
    public class PPTPresentationAgent
    {
        public PPT.Application application;//放映该ppt的应用程序实例

        /// <summary>
        /// Set once in the constructor; both lookup properties below match on it.
        /// </summary>
        private string PPTFullName;//放映的PPT全名
        private PPT.Presentation presentation
        {
            get
            {
                // Evaluated again on every access; null when no open presentation has this full
                // name, such as after the file is closed.
                return application.Presentations.OfType<PPT.Presentation>().FirstOrDefault(r => r.FullName == PPTFullName);
            }
        }
        private PPT.SlideShowWindow slideShowWindow
        {
            get
            {
                // Null when no running slide show belongs to the presentation; CheckShow turns
                // that case into an exception.
                return application.SlideShowWindows.OfType<PPT.SlideShowWindow>().FirstOrDefault(r => r.Presentation.FullName == PPTFullName);
            }
        }

        /// <summary>
        ///  构造函数
        /// </summary>
        /// <param name="application">放映该ppt的应用程序实例</param>
        public PPTPresentationAgent(PPT.Application application)
        {
            this.application = application;
            // Polls for up to 2000 ms. A COMException from ActivePresentation is caught and
            // followed by a 50 ms sleep, and SpinUntil then tries again until a non-empty name is
            // read.
            SpinWait.SpinUntil(() =>
            {
                try
                {
                    PPTFullName = application.ActivePresentation.FullName;//放映的PPT全名
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    System.Threading.Thread.Sleep(50);
                }
                return !string.IsNullOrEmpty(PPTFullName);
            }, 2000);//获取应用程序中启动的ppt全名
            // If the name is still empty after the timeout the agent has nothing to track, so
            // construction fails.
            if (string.IsNullOrEmpty(PPTFullName))
            {
                throw new ApplicationException("获取PPT激活窗口失败!");
            }
        }

        /// <summary>
        /// 获取PPT名称
        /// </summary>
        /// <returns></returns>
        public String GetFullName()
        {
            return this.PPTFullName;
        }

        /// <summary>
        /// 获取PPT的图片
        /// </summary>
        /// <returns>PPT的图片URL List</returns>
        public List<string> GetPPTPicture(int picture_width = 400)
        {
            try
            {
                PPT.Presentation ppt = this.presentation;
                List<string> picList = new List<string>();
                // The export height follows the slide's aspect ratio: an 800 by 400 slide gives
                // ratio 2, so the default width of 400 exports images of 400 by 200.
                double ratio = ((double)ppt.PageSetup.SlideWidth) / ppt.PageSetup.SlideHeight;
                List<string> urls = Convert(ppt, System.IO.Path.GetTempPath(), picture_width, (int)(picture_width / ratio));

                // An empty list is logged but still returned rather than thrown.
                if (urls.Count == 0)
                {
                    Log.Error("导出PPT为图片失败！");
                }

                return urls;
            }
            catch (Exception e)
            {
                // Any failure, including a presentation that can no longer be found, is wrapped in
                // PPTException.
                throw new PPTException("PPT获取失败", e);
            }
        }

        /// <summary>
        /// 将PPT的页面转成图片并保存到目标目录下.
        /// PPT页面标题为：准备转换的PPT文件名+“_”+页码数.
        /// 得到PPT页面图片文件的绝对路径.
        /// 图片宽高 picture_width、picture_height可规范.
        /// </summary>
        /// <param name="pre">PPT实例</param>
        /// <param name="targetPath">保存的目录.</param>
        /// <param name="picture_width"></param>
        /// <param name="picture_height"></param>
        /// <returns></returns>
        private List<string> Convert(PPT.Presentation pre, string targetPath, int picture_width, int picture_height)
        {
            Object Nothing = Type.Missing;
            PPT.Presentation presentation = pre;
            List<Task> taskGroup = new List<Task>();
            List<string> PPTPages = new List<string>();
            // The interop Slides collection is 1-based, so i runs from 1 through Count.
            for (int i = 1; i < presentation.Slides.Count + 1; i++)
            {
                Stopwatch stopWatchIn = new Stopwatch();
                stopWatchIn.Start();
                // The path is targetPath followed by the presentation name, "_", the page number
                // and ".jpg". targetPath needs its trailing separator, which GetTempPath supplies.
                string pagePath = string.Format("{0}{1}_{2}.jpg", targetPath, presentation.Name, i);//定义每一页PPT图片保存的格式名称;                    
                presentation.Slides[i].Export(pagePath, "JPG", picture_width, picture_height);//导出PPT页面
                int h = presentation.Slides[i].GetHashCode();
                stopWatchIn.Stop();

                PPTPages.Add(pagePath);
            }
            return PPTPages;
        }

        /// <summary>
        /// 放映中跳到指定页面
        /// </summary>
        /// <param name="i"></param>
        public void GoToPage(int i)
        {
            // Activate brings the show window forward before the slide changes.
            this.slideShowWindow.Activate();
            this.slideShowWindow.View.GotoSlide(i, Microsoft.Office.Core.MsoTriState.msoTrue);
        }

        /// <summary>
        /// 获取总页数
        /// </summary>
        /// <returns></returns>
        public int GetPageCount()
        {
            return this.slideShowWindow.Presentation.Slides.Count;
        }

        /// <summary>
        /// 获取当前播放页数
        /// </summary>
        /// <returns></returns>
        public int GetCurrentPageNum()
        {
            return this.slideShowWindow.View.CurrentShowPosition;
        }

        /// <summary>
        /// 播放上一页
        /// </summary>
        public void PreviousPage()
        {
            this.slideShowWindow.Activate();
            this.slideShowWindow.View.Previous();
        }

        /// <summary>
        /// 播放下一页
        /// </summary>
        public void NextPage()
        {
            this.slideShowWindow.Activate();
            this.slideShowWindow.View.Next();
        }

        /// <summary>
        /// Polls for up to 1000 ms until the show reports a nonzero position; returns 0 if none
        /// appears in time.
        /// </summary>
        public int GetCurrentPageNumSpinWait()
        {
            int currentPage = 0;
            SpinWait.SpinUntil(() =>
            {
                currentPage = this.slideShowWindow.View.CurrentShowPosition;
                return currentPage != 0;
            }, 1000);
            return currentPage;
        }


        /// <summary>
        /// 检查ppt是否存在
        /// </summary>
        /// <returns></returns>
        public bool CheckShow()
        {
            // Both properties are looked up fresh here. The presentation is checked first, so a
            // closed file reports that error rather than a missing window.
            if (this.presentation == null)
            {
                throw new ApplicationException("当前PPT已经被关闭！");
            }
            if (this.slideShowWindow == null)
            {
                throw new ApplicationException("当前PPT放映窗口已经被关闭！");
            }
            return true;
        }
    }
}
