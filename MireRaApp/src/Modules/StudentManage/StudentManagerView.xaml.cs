/*
 * A WPF window for managing a teacher's classes and students, backed by the shared singleton
 * StudentMangerViewModel. Construction subscribes the window to the view model's dialog-request
 * and load-progress events, and the parameterized constructor initializes the singleton with the
 * user, class list and query URL. On Loaded, a background task runs with a delay and then a
 * continuation sets the DataContext, decides when to hide the busy overlay and starts the class
 * load. Closing holds the window open while changed data is saved, then calls Close again; the
 * forceClose flag lets it close without saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using MireRa.ClassManager.ViewModel;
using MireRa.CommonUtils;
using MireRa.Core;
using MireRa.Controls;
using MireRa.CommonUtils.PopWindow;
using BelraTro.MireRa.Communication.Toolkit;
using MireRa.ClassManager.Locators;
using MireRa.ClassManager.Model;
using MireRa.Models;
using MireRa.Interface;
using MireRa.Services;
using MireRa.CommonUtils.Logger;
using MireRa.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using MireRa.Core.Pipe;
using MireRa.Core.Config;

namespace MireRa.Modules.StudentManage
{
	/// <summary>
	/// StudentManagerView.xaml 的交互逻辑
	/// </summary>
	public partial class StudentManagerView : TWindow
	{
		/// <summary>
		/// Set true only when the user declines a retry after a failed load or save, so that
		/// Closing lets the window go without saving.
		/// </summary>
		bool forceClose = false;//强制关闭
        /// <summary>
        /// Written inside Dispatcher.Invoke and read by the thread-pool polling loop in the Loaded
        /// handler, so it is volatile to make the write visible across threads.
        /// </summary>
        volatile bool isFinished = false;  
        
        /// <summary>
        /// 当鼠标左键按下时,将其赋值给object类型变量
        /// </summary>
		object ob;
		
        /// <summary>
        /// Subscriptions are made on the shared singleton and stay attached until Unloaded removes
        /// them. Removing this instance's handlers before adding them means each one is attached at
        /// most once.
        /// </summary>
        public StudentManagerView()
        {
            this.InitializeComponent();
            this.Unloaded += new RoutedEventHandler(StudentManageView_Unloaded);
            this.Closing += new System.ComponentModel.CancelEventHandler(StudentManagerView_Closing);
            this.Loaded += new RoutedEventHandler(StudentManagerView_Loaded);
            this.UnBindNavigate();
            this.BindNavigate();
        }

        /// <summary>
        /// Shows the busy overlay before any work starts. DoEvents lets the overlay render before
        /// the background task is queued.
        /// </summary>
        void StudentManagerView_Loaded(object sender, RoutedEventArgs e)
        {
            this.popname.Text = "正在加载...";
            LoadBusy.IsOpen =  indicater.IsBusyIndicatorShowing = true;  

            CommonUtils.WpfApplication.DoEvents();

            // The view-model singleton is passed as the task state and the task runs on the
            // default (thread-pool) scheduler, so the refresh work stays off the window's thread.
            Task.Factory.StartNew(   //异步获取班级信息,初始化学生管理窗口
                (studentManger) => {
                    // The cache refresh and LoadForTS run only when the "StartedByTS" application
                    // property has been set.
                    if (App.Current.Properties["StartedByTS"] != null)
                    {
                        (studentManger as StudentMangerViewModel).RefreshCache();
                        (studentManger as StudentMangerViewModel).LoadForTS();                    
                    }
                    // The condition never becomes true, so this simply waits about 1024 ms before
                    // the continuation runs.
                    SpinWait.SpinUntil(() => { return false; }, 1024);
                }, StudentMangerViewModel.Instance, TaskScheduler.Default). //学生管理窗口ViewModel_为单例,方便在同一地方对程序进行初始化
                ContinueWith(   //数据在加载过程中,隐藏遮罩，先显示出来
                    (task) => { 
                        
                        // The continuation runs on App.Default.Scheduler, where it touches the
                        // window's controls and DataContext. When IsLoaded is false, the overlay
                        // is left for InitData to manage.
                        if (StudentMangerViewModel.Instance.IsLoaded)
                        {
                            // When the teacher has classes, the overlay is hidden only after the
                            // class list box shows an item. When there are none, it is hidden
                            // immediately.
                            if (StudentMangerViewModel.Instance.Teacher.Classs != null &&
                                StudentMangerViewModel.Instance.Teacher.Classs.Count > 0)  //当前登录用户是否有班级信息
                            {
                                // Wakes about every 1024 ms and checks listboxClass on the
                                // dispatcher. The first time it has items, the loop sets
                                // isFinished and hides the overlay. It exits only after that
                                // happens.
                                ThreadPool.QueueUserWorkItem((state) => {

                                    //如果剩余的集合数据比较多 就会反复进入Invoke 导致卡顿的现象
                                    while (true)  
                                    {
                                        //反复试探着加载，而不是加载完再关闭加载遮罩
                                        SpinWait.SpinUntil(() => { return false; }, 1024);
                                        if (isFinished) break;

                                        App.Current.Dispatcher.Invoke((Action)(() =>
                                        {
                                            if(this.listboxClass.HasItems)
                                            {
                                                isFinished = true;
                                                LoadBusy.IsOpen = indicater.IsBusyIndicatorShowing = false;
                                                CommonUtils.WpfApplication.DoEvents();
                                            }
                                        }));
                                    }

                                    }); 
                            }
                            else 
                            {
                                LoadBusy.IsOpen = indicater.IsBusyIndicatorShowing = false;
                                CommonUtils.WpfApplication.DoEvents(); 
                            }
                        }
                        // DataSource reads DataContext, so the DataContext must be set before
                        // InitData. Until this line runs, DataSource is null.
                        this.DataContext = StudentMangerViewModel.Instance;
                        this.InitData();

                    }, App.Default.Scheduler); 
        }
        /// <summary>
        /// Runs the parameterless constructor first, so the event handlers are bound before the
        /// singleton is initialized.
        /// </summary>
        public StudentManagerView(IUser user,bool isOnlineMode):this() 
        {
            string classQueryStudentUrl;

            try
            {
                // The URL is the platform base URL with the class-student query path appended. If
                // building it throws, an empty string is passed on and the error is logged.
                classQueryStudentUrl = App.User.PlatformData.PlantFormUrl + AppConfig.queryClassStudentReq;
            }
            catch (Exception ex)
            {
                classQueryStudentUrl = "";
                Log.Error(ex);
            }
            //班级列表
            List<Class> lstClass=null;
            try
            {
                // Uses UserManager's cached ClassList when it is non-null, otherwise fetches all
                // classes. On an exception, null is passed to Initialize.
                lstClass = (UserManager.Instance.ClassList == null
                                        ? UserManager.Instance.GetAllClass()
                                        : UserManager.Instance.ClassList);
            }
            catch (Exception ex)
            {
                lstClass = null;
                Log.Error(ex);
            }
            //ViewModel init
            StudentMangerViewModel.Instance.Initialize(user, lstClass, classQueryStudentUrl, isOnlineMode);
        }

        /// <summary>
        /// Does nothing when there is no DataSource or it is already loaded. This also ends the
        /// retry recursion once a load has succeeded.
        /// </summary>
        private void InitData()
        {
            if (DataSource != null && !DataSource.IsLoaded)
            {
                this.popname.Text = "加载班级信息，请稍候..";
                LoadBusy.IsOpen = indicater.IsBusyIndicatorShowing = true;
                WpfApplication.DoEvents(); 
                // The continuation has no scheduler argument, so the result is handled off the
                // window's thread and the UI work is marshalled through Dispatcher.Invoke.
                DataSource.LoadAsync().ContinueWith(
                    (task) =>
                    {
                        bool result = false;
                        try
                        {
                            // Result rethrows a faulted load as an exception, and that case is
                            // treated the same as a false result.
                            result = task.Result;
                        }
                        catch (Exception ex)
                        {
                            Log.Error("获取班级失败！", ex);
                            result = false;
                        }
                        this.Dispatcher.Invoke((Action)(() =>
                            {
                                LoadBusy.IsOpen = indicater.IsBusyIndicatorShowing = false;
                                CommonUtils.WpfApplication.DoEvents();
                                if (result)
                                {
                                    this.forceClose = false;
                                }
                                else
                                {
                                    // Choosing retry calls InitData again, which starts a new
                                    // LoadAsync. Any other answer, including a null dialog result,
                                    // force-closes the window.
                                    bool? comfireDialogResult = new ConfirmPopWindow(ConfirmMessageType.StateA, "获取班级信息失败，是否重试？", "关  闭").ShowDialog();
                                    if ((comfireDialogResult.HasValue) && (comfireDialogResult.Value))
                                    {
                                        this.InitData();
                                    }
                                    else
                                    {
                                        this.forceClose = true;
                                        this.Close();
                                    }
                                }
                            }));
                    });
            }
        }

        /// <summary>
        /// Handles three cases. forceClose closes without saving. Unsaved changes cancel this close
        /// and start a save. Otherwise the close proceeds. In every case the cache save on the last
        /// lines still runs.
        /// </summary>
        void StudentManagerView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (forceClose)
            {
                e.Cancel = false;
            }
            else if (DataSource != null && DataSource.HasChanged)
            {
                //fix bug 3667 学生管理界面关闭时，遮罩层文案显示问题
                e.Cancel = true; 
                // In online mode the overlay tells the user a sync is running. Offline, an
                // auto-hiding message says the changes will not be synced, and SaveAsync is still
                // called.
                if (StudentMangerViewModel.Instance.IsOnlineMode)
                {
                    this.popname.Text = "班级信息已修改，同步中！";
                    LoadBusy.IsOpen = indicater.IsBusyIndicatorShowing = true;
                    CommonUtils.WpfApplication.DoEvents();
                }
                else
                {
                    new MessageWindowAutoHide("当前状态为离线模式，修改的数据不会同步。", EMessageType.Message).ShowDialog();
                }

                // This runs after e.Cancel was set, so the window stays open during the save. The
                // continuation closes it again, which re-enters this handler.
                DataSource.SaveAsync().ContinueWith(
                    (parent) =>
                    {
                        LoadBusy.IsOpen = indicater.IsBusyIndicatorShowing = false;
                        CommonUtils.WpfApplication.DoEvents();

                        if (parent.Result)
                        {
                            // The pipe notification is started on the thread pool and not awaited
                            // before the window closes.
                            Task.Factory.StartNew(NotifyRefreshClassList, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
                            this.Close();
                        }
                        else
                        {
                            // Retry calls Close, which re-enters this handler and saves again if
                            // HasChanged is still true. Declining sets forceClose so the next pass
                            // skips saving.
                            bool? comfireDialogResult = new ConfirmPopWindow(ConfirmMessageType.StateA, "同步班级信息失败，是否重试？", "关  闭").ShowDialog();

                            if ((comfireDialogResult.HasValue) && (comfireDialogResult.Value))
                            {
                                this.Close();
                            }
                            else
                            {
                                this.forceClose = true;
                                this.Close();
                            }
                        }
                    }, App.Default.Scheduler);
            } 

            if (DataSource != null)
            {
                // Called on every pass through Closing, including cancelled and forced ones. The
                // returned task is not awaited.
                DataSource.SaveCacheAsync();
            }
        }

        private void NotifyRefreshClassList()
        {
            // Opens a client for the named pipe PipeNames.TeacherAssistantPipeName. When
            // CanConnect is false, nothing is sent.
            PipeClientService pipeClientService = new PipeClientService(PipeNames.TeacherAssistantPipeName);

            if (pipeClientService.CanConnect)
            {
                pipeClientService.PushMessage("TeacherAssistant_Func_RefreshClassList", "", null);
            }
        }

        /// <summary>
        /// Removes the handlers from the singleton, which outlives this window, so it stops
        /// receiving the view model's requests.
        /// </summary>
        void StudentManageView_Unloaded(object sender, RoutedEventArgs e)
        {
            this.UnBindNavigate();
        }

        #region Binding navigate event
        /// <summary>
        /// Dialog-request events are answered through e.Completed. BeginLoadClass and EndLoadClass
        /// drive the busy overlay during student loading.
        /// </summary>
        private void BindNavigate()
        {
            StudentMangerViewModel.Instance.CreateNewStudentsNotice += Instance_CreateNewStudentsNotice;
            StudentMangerViewModel.Instance.ModifyClassNotice += Instance_ModifyClassNotice;
            StudentMangerViewModel.Instance.ModifyStudentNotice += Instance_ModifyStudentNotice;
            StudentMangerViewModel.Instance.ModifyGroupNotice += Instance_ModifyGroupNotice;
            StudentMangerViewModel.Instance.RequestNotice += Instance_RequestNotice;

            StudentMangerViewModel.Instance.BeginLoadClass += Instance_BeginLoadClass;
            StudentMangerViewModel.Instance.EndLoadClass += Instance_EndLoadClass;
            StudentMangerViewModel.Instance.ShowMessage += Instance_ShowMessage;
        }

        private void UnBindNavigate()
        {
            StudentMangerViewModel.Instance.CreateNewStudentsNotice -= Instance_CreateNewStudentsNotice;
            StudentMangerViewModel.Instance.ModifyClassNotice -= Instance_ModifyClassNotice;
            StudentMangerViewModel.Instance.ModifyStudentNotice -= Instance_ModifyStudentNotice;
            StudentMangerViewModel.Instance.ModifyGroupNotice -= Instance_ModifyGroupNotice;
            StudentMangerViewModel.Instance.RequestNotice -= Instance_RequestNotice;

            StudentMangerViewModel.Instance.BeginLoadClass -= Instance_BeginLoadClass;
            StudentMangerViewModel.Instance.EndLoadClass -= Instance_EndLoadClass;
            StudentMangerViewModel.Instance.ShowMessage -= Instance_ShowMessage;
        }

        private void Instance_RequestNotice(object sender, NotificationEventArgs<string, bool> e)
        {
            // A null dialog result counts as false, so the view model always gets a boolean reply.
            e.Completed(new ConfirmPopWindow(ConfirmMessageType.StateA, e.Data, "关  闭").ShowDialog() ?? false);
        }

        private void Instance_ShowMessage(object sender, NotificationEventArgs<string, bool> e)
        {
            e.Completed(new MessageWindowAutoHide(e.Data, EMessageType.Message).ShowDialog() ?? false);
        }

        /// <summary>
        /// Opens the group dialog owned by this window. The reply is true only when DialogResult is
        /// true. When Data is null, no dialog is shown and Completed is not called.
        /// </summary>
        private void Instance_ModifyGroupNotice(object sender, NotificationEventArgs<ClassModel, bool> e)
        {
            if (e.Data != null)
            {
                var vm = ViewModelLocator.GetInstance().CreateGroupsViewModel(e.Data);
                OneKeyGroupView v = new OneKeyGroupView(vm);
                v.Owner = Window.GetWindow(this);
                v.Closed += (ss, ee) =>
                {
                    if (v.DialogResult ?? false)
                    {
                        e.Completed(true);
                    }
                    else
                    {
                        e.Completed(false);
                    }
                };
                v.ShowDialog(null, true);
            }
        }

        /// <summary>
        /// Same reply pattern as the other dialogs: DialogResult true gives Completed(true), and
        /// false or null gives Completed(false).
        /// </summary>
        private void Instance_CreateNewStudentsNotice(object sender, NotificationEventArgs<ClassDetailViewModel, bool> e)
        {
            if (e.Data != null)
            {
				StudentsDetailView v = new StudentsDetailView(e.Data);
				
                v.Closed += (ss, ee) =>
                {
                    if (v.DialogResult ?? false)
                    {
                        e.Completed(true);
                    }
                    else
                    {
                        e.Completed(false);
                    }
                };

                v.ShowDialog(null, true);
            }
        }

        private void Instance_ModifyClassNotice(object sender, NotificationEventArgs<ClassDetailViewModel, bool> e)
        {
            if (e.Data != null)
            {
                ClassDetailView v = new ClassDetailView(e.Data);
                v.Owner = Window.GetWindow(this);
                v.Closed += (ss, ee) =>
                {
                    if (v.DialogResult ?? false)
                    {
                        e.Completed(true);
                    }
                    else
                    {
                        e.Completed(false);
                    }
                };
                v.ShowDialog(null, true);
            }
        }

        /// <summary>
        /// The detail view model is created per dialog with AutoFillCard on. It is disposed in
        /// Closed, after the reply has been sent.
        /// </summary>
        private void Instance_ModifyStudentNotice(object sender, NotificationEventArgs<StudentModel, bool> e)
        {
            if (e.Data != null)
            {
                var vm = ViewModelLocator.GetInstance().CreateStudentDetailViewModel(e.Data);
                vm.AutoFillCard = true;
                StudentDetailView v = new StudentDetailView(vm);
                v.Owner = Window.GetWindow(this);
                v.Closed += (ss, ee) =>
                {
                    if (v.DialogResult ?? false)
                    {
                        e.Completed(true);
                    }
                    else
                    {
                        e.Completed(false);
                    }
                    vm.Dispose();
                };
                v.ShowDialog(null, true);
            }
        }

        /// <summary>
        /// Shows the overlay with a student-loading message. DoEvents repaints it before the view
        /// model continues loading.
        /// </summary>
        private void Instance_BeginLoadClass(object sender, NotificationEventArgs e)
        {
            this.popname.Text = "加载学生信息，请稍候...";
            LoadBusy.IsOpen = indicater.IsBusyIndicatorShowing = true;
            WpfApplication.DoEvents();
        }

        /// <summary>
        /// Data is the load outcome. On success only the overlay is hidden and Completed is not
        /// called. On failure, replying true asks the view model to retry and false gives up.
        /// </summary>
        private void Instance_EndLoadClass(object sender, NotificationEventArgs<bool, bool> e)
        {
            LoadBusy.IsOpen = indicater.IsBusyIndicatorShowing = false;
            CommonUtils.WpfApplication.DoEvents();
            if (!e.Data)
            {
                bool? comfireDialogResult = new ConfirmPopWindow(ConfirmMessageType.StateA, "加载学生信息失败！确定重试？", "关  闭").ShowDialog();
                if ((comfireDialogResult.HasValue) && (comfireDialogResult.Value))
                {
                    e.Completed(true);
                }
                else
                {
                    e.Completed(false);
                }
            }
        }
        #endregion

        private void btnResetControler_Click(object sender, RoutedEventArgs e)
        {
            // A class with zero students shows a message instead of opening the pairing dialog.
            if (DataSource.SelectedClass.Students.Count == 0)
            {
                new MessageWindowAutoHide("当前班级无学生，请添加学生后再操作。", EMessageType.Message).ShowDialog();
                return;
            }
            OneKeyPairStudentView v = new OneKeyPairStudentView(DataSource.SelectedClass);
            v.Owner = Window.GetWindow(this);
            v.ShowDialog(null, true); 
        }

        /// <summary>
        /// Resolves to null until the Loaded continuation sets DataContext, or when the DataContext
        /// is some other type.
        /// </summary>
        private StudentMangerViewModel DataSource
        {
            get
            {
                return this.DataContext as StudentMangerViewModel;
            }
        }

        private void c_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking the event handled stops WPF's boundary feedback, so the window does not
            // shift when a touch pan reaches the end of the list.
            e.Handled = true;
        }
        #region  班级切换

        /// <summary>
        /// 班级切换时鼠标按下
        /// </summary>
        private void gridClassItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Remembers which class item got the press. The matching release handler uses it.
            ob = sender;
        }

        /// <summary>
        /// 班级切换时鼠标抬起
        /// </summary>
        private void gridClassItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Switches class only if the button is released over the same element that was
            // pressed. A press on one item and a release on another does nothing.
            if (sender != ob)
                return;

            // Each class item's DataContext is its ClassModel, and assigning it to SelectedClass
            // switches the shown class.
            ClassModel c = (sender as FrameworkElement).DataContext as ClassModel;
            this.DataSource.SelectedClass = c;

        }

        #endregion  班级切换
        private void ShellWindow_Closed(object sender, EventArgs e)
        {
            try
            {
                // Any exception from disposing the indicator is swallowed so that closing
                // completes.
                indicater.Dispose();
            }
            catch { }
        } 

        private void TitleControl_Click(object sender, RoutedEventArgs e)
        {
            // Close may be cancelled by the Closing handler while changes save. The last-class
            // settings below are reconciled either way.
            Close();
            //fix bug 3134 学生管理端新增班级
            bool needChangeClassNameAndClassId = false;
            // With no remembered class and a non-empty list, the first class becomes the
            // remembered one.
            if (String.IsNullOrEmpty(CustomConfiguration.LastClassName))
            {
                if (StudentMangerViewModel.Instance.Teacher.Classs != null &&
                   StudentMangerViewModel.Instance.Teacher.Classs.Count > 0)
                {
                    CustomConfiguration.LastClassName =
                        StudentMangerViewModel.Instance.Teacher.Classs[0].Name;
                    CustomConfiguration.LastClassId =
                        StudentMangerViewModel.Instance.Teacher.Classs[0].Id;
                    needChangeClassNameAndClassId = true;
                }
            }
            else
            {
                if (StudentMangerViewModel.Instance.Teacher.Classs == null ||
                    StudentMangerViewModel.Instance.Teacher.Classs.Count == 0)
                {
                    // The teacher has no classes, so the remembered class name and id are both
                    // cleared.
                    CustomConfiguration.LastClassName = "";
                    CustomConfiguration.LastClassId = "";
                    needChangeClassNameAndClassId = true;
                }
                else
                {
                    // Despite its name, the flag becomes true when LastClassId is found. For
                    // example, with LastClassId "B" and classes with ids A and C, it stays false
                    // and class A is stored.
                    bool lastClassNameWasNotFoundInCurrentClassList = false;
                    foreach (var classModel in StudentMangerViewModel.Instance.Teacher.Classs)
                    {
                        if (CustomConfiguration.LastClassId.Equals(classModel.Id))
                        {
                            lastClassNameWasNotFoundInCurrentClassList = true;
                            break;
                        }
                    }
                    if (lastClassNameWasNotFoundInCurrentClassList == false)
                    {
                        CustomConfiguration.LastClassName =
                            StudentMangerViewModel.Instance.Teacher.Classs[0].Name;
                        CustomConfiguration.LastClassId =
                            StudentMangerViewModel.Instance.Teacher.Classs[0].Id;
                        needChangeClassNameAndClassId = true;
                    }
                }
            }
            // Only when the settings changed: find the most recent open TWindow named "Launcher"
            // that is a LauncherWindow, and raise PropertyChanged("ClassName") on its user view
            // model so it re-reads the class name.
            if (needChangeClassNameAndClassId)
            {
                var launcherWindow = TWindow.AllOpenedWindow.LastOrDefault(r => r.Name == "Launcher");
                if (launcherWindow != null && launcherWindow is Modules.Login.LauncherWindow)
                {
                    (((launcherWindow as Modules.Login.LauncherWindow).userView.DataContext as Modules.Login.UserViewModel)
                        as CommonUtils.NotifyBase).RaisePropertyChanged("ClassName");
                }
            }
        }        
    }
}
