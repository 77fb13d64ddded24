/*
 * Renders exercises into local HTML pages shown in a Chromium browser, and handles the requests
 * those pages send back through an XHR agent. BeforeFinishedInBrowser writes testing.html listing
 * every checked exercise. AfterFinishedInBrowser writes tested.html for one exercise, with
 * answers, analysis and per-option percentages, and pushes live figures into the page once it has
 * loaded. DataChanged sends each page request, by its op code, to option details, the student
 * list, image preview, the inner board or video download. Videos are cached per resource id in
 * AnalysisResList, downloaded on a background task into TEMP with progress reported to the page,
 * and played in the parent window's video player; UI work is queued on the application dispatcher
 * throughout.
 */
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using MireRa.CommonUtils.PopWindow;
using MireRa.Controls;
using MireRa.Core;
using MireRa.Model.OnlineTest;
using MireRa.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using MireRa.CommonUtils.ViewModel;
using MireRa.Modules.OnlineTest;
using MireRa.Modules.Main;
using CefSharp;
using System.Net.Http;
using System.Windows.Threading;

namespace MireRa.Modules.OnlineTest
{
    /// <summary>
    /// The base set view model is typed on Exercise, but the exercises rendered and searched here
    /// come from CheckedList, with SelectExercise tracking one of them.
    /// </summary>
    public class ExerciseAnalysisControlVM : ObjectSetViewModel<MireRa.Model.OnlineTest.Exercise>
    {
        /// <summary>
        /// Dialogs, image preview and the video player are all located by walking up from this view
        /// to its OnlineTestWindow ancestor.
        /// </summary>
        private ExerciseAnalysisControl _exerciseAnalysisCtrView;

        public ExerciseAnalysisControl ExerciseAnalysisCtrView
        {
            get { return _exerciseAnalysisCtrView; }
            set
            {
                if (Equals(_exerciseAnalysisCtrView, value))
                    return;
                this._exerciseAnalysisCtrView = value;
                RaisePropertyChanged("ExerciseAnalysisCtrView");
            }
        }

        /// <summary>
        /// Receives requests from the analysis page; DataChanged parses its Data string with
        /// CefBrowserHelper.GetParameter.
        /// </summary>
        private CefXHRAgent _myExerciseXhrAgent;

        /// <summary>
        /// Shows the generated pages; scripts such as updateProgress and updateInfo are run in its
        /// main frame.
        /// </summary>
        private CefSharp.Wpf.ChromiumWebBrowser _browser;
        public CefSharp.Wpf.ChromiumWebBrowser Browser
        {
            get { return _browser; }
            set
            {
                if (Equals(_browser, value))
                    return;
                this._browser = value;
                this.RaisePropertyChanged("Browser");
            }
        }

        private Exercise _SelectExercise;
        public Exercise SelectExercise
        {
            get { return _SelectExercise; }
            set
            {
                if (value != this._SelectExercise)
                {
                    _SelectExercise = value;
                    this.RaisePropertyChanged("SelectExercise");
                }
            }
        }

        /// <summary>
        /// Resource picked by the latest video request in DataChanged; this shared field is
        /// overwritten on every such request.
        /// </summary>
        private AnalysisResModel model;

        /// <summary>
        /// Exercises rendered on the testing page, and searched by question id when the page sends
        /// a request.
        /// </summary>
        private List<Exercise> _checkedList = new List<Exercise>();
        public List<Exercise> CheckedList
        {
            get { return _checkedList; }
            set
            {
                // The change is raised only for a new list reference; a non-empty list also
                // selects its first exercise, e.g. assigning [A, B] selects A, while an empty or
                // null list leaves SelectExercise unchanged.
                if (value != this._checkedList)
                {
                    _checkedList = value;
                    this.RaisePropertyChanged("CheckedList");
                    if (_checkedList != null && _checkedList.Count > 0)
                    {
                        SelectExercise = _checkedList[0];
                    }
                }
            }
        }
    
        /// <summary>
        /// Cache of video resources keyed by ResId, so a second click on the same video finds the
        /// model that holds the running download and its cancel source.
        /// </summary>
        public List<AnalysisResModel> AnalysisResList = new List<AnalysisResModel>();

        public ExerciseAnalysisControlVM()
        {

            // The agent is created and subscribed once per view model; every change of its data
            // runs DataChanged.
            _myExerciseXhrAgent = new CefXHRAgent("3000");
            _myExerciseXhrAgent.OnDataChanged += this.DataChanged;

        }



