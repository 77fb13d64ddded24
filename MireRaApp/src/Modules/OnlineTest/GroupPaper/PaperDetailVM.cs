/*
 * Shows a preview of one paper in an embedded Chromium browser. QueryData picks a branch from
 * CurrentPaper.PaperTypeFrom: answer-card papers fetch an AnswerSheetModel, and other papers fetch
 * a PushedCheck with its exercise list. Both fetches run through AsyncHelper.DoAsync. The
 * completion callback writes generated HTML or JSON under the application base directory, stores
 * the file URL in lastHtml and points Browser.Address at it. A one-shot FrameLoadEnd handler then
 * calls ShowBrowser, which either navigates again or clears IsLoading and reveals the browser.
 * CurrentPaper must be set before QueryData or TitleDetail run, because both read it without a
 * null check.
 */
using CefSharp.Wpf;
using MireRa.CommonUtils;
using MireRa.CommonUtils.ViewModel;
using MireRa.Model.OnlineTest;
using MireRa.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace MireRa.Modules.OnlineTest.GroupPaper
{
    /// <summary>
    /// Of the base class, only CurrentObjectList is touched here, and only LoadingFailed uses it,
    /// to clear it.
    /// </summary>
    public class PaperDetailVM : ObjectSetViewModel<Exercise>
    {
        /// <summary>
        /// Raised by CloseCmd with no arguments, so the owning view decides how to close.
        /// </summary>
        public event Action OnCloseNotifyEvent;

        /// <summary>
        /// Raised by PushCmd for papers that are not answer cards; it carries CurrentPaperDetail,
        /// which is null until a query has filled it.
        /// </summary>
        public event Action<PushedCheck> OnPushNotifyEvent;

        /// <summary>
        /// Raised by PushCmd for answer-card papers; it carries CurrentAnswerSheetDetail, which is
        /// null until QueryAnswerSheetData has filled it.
        /// </summary>
        public event Action<AnswerSheetModel> OnPushAnswerSheetNotifyEvent;

        /// <summary>
        /// Starts true, so the view shows the data state rather than the empty state before the
        /// first query finishes.
        /// </summary>
        private bool existData = true;

        /// <summary>
        /// The file URL of the most recent navigation; ShowBrowser navigates to it again when the
        /// browser reports no document.
        /// </summary>
        private string lastHtml = string.Empty;

        private DelegateCommand _CloseCmd;

        /// <summary>
        /// The command setters are private; the constructor assigns each command once.
        /// </summary>
        public DelegateCommand CloseCmd
        {
            get
            {
                return this._CloseCmd;
            }
            private set
            {
                if (object.Equals(this._CloseCmd, value))
                {
                    return;
                }
                this._CloseCmd = value;
                this.RaisePropertyChanged("CloseCmd");
            }
        }

        private DelegateCommand _ReloadCmd;

        public DelegateCommand ReloadCmd
        {
            get
            {
                return this._ReloadCmd;
            }
            private set
            {
                if (object.Equals(this._ReloadCmd, value))
                {
                    return;
                }
                this._ReloadCmd = value;
                this.RaisePropertyChanged("ReloadCmd");
            }
        }

        private DelegateCommand _PushCmd;

        public DelegateCommand PushCmd
        {
            get
            {
                return this._PushCmd;
            }
            private set
            {
                if (object.Equals(this._PushCmd, value))
                {
                    return;
                }
                this._PushCmd = value;
                this.RaisePropertyChanged("PushCmd");
            }
        }

        private PushedCheck _CurrentPaper;

        /// <summary>
        /// The setter also raises TitleDetail, because that summary text is built entirely from
        /// this object.
        /// </summary>
        public PushedCheck CurrentPaper
        {
            get
            {
                return this._CurrentPaper;
            }
            set
            {
                if (object.Equals(this._CurrentPaper, value))
                {
                    return;
                }
                this._CurrentPaper = value;
                this.RaisePropertyChanged("TitleDetail");
                this.RaisePropertyChanged("CurrentPaper");
            }
        }

        /// <summary>
        /// QueryPaperData assigns this inside the background delegate, so PropertyChanged can be
        /// raised off the UI thread.
        /// </summary>
        private PushedCheck _CurrentPaperDetail;

        public PushedCheck CurrentPaperDetail
        {
            get
            {
                return this._CurrentPaperDetail;
            }
            set
            {
                if (object.Equals(this._CurrentPaperDetail, value))
                {
                    return;
                }
                this._CurrentPaperDetail = value;
                this.RaisePropertyChanged("CurrentPaperDetail");
            }
        }

        /// <summary>
        /// QueryAnswerSheetData assigns this inside its background delegate, the same way
        /// CurrentPaperDetail is assigned.
        /// </summary>
        private AnswerSheetModel _CurrentAnswerSheetDetail;

        public AnswerSheetModel CurrentAnswerSheetDetail
        {
            get
            {
                return this._CurrentAnswerSheetDetail;
            }
            set
            {
                if (object.Equals(this._CurrentAnswerSheetDetail, value))
                {
                    return;
                }
                this._CurrentAnswerSheetDetail = value;
                this.RaisePropertyChanged("CurrentAnswerSheetDetail");
            }
        }

        /// <summary>
        /// Answer-card papers list five type counts (single choice, multiple choice, true/false,
        /// fill-in, subjective from TypeNum0 to TypeNum4); other papers list only the first three.
        /// For example, 10 exercises with TypeNum0..2 of 6, 3 and 1 read "习题数：10    题型：单选（6） 多选（3）
        /// 判断（1）".
        /// </summary>
        public string TitleDetail
        {
            get
            {
                string result = string.Empty;
                if (this.CurrentPaper.PaperTypeFrom == PaperTypeFrom.AnswerCard)
                {
                    result = string.Format("习题数：{0}    题型：单选（{1}） 多选（{2}） 判断（{3}） 填空（{4}） 主观（{5}）", this.CurrentPaper.ExerciseCount, this.CurrentPaper.TypeNum0, this.CurrentPaper.TypeNum1, this.CurrentPaper.TypeNum2, this.CurrentPaper.TypeNum3, this.CurrentPaper.TypeNum4);
                }
                else
                {
                    result = string.Format("习题数：{0}    题型：单选（{1}） 多选（{2}） 判断（{3}）", this.CurrentPaper.ExerciseCount, this.CurrentPaper.TypeNum0, this.CurrentPaper.TypeNum1, this.CurrentPaper.TypeNum2);
                }
                return result;
            }
        }

        private bool _IsLoading;

        public bool IsLoading
        {
            get
            {
                return this._IsLoading;
            }
            set
            {
                if (this._IsLoading == value)
                {
                    return;
                }
                this._IsLoading = value;
                this.RaisePropertyChanged("IsLoading");
                // InvalidateRequerySuggested makes WPF re-evaluate the commands' CanExecute once
                // the loading state changes.
                this.RaisePropertyChanged((PaperDetailVM r) => r.IsLoading);
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public bool ExistData
        {
            get
            {
                return this.existData;
            }
            set
            {
                if (this.existData == value)
                {
                    return;
                }
                this.existData = value;
                this.RaisePropertyChanged("ExistData");
                this.RaisePropertyChanged((PaperDetailVM r) => r.ExistData);
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private bool isError;

        public bool IsError
        {
            get
            {
                return this.isError;
            }
            set
            {
                if (this.isError == value)
                {
                    return;
                }
                this.isError = value;
                this.RaisePropertyChanged("IsError");
                this.RaisePropertyChanged((PaperDetailVM r) => r.IsError);
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// The view supplies this control; the VM subscribes to its FrameLoadEnd and sets its
        /// Address and Visibility.
        /// </summary>
        private ChromiumWebBrowser _Browser;

        public ChromiumWebBrowser Browser
        {
            get
            {
                return this._Browser;
            }
            set
            {
                if (object.Equals(this._Browser, value))
                {
                    return;
                }
                this._Browser = value;
                this.RaisePropertyChanged("Browser");
            }
        }

        /// <summary>
        /// Wires the three commands; ReloadCmd simply runs QueryData again.
        /// </summary>
        public PaperDetailVM()
        {
            this.CloseCmd = new DelegateCommand(delegate
            {
                if (this.OnCloseNotifyEvent != null)
                {
                    this.OnCloseNotifyEvent();
                }
            });
            this.PushCmd = new DelegateCommand(delegate
            {
                // The paper type chosen here matches the one QueryData used, so the event receives
                // whichever detail object was loaded.
                if (this.CurrentPaper.PaperTypeFrom == PaperTypeFrom.AnswerCard)
                {
                    if (this.OnPushAnswerSheetNotifyEvent != null)
                    {
                        this.OnPushAnswerSheetNotifyEvent(this.CurrentAnswerSheetDetail);
                    }
                }
                else if (this.OnPushNotifyEvent != null)
                {
                    this.OnPushNotifyEvent(this.CurrentPaperDetail);
                }
            });
            this.ReloadCmd = new DelegateCommand(delegate
            {
                this.QueryData();
            });
        }

        /// <summary>
        /// Fills an item template once per exercise, joins the results into a page template and
        /// writes the page to preview_grouppaper.html. It then navigates the browser to that file.
        /// If ExerciseAnalysis is null or empty it does nothing and leaves IsLoading unchanged;
        /// QueryPaperData calls it only when the list is non-empty.
        /// </summary>
        private void ShowInBrowser()
        {
            if (this.Browser == null)
            {
                Logger.Log.Error("ShowInBrowser:CefBrowser的引用是null");
                return;
            }
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string path = Path.Combine(baseDirectory, "Resources\\OnlineTest\\template\\");
            // A failure to read either template is not caught here; in QueryPaperData the
            // surrounding try sends it to LoadingFailed.
            string templateHtml = File.ReadAllText(path + "preview_grouppaper_template.txt");
            string itemTemplate = File.ReadAllText(path + "preview_grouppaper_item.txt");
            if (this.CurrentPaperDetail.ExerciseAnalysis != null && this.CurrentPaperDetail.ExerciseAnalysis.Count > 0)
            {
                string itemsHtml = "";
                int order = 0;
                foreach (Exercise exercise in this.CurrentPaperDetail.ExerciseAnalysis)
                {
                    string itemHtml = itemTemplate;
                    // Numbering is 1-based: the first exercise gets "1", the third gets "3".
                    order++;
                    itemHtml = itemHtml.Replace("$Order_Numer$", order.ToString());
                    itemHtml = itemHtml.Replace("$TITLE$", exercise.Title);
                    itemHtml = itemHtml.Replace("$QUESTION_ID$", exercise.QuestionId);
                    if (exercise.HasOptions && exercise.Options != null)
                    {
                        string optionsHtml = "";
                        foreach (ChoiceItem option in exercise.Options)
                        {
                            // Each option becomes one list item made of its Number, a period and
                            // its Content.
                            optionsHtml = optionsHtml + "<li>" + option.Number + ". " + option.Content + "</li>";
                        }
                        itemHtml = itemHtml.Replace("$OPTION_LIST$", optionsHtml);
                    }
                    else
                    {
                        // The placeholder is cleared when there are no options, so the raw token
                        // does not appear in the page.
                        itemHtml = itemHtml.Replace("$OPTION_LIST$", "");
                    }
                    itemsHtml += itemHtml;
                }
                // $EDUDOMAIN$ is replaced before the items are inserted, so the token is not
                // replaced inside exercise text. $RATIO$ is replaced afterwards, so it is also
                // replaced inside items.
                templateHtml = templateHtml.Replace("$EDUDOMAIN$", ConfigurationManager.AppSettings["EDUDomain"]);
                string html = templateHtml.Replace("$ITEMS$", itemsHtml);
                html = html.Replace("$RATIO$", GlobalConstantCU.CurrentScreenRatio.ToString());
                // The same output file is overwritten on every preview.
                string htmlPath = Path.Combine(baseDirectory, "Resources\\OnlineTest\\", "preview_grouppaper.html");
                try
                {
                    File.WriteAllText(htmlPath, html);
                }
                catch (Exception ex)
                {
                    Logger.Log.Error("写入html异常:" + ex);
                    this.LoadingFailed();
                    return;
                }
                // Removing the handler before adding it keeps exactly one subscription, even when
                // an earlier navigation's handler never fired.
                this.Browser.FrameLoadEnd -= new EventHandler<CefSharp.FrameLoadEndEventArgs>(this.Browser_FrameLoadEnd);
                this.Browser.FrameLoadEnd += new EventHandler<CefSharp.FrameLoadEndEventArgs>(this.Browser_FrameLoadEnd);
                this.lastHtml = "file:///" + htmlPath;
                this.Browser.Address = this.lastHtml;
                Logger.Log.Info("Browser.NavigateTo: " + this.lastHtml);
            }
        }

        /// <summary>
        /// The answer-card page is a fixed HTML file that reads data\answer_card_look.json. This
        /// method rewrites that JSON from GetAnswerSheetDataJson and then navigates. Any exception,
        /// including one from building the JSON, goes to LoadingFailed.
        /// </summary>
        private void ShowAnswerSheetInBrowser(AnswerSheetModel paper)
        {
            try
            {
                if (this.Browser == null)
                {
                    Logger.Log.Error("ShowAnswerSheetInBrowser:CefBrowser的引用是null");
                }
                else
                {
                    string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
                    string htmlPath = Path.Combine(baseDirectory, "Resources\\answer-card\\answer_card_look.html");
                    string path = Path.Combine(baseDirectory, "Resources\\answer-card\\data\\answer_card_look.json");
                    JObject jObj = OnlineTestManager.Instance.GetAnswerSheetDataJson(paper, false);
                    try
                    {
                        string contents = JsonConvert.SerializeObject(jObj);
                        File.WriteAllText(path, contents);
                    }
                    catch (Exception ex)
                    {
                        Logger.Log.Error("写入data异常:" + ex);
                        this.LoadingFailed();
                        return;
                    }
                    this.Browser.FrameLoadEnd -= new EventHandler<CefSharp.FrameLoadEndEventArgs>(this.Browser_FrameLoadEnd);
                    this.Browser.FrameLoadEnd += new EventHandler<CefSharp.FrameLoadEndEventArgs>(this.Browser_FrameLoadEnd);
                    this.lastHtml = "file:///" + htmlPath;
                    this.Browser.Address = this.lastHtml;
                    Logger.Log.Info("Browser.NavigateTo: " + this.lastHtml);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error("加载答题卡页面时出错!", ex);
                this.LoadingFailed();
            }
        }

        /// <summary>
        /// The handler removes itself first, so only the first FrameLoadEnd after a navigation
        /// reaches ShowBrowser. CefSharp raises this event off the WPF thread, which is why
        /// ShowBrowser goes through the dispatcher.
        /// </summary>
        private void Browser_FrameLoadEnd(object sender, CefSharp.FrameLoadEndEventArgs e)
        {
            this.Browser.FrameLoadEnd -= new EventHandler<CefSharp.FrameLoadEndEventArgs>(this.Browser_FrameLoadEnd);
            this.ShowBrowser();
        }

        /// <summary>
        /// Public entry point; ReloadCmd also calls it. It uses CurrentPaper.PaperId for both kinds
        /// of paper.
        /// </summary>
        public void QueryData()
        {
            if (this.CurrentPaper.PaperTypeFrom == PaperTypeFrom.AnswerCard)
            {
                this.QueryAnswerSheetData(this.CurrentPaper.PaperId);
            }
            else
            {
                this.QueryPaperData(this.CurrentPaper.PaperId);
            }
        }

        /// <summary>
        /// Sets IsLoading and clears IsError before the background fetch starts. A loaded exercise
        /// list ends in ShowInBrowser, an empty list shows loading_empty.html, and an error or null
        /// result ends in LoadingFailed.
        /// </summary>
        private void QueryPaperData(string paperId)
        {
            this.IsLoading = true;
            this.IsError = false;
            AsyncHelper.DoAsync<List<Exercise>>(delegate ()
            {
                this.CurrentPaperDetail = OnlineTestManager.Instance.CompleteStatusAnalysis(paperId);
                if (this.CurrentPaperDetail != null && this.CurrentPaperDetail.ExerciseAnalysis != null)
                {
                    for (int index = 0; index < this.CurrentPaperDetail.ExerciseAnalysis.Count; index++)
                    {
                        // Adds each exercise's list position to the index the service returned.
                        // For example, three exercises that all arrive with 0 become 0, 1, 2; if
                        // they all arrive with 1 they become 1, 2, 3.
                        this.CurrentPaperDetail.ExerciseAnalysis[index].ExerciseIndex += index;
                    }
                }
                // A null ExerciseAnalysis is returned as a null result, which the callback treats
                // as a failure.
                return this.CurrentPaperDetail.ExerciseAnalysis;
            }, delegate (AsyncEventArgs<List<Exercise>> e)
            {
                if (e.Error == null && e.Result != null)
                {
                    try
                    {
                        if (e.Result != null)
                        {
                            // An empty list is not an error: ExistData becomes false, IsError
                            // stays false and the placeholder page is shown.
                            if (e.Result.Count<Exercise>() > 0)
                            {
                                this.ExistData = true;
                                this.IsError = false;
                                this.ShowInBrowser();
                            }
                            else
                            {
                                this.ExistData = false;
                                this.IsError = false;
                                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources\\OnlineTest", "loading_empty.html");
                                this.LoadHtml(path);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Log.Error("加载页面时出错!", ex);
                        this.LoadingFailed();
                    }
                }
                else
                {
                    this.LoadingFailed();
                    Logger.Log.Error("获取习题失败！", e.Error);
                }
            });
        }

        /// <summary>
        /// Same flow as QueryPaperData, but the answer sheet counts as having data only when
        /// QuestionNum is greater than zero.
        /// </summary>
        private void QueryAnswerSheetData(string paperId)
        {
            this.IsLoading = true;
            this.IsError = false;
            AsyncHelper.DoAsync<AnswerSheetModel>(delegate ()
            {
                this.CurrentAnswerSheetDetail = OnlineTestManager.Instance.GetAnswerSheetDetail(paperId);
                return this.CurrentAnswerSheetDetail;
            }, delegate (AsyncEventArgs<AnswerSheetModel> e)
            {
                if (e.Error == null && e.Result != null)
                {
                    try
                    {
                        if (e.Result != null && e.Result.QuestionNum > 0)
                        {
                            this.ExistData = true;
                            this.IsError = false;
                            this.ShowAnswerSheetInBrowser(e.Result);
                        }
                        else
                        {
                            this.ExistData = false;
                            this.IsError = false;
                            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources\\OnlineTest", "loading_empty.html");
                            this.LoadHtml(path);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Log.Error("加载答题卡页面时出错!", ex);
                        this.LoadingFailed();
                    }
                }
                else
                {
                    this.LoadingFailed();
                    Logger.Log.Error("获取答题卡失败！", e.Error);
                }
            });
        }

        /// <summary>
        /// Navigates to an existing local file through the same one-shot handler, so the empty page
        /// also ends the loading state through ShowBrowser.
        /// </summary>
        private void LoadHtml(string path)
        {
            if (this.Browser == null)
            {
                Logger.Log.Error("LoadHtml:CefBrowser的引用是null");
                return;
            }
            this.Browser.FrameLoadEnd -= new EventHandler<CefSharp.FrameLoadEndEventArgs>(this.Browser_FrameLoadEnd);
            this.Browser.FrameLoadEnd += new EventHandler<CefSharp.FrameLoadEndEventArgs>(this.Browser_FrameLoadEnd);
            this.lastHtml = "file:///" + path;
            this.Browser.Address = this.lastHtml;
            Logger.Log.Info("Browser.NavigateTo:" + this.lastHtml);
        }

        /// <summary>
        /// Puts the view into the error state: no data, IsError true, list cleared and browser
        /// hidden. IsLoading is cleared last.
        /// </summary>
        private void LoadingFailed()
        {
            this.ExistData = false;
            this.IsError = true;
            base.CurrentObjectList.Clear();
            this.Browser.Visibility = Visibility.Hidden;
            CommandManager.InvalidateRequerySuggested();
            this.IsLoading = false;
        }

        /// <summary>
        /// Runs on the dispatcher so the browser control is touched on the UI thread. If the page
        /// has no document yet, it subscribes again and reloads lastHtml. Every retry goes through
        /// the same handler, so this repeats until a document exists.
        /// </summary>
        private void ShowBrowser()
        {
            Logger.Log.Info("浏览器加载网页成功");
            Application.Current.Dispatcher.BeginInvoke(new Action(delegate
            {
                if (!this.Browser.GetBrowser().HasDocument)
                {
                    this.Browser.FrameLoadEnd -= new EventHandler<CefSharp.FrameLoadEndEventArgs>(this.Browser_FrameLoadEnd);
                    this.Browser.FrameLoadEnd += new EventHandler<CefSharp.FrameLoadEndEventArgs>(this.Browser_FrameLoadEnd);
                    this.Browser.Address = this.lastHtml;
                    Logger.Log.Info("浏览器再次加载网页");
                }
                else
                {
                    // Only a page with a document ends loading and shows the browser.
                    this.IsLoading = false;
                    this.Browser.Visibility = Visibility.Visible;
                }
            }), new object[0]);
        }
    }
}
