/*
 * Shows a teacher's courseware for the current class chapter, one page at a time, and downloads,
 * stores and opens the selected item. LoadResourceByPage fetches a page on a pool thread, either
 * from the courseware service when online or from the local offline records when not, and then
 * goes back to the UI thread to merge the page into a per-Id cache, set the paging buttons and
 * flag which items already have a local copy. DownLoadRes, the Yes and No commands and
 * UpdateDownLoadRes decide between downloading and opening the local copy. A finished download is
 * saved by SaveLocal and then opened by OpenResource. Opening either copies the file to the
 * desktop and opens it in the maximized main window, or publishes an InsertEduxEvent, depending on
 * the minimized state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using MireRa.CommonUtils.ManageMyCourseware;
using MireRa.CommonUtils.PopWindow;
using MireRa.Core;
using MireRa.Framework;
using AppContext = MireRa.Framework.AppContext;
using MireRa.Interface;
using MireRa.Model;
using MireRa.Model.Base;
using System.Threading;
using MireRa.Modules.Minimize;
using System.IO;
using MireRa.Model.Resource;
using MireRa.Transports;
using MireRa.Services;
using MireRa.Common;
using MireRa.ClassManager;
using Microsoft.Win32;

namespace MireRa.Modules.Resource
{
    public class MyCoursewareVM : ViewModelBase
    {
        /// <summary>
        /// Passed as the key argument to ZiplibHelper.UnZip whenever a courseware whose extension
        /// is not edux is unpacked before opening.
        /// </summary>
        internal const string EduxFileKey = "EDUX_FILE_KEY";

        private ICoursewareAgent coursewareAgent;

        /// <summary>
        /// Keyed by courseware Id, this holds the first model instance seen for each Id. Later page
        /// loads reuse that instance, so its download task and IsDownloading state carry over
        /// between pages. CancelAllDownload also walks this cache.
        /// </summary>
        private Dictionary<string, CoursewareModel> cacheResourceDic = new Dictionary<string, CoursewareModel>();

        public string CurrentSourceType = string.Empty;

        private string desktopPath = string.Empty;

        /// <summary>
        /// Online state seen at the previous load. When AppConfig.IsOnline differs from it, the
        /// next load resets the page index to 1 before querying.
        /// </summary>
        private bool lastNetState;

        private bool _isMinimized = false;
        /// <summary>
        /// Changing this raises change notifications for OpenFileCommand, YesCommand and NoCommand
        /// as well, so bindings fetch those commands again.
        /// </summary>
        public bool IsMinimized
        {
            get { return _isMinimized; }
            set
            {
                if (_isMinimized == value) return;
                _isMinimized = value;

                RaisePropertyChanged("OpenFileCommand");
                RaisePropertyChanged("YesCommand");
                RaisePropertyChanged("NoCommand");
                RaisePropertyChanged("IsMinimized");
            }
        }

        /// <summary>
        /// Each getter returns a new DelegateCommand. PageIndex raises change notifications for the
        /// three paging commands so bindings pick up fresh instances.
        /// </summary>
        public DelegateCommand RefreshCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Refresh always goes back to the first page. ReLoad keeps the current page
                    // instead.
                    this.PageIndex = 1;
                    LoadResourceByPage(this.PageIndex);
                });
            }
        }

        public DelegateCommand LeftCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Lower bound is page 1. A click on the first page does nothing and does not
                    // reload.
                    if (this.PageIndex > 1)
                    {
                        this.PageIndex--;
                        LoadResourceByPage(this.PageIndex);
                    }
                });
            }
        }

        public DelegateCommand RightCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Upper bound is PageCount. With PageCount 0 (no records) the condition is
                    // false even on page 1, so nothing is loaded.
                    if (this.PageIndex < this.PageCount)
                    {
                        this.PageIndex++;
                        LoadResourceByPage(this.PageIndex);
                    }
                });
            }
        }

        public DelegateCommand OpenFileCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    OpenFile();
                });
            }
        }

        private int _pageIndex = 1;
        /// <summary>
        /// The load methods set this from the worker thread as well as from the UI. The offline
        /// path reads the backing field directly.
        /// </summary>
        public int PageIndex
        {
            get { return _pageIndex; }
            set
            {
                if (_pageIndex == value) return;
                _pageIndex = value;
                RaisePropertyChanged("RefreshCommand");
                RaisePropertyChanged("LeftCommand");
                RaisePropertyChanged("RightCommand");
                this.RaisePropertyChanged("PageIndex");
            }
        }
        /// <summary>
        /// Nine items per page. This size is sent to the service and also used to slice the offline
        /// list locally.
        /// </summary>
        protected int _pageSize = 9;
        public int PageSize
        {
            get { return _pageSize; }
            set
            {
                if (_pageSize == value) return;
                _pageSize = value;
                RaisePropertyChanged("PageSize");
            }
        }

        int _pageCount = 0;
        public int PageCount
        {
            get { return _pageCount; }
            set
            {
                if (_pageCount == value) return;
                _pageCount = value;

                RaisePropertyChanged("RightCommand");

                this.RaisePropertyChanged("PageCount");
            }
        }

        Visibility btnPreVisible = Visibility.Collapsed;
        public Visibility BtnPreVisible
        {
            get { return btnPreVisible; }
            set
            {
                if (btnPreVisible == value) return;
                btnPreVisible = value;
                this.RaisePropertyChanged("BtnPreVisible");
            }
        }

        Visibility btnNextVisible = Visibility.Collapsed;
        public Visibility BtnNextVisible
        {
            get { return btnNextVisible; }
            set
            {
                if (btnNextVisible == value) return;
                btnNextVisible = value;
                this.RaisePropertyChanged("BtnNextVisible");
            }
        }

        bool existData = true;
        public bool ExistData
        {
            get { return existData; }
            set
            {
                if (existData == value) return;
                existData = value;
                this.RaisePropertyChanged("ExistData");
            }
        }

        bool hasConnectNet = true;
        public bool HasConnectNet
        {
            get { return hasConnectNet; }
            set
            {
                if (hasConnectNet == value) return;
                hasConnectNet = value;
                this.RaisePropertyChanged("HasConnectNet");
            }
        }

        bool indicaterIsBusy = false;
        public bool IndicaterIsBusy
        {
            get { return indicaterIsBusy; }
            set
            {
                if (indicaterIsBusy == value) return;
                indicaterIsBusy = value;
                this.RaisePropertyChanged("IndicaterIsBusy");
            }
        }

        ObservableCollection<CoursewareModel> sourceItems = new ObservableCollection<CoursewareModel>();
        /// <summary>
        /// LoadResourceByPage sets this to null at the start of a load. UpdateSourceItems then
        /// replaces it with a new collection, raising SourceItems each time.
        /// </summary>
        public ObservableCollection<CoursewareModel> SourceItems
        {
            get
            {
                return sourceItems;
            }
            set
            {
                if (this.sourceItems != value)
                {
                    this.sourceItems = value;
                }
                RaisePropertyChanged("SourceItems");
            }
        }

        public MyCoursewareVM()
        {
            // Records the starting online state so that the first load can detect a change.
            lastNetState = AppConfig.IsOnline;
            coursewareAgent = ServiceFactory.CoursewareService;
            this.PageIndex = 1;
            CurrentSourceType = string.Empty;
            desktopPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
        }

        /// <summary>
        /// With no connection, both buttons are hidden. Otherwise each follows the page position:
        /// for example, PageIndex 1 and PageCount 3 hide Previous and show Next, and PageIndex 3
        /// and PageCount 3 show only Previous.
        /// </summary>
        private void SetBtnVisible()
        {
            if (!HasConnectNet)
            {
                BtnPreVisible = Visibility.Collapsed;
                BtnNextVisible = Visibility.Collapsed;
            }
            else
            {
                if (this.PageIndex > 1)
                {
                    BtnPreVisible = Visibility.Visible;
                }
                else
                {
                    BtnPreVisible = Visibility.Collapsed;
                }

                if (this.PageIndex < this.PageCount)
                {
                    BtnNextVisible = Visibility.Visible;
                }
                else
                {
                    BtnNextVisible = Visibility.Collapsed;
                }
            }
        }
        #region 截屏影音课件  PPT课件

        public void LoadResourceByPage(int pageIndex)
        {
            // Runs on the calling (UI) thread before the work is queued. It clears the list, hides
            // the update prompt and the paging buttons, and starts the busy indicator with the
            // connection and data flags reset to true.
            this.SourceItems = null;
            this.ShowUpdateCtr = false;
            BtnPreVisible = Visibility.Collapsed;
            BtnNextVisible = Visibility.Collapsed;
            this.IndicaterIsBusy = true;
            this.HasConnectNet = true;
            this.ExistData = true;

            System.Threading.ThreadPool.QueueUserWorkItem(param =>
            {
                List<CoursewareModel> sourceItems = new List<CoursewareModel>();
                try
                {
                    List<CoursewareModel> models = null;
                    ClassModel cm = GetCurrentClass();
                    TeacherLoginInfo teacher = null;
                    if (cm != null)
                    {
                        teacher = cm.TeacherLoginInfo;
                    }
                    // Querying needs a teacher with a TeacherId and a class with a ChapterId. If
                    // either is missing, the list stays empty and only the finally block runs.
                    if (teacher != null && !string.IsNullOrEmpty(teacher.TeacherId) && !string.IsNullOrEmpty(GetCurrentClass().ChapterId))
                    {
                        PageInfoAgent pageInfoAgent = null;
                        var coursewareQuery = CoursewareQuery.CreateMyCoursewareQuery(teacher.TeacherId, teacher.SessionId, teacher.PlatformCode, teacher.LoginPlantFormCode,
                            GetCurrentClass().ChapterId, "0", null, null, null, null, pageIndex, _pageSize);
                        try
                        {
                            // The reset writes the field without notification, so the offline
                            // slice below starts at page 1. The online query was already built
                            // with the pageIndex argument.
                            if (lastNetState != AppConfig.IsOnline)
                            {
                                this._pageIndex = 1;
                            }
                            lastNetState = AppConfig.IsOnline;
                            if (AppConfig.IsOnline)
                            {
                                // Online, the service does the paging and returns the page info
                                // that is used below for PageCount and PageIndex.
                                models = ServiceFactory.CoursewareService.GetCoursewares(coursewareQuery, out pageInfoAgent).ToList();
                            }
                            else
                            {
                                //离线方式从本地读取课件列表
                                List<MyCoursewareEx> offline = MyCoursewareManager.GetOfflineCourseware(teacher.TeacherId, GetCurrentClass().ChapterId, teacher.LoginPlantFormCode);
                                pageInfoAgent = new PageInfoAgent();
                                pageInfoAgent.CurrPage = this._pageIndex;
                                pageInfoAgent.PageSize = this.PageSize;
                                pageInfoAgent.RecordCount = offline.Count;
                                // Ceiling division of record count by page size: 19 records at
                                // size 9 give 19/9 + 1 = 3 pages, 18 give 2, and 0 give 0.
                                pageInfoAgent.TotalPage = (pageInfoAgent.RecordCount % this.PageSize == 0 ? (pageInfoAgent.RecordCount / this.PageSize) : (pageInfoAgent.RecordCount / this.PageSize + 1));
                                if (models != null)
                                {
                                    models.Clear();
                                }
                                else
                                {
                                    models = new List<CoursewareModel>();
                                }
                                CoursewareModel model;
                                foreach (MyCoursewareEx ex in offline)
                                {
                                    model = new CoursewareModel
                                    {
                                        ChapterId = ex.ChapterId,
                                        UserId = ex.UserId,
                                        PlatFormCode = ex.LoginPlantFormCode,
                                        MD5 = ex.MD5,
                                        TextbookId = ex.TextbookId,
                                        Id = ex.Id,
                                        Extension = ex.FileType,
                                        Title = ex.Title
                                    };
                                    models.Add(model);
                                }
                                // Pages the offline list locally by the field index: page 2 at
                                // size 9 skips 9 records and takes the next 9.
                                models = models.Skip((this._pageIndex - 1) * this.PageSize).Take(this.PageSize).ToList();
                                // An empty offline page clears ExistData on the UI thread. Because
                                // of that, the result block below is skipped and no paging values
                                // are taken.
                                if (models.Count <= 0)
                                {
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        this.ExistData = false;
                                    }));
                                }
                            }
                        }
                        catch (NetException)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                this.HasConnectNet = false;
                                this.ExistData = false;
                            }));
                        }
                        catch (NetResultException)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                this.HasConnectNet = false;
                                this.ExistData = false;
                            }));
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex);
                        }

                        // Results are adopted only when page info exists, the connection and data
                        // flags are still set, and models were produced.
                        if (pageInfoAgent != null && this.HasConnectNet && this.ExistData && models != null)
                        {
                            // Same ceiling division as the offline page count. The current page
                            // comes from the page info, which offline carries the field index.
                            this.PageCount = (pageInfoAgent.RecordCount % this.PageSize == 0 ? (pageInfoAgent.RecordCount / this.PageSize) : (pageInfoAgent.RecordCount / this.PageSize + 1));
                            this.PageIndex = pageInfoAgent.CurrPage;
                            sourceItems = new List<CoursewareModel>(models);
                            if (sourceItems.Count <= 0)
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    this.ExistData = false;
                                }));
                            }
                        }
                    }
                }
                finally
                {
                    // Always runs, even after an exception, and does the rest synchronously on the
                    // UI thread.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        this.IndicaterIsBusy = false;

                        // UpdateSourceItems swaps cached instances into this same list in place,
                        // so the flagging loop below updates the very objects that are displayed.
                        UpdateSourceItems(sourceItems);

                        SetBtnVisible();

                        //标志是否已经下载过这个课件
                        if (sourceItems != null && GetCurrentClass() != null && GetCurrentClass().TeacherLoginInfo != null
                            && !string.IsNullOrEmpty(GetCurrentClass().TeacherLoginInfo.TeacherId))
                        {
                            foreach (var model in sourceItems)
                            {
                                // No local record means not stored and ResIsNew true. A record
                                // with the same MD5 means stored and current. A different MD5
                                // means stored but outdated, which makes DownLoadRes ask the user
                                // before opening.
                                MyCoursewareEx ex = MyCoursewareManager.GetFullRes(model.Id, GetCurrentClass().TeacherLoginInfo.TeacherId);
                                if (ex == null)
                                {
                                    model.ResIsExist = false;
                                    model.ResIsNew = true;
                                }
                                else
                                {
                                    model.ResIsExist = true;
                                    if (ex.MD5.Equals(model.MD5))
                                    {
                                        model.ResIsNew = true;
                                    }
                                    else
                                    {
                                        model.ResIsNew = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            this.HasConnectNet = false;
                            this.ExistData = false;
                        }
                    }));
                }
            });

        }

        /// <summary>
        /// 更新资源列表。如果已经存在某个资源的平台请求结果，则更新标题、MD5、扩展名、资源文件ID，结果屏幕集合或者视频地址不做更新
        /// </summary>
        /// <param name="sourceItems"></param>
        private void UpdateSourceItems(List<CoursewareModel> sourceItems)
        {
            // Any exception is logged and leaves SourceItems as it was, which is null after
            // LoadResourceByPage cleared it.
            try
            {
                CoursewareModel cwItem;
                for (int i = 0; i < sourceItems.Count; i++)
                {
                    cwItem = sourceItems[i];
                    // Items with a null model or an empty Id are left in the list as they are and
                    // are not cached.
                    if (cwItem != null && !string.IsNullOrEmpty(cwItem.Id))
                    {
                        // For an Id already cached, only MD5, Title, Extension and ResId are
                        // copied onto the cached instance, and that instance replaces the fresh
                        // one at index i. For a new Id, the fresh model itself becomes the cached
                        // instance.
                        if (cacheResourceDic.TryGetValue(cwItem.Id, out CoursewareModel value))
                        {
                            value.MD5 = cwItem.MD5;
                            value.Title = cwItem.Title;
                            value.Extension = cwItem.Extension;
                            value.ResId = cwItem.ResId;
                            sourceItems[i] = value;
                        }
                        else
                        {
                            cacheResourceDic[cwItem.Id] = cwItem;
                        }
                    }
                }

                SourceItems = new ObservableCollection<CoursewareModel>(sourceItems);
            }
            catch (Exception ex)
            {
                MireRa.CommonUtils.Logger.Log.Error(ex);
            }
        }

        /// <summary>
        /// 取消下载所有，在退出当前班级时使用
        /// </summary>
        public void CancelAllDownload()
        {
            // Works over a copy of the cached values. Only tasks still in the Working state are
            // canceled.
            var list = cacheResourceDic.Values.ToList();
            foreach (var item in list)
            {
                if (item.NetTask != null && item.NetTask.State == TaskState.Working)
                {
                    item.NetTask.Cancel();
                }
            }
        }

        /// <summary>
        /// 取消某一个课件的下载任务
        /// </summary>
        /// <param name="courseware"></param>
        public void CancelDownLoad(CoursewareModel courseware)
        {
            // Any exception from Cancel is swallowed.
            try
            {
                if (courseware != null && courseware.NetTask != null)
                {
                    courseware.NetTask.Cancel();
                }
            }
            catch
            {

            }
        }
        #endregion

        #region 文件选取

        public void OpenFile()
        {
            // Records the open-file behaviour statistic before showing the dialog.
            App.Statistics.Behavior(ICModuleEnum.详细页面_打开文件);
            //创建打开文件对话框
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "打开文件";
            openFileDialog.Filter = "课件|*.edux;*.ppt;*.pptx";
            openFileDialog.DefaultExt = ".edux";
            //获取用户选择的文件
            var result = openFileDialog.ShowDialog();
            // ShowDialog returns a nullable bool, and only true means a file was chosen.
            if (result != null && result == true)
            {
                if (!IsMinimized)
                {
                    string filename = openFileDialog.FileName;
                    Core.Edu.Instance.OpenEdu(filename);
                }
                else
                {
                    // When minimized, the main window is maximized before opening. Any failure
                    // shows an import-failed popup, queued on the dispatcher.
                    try
                    {
                        MinWindow.Default.Maximize.Execute("");
                        Core.Edu.Instance.OpenEdu(openFileDialog.FileName);
                    }
                    catch
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            var win = new ConfirmPopWindow(ConfirmMessageType.OK, "导入课件失败！", "关  闭");
                            win.ShowDialog();
                        }));

                    }
                }
            }

        }


        /// <summary>
        /// 重新加载数据
        /// </summary>
        public void ReLoad()
        {
            // Reloads the current page without resetting it to 1.
            LoadResourceByPage(this.PageIndex);
        }

        /// <summary>
        /// 判断程序是否是由Pad平台使用
        /// </summary>
        /// <returns></returns>
        protected virtual bool IsUseByPad()
        {
            // Protected virtual so that a derived class can override it. When it returns true,
            // SaveLocal stores nothing.
            return false;
        }
        #endregion

        public DelegateCommand YesCommand
        {
            get
            {
                // Yes hides the prompt and forces a fresh download of the stored model, because it
                // passes isConfirmUpdate as true.
                return new DelegateCommand(() =>
                {
                    ShowUpdateCtr = false;
                    if (currentUpdateModel != null)
                    {
                        UpdateDownLoadRes(currentUpdateModel, IsMinimized, true);
                    }
                });
            }
        }

        public DelegateCommand NoCommand
        {
            get
            {
                // No hides the prompt and passes false, which opens the existing local copy when
                // one is found.
                return new DelegateCommand(() =>
                {
                    ShowUpdateCtr = false;
                    if (currentUpdateModel != null)
                    {
                        UpdateDownLoadRes(currentUpdateModel, IsMinimized, false);
                    }
                });
            }
        }

        bool showUpdateCtr = false;
        public bool ShowUpdateCtr
        {
            get { return showUpdateCtr; }
            set
            {
                if (showUpdateCtr == value) return;
                showUpdateCtr = value;
                this.RaisePropertyChanged("ShowUpdateCtr");
            }
        }

        /// <summary>
        /// The model waiting on the update prompt. The Yes and No commands act on it.
        /// </summary>
        private CoursewareModel currentUpdateModel = null;
        public void DownLoadRes(CoursewareModel model, bool isMinimized)
        {
            // ResIsNew true, meaning there is no local copy or the local MD5 matches, goes
            // straight to download-or-open. Otherwise the model is kept and the Yes/No prompt is
            // shown.
            if (model.ResIsNew)
            {
                UpdateDownLoadRes(model, isMinimized, false);
            }
            else
            {
                ShowUpdateCtr = true;
                currentUpdateModel = model;
            }
        }

        /// <summary>
        /// 下载或打开我的课件
        /// </summary>
        /// <param name="resource"></param>
        /// <param name="isMinimized"></param>
        /// <param name="isConfirmUpdate">用户是否确认更新资源</param>
        public void UpdateDownLoadRes(CoursewareModel resource, bool isMinimized, bool isConfirmUpdate)
        {
            string teacherId = string.Empty;
            // Without a teacher id on the current class, the method returns and neither downloads
            // nor opens anything.
            if (ClassModel.CurrentClass != null && ClassModel.CurrentClass.TeacherLoginInfo != null && !string.IsNullOrEmpty(ClassModel.CurrentClass.TeacherLoginInfo.TeacherId))
            {
                teacherId = ClassModel.CurrentClass.TeacherLoginInfo.TeacherId;
            }
            else
            {
                return;
            }
            string localFilePath = MyCoursewareManager.CheckRes(resource.Id, teacherId);
            // CheckRes returns "0" when no usable local copy exists, and in that case a download
            // always starts.
            if (localFilePath.Equals("0"))//待更新资源
            {
                StartDownLoad(resource);
            }
            else
            {
                if (isConfirmUpdate)//用户视为资源已更新，需要重新下载
                {
                    //直接强制开始下载
                    StartDownLoad(resource);
                }
                else//使用本地资源，快速打开。
                {
                    // Releases any element's mouse capture before opening the local file.
                    Mouse.Capture(null);
                    StartLocal(resource, localFilePath, isMinimized);
                }
            }
        }

        /// <summary>
        /// 开始下载我的课件
        /// </summary>
        /// <param name="resource"></param>
        public void StartDownLoad(CoursewareModel resource)
        {
            string saveFilePath = string.Empty;
            // ppt and pptx are stored under the name without its extension plus ".edux", in a
            // folder named by the courseware Id. Other types keep their FileName in that folder.
            if (resource.Extension.TrimStart('.').ToLower() == "ppt" || resource.Extension.TrimStart('.').ToLower() == "pptx")
            {
                saveFilePath = System.IO.Path.Combine(GlobalConstant.MyCouserwarePath, resource.Id, System.IO.Path.GetFileNameWithoutExtension(resource.FileName) + ".edux");
            }
            else
            {
                saveFilePath = System.IO.Path.Combine(GlobalConstant.MyCouserwarePath, resource.Id, resource.FileName);
            }

            var downloadInfo = new DownloadInfo();
            // Each download gets a new Guid as an argument. The model is attached as Tag, and the
            // event handlers read it back from there.
            downloadInfo.Create(AppConfig.GetDownLoadCoursewareUrl(resource.ResId), resource.Title, saveFilePath, null, Guid.NewGuid().ToString(), null);
            downloadInfo.Tag = resource;
            //创建下载任务
            var task = Core.Transports.TransportService.AddToDownload(downloadInfo, null);
            // The three handlers stay attached until task_Canceled or NetTask_Completed removes
            // them through ClearTaskEvent.
            resource.IsDownloading = true;
            resource.NetTask = task;
            resource.NetTask.StateChanged += new Action<INetTask, TaskState>(NetTask_StateChanged);
            resource.NetTask.Canceled += new Action<INetTask>(task_Canceled);
            resource.NetTask.Completed += new Action<INetTask>(NetTask_Completed);
        }

        /// <summary>
        /// 移除任务的相关事件
        /// </summary>
        /// <param name="resource"></param>
        private void ClearTaskEvent(CoursewareModel resource)
        {
            if (resource.NetTask != null)
            {
                // A newly created delegate for the same instance method compares equal to the one
                // added, so these removals detach the handlers attached in StartDownLoad.
                resource.NetTask.StateChanged -= new Action<INetTask, TaskState>(NetTask_StateChanged);
                resource.NetTask.Canceled -= new Action<INetTask>(task_Canceled);
                resource.NetTask.Completed -= new Action<INetTask>(NetTask_Completed);
                resource.NetTask = null;
            }
        }
        private void NetTask_StateChanged(INetTask arg1, TaskState arg2)
        {
            CoursewareModel mdl = arg1.Tag as CoursewareModel;
            // IsDownloading is true only while the task is in the Working state.
            if (arg2 == TaskState.Working)
            {
                mdl.IsDownloading = true;
            }
            else
            {
                mdl.IsDownloading = false;
            }
        }

        private void NetTask_Completed(INetTask obj)
        {
            CoursewareModel mdl = obj.Tag as CoursewareModel;
            // Ended marks the copy as stored, saves it through SaveLocal and then opens the
            // downloaded file. Error shows a download-failed popup. Both paths then clear
            // IsDownloading and detach the task.
            if (obj.State == TaskState.Ended)
            {
                mdl.ResIsExist = true;
                SaveLocal(mdl, (obj.TaskInfo as DownloadInfo).SaveFilePath);

                OpenResource(mdl, (obj.TaskInfo as DownloadInfo).SaveFilePath, this.IsMinimized);
            }
            else if (obj.State == TaskState.Error)
            {
                var win = new ConfirmPopWindow(ConfirmMessageType.OK, "下载课件失败！", "关  闭");
                win.ShowDialog();
            }
            mdl.IsDownloading = false;
            ClearTaskEvent(mdl);
        }

        private void task_Canceled(INetTask obj)
        {
            // Cancellation only detaches the handlers and clears NetTask.
            CoursewareModel mdl = obj.Tag as CoursewareModel;
            ClearTaskEvent(mdl);
        }

        /// <summary>
        /// 强制使用本地资源开始课件数据，绕过验证，快速应用。
        /// </summary>
        /// <param name="resource"></param>
        /// <param name="localFilePath"></param>
        public void StartLocal(CoursewareModel resource, string localFilePath, bool isMinimized)
        {
            // When minimized, the stored file is opened where it is, because OpenResource copies
            // it to the desktop anyway.
            if (isMinimized)//演示主界面不需要从文件夹复制出来，直接打开即可 
            {
                OpenResource(resource, localFilePath, isMinimized);
            }
            else
            {
                //将资源从根夹复制出来
                string dirPath = System.IO.Path.Combine(GlobalConstant.MyCouserwarePath, resource.Id);
                if (!System.IO.Directory.Exists(dirPath))
                {
                    System.IO.Directory.CreateDirectory(dirPath);
                }

                string newPath = System.IO.Path.Combine(dirPath, resource.FileName);
                try
                {
                    if (System.IO.File.Exists(localFilePath))
                    {
                        // Overwrites the copy in the courseware folder. If copying throws, the
                        // original stored path is used instead and a warning is logged.
                        System.IO.File.Copy(localFilePath, newPath, true);
                    }
                }
                catch (Exception ex)
                {
                    newPath = localFilePath;
                    MireRa.CommonUtils.Logger.Log.Warning("文件" + localFilePath + ex);
                }

                OpenResource(resource, newPath, isMinimized);
            }   
        }

        /// <summary>
        /// 打开资源文件
        /// </summary>
        /// <param name="resource"></param>
        /// <param name="sourcePath">资源文件路径</param>
        /// <param name="isMinimized"></param>
        public void OpenResource(CoursewareModel resource, string sourcePath, bool isMinimized)
        {
            string finalOpenPath = string.Empty;
            if (isMinimized)
            {
                try
                {
                    // The desktop target keeps the courseware FileName.
                    // GlobalMethod.GetNewPathForDupes supplies the path actually used.
                    string ResourceItemPath = GlobalMethod.GetNewPathForDupes(desktopPath + "\\" + resource.FileName);//文件名不变

                    if (File.Exists(sourcePath))
                    {
                        // Files that are not edux are unpacked with EduxFileKey next to the
                        // source, and the first file found under that folder matching "*ppt"
                        // becomes the file to open.
                        if (!string.IsNullOrEmpty(resource.Extension) && resource.Extension.TrimStart('.').ToLower() != "edux")
                        {
                            ////ppt需要解压后打开
                            MireRa.CommonUtils.ZiplibHelper.UnZip(sourcePath, System.IO.Path.GetDirectoryName(sourcePath), EduxFileKey);
                            string[] pptPaths = Directory.GetFiles(System.IO.Path.GetDirectoryName(sourcePath), "*ppt", SearchOption.AllDirectories);
                            if (pptPaths.Length > 0)
                            {
                                finalOpenPath = pptPaths[0];
                            }
                        }
                        else
                        {
                            finalOpenPath = sourcePath;
                        }

                    }

                    // Any exception in this block, including a failed copy, is caught below and
                    // shows an open-failed popup.
                    File.Copy(finalOpenPath, ResourceItemPath, true);
                    // Maximizing and opening are queued on the UI dispatcher after the copy to the
                    // desktop.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        MinWindow.Default.Maximize.Execute("");
                        Core.Edu.Instance.OpenEdu(ResourceItemPath);
                    }));
                }
                catch
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var win = new ConfirmPopWindow(ConfirmMessageType.OK, "打开课件失败！", "关  闭");
                        win.ShowDialog();
                    }));
                }
            }
            else
            {
                finalOpenPath = sourcePath;
                // Same unpacking rule as the minimized branch, but it runs outside any try block,
                // and the file is then inserted through an event rather than opened directly.
                if (!string.IsNullOrEmpty(resource.Extension) && resource.Extension.TrimStart('.').ToLower() != "edux")
                {
                    ////ppt需要解压后打开
                    ZiplibHelper.UnZip(finalOpenPath, System.IO.Path.GetDirectoryName(finalOpenPath), EduxFileKey);
                    string[] pptPaths = Directory.GetFiles(System.IO.Path.GetDirectoryName(finalOpenPath), "*ppt", SearchOption.AllDirectories);
                    if (pptPaths.Length > 0)
                    {
                        finalOpenPath = pptPaths[0];
                    }
                }

                // Inserts the file at the model's drop point, with an empty board id.
                BoardAddItemArgs args = new BoardAddItemArgs();
                args.FileName = finalOpenPath;
                args.Ext = resource.Extension;
                args.DropPoint = resource.DropPoint;
                args.BoardId = string.Empty;
                (AppContext.EventFacade).GetEvent<InsertEduxEvent>().Publish(args);
            }
        }

        /// <summary>
        /// 保存我的课件到本地
        /// </summary>
        /// <param name="resource">课件模型</param>
        /// <param name="sourcePath">课件下载成功后的临时路径</param>
        public void SaveLocal(CoursewareModel resource, string sourcePath)
        {
            try
            {
                // Nothing is saved when there is no current class or teacher login.
                if (GetCurrentClass() == null || GetCurrentClass().TeacherLoginInfo == null)
                {
                    return;
                }
                MyCoursewareEx ex = new MyCoursewareEx
                {
                    UserId = GetCurrentClass().TeacherLoginInfo.TeacherId,
                    UserName = GetCurrentClass().TeacherLoginInfo.TeacherLoginName,
                    LoginPlantFormCode = GetCurrentClass().TeacherLoginInfo.LoginPlantFormCode,
                    Id = resource.Id,
                    ChapterId = GetCurrentClass().ChapterId,
                    FileType = resource.Extension,
                    MD5 = resource.MD5,
                    TextbookId = GetCurrentClass().BookId,
                    Title = resource.Title
                };

                // "0" means there is no local copy yet. In that case SaveRes records the
                // courseware and returns its storage path, and the folder is created if needed.
                string localFilePath = MyCoursewareManager.CheckRes(resource.Id, ClassModel.CurrentClass.TeacherLoginInfo.TeacherId);
                string res = string.Empty;
                string fileName = string.Empty;
                //如果本地没有找到此课件
                if (localFilePath.Equals("0"))
                {
                    // Returns before anything is recorded or copied when IsUseByPad returns true.
                    if (IsUseByPad())//当课件用于平板时不保存到本地         
                    {
                        return;
                    }
                    //返回案例资源存放的位置
                    res = MyCoursewareManager.SaveRes(ex, false);
                    string dir = Path.GetDirectoryName(res);
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                }
                else //本地已经保存了此课件
                {
                    // An existing copy keeps its path. Its record is updated with the new MD5 and
                    // title, and ResIsNew is set so that the item no longer counts as outdated.
                    res = localFilePath;
                    resource.ResIsNew = true;
                    ex.ResFullPath = res;
                    MyCoursewareManager.UpdateRes(ex);
                }
                //要复制的目标文件
                if (File.Exists(sourcePath))
                {
                    File.Copy(sourcePath, res, true);
                }
            }
            catch (Exception ex)
            {
                Log.Error("SaveLocal" + ex);
            }

        }


        #region private methods


        /// <summary>
        /// 获取当前session下的classModel
        /// </summary>
        /// <returns></returns>
        protected virtual ClassModel GetCurrentClass()
        {
            // Protected virtual so that a derived class can supply a different class. By default
            // it returns the static ClassModel.CurrentClass.
            return ClassModel.CurrentClass;
        }
        #endregion
    }
}