        /// <summary>
        /// Handles one page request: the question id, option number and op code are read from the
        /// agent data, and the op code picks the action. Codes 5 and 1 do nothing, and unknown
        /// codes are only logged.
        /// </summary>
        void DataChanged()
        {
            string ques_id = CefBrowserHelper.GetParameter(_myExerciseXhrAgent.Data, "question_id");
            string option = CefBrowserHelper.GetParameter(_myExerciseXhrAgent.Data, "ot");
            string optionIndex = CefBrowserHelper.GetParameter(_myExerciseXhrAgent.Data, "op");
            // ex is null when no checked exercise has that id; cases 2 and 12 then stop with a log
            // entry, case 21 skips, and cases 13 and 20 do not use it.
            Exercise ex = CheckedList.FirstOrDefault(arg => arg.QuestionId == ques_id);
         
            switch (optionIndex)
            {
                case "5":
                    break;
                // 选项分析详情
                case "2":
                    if (ex == null) { Logger.Log.Error("exercise is null"); return; }
                    // The ot parameter is matched against ChoiceItem.Number, e.g. ot=B picks the
                    // option numbered B.
                    ChoiceItem choice = ex.Options.FirstOrDefault(x=>x.Number==option);
                    if (choice == null) { Logger.Log.Error("choiceItem is null"); return; }
                    
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        OptionDetailWindow optionDetail = new OptionDetailWindow(ex, choice);
                        // The detail window is shown only when the view sits inside an
                        // OnlineTestWindow; otherwise it is created but never shown.
                        OnlineTestWindow owner = ExerciseAnalysisCtrView.FindParent<OnlineTestWindow>();
                        if (owner != null)
                        {
                            optionDetail.Owner = owner;
                            optionDetail.Show();
                        }
                    }));
                    break;

                // 学生选项列表
                case "12":
                    if (ex == null) { Logger.Log.Error("exercise is null"); return; }
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        StuListPopWin stuList = new StuListPopWin(ex);
                        // As in case 2, the student list is shown only when an OnlineTestWindow
                        // ancestor is found.
                        OnlineTestWindow owner = ExerciseAnalysisCtrView.FindParent<OnlineTestWindow>();
                        if (owner != null)
                        {
                            stuList.Owner = owner;
                            stuList.Show();
                        }
                    }));
                    break;
                //图片预览
                case "13":
                    // This first queued action only shows the offline notice, and its return ends
                    // that action, not the case; the preview action below is still queued and
                    // repeats the online check itself.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (!App.IsOnline)
                        {
                            MessageNotifier.Show("离线状态下无法预览图片!", NotifyType.Error);
                            return;
                        }
                    }));
                    // The image URL is read here, before the queued action runs, and the lambda
                    // captures it.
                    string imgUrl = CefBrowserHelper.GetParameter(_myExerciseXhrAgent.Data, "imgUrl");
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (!App.IsOnline)
                        {
                            return;
                        }
                        //图片预览
                        var found = Application.Current.Windows.OfType<ImageViewWindow>().FirstOrDefault();
                        // Any open ImageViewWindow is closed first, so at most one preview is open
                        // at a time.
                        if (found != null)
                        {
                            found.Close();
                        }
                        var paw = ExerciseAnalysisCtrView.FindParent<OnlineTestWindow>();
                        found = new ImageViewWindow(imgUrl);
                        // The preview is owned by the window that contains the OnlineTestWindow
                        // ancestor found above.
                        found.Owner = Window.GetWindow(paw);
                        found.Show();
                    }));
                    break;
                //视频加载
                case "20":
                    // Resource metadata comes from the page; resUrl arrives URL-encoded and is
                    // decoded here.
                    string id = CefBrowserHelper.GetParameter(_myExerciseXhrAgent.Data, "id");
                    string filename = CefBrowserHelper.GetParameter(_myExerciseXhrAgent.Data, "filename");
                    string fileMd5 = CefBrowserHelper.GetParameter(_myExerciseXhrAgent.Data, "fileMd5");
                    string resUrl = HttpUtility.UrlDecode(CefBrowserHelper.GetParameter(_myExerciseXhrAgent.Data, "resUrl"));
                    // A first request for an id creates and caches a model from the page's values;
                    // later requests reuse the cached model and ignore the values just read.
                    model = AnalysisResList.FirstOrDefault(x=>x.ResId==id);
                    if (model == null)
                    {
                        model = new AnalysisResModel();
                        model.ResId = id;
                        model.ResName = filename;
                        model.DownLoadUrl = resUrl;
                        model.Md5 = fileMd5;
                        AnalysisResList.Add(model);
                    }
                    // The same op code toggles: while a download runs it requests cancellation,
                    // otherwise it starts the play-or-download path. IsDownloading becomes true
                    // only once the first chunk has been written.
                    if (model.IsDownloading==true)
                    {
                        model.CancelSource.Cancel();
                    }
                    else
                    {
                        //播放
                        Work(model);
                    }
                    break;
               
                // 内页板书分析
                case "21":
                    // The inner board opens only when the request names a checked exercise.
                    if (ex != null)
                    {
                        OpenInnerBoard();
                    }
                    break;
                // 查看解析
                case "1":
                    break;

                default:
                    Log.Error("CefBrowser交互的操作未定义,交互来源: 3000(互动课堂，随堂检测), 操作代码: " + optionIndex);
                    break;
            }
        }

        /// <summary>
        /// 打开内页板书
        /// </summary>
        public void OpenInnerBoard()
        {
            // Each step from App.BoardWindow to the right-hand control's view model may be
            // missing; the chain stops quietly at the first null, so nothing opens and nothing is
            // logged.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (App.BoardWindow == null) { return; }
                var found = App.BoardWindow.BoardView;
                if (found == null) { return; }
                var vm = found.rightFuncControl.DataContext as RightFuncControlVM;
                if (vm == null) { return; }
                WithInnerBoardHelper.Show(vm.onlineTestWindow);
            }));
        }

        /// <summary>
        /// Requests cancellation for each resource still downloading; each running loop notices at
        /// its next chunk, reports 100 to the page and stops.
        /// </summary>
        public void CancelDownLoadAll()
        {
            foreach (var res in AnalysisResList)
            {
                if (res.IsDownloading)
                {
                    res.CancelSource.Cancel();
                }
            }
        }


        #region 视频播放
        private void Work(AnalysisResModel model)
        {
            // Blocks on the UI thread only long enough to start the background task; the object
            // AsyncHelper.DoAsync returns becomes the model's CancelSource, which DataChanged,
            // CancelDownLoadAll and the download loop use.
            App.Current.Dispatcher.Invoke(new Action(() =>
            {
                model.CancelSource = AsyncHelper.DoAsync(r =>
                {
                    DownLoadRes(model);
                }, null);
            }));
        }

        /// <summary>
        /// True only when path resolves strictly below folder, ignoring case. E.g. folder C:\Temp
        /// and path C:\Temp\OnlineTest7 give base C:\Temp\ and pass; a name such as ..\x resolves
        /// outside C:\Temp\OnlineTest7\ and fails; a path equal to the folder fails because it is
        /// not longer.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            // Exactly one trailing separator is appended so that a sibling such as C:\TempOther
            // cannot match C:\Temp.
            string baseFull = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            return full.Length > baseFull.Length && full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Runs on the background task. It plays the cached copy if its MD5 matches; otherwise it
        /// downloads the file, streams progress to the page, then plays it. Each failure, including
        /// an invalid path, is logged and shown as an error popup on the dispatcher.
        /// </summary>
        public void DownLoadRes(AnalysisResModel model)
        {

            try
            {
                var tempPath = Environment.GetEnvironmentVariable("TEMP");
                // Each resource gets its own folder, TEMP\OnlineTest followed by the ResId,
                // holding the file under the name the page supplied.
                var savePath = Path.Combine(tempPath, "OnlineTest" + model.ResId);
                var filePath = Path.Combine(savePath, model.ResName);
                // The folder and the file must each resolve inside their parent; otherwise the
                // outer catch reports the failure and nothing is written.
                if (!IsInsideFolder(tempPath, savePath) || !IsInsideFolder(savePath, filePath))
                {
                    throw new ArgumentException("资源文件路径无效: " + model.ResId + " " + model.ResName);
                }
                if (!Directory.Exists(savePath))
                {
                    Directory.CreateDirectory(savePath);
                }

                // A file already present is reused only when its MD5 equals the hash the page
                // supplied; any mismatch, such as a partly written file, falls through to a new
                // download that overwrites it.
                if (File.Exists(filePath) && SerializableHelper.GetMD5HashFromFile(filePath).Equals(model.Md5))
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Playback goes to the video player of the OnlineTestWindow that contains
                        // the view, made visible first.
                        var paw = ExerciseAnalysisCtrView.FindParent<OnlineTestWindow>();
                        paw.videoplayer.Visibility = Visibility.Visible;

                        paw.videoplayer.Source = filePath;
                    }));
                }
                else
                {
                    // File.Create truncates any existing file; the finally below closes it on
                    // every path out of the inner try.
                    FileStream fs = File.Create(filePath);
                    HttpWebRequest Myrq = (HttpWebRequest)WebRequest.Create(new Uri(model.DownLoadUrl, UriKind.RelativeOrAbsolute));
                    try
                    {

                        using (HttpWebResponse myrp = (HttpWebResponse)Myrq.GetResponse())
                        {
                            // The size the server reports is used as the denominator for progress.
                            long totalBytes = myrp.ContentLength;

                            using (Stream st = myrp.GetResponseStream())
                            {
                                // Read buffer of 261,120 bytes (1024 × 255).
                                byte[] by = new byte[1024 * 255];
                                int osize = 0;
                                int size = 0;
                                while ((size = st.Read(by, 0, (int)by.Length)) > 0)
                                {
                                    fs.Write(by, 0, size);
                                    // The flag is set on every chunk, so from the first written
                                    // chunk until the finally clears it DataChanged treats this
                                    // resource as downloading.
                                    model.IsDownloading = true;

                                    osize += size;
                                    // Percent rounded to two decimals, e.g. 522,240 of 1,044,480
                                    // bytes gives 50; it is reported after every chunk.
                                    double progress = Math.Round((osize * 100d) / (double)totalBytes, 2);

                                    // ResId is JavaScript-escaped because it is embedded in a
                                    // quoted script argument; the queued script is skipped if the
                                    // browser is gone or disposed.
                                    string script = string.Format("updateProgress('{0}',{1})", HttpUtility.JavaScriptStringEncode(model.ResId), progress);
                                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        if (Browser != null)
                                        {
                                            if (Browser.IsDisposed == false && Browser.GetMainFrame() != null)
                                            {
                                                Browser.GetMainFrame().ExecuteJavaScriptAsync(script);
                                            }
                                        }
                                    }));

                                    // Cancellation is checked after each chunk is written and
                                    // reported. On cancel the page is told 100 and the method
                                    // returns, so the finally closes the file and clears
                                    // IsDownloading, and the playback step never runs.
                                    if (model.CancelSource.IsCancellationRequested)
                                    {
                                        string scriptCancel = string.Format("updateProgress('{0}',{1})", HttpUtility.JavaScriptStringEncode(model.ResId), 100);
                                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            if (Browser != null)
                                            {
                                                if (Browser.IsDisposed == false && Browser.GetMainFrame() != null)
                                                {
                                                    Browser.GetMainFrame().ExecuteJavaScriptAsync(scriptCancel);
                                                }
                                            }

                                        }));
                                        return;

                                    }
                                }

                                st.Close();

                            }
                            myrp.Close();


                        }
                    }
                    catch (Exception ex)
                    {
                        // Network and write errors end here: the error is logged, a popup is
                        // queued, and after the finally runs the return skips playback.
                        Log.Error(ex);
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ConfirmPopWindow popWindow = new ConfirmPopWindow(ConfirmMessageType.Error, "下载资源失败！", "关  闭");
                            popWindow.ShowDialog();
                        }));
                        return;
                    }
                    finally
                    {
                        if (fs != null)
                        {
                            fs.Close();
                            fs.Dispose();
                            fs = null;
                        }
                        // Clearing the flag means the next request for this resource starts a new
                        // download or playback instead of cancelling.
                        model.IsDownloading = false;
                    }
                    // Reached only when the stream ended without cancellation or error; plays the
                    // file just written.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var paw = ExerciseAnalysisCtrView.FindParent<OnlineTestWindow>();
                        paw.videoplayer.Visibility = Visibility.Visible;
                        paw.videoplayer.Source = filePath;
                    }));
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the inner download try, such as an invalid path, a
                // missing TEMP folder or a failed File.Create, and shows the same popup.
                Logger.Log.Error(ex);
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ConfirmPopWindow popWindow = new ConfirmPopWindow(ConfirmMessageType.Error, "下载资源失败！", "关  闭");
                    popWindow.ShowDialog();
                }));
            }
        }
        #endregion


        /// <summary>
        /// 重新生成本地数据，准备输出
        /// </summary>
        public void BeforeFinishedInBrowser()
        {
            // Builds testing.html listing every checked exercise, numbered from 1 in list order,
            // and navigates the browser to it. It does nothing without a browser or with an empty
            // list; errors reading the templates are not caught here.
            if (Browser == null)
                return;
            string basePath = AppDomain.CurrentDomain.BaseDirectory;
            string templatePath = Path.Combine(basePath, @"Resources\OnlineTest\template\");
            string htmlPage = File.ReadAllText(templatePath + "testing_page_template.txt");
            string htmlItem = File.ReadAllText(templatePath + "testing_item_template.txt");

            if (CheckedList != null && CheckedList.Count > 0)
            {
                string items = "";
                int orderNumber = 0;
                foreach (var exercise in CheckedList)
                {
                    string item = htmlItem;
                    orderNumber++;

                    #region 【难易度】
                    // Levels 0 and 1 both read 易 and levels 2 to 4 read 难, differing only in CSS
                    // classes level1 to level5; any other level leaves $HARD_LEVEL$ in the item as
                    // it is.
                    switch (exercise.Level)
                    {
                        case 0:
                            item = item.Replace("$HARD_LEVEL$", "<span class='hardLevel level1'>易</span>");
                            break;
                        case 1:
                            item = item.Replace("$HARD_LEVEL$", "<span class='hardLevel level2'>易</span>");
                            break;
                        case 2:
                            item = item.Replace("$HARD_LEVEL$", "<span class='hardLevel level3'>难</span>");
                            break;
                        case 3:
                            item = item.Replace("$HARD_LEVEL$", "<span class='hardLevel level4'>难</span>");
                            break;
                        case 4:
                            item = item.Replace("$HARD_LEVEL$", "<span class='hardLevel level5'>难</span>");
                            break;
                    }
                    #endregion

                    #region【题型】    
                    // Type 0 is single choice, 1 multiple and 2 true/false; any other type leaves
                    // $QUESTION_TYPE$ unreplaced.
                    switch (exercise.QuestionType)
                    {
                        case 0:
                            item = item.Replace("$QUESTION_TYPE$", "单");
                            break;
                        case 1:
                            item = item.Replace("$QUESTION_TYPE$", "多");
                            break;
                        case 2:
                            item = item.Replace("$QUESTION_TYPE$", "判");
                            break;
                    }
                    #endregion

                    // The placeholder spelling $Order_Numer$ must match the template text exactly.
                    item = item.Replace("$Order_Numer$", orderNumber.ToString());
                    item = item.Replace("$TITLE$", exercise.Title);
                    item = item.Replace("$QUESTION_ID$", exercise.QuestionId);

                    //拼接选项分析
                    if (exercise.Options != null && exercise.HasOptions)
                    {
                        // Options are joined as list items such as "A. x" then "B. y"; without
                        // options the placeholder is cleared.
                        string options = "";
                        foreach (var option in exercise.Options)
                        {
                            options += @"<li>" + option.Number + ". " + option.Content + "</li>";
                        }
                        item = item.Replace("$OPTION_LIST$", options);
                    }
                    else
                    {
                        item = item.Replace("$OPTION_LIST$", "");
                    }

                    //拼接页面item
                    items += item;

                }
                //拼接出html页面
                htmlPage = htmlPage.Replace("$EDUDOMAIN$", ConfigurationManager.AppSettings["EDUDomain"]);
                // $ITEMS$ takes the joined items, after $EDUDOMAIN$ has been filled from the
                // EDUDomain app setting; $RATIO$ gets the current screen ratio.
                string htmls = htmlPage.Replace("$ITEMS$", items);

                htmls = htmls.Replace("$RATIO$", MireRa.CommonUtils.GlobalConstantCU.CurrentScreenRatio.ToString());

                
                string localHtmlFile = Path.Combine(basePath, @"Resources\OnlineTest\", "testing.html");
                try
                {
                    // A write failure is logged and the browser stays on its current page.
                    File.WriteAllText(localHtmlFile, htmls);

                }
                catch (Exception ex)
                {
                    Logger.Log.Error("写入html异常:" + ex); return;
                }

                // The handler that AfterFinishedInBrowser attached is removed first, so loading
                // this page does not run the tested-page layout script or updateInfo.
                if (_frameLoadEndHandler != null)
                {
                    Browser.FrameLoadEnd -= _frameLoadEndHandler;
                    _frameLoadEndHandler = null;
                }
                Browser.Address = "file:///" + localHtmlFile;


            }
        }



        /// <summary>
        /// 页面加载完毕后
        /// </summary>
        public void AfterFinishedInBrowser(Exercise ex)
        {
            // Builds tested.html for the single exercise ex, with answer, correctness rate,
            // analysis section and per-option result bars, then attaches a load handler and
            // navigates. CheckedList must be non-empty even though only ex is rendered.
            if (Browser == null)
                return;
          
            if (ex == null) { return; }
            
            string basePath = AppDomain.CurrentDomain.BaseDirectory;
            string templatePath = Path.Combine(basePath, @"Resources\OnlineTest\template\");
            string htmlPage = File.ReadAllText(templatePath + "tested_page_template.txt");
            string htmlItem = File.ReadAllText(templatePath + "tested_item_template.txt");
            string htmlAnalysis = File.ReadAllText(templatePath + "analysis_template.txt");

            if (CheckedList != null && CheckedList.Count > 0)
            {
                string items = "";
                string item = htmlItem;
                string analysis = htmlAnalysis;

                //【难易度】

                switch (ex.Level)
                {
                    case 0:
                        item = item.Replace("$HARD_LEVEL$", "<span class='hardLevel level1'>易</span>");
                        break;
                    case 1:
                        item = item.Replace("$HARD_LEVEL$", "<span class='hardLevel level2'>易</span>");
                        break;
                    case 2:
                        item = item.Replace("$HARD_LEVEL$", "<span class='hardLevel level3'>难</span>");
                        break;
                    case 3:
                        item = item.Replace("$HARD_LEVEL$", "<span class='hardLevel level4'>难</span>");
                        break;
                    case 4:
                        item = item.Replace("$HARD_LEVEL$", "<span class='hardLevel level5'>难</span>");
                        break;
                }



                switch (ex.QuestionType)
                {
                    case 0:
                        item = item.Replace("$QUESTION_TYPE$", "单");
                        break;
                    case 1:
                        item = item.Replace("$QUESTION_TYPE$", "多");
                        break;
                    case 2:
                        item = item.Replace("$QUESTION_TYPE$", "判");
                        break;
                }

                // The number comes from the exercise's own ExerciseIndex, not from a loop counter
                // as on the testing page.
                item = item.Replace("$Order_Numer$", ex.ExerciseIndex.ToString());
                if (ex.HasOptions)
                {
                    // Only choice exercises show the answer line; fill-in exercises get an empty
                    // placeholder.
                    item = item.Replace("$Answer$", "正确答案: " + ex.Answer);
                }
                else
                {
                    item = item.Replace("$Answer$", "");
                }


                //正确率
                item = item.Replace("&SigleQuePercent&", (ex.SingleRightPercent*100)+"%");

                // The correctness placeholder just above is delimited by & rather than $; e.g.
                // SingleRightPercent 0.8 becomes 80%.
                item = item.Replace("$TITLE$", ex.Title);
                item = item.Replace("$QUESTION_ID$", ex.QuestionId);

                //答案解析
                analysis = analysis.Replace("$POINT$", "");
                // These analysis placeholders are always blanked, whatever the branch below.
                analysis = analysis.Replace("$SPECIAL$", "");
                analysis = analysis.Replace("$EXPLAIN$", "");
                analysis = analysis.Replace("$COMMENT$", "");

                // Three sources for answer and analysis: offline shows only the configured tip,
                // Favorite 2 fetches them from OnlineTestManager by question id, and otherwise
                // they come from the exercise itself. Each branch fills $ANSWER$, $ANALYSIS$,
                // $VIDEOS$ and $AUDIOS$.
                if (!AppConfig.IsOnline)
                {
                    analysis = analysis.Replace("$VIDEOS$", "");
                    analysis = analysis.Replace("$AUDIOS$", "");
                    analysis = analysis.Replace("$ANSWER$", "");
                    analysis = analysis.Replace("$ANALYSIS$", GlobalConstant.OnlineTestAnalysicTip);
                }
                else if (ex.Favorite == "2")
                {
                    var analy = OnlineTestManager.Instance.GetQuesAnaly(ex.QuestionId);

                    // The fetched analysis is used only for choice exercises; otherwise all four
                    // placeholders are cleared.
                    if (analy != null && ex.HasOptions)
                    {
                        analysis = analysis.Replace("$ANSWER$", "【答案】" + analy.QuesAnswer);
                        if (string.IsNullOrEmpty(analy.Content))
                        {
                            analysis = analysis.Replace("$ANALYSIS$", "");
                        }
                        else
                        {
                            analysis = analysis.Replace("$ANALYSIS$", "【分析】" + analy.Content);
                        }

                        // Videos and audios still come from ex.ResList, not from the fetched
                        // analysis.
                        analysis = AddAnalyResList(ex, analysis);
                    }
                    else
                    {
                        analysis = analysis.Replace("$ANSWER$", "");
                        analysis = analysis.Replace("$ANALYSIS$", "");
                        analysis = analysis.Replace("$VIDEOS$", "");
                        analysis = analysis.Replace("$AUDIOS$", "");
                    }
                }
                else
                    if (ex.HasOptions)
                    {
                        analysis = analysis.Replace("$ANSWER$", "【答案】" + ex.Answer);
                        if (string.IsNullOrEmpty(ex.Analysis))
                        {
                            analysis = analysis.Replace("$ANALYSIS$", "");
                        }
                        else
                        {
                            analysis = analysis.Replace("$ANALYSIS$", "【分析】" + ex.Analysis);
                        }

                        analysis = AddAnalyResList(ex, analysis);
                    }
                    else
                    {
                        //表格填空分析正确答案
                        var answerNote = "";
                        // Fill-in answers separate blanks with @@ and the alternatives within a
                        // blank with ##. E.g. 3@@4##four becomes 空1:3 空2:4或four with a trailing
                        // space; an empty answer leaves $ANSWER$ blank.
                        string[] optcontent = ex.Answer.Split(new string[] { "@@" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 1; j <= optcontent.Length; j++)
                        {
                            string opt = "空" + (j < 10 ? j.ToString() : "" + j) + ":";
                            string[] opti = optcontent[j - 1].Split(new string[] { "##" }, StringSplitOptions.RemoveEmptyEntries);
                            for (int m = 0; m < opti.Length; m++)
                            {
                                opt += opti[m];
                                if (m < opti.Length - 1)
                                {
                                    opt += "或";
                                }
                            }
                            answerNote += opt + " ";

                        }
                        if (string.IsNullOrEmpty(answerNote))
                        {
                            analysis = analysis.Replace("$ANSWER$", "");
                        }
                        else
                        {
                            analysis = analysis.Replace("$ANSWER$", "【答案】" + answerNote);
                        }


                        if (string.IsNullOrEmpty(ex.Analysis))
                        {
                            analysis = analysis.Replace("$ANALYSIS$", "");
                        }
                        else
                        {
                            analysis = analysis.Replace("$ANALYSIS$", "【分析】" + ex.Analysis);
                        }
                        analysis = analysis.Replace("$VIDEOS$", "");
                        analysis = analysis.Replace("$AUDIOS$", "");
                    }

                #region 【选项列表】

                // The finished analysis block is nested into the item before the option list is
                // built.
                item = item.Replace("$ANALYSIS$", analysis);

                string note = string.Empty;


                string liData = string.Empty;
                // Each choice option gets a result bar and a detail link that calls the page's
                // detail function with the question id and option number; correct options also get
                // the result class. E.g. Percent 0.25 shows 25%.
                if (ex.HasOptions)
                {
                    foreach (var option in ex.Options)
                    {
                        liData = string.Format(@"<span class='progWrap'><progress class='progress' value=" + option.Percent * 100 + " max='100'></progress><var class='var'>  {0}%    </var></span><a href=\"javascript:detail('" + ex.QuestionId + "','" + option.Number + "');\" class='detail'>   详情</a></li>", option.Percent * 100);



                        if (option.IsRight)
                        {
                            note += "<li class=\"que_opt_item result\">" + option.Number + ". " + option.Content + "  " + liData;

                        }
                        else
                        {
                            note += "<li class=\"que_opt_item\">" + option.Number + ". " + option.Content + "  " + liData;
                        }
                    }

                    item = item.Replace("$OPTION_LIST$", note);
                }
                else
                {
                    // Fill-in row i pairs option i with the i-th @@ segment of the answer,
                    // alternatives unsplit; e.g. with answer 3@@4 the second row reads 空2:4,
                    // followed by that option's bar.
                    string[] answerList = ex.Answer.Split(new string[] { "@@" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 1; i <= ex.Options.Count; i++)
                    {

                        string number = "空" + (i < 10 ? i.ToString() : "" + i )+ ":" + answerList[i - 1] + " ";
                        liData = string.Format(@"<span class='progWrap'><progress class='progress' value=" + ex.Options[i - 1].Percent * 100 + " max='100'></progress><var class='var'>  {0}%    </var></span><a href=\"javascript:detail('" + ex.QuestionId + "','" + ex.Options[i - 1].Number + "');\" class='detail'>   详情</a></li>", ex.Options[i - 1].Percent * 100);

                        note += "<li class=\"que_opt_item resultFill\">" + number + liData;
                    }

                    item = item.Replace("$OPTION_LIST$", note);
                }
                #endregion
                //拼接页面item
                items += item;

                //拼接出html页面
                htmlPage = htmlPage.Replace("$EDUDOMAIN$", ConfigurationManager.AppSettings["EDUDomain"]);
                string htmls = htmlPage.Replace("$ITEMS$", items);

                htmls = htmls.Replace("$RATIO$", MireRa.CommonUtils.GlobalConstantCU.CurrentScreenRatio.ToString());

                // Written to tested.html, a separate file from the testing page's testing.html.
                string localHtmlFile = Path.Combine(basePath, @"Resources\OnlineTest\", "tested.html");
                try
                {
                    File.WriteAllText(localHtmlFile, htmls);

                }
                catch (Exception ex1)
                {
                    Logger.Log.Error("写入html异常:" + ex1); return;
                }


                // Only one load handler stays attached: the previous one is detached before the
                // new one, which captures this ex, is stored and added.
                if (_frameLoadEndHandler != null)
                {
                    Browser.FrameLoadEnd -= _frameLoadEndHandler;
                }
                // Runs on every frame load until BeforeFinishedInBrowser or the next call replaces
                // it; it applies the flexBox layout and pushes the current figures through
                // UpdateHtmlData.
                _frameLoadEndHandler = (s, e) =>
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {

                        Browser.GetMainFrame().ExecuteJavaScriptAsync("$('.que_wrap').flexBox('.que_box')");
                        
                        UpdateHtmlData(ex);

                    }));
                };
                Browser.FrameLoadEnd += _frameLoadEndHandler;

                // Navigation is queued after the handler is attached, so loading tested.html
                // triggers it.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Browser.Address = "file:///" + localHtmlFile;
                }));
            }
        }



        private EventHandler<FrameLoadEndEventArgs> _frameLoadEndHandler;

        private TestUpdateData testUpdateData = new TestUpdateData();
        /// <summary>
        /// Sends the page the correctness rate and each option's percentage, e.g. 0.8 with options
        /// 0.25 and 0.75 gives 80% and 25%, 75%. The shared list is cleared first, so the array
        /// passed to updateInfo holds exactly this one entry.
        /// </summary>
        private void UpdateHtmlData(Exercise ex)
        {
            testUpdateData.SingleQuesUpdateDataList.Clear();
            SingleQuesUpdateData singleData = new SingleQuesUpdateData();
            singleData.accuracy = ex.SingleRightPercent * 100 + "%";
            for (int j = 0; j < ex.Options.Count; j++)
            {
                singleData.opt.Add((ex.Options[j].Percent * 100) + "%");
            }
            testUpdateData.SingleQuesUpdateDataList.Add(singleData);
            string json = JsonConvert.SerializeObject(testUpdateData.SingleQuesUpdateDataList);
            Browser.GetMainFrame().ExecuteJavaScriptAsync("updateInfo(" + json + ")");
        }

        /// <summary>
        /// Fills $VIDEOS$ and $AUDIOS$ from the exercise's resources, split by extension, and
        /// clears a placeholder when there are no resources of that kind. Video items carry id,
        /// URL-encoded address, file name and MD5 as attributes, the kinds of values case 20 of
        /// DataChanged reads as id, resUrl, filename and fileMd5; audio items carry only the file
        /// name.
        /// </summary>
        private string AddAnalyResList(Exercise ex, string analyTemplate)
        {
            string analysisWin = string.Empty;

            var videoList = ex.ResList.Where(x => GlobalMethod.IsVideo(x.Extension)).ToList();
            if (videoList.Count > 0)
            {

                analysisWin = string.Format(@"<div class='pop_analysis_capiton'>【视频】</div><div class='pop_analysis_content'><ul class='resource_list clearfix'>");


                for (int i = 0; i < videoList.Count; i++)
                {
                    // Spaces that UrlEncode writes as + are turned into %20, so a space in the
                    // address stays encoded as %20 in the attribute.
                    analysisWin += string.Format(@"<li id='" + videoList[i].Id + "' data='" + HttpUtility.UrlEncode(videoList[i].DownloadUrl).Replace("+", "%20") + "' filename='" + videoList[i].FileName + "' fileMd5='" + videoList[i].MD5 + "'><a href='javascript:;' title='" + videoList[i].FileName + "'><div class='resouce_icon video'><canvas class='resource_progress' width='100' height='100'></canvas></div><p>" + videoList[i].FileName + "</p></a></li>");
                }

                analysisWin += string.Format(@"</ul></div>");

                analyTemplate = analyTemplate.Replace("$VIDEOS$", analysisWin);
            }
            else
            {
                analyTemplate = analyTemplate.Replace("$VIDEOS$", "");
            }


            var audioList = ex.ResList.Where(x => GlobalMethod.IsAudio(x.Extension)).ToList();
            if (audioList.Count > 0)
            {
                analysisWin = string.Format(@"<div class='pop_analysis_capiton'>【音频】</div><div class='pop_analysis_content'><ul class='resource_list clearfix'>");


                foreach (var item in audioList)
                {
                    // Audio items get no id, address or hash attributes, only a labelled icon.
                    analysisWin += string.Format(@"<li><a href='javascript:;'><div class='resouce_icon radio'><canvas class='resource_progress' width='100' height='100'></canvas></div><p>" + item.FileName + "</p></a></li>");
                }
                analysisWin += string.Format(@"</ul></div>");

                analyTemplate = analyTemplate.Replace("$AUDIOS$", analysisWin);
            }
            else
            {
                analyTemplate = analyTemplate.Replace("$AUDIOS$", "");
            }

            return analyTemplate;

        }


    }
}
