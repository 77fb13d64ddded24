/*
 * Runs a teacher-side HTML exercise for one board item: it builds the item's function menu from
 * the page's test state, sends the exam folder to student devices and gathers their answers. A
 * send goes through PushInteractiveExam, then PushKnowledgeMap or PushExamHtml, then ZipEdux,
 * which packs the folder and starts InteractiveExamClient with OnReceiveData subscribed. After a
 * successful send the test record is fetched into CurrentTestModel, the menu is rebuilt and a 200
 * ms timer updates the elapsed time. Incoming packets fill that record's per-student results under
 * a lock. Ending calls StopHtmlExercise, which unsubscribes, stops the client and timer and, when
 * asked, saves the results through SaveHtmlExerciseData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using MireRa.CommonUtils;
using MireRa.Controls;
using MireRa.DrawingBoard.BasicElements.FileControls;
using MireRa.DrawingBoard.Core;
using PageManager = MireRa.DrawingBoard.Core.PageManager;
using MireRa.DrawingBoard.Core.Model;
using MireRa.DrawingBoard.Core.PageManager;
using MireRa.Modules.Main;
using MireRa.Net;
using MireRa.Core;
using MireRa.Model;
using MireRa.CommonUtils.Logger;
using Newtonsoft.Json.Linq;
using MireRa.Model.InteractClassData;
using System.Threading;
using CefSharp;

namespace MireRa.Modules.FuncMenu
{
    /// <summary>
    /// Used through the static Instance; the end-exercise menu action and OnReceiveData go through
    /// Instance rather than this, so they act on whatever object Instance holds at that moment.
    /// </summary>
    public class HtmlExerciseServer
    {
        /// <summary>
        /// Created eagerly; the public setter lets the shared object be replaced.
        /// </summary>
        private static HtmlExerciseServer _instance = new HtmlExerciseServer();
        public static HtmlExerciseServer Instance
        {
            get { return _instance; }
            set { _instance = value; }
        }

        /// <summary>
        /// Reused between calls to ShowInterCoursewarWin; interCoursewareWindow_Closed sets it back
        /// to null, so the next call builds a fresh window.
        /// </summary>
        public InterCoursewareWindow interCoursewareWindow = null;

        /// <summary>
        /// The designer item whose menu was last built; ShowFuncMenu and ShowFuncMenuOnlySend set
        /// it before adding entries.
        /// </summary>
        public DesignerItem HtmlItem
        {
            get;
            set;
        }

        /// <summary>
        /// Created by a successful push only while null, and stopped and nulled by
        /// StopHtmlExercise; originalTime is the start point that Timer_Tick subtracts from the
        /// current time.
        /// </summary>
        DispatcherTimer timer = null;
        DateTime originalTime;

        /// <summary>
        /// 习题路径
        /// </summary>
        public string ExamPath
        {
            get;
            set;
        }

        /// <summary>
        /// Html练习结果数据
        /// </summary>
        public SingleBoardTestModel CurrentTestModel
        {
            get;
            set;
        }

        public HtmlExerciseServer()
        {

        }

        /// <summary>
        /// 2016.06.06 关闭网页练习事件
        /// </summary>
        public void EndExerciseEvent(int flag = 0)
        {
            // Flag 0 marks the test ended and opens the result window; any other value (the
            // send-only menu passes 1) resets the state to None without opening a window, so a
            // rebuilt menu offers sending again.
            if (flag == 0)
            {
                if (CurrentTestModel != null)
                {
                    CurrentTestModel.CurrentTestState = TestState.EndTest;
                }
                ShowInterCoursewarWin();
            }
            else
            {
                if (CurrentTestModel != null)
                {
                    CurrentTestModel.CurrentTestState = TestState.None;
                }
            }
            // Runs after the state change and saves results; SaveHtmlExerciseData returns early if
            // results for the same GuidForSave were already stored, so ending twice adds no second
            // record.
            this.StopHtmlExercise(true);
            //平板左侧功能区不能使用
            if (App.BoardWindow != null && App.BoardWindow.BoardView != null)
            {
                // The push methods disable this panel with false; passing true here turns it back
                // on.
                var Vm = App.BoardWindow.BoardView.rightFuncControl.DataContext as RightFuncControlVM;
                if (Vm != null)
                {
                    Vm.RightPanleStateChanged(true);
                }
            }
        }

        /// <summary>
        /// 2016.06.06 查看和查看结果
        /// </summary>
        /// <param name="item"></param>
        public void ShowFuncMenu(CourseBoard currentBoard, DesignerItem item, string htmlPath = "")
        {
            // Without a login or an item the current menu is left unchanged.
            if (!App.IsLogin)
            {
                return;
            }

            if (item == null)
            {
                return;
            }

            // Entries are cleared before rebuilding so repeated calls for the same item do not
            // stack duplicate buttons.
            this.HtmlItem = item;
            this.HtmlItem.ItemFuncModel.Clear();
            // This local shadows the CurrentTestModel property; the state checks and the
            // view-progress action below use the page's record found by PageGuid, not the
            // property.
            SingleBoardTestModel CurrentTestModel = InterCoursewareManage.Instance.GetBoardTestData(currentBoard.PageGuid);
            // No record yet and state None give the same single send entry (Tag 1), whose command
            // pushes the exam again through PushInteractiveExam.
            if (CurrentTestModel == null)
            {
                FuncModel model = new FuncModel();
                model.Title = "发   送  ";
                model.Tag = 1;
                model.ImagePath = "/MireRaApp;component/Images/FuncMenu/发送练习.tiff";
                model.FuncCommand = new DelegateCommand(() =>
                {
                    this.PushInteractiveExam(item, htmlPath);
                });
                item.ItemFuncModel.Add(model);
            }
            else
            {
                if (CurrentTestModel.CurrentTestState == TestState.None)
                {
                    FuncModel model = new FuncModel();
                    model.Title = "发   送  ";
                    model.Tag = 1;
                    model.ImagePath = "/MireRaApp;component/Images/FuncMenu/发送练习.tiff";
                    model.FuncCommand = new DelegateCommand(() =>
                    {
                        this.PushInteractiveExam(item, htmlPath);
                    });
                    item.ItemFuncModel.Add(model);
                }
                else if (CurrentTestModel.CurrentTestState == TestState.Testing)
                {
                    // While testing the menu holds two entries: view progress (Tag 2), which opens
                    // the exercise window, and end (Tag 3), which calls EndExerciseEvent with flag
                    // 0.
                    FuncModel model1 = new FuncModel();
                    model1.Title = "查看进度";
                    model1.Tag = 2;
                    model1.ImagePath = "/MireRaApp;component/Images/FuncMenu/查看进度.tiff"; ;
                    model1.FuncCommand = new DelegateCommand(() =>
                    {
                        // The state is written back as Testing before the window opens, so the
                        // window reloads with the running state.
                        CurrentTestModel.CurrentTestState = TestState.Testing;
                        this.ShowInterCoursewarWin();
                    });
                    HtmlItem.ItemFuncModel.Add(model1);

                    FuncModel model2 = new FuncModel();
                    model2.Title = "结束练习";
                    model2.Tag = 3;
                    model2.ImagePath = "/MireRaApp;component/Images/FuncMenu/结束练习.tiff";
                    model2.FuncCommand = new DelegateCommand(() =>
                    {
                        this.EndExerciseEvent();
                    });
                    HtmlItem.ItemFuncModel.Add(model2);
                    // Moves the menu up to fit two entries; with GetGeometricScale() and Scale
                    // both 1 the offset is -(44 + 112) - 66 = -222.
                    HtmlItem.ItemArrangementModel.LocationMenuYForHtmlEdux = -(44 * GlobalConstantCU.GetGeometricScale() + 112 * GlobalConstantCU.Scale) - 66 * GlobalConstantCU.Scale;
                }
                else
                {
                    // Any other state, such as EndTest after ending, offers viewing the result
                    // (Tag 2) and practicing again (Tag 3); practicing again runs the same push as
                    // the send entry.
                    this.HtmlItem.ItemFuncModel.Clear();
                    FuncModel model1 = new FuncModel();
                    model1.Title = "查看结果";
                    model1.Tag = 2;
                    model1.ImagePath = "/MireRaApp;component/Images/FuncMenu/查看结果.tiff"; ;
                    model1.FuncCommand = new DelegateCommand(() =>
                    {
                        this.ShowInterCoursewarWin();
                    });
                    HtmlItem.ItemFuncModel.Add(model1);

                    FuncModel model2 = new FuncModel();
                    model2.Title = "再次练习";
                    model2.Tag = 3;
                    model2.ImagePath = "/MireRaApp;component/Images/FuncMenu/再次练习.tiff";
                    model2.FuncCommand = new DelegateCommand(() =>
                    {
                        this.PushInteractiveExam(item, htmlPath);
                    });
                    HtmlItem.ItemFuncModel.Add(model2);
                    HtmlItem.ItemArrangementModel.LocationMenuYForHtmlEdux = -(44 * GlobalConstantCU.GetGeometricScale() + 112 * GlobalConstantCU.Scale) - 66 * GlobalConstantCU.Scale;
                }
            }
        }

        /// <summary>
        /// 线性化学案：只有发送菜单
        /// </summary>
        /// <param name="item"></param>
        /// <param name="htmlPath"></param>
        public void ShowFuncMenuOnlySend(CourseBoard currentBoard, DesignerItem item, string htmlPath = "")
        {
            if (!App.IsLogin)
            {
                return;
            }

            if (item == null)
            {
                return;
            }

            // Same preparation as ShowFuncMenu, but every state maps to a single entry with Tag 1.
            this.HtmlItem = item;
            this.HtmlItem.ItemFuncModel.Clear();
            // Looked up by the page guid of the board passed in, not the board that is current
            // now.
            SingleBoardTestModel CurrentTestModel = InterCoursewareManage.Instance.GetBoardTestData(currentBoard.PageGuid);
            if (CurrentTestModel == null)
            {
                FuncModel funcModel = new FuncModel();
                funcModel.Title = "发   送  ";
                funcModel.Tag = 1;
                funcModel.ImagePath = "/MireRaApp;component/Images/FuncMenu/发送练习.tiff";
                funcModel.FuncCommand = new DelegateCommand(() =>
                {
                    this.PushInteractiveExam(item, htmlPath);
                });
                item.ItemFuncModel.Add(funcModel);
            }
            else
            {
                if (CurrentTestModel.CurrentTestState == TestState.None)
                {
                    FuncModel funcModel = new FuncModel();
                    funcModel.Title = "发   送  ";
                    funcModel.Tag = 1;
                    funcModel.ImagePath = "/MireRaApp;component/Images/FuncMenu/发送练习.tiff";
                    funcModel.FuncCommand = new DelegateCommand(() =>
                    {
                        this.PushInteractiveExam(item, htmlPath);
                    });
                    item.ItemFuncModel.Add(funcModel);
                }
                else if (CurrentTestModel.CurrentTestState == TestState.Testing)
                {
                    // While testing, the only entry ends the exercise; its image differs from the
                    // full menu's end button.
                    FuncModel funcModelReSend = new FuncModel();
                    funcModelReSend.Title = "结束练习";
                    funcModelReSend.Tag = 1;
                    funcModelReSend.ImagePath = "/MireRaApp;component/Images/FuncMenu/结束练习（174x66）1.tiff";
                    funcModelReSend.FuncCommand = new DelegateCommand(() =>
                    {
                        // Flag 1 sets the state to None and stops and saves the exercise without
                        // opening the result window.
                        this.EndExerciseEvent(1);

                        // The menu is rebuilt at once from the item and path stored on the test
                        // record, so the send entry reappears on the current board.
                        Instance.ShowFuncMenuOnlySend(PageManager.Course.Instance.CurrentBoard, CurrentTestModel.HtmlItem, CurrentTestModel.HtmlPath);
                    });
                    item.ItemFuncModel.Add(funcModelReSend);
                }
                else
                {
                    // An ended exercise gets the plain send entry again, with no result view in
                    // this menu.
                    this.HtmlItem.ItemFuncModel.Clear();
                    FuncModel funcModel = new FuncModel();
                    funcModel.Title = "发   送  ";
                    funcModel.Tag = 1;
                    funcModel.ImagePath = "/MireRaApp;component/Images/FuncMenu/发送练习.tiff";
                    funcModel.FuncCommand = new DelegateCommand(() =>
                    {
                        this.PushInteractiveExam(item, htmlPath);
                    });
                    item.ItemFuncModel.Add(funcModel);
                }
            }
        }

        /// <summary>
        /// 显示网页练习窗体
        /// </summary>
        public void ShowInterCoursewarWin()
        {
            // The window is built once, covers the primary screen from the top-left corner and is
            // owned by the board window.
            if (interCoursewareWindow == null)
            {
                interCoursewareWindow = new InterCoursewareWindow();
                interCoursewareWindow.Owner = App.BoardWindow as Window;
                interCoursewareWindow.Height = SystemParameters.PrimaryScreenHeight;
                interCoursewareWindow.Width = SystemParameters.PrimaryScreenWidth;
                interCoursewareWindow.Left = 0.0;
                interCoursewareWindow.Top = 0.0;
                interCoursewareWindow.Closed += new EventHandler(interCoursewareWindow_Closed);
            }
            // Content is reloaded on every call, including when an existing window is brought
            // forward again.
            interCoursewareWindow.ReLoadContend(interCoursewareWindow);
            interCoursewareWindow.Show();
            interCoursewareWindow.Activate();
            //学生平板使用状态(窗体打开)
            MutualFuncHelper.Instance.UpdateModulWinState(MutualFuncModule.SendInterQuestion, true);
        }

        /// <summary>
        /// The zip sits beside the exam's folder and takes its name: for C:\a\ex1\index.html the
        /// folder is C:\a\ex1 and the package is C:\a\ex1.zip.
        /// </summary>
        public bool ZipEdux(string examPath)
        {
            bool IsZipSuccess = true;
            DirectoryInfo dirInfo = new DirectoryInfo(Path.GetDirectoryName(examPath));
            string examFile = dirInfo.Parent.FullName + "\\" + dirInfo.Name + ".zip";
            // An existing zip is reused without repacking; PushKnowledgeMap deletes it first so
            // its freshly written data file gets packed.
            if (!File.Exists(examFile))
            {
                try
                {
                    Log.Info("H5包路径： " + examFile);
                    ZiplibHelper.Zip(dirInfo.FullName, examFile);
                }
                catch (Exception ex)
                {
                    Log.Error("H5包压缩失败： " + ex.ToString());
                    // The return value reflects only whether zipping threw; the sending step below
                    // depends only on whether the zip file exists.
                    IsZipSuccess = false;
                }
            }
            if (File.Exists(examFile))
            {
                // Stopping the previous session first removes any earlier OnReceiveData
                // subscription, so the next line leaves one, and it nulls the timer so a
                // successful push starts a new one.
                this.StopHtmlExercise(false);
                //答题端数据接收事件注册
                InteractiveExamClient.Instance.AnswerHanded += OnReceiveData;
                //开始发送
                if (PageManager.Course.Instance.CurrentBoard.DesingerCanvas.H5IsMakeByTAuthor)
                {
                    InteractiveExamClient.Instance.Start(examFile, BelraTro.MireRa.Communication.Data.Command.ClassTestExamType.H5Version2);
                }
                else
                {
                    InteractiveExamClient.Instance.Start(examFile, BelraTro.MireRa.Communication.Data.Command.ClassTestExamType.H5Version1);     // 发送 平板和电脑端的H5
                }
            }
            return IsZipSuccess;
        }

        /// <summary>
        /// 推送知识地图题包
        /// </summary>
        /// <param name="examPath"></param>
        public void PushKnowledgeMap(DesignerItem item, string examPath)
        {
            // Two preconditions are checked on the calling thread: the exam file exists and the
            // current class has at least one online student; otherwise an error is shown and
            // nothing is sent.
            if (!File.Exists(examPath))
            {
                Controls.MessageNotifier.Show("文件格式有误，无法发送！", NotifyType.Error);
                return;
            }
            if (ClassModel.CurrentClass == null || ClassModel.CurrentClass.OnlineCount <= 0)
            {
                Controls.MessageNotifier.Show("发送失败，当前没有使用平板的学生！", NotifyType.Error);
                return;
            }
            // The question type and zip path are worked out before any async work so both
            // continuations use the same values.
            string questionType = InterCoursewareManage.Instance.GetQuestionType(examPath);
            DirectoryInfo dirInfo = new DirectoryInfo(Path.GetDirectoryName(examPath));
            string examFile = dirInfo.Parent.FullName + "\\" + dirInfo.Name + ".zip";
            // Captured now so the test record and menu belong to the page that was current when
            // sending began, even if the teacher switches pages.
            CourseBoard currentBoard = PageManager.Course.Instance.CurrentBoard;
            // The outer task only queues work on the UI dispatcher, where the item's content and
            // its browser are read.
            Task.Factory.StartNew(() =>
            {
                App.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    HtmlDisplayer htmlShow = item.Content as HtmlDisplayer;
                    if (htmlShow != null)
                    {
                        // Calls the page's save_file() script in the main frame; a successful
                        // response's result becomes the exam's data file.
                        const string checkPilFileExists = "save_file()";
                        if (htmlShow.browser != null)
                        {
                            htmlShow.browser.GetMainFrame().EvaluateScriptAsync(checkPilFileExists).ContinueWith(t =>
                            {
                                // A faulted script call ends the send with no message; an
                                // unsuccessful response is only logged below.
                                if (!t.IsFaulted)
                                {
                                    var response = t.Result;

                                    if (response.Success == true)
                                    {
                                        var result = response.Result;

                                        // 写入json数据文件
                                        string jsonFilePath = Path.Combine(Path.GetDirectoryName(examPath), "data\\main.json");
                                        // Both branches write the same text and replace any
                                        // existing content of the file.
                                        if (!File.Exists(jsonFilePath))
                                        {
                                            FileStream fs = new FileStream(jsonFilePath, FileMode.Create, FileAccess.Write);
                                            StreamWriter sw = new StreamWriter(fs, Encoding.UTF8);
                                            sw.WriteLine(result);
                                            sw.Close();
                                            fs.Close();
                                        }
                                        else
                                        {
                                            StreamWriter sw = new StreamWriter(jsonFilePath, false, Encoding.UTF8);
                                            sw.WriteLine(result);
                                            sw.Close();
                                        }
                                        // 删除之前H5包
                                        if (File.Exists(examFile))
                                        {
                                            File.Delete(examFile);
                                        }

                                        // Zipping and starting the client run on a pool thread;
                                        // the continuation runs on TaskScheduler.Default, which is
                                        // why the UI steps below are wrapped in Dispatcher.Invoke.
                                        Task<bool>.Factory.StartNew(() =>
                                        {
                                            // 压缩H5包
                                            return ZipEdux(examPath);
                                        }).ContinueWith(task =>
                                        {
                                            // A faulted task logs the error and shows a failure
                                            // message; a false result reaches the failure branch
                                            // further down.
                                            if (task.IsFaulted)
                                            {
                                                Log.Error(task.Exception.ToString());
                                                MessageNotifier.Show("发送失败！", NotifyType.Error);
                                                return;
                                            }
                                            //发送题包
                                            if (task.Result)
                                            {
                                                // Closes other open modules before the test state is
                                                // set up.
                                                MutualFuncHelper.Instance.CloseModuleList(true, true, true);
                                                App.Current.Dispatcher.Invoke(new Action(() =>
                                                {
                                                    GlobalMethod.UnLockScreen();
                                                    // An empty question type skips all setup and shows
                                                    // no success message, although the package was
                                                    // already sent.
                                                    if (!string.IsNullOrEmpty(questionType))
                                                    {
                                                        //平板左侧功能区不能使用
                                                        var Vm = App.BoardWindow.BoardView.rightFuncControl.DataContext as RightFuncControlVM;
                                                        if (Vm != null)
                                                        {
                                                            Vm.RightPanleStateChanged(false);
                                                        }
                                                        // Errors from adding the test record are logged and
                                                        // the flow continues; the record is then read back
                                                        // by the page guid.
                                                        try
                                                        {
                                                            InterCoursewareManage.Instance.AddSingleBoardTest(currentBoard.PageGuid);
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            Log.Warning(ex.ToString());
                                                        }
                                                        CurrentTestModel = InterCoursewareManage.Instance.GetBoardTestData(currentBoard.PageGuid);
                                                        CurrentTestModel.HtmlItem = item;
                                                        CurrentTestModel.HtmlPath = examPath;
                                                        CurrentTestModel.HtmlZipPath = examFile;
                                                        // The exercise category picks the menu: Category1
                                                        // gets the full menu, Category2 and Category3 the
                                                        // send-only menu, and any other category leaves the
                                                        // menu cleared by nothing here.
                                                        TirModel model = TirManager.Instance.GetTirByName(questionType);
                                                        if (model.TirCategory == TirCategory.Category1)
                                                        {
                                                            ShowFuncMenu(currentBoard, item, examPath);
                                                        }
                                                        else if (model.TirCategory == TirCategory.Category2 || model.TirCategory == TirCategory.Category3)            // 线性化学案菜单
                                                        {
                                                            ShowFuncMenuOnlySend(currentBoard, item, examPath);
                                                        }
                                                        //刷新获得最终效果
                                                        InterCoursewareManage.Instance.GetHtml5Info();
                                                        //开始计时器
                                                        if (timer == null)
                                                        {
                                                            originalTime = DateTime.Now;
                                                            timer = new DispatcherTimer();
                                                            timer.Interval = TimeSpan.FromMilliseconds(200);
                                                            timer.Tick += new EventHandler(Timer_Tick);
                                                            timer.Start();
                                                        }

                                                        //学生平板使用情况：HTML原因（主要开启窗体）
                                                        MutualFuncHelper.Instance.UpdateModulNetState(MutualFuncModule.SendInterQuestion, true);

                                                        // This sleep runs inside Dispatcher.Invoke, so the
                                                        // UI thread waits 0.8 s before the success message
                                                        // appears.
                                                        System.Threading.Thread.Sleep(800);
                                                        MessageNotifier.Show("发送成功！", NotifyType.Success);
                                                    }
                                                }));
                                            }
                                            else
                                            {
                                                // The failure path runs on the pool thread, so this
                                                // wait does not block the UI.
                                                System.Threading.Thread.Sleep(800);
                                                MessageNotifier.Show("发送失败！", NotifyType.Error);
                                            }
                                        }, TaskScheduler.Default);
                                    }
                                    else
                                    {
                                        Log.Warning("执行方法save_file发生错误" + response.Message);
                                    }
                                }
                            });
                        }
                    }
                }));
            });
        }

        /// <summary>
        /// 推送H5习题包
        /// </summary>
        /// <param name="examPath"></param>
        public void PushExamHtml(DesignerItem item, string examPath)
        {
            // Same preconditions as PushKnowledgeMap: an existing exam file and at least one
            // online student.
            if (!File.Exists(examPath))
            {
                Controls.MessageNotifier.Show("文件格式有误，无法发送！", NotifyType.Error);
                return;
            }
            if (ClassModel.CurrentClass == null || ClassModel.CurrentClass.OnlineCount <= 0)
            {
                Controls.MessageNotifier.Show("发送失败，当前没有使用平板的学生！", NotifyType.Error);
                return;
            }
            // Captured before zipping so the record and menu go to the page that was current at
            // send time.
            CourseBoard currentBoard = PageManager.Course.Instance.CurrentBoard;
            Task.Factory.StartNew(() =>
            {
                // ZipEdux runs on a pool thread; it both packs the folder and starts sending.
                return ZipEdux(examPath);
            }).ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    Log.Error(task.Exception.ToString());
                    MessageNotifier.Show("发送失败！", NotifyType.Error);
                    return;
                }
                //发送题包
                if (task.Result)
                {
                    // This continuation runs on the synchronization context captured when
                    // PushExamHtml was called (see its scheduler argument), so from the UI thread
                    // these calls need no dispatcher hop.
                    MutualFuncHelper.Instance.CloseModuleList(true, true, true);
                    GlobalMethod.UnLockScreen();
                    // Unlike PushKnowledgeMap, the question type is read only after zipping; an
                    // empty value skips all setup and messages.
                    string questionType = InterCoursewareManage.Instance.GetQuestionType(examPath);
                    if (!string.IsNullOrEmpty(questionType))
                    {
                        //平板左侧功能区不能使用
                        var Vm = App.BoardWindow.BoardView.rightFuncControl.DataContext as RightFuncControlVM;
                        if (Vm != null)
                        {
                            Vm.RightPanleStateChanged(false);
                        }
                        try
                        {
                            InterCoursewareManage.Instance.AddSingleBoardTest(currentBoard.PageGuid);
                        }
                        catch (Exception ex)
                        {
                            Log.Warning(ex.ToString());
                        }
                        CurrentTestModel = InterCoursewareManage.Instance.GetBoardTestData(currentBoard.PageGuid);
                        CurrentTestModel.HtmlItem = item;
                        CurrentTestModel.HtmlPath = examPath;
                        DirectoryInfo dirInfo = new DirectoryInfo(Path.GetDirectoryName(examPath));
                        // Same path rule as ZipEdux: the exam folder's name with .zip, in its
                        // parent folder.
                        CurrentTestModel.HtmlZipPath = dirInfo.Parent.FullName + "\\" + dirInfo.Name + ".zip";
                        TirModel model = TirManager.Instance.GetTirByName(questionType);
                        if (model.TirCategory == TirCategory.Category1)
                        {
                            ShowFuncMenu(currentBoard, item, examPath);
                        }
                        else if (model.TirCategory == TirCategory.Category2 || model.TirCategory == TirCategory.Category3)            // 线性化学案菜单
                        {
                            ShowFuncMenuOnlySend(currentBoard, item, examPath);
                        }
                        //刷新获得最终效果
                        InterCoursewareManage.Instance.GetHtml5Info();
                        //开始计时器
                        if (timer == null)
                        {
                            originalTime = DateTime.Now;
                            timer = new DispatcherTimer();
                            timer.Interval = TimeSpan.FromMilliseconds(200);
                            timer.Tick += new EventHandler(Timer_Tick);
                            timer.Start();
                        }

                        //学生平板使用情况：HTML原因（主要开启窗体）
                        MutualFuncHelper.Instance.UpdateModulNetState(MutualFuncModule.SendInterQuestion, true);

                        // On the UI context this sleep holds the UI for 0.8 s before the success
                        // message.
                        System.Threading.Thread.Sleep(800);
                        MessageNotifier.Show("发送成功！", NotifyType.Success);
                    }
                }
                else
                {
                    System.Threading.Thread.Sleep(800);
                    MessageNotifier.Show("发送失败！", NotifyType.Error);
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Entry point of every send and practice-again menu command; the exercise type's id
        /// decides the route.
        /// </summary>
        public void PushInteractiveExam(DesignerItem item, string examPath)
        {
            string questionType = InterCoursewareManage.Instance.GetQuestionType(examPath);
            TirModel tir = TirManager.Instance.GetTirByName(questionType);
            // The type with id "t10" first has the page save its data through the browser
            // (PushKnowledgeMap); all others are zipped and sent as they are.
            if (tir.TirId == "t10")
            {
                PushKnowledgeMap(item, examPath);
            }
            else
            {
                PushExamHtml(item, examPath);
            }
        }

        /// <summary>
        /// Runs every 200 ms on the UI thread while an exercise is live.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                TimeSpan ts = DateTime.Now - originalTime;
                // The elapsed TimeSpan's text is parsed as a time of day so its minute and second
                // parts can be read: 75.3 s gives "00:01:15.3000000", which shows as 1 minute 15
                // seconds.
                DateTime date = Convert.ToDateTime(ts.ToString());
                CurrentTestModel.ConsummTimes = string.Format("{0}分{1}秒", date.Minute, date.Second);
            }
            catch (Exception)
            {
            }
        }

        private void interCoursewareWindow_Closed(object sender, EventArgs e)
        {
            // Clearing the field makes the next ShowInterCoursewarWin build a new window instead
            // of reusing a closed one.
            interCoursewareWindow = null;
            //学生平板使用状态（窗体关闭）
            MutualFuncHelper.Instance.UpdateModulWinState(MutualFuncModule.SendInterQuestion, false);
        }

        /// <summary>
        /// 结束Html练习
        /// </summary>
        /// <param name="IsSave">是否保存数据</param>
        public void StopHtmlExercise(bool IsSave = false)
        {
            // The handler is removed before the client stops; ZipEdux relies on this so it can add
            // exactly one subscription again.
            InteractiveExamClient.Instance.AnswerHanded -= OnReceiveData;
            InteractiveExamClient.Instance.Stop();
            // Nulling the timer lets the next successful push create and start a new one.
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }
            // Only EndExerciseEvent asks for saving; ZipEdux passes false when resetting before a
            // new send.
            if (IsSave)
            {
                //保存练习数据
                SaveHtmlExerciseData();
            }
            //学生平板使用状态
            MutualFuncHelper.Instance.UpdateModulNetState(MutualFuncModule.SendInterQuestion, false);
        }

        /// <summary>
        /// Turns null into an empty string; JObject's indexer returns null for a missing key, so
        /// absent JSON fields become "" instead of throwing.
        /// </summary>
        private string ToString(object obj)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            return obj.ToString();
        }

        /// <summary>
        /// Serializes packet handling, since answers can arrive from several students at once.
        /// </summary>
        private object resultDataSynLock = new object();
        /// <summary>
        /// A packet is a 4-byte length N, then N bytes of UTF-8 JSON, then the answer image; for
        /// 110 bytes with N = 50 the JSON is bytes 4 to 53 and the image is the last 56 bytes.
        /// </summary>
        public void OnReceiveData(byte[] data)
        {
            try
            {
                // Packets too short to hold the length prefix are dropped.
                if (data == null || data.Length < 4)
                {
                    return;
                }

                lock (resultDataSynLock)
                {
                    byte[] lenByte = new byte[4];
                    Buffer.BlockCopy(data, 0, lenByte, 0, 4);
                    // BitConverter reads the prefix in the machine's byte order.
                    int length = BitConverter.ToInt32(lenByte, 0);
                    // A negative length or one larger than the bytes after the prefix drops the
                    // packet, so both copies stay inside the array.
                    if (length < 0 || length > data.Length - 4)
                    {
                        return;
                    }
                    byte[] jsonByte = new byte[length];
                    Buffer.BlockCopy(data, 4, jsonByte, 0, length);
                    string json = System.Text.Encoding.UTF8.GetString(jsonByte, 0, jsonByte.Length);
                    // The test record's IsMakeByTAuthor flag picks the format: a typed
                    // ReceiveJsonData object, or loose JSON read field by field.
                    if (CurrentTestModel.IsMakeByTAuthor)          //TA制作的课件逻辑
                    {
                        ReceiveJsonData TAuthorResultData = JsonHelper.DeSerialize<ReceiveJsonData>(json);
                        string studentID = string.Empty;
                        if (TAuthorResultData != null)
                        {
                            studentID = TAuthorResultData.studentid;
                            string uniqueCode = string.Empty;
                            // The student id from the device is mapped through
                            // StudentInteractiveIdDic to the id used in the results; an id missing
                            // from the map is used as sent.
                            if (Net.ClassManager.Instance.StudentInteractiveIdDic.TryGetValue(TAuthorResultData.studentid, out uniqueCode))
                            {
                                studentID = uniqueCode;
                            }
                        }
                        // Results are matched by student id; a packet for a student not in the
                        // list changes nothing.
                        TestAnswerResult result = CurrentTestModel.TestAnswerResult.FirstOrDefault((x) => x.StuInfo.Id == studentID);
                        // Only the first entry of the result array is read.
                        if (result == null || TAuthorResultData.result[0] == null)
                        {
                            return;
                        }

                        result.IsSubmit = true;
                        result.Score =  TAuthorResultData.result[0].score.ToString();
                        result.ErrorCount = TAuthorResultData.result[0].errorCount;
                        result.FullMarks = TAuthorResultData.result[0].maxScore ;
                        result.Finishtime = TimeSpan.FromSeconds(TAuthorResultData.time);

                        // The image is kept only in memory on this path; no file is written and
                        // AnswerImagePath is not set.
                        int len = data.Length - 4 - length;
                        byte[] image = new byte[len];
                        Buffer.BlockCopy(data, 4 + length, image, 0, len);
                        result.AnswerImageData = image;
                    }
                    else
                    {
                        JObject jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject(json) as JObject;
                        string studentID = string.Empty;
                        if (jsonObj != null)
                        {
                            studentID = ToString(jsonObj["studentid"]);
                            string uniqueCode = string.Empty;
                            if (Net.ClassManager.Instance.StudentInteractiveIdDic.TryGetValue(studentID, out uniqueCode))
                            {
                                studentID = uniqueCode;
                            }
                        }
                        // Any exception while matching or reading fields, such as an unknown
                        // student, ends this packet and is logged by the outer catch.
                        TestAnswerResult result = CurrentTestModel.TestAnswerResult.FirstOrDefault((x) => x.StuInfo.Id == studentID);
                        result.IsSubmit = true;
                        result.Selected = ToString(jsonObj["selected"]);
                        result.Ans = ToString(jsonObj["ans"]);
                        result.TrueNum = ToString(jsonObj["trueNum"]);
                        result.ErrorNum = ToString(jsonObj["errorNum"]);
                        result.StartTime = ToString(jsonObj["startTime"]);
                        result.EndTime = ToString(jsonObj["endTime"]);
                        string rs = ToString(jsonObj["times"]);
                        // "times" holds seconds and is parsed with the current culture's number
                        // format.
                        result.Finishtime = TimeSpan.FromSeconds(Convert.ToDouble(rs));

                        result.Checknum = ToString(jsonObj["checkNum"]);
                        result.Score = ToString(jsonObj["score"]);

                        result.OptionNum = ToString(jsonObj["optionNum"]);

                        // The answer field's key is the name of the exercise type's
                        // AnswersCategory value; the token's ToString keeps the JSON text, so
                        // arrays stay in array form.
                        if (!string.IsNullOrEmpty(CurrentTestModel.QuestionType))
                        {
                            TirModel tir = TirManager.Instance.GetTirByName(CurrentTestModel.QuestionType);
                            try
                            {
                                if (tir.AnswersCategory != AnswersCategory.NoSet)
                                {
                                    result.AnswerReslut = jsonObj[tir.AnswersCategory.ToString()].ToString();    //数组格式
                                }
                            }
                            catch
                            {
                                result.AnswerReslut = string.Empty;
                            }
                        }
                        bool isSuccess = false;
                        // IsSuccess is changed only when the field parses as a boolean; otherwise
                        // the previous value stays.
                        if (bool.TryParse(ToString(jsonObj["isSuccess"]), out isSuccess))
                        {
                            result.IsSuccess = isSuccess;
                        }

                        //计算未做题数量（用于调查）
                        if (!string.IsNullOrEmpty(result.OptionNum) && !string.IsNullOrEmpty(ToString(jsonObj["userAnswerList"])))
                        {
                            int n = 0;
                            bool r = int.TryParse(result.OptionNum, out n);
                            if (r == true)
                            {
                                result.UnFinishedCount = n - jsonObj["userAnswerList"].Count();
                            }                            
                        }

                        result.OptionImgList = ToString(jsonObj["optionImgList"]);
                        result.IsRecognise = ToString(jsonObj["isRecognise"]);
                        
                        //答题效验图片
                        int len = data.Length - 4 - length;
                        byte[] image = new byte[len];
                        Buffer.BlockCopy(data, 4 + length, image, 0, len);
                        result.AnswerImageData = image;

                        // Images are stored in a folder named by the test record's GuidForSave,
                        // created on first use.
                        string folderRoad = Path.Combine(GlobalConstant.ClassData_HtmlExerciseData, CurrentTestModel.GuidForSave.ToString());
                        if (!Directory.Exists(folderRoad))
                        {
                            Directory.CreateDirectory(folderRoad);
                        }
                        // One file per student id, so a resubmission overwrites the earlier image.
                        string imageRoad = Path.Combine(folderRoad, result.StuInfo.Id + ".jpg");
                        try
                        {
                            File.WriteAllBytes(imageRoad, image);
                            result.AnswerImagePath = imageRoad;
                        }
                        catch (Exception ex)
                        {
                            Log.Error(string.Format("{0}保存图片失败:{1}", result.StuInfo.Name, ex));
                        }
                    }
                    // A single change notification per packet lets bound views refresh after all
                    // fields are set.
                    Instance.CurrentTestModel.RaisePropertyChanged();
                }

            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

        }

        /// <summary>
        /// 保存Html课堂练习数据
        /// </summary>
        public void SaveHtmlExerciseData()
        {
            // Reads the record for the page that is current at save time, not the one the send
            // started on.
            SingleBoardTestModel boardExercise = InterCoursewareManage.Instance.GetBoardTestData(PageManager.Course.Instance.CurrentBoard.PageGuid);
            if (boardExercise == null)
            {
                return;
            }
            // At most one saved record per GuidForSave; a second save of the same exercise returns
            // here.
            if (InteractClassData.Instance.SingleHtmlExerciseData.FirstOrDefault(x => x.QuestionInfo.Id == boardExercise.GuidForSave.ToString()) != null)
            {
                return;
            }
            HtmlExerciseData htmlExerciseData = new HtmlExerciseData();
            H5QuesionInfo questioninfo = new H5QuesionInfo();
            questioninfo.Id = boardExercise.GuidForSave.ToString();
            questioninfo.Title = ClassModel.CurrentClass == null ? string.Empty : ClassModel.CurrentClass.ChapterName;
            questioninfo.BelongId = boardExercise.Id;
            // The sent package is copied as question.zip into the same per-exercise folder as the
            // answer images.
            if (File.Exists(boardExercise.HtmlZipPath))
            {
                string saveFolder = Path.Combine(GlobalConstant.ClassData_HtmlExerciseData, CurrentTestModel.GuidForSave.ToString());
                if (!Directory.Exists(saveFolder))
                {
                    Directory.CreateDirectory(saveFolder);
                }
                string saveFile = Path.Combine(saveFolder, "question.zip");
                try
                {
                    // File.Copy does not overwrite, so an existing question.zip raises an error
                    // that is logged, and ContentFilePath stays unset.
                    File.Copy(boardExercise.HtmlZipPath, saveFile);
                    // Saved paths are relative to the HTML exercise folder name plus the exercise
                    // guid, not absolute.
                    questioninfo.ContentFilePath = Path.Combine(GlobalConstant.FolderName_HtmlExercise, boardExercise.GuidForSave.ToString(), "question.zip");
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            }
            questioninfo.TimeLength = boardExercise.ConsummTimes;
            questioninfo.QuestionType = boardExercise.QuestionType;
            questioninfo.CorrectAnswer = boardExercise.RightAnswer;       // 这里是1------exerciemodel改后的值，不是原始值
            // No results or no online students gives "0%" and avoids dividing by zero.
            if (boardExercise.TestAnswerResult.Count == 0 || boardExercise.OnLineCount == 0)
            {
                questioninfo.CorrectRate = "0%";
            }
            else
            {
                List<TestAnswerResult> correctList;
                double correctPercent = 0;
                TirModel tir = TirManager.Instance.GetTirByName(boardExercise.QuestionType);
                //取以正确答案为主的问题类型（选择判断固定去全班完成数比值）
                if (tir.TirId == "t3")
                {
                    correctList = boardExercise.TestAnswerResult.Where(x => x.IsSubmit && x.Ans == boardExercise.OriginalRightAnswer).OrderBy(x => x.Finishtime).ToList();
                    // The rate divides by online students, not by submissions: 10 correct out of
                    // 20 online gives 0.5.
                    correctPercent = Math.Round((1.0 * correctList.Count) / boardExercise.OnLineCount, 2);
                }
                else if (tir.TirId == "t0" || tir.TirId == "t1")
                {
                    correctList = boardExercise.TestAnswerResult.Where(x => x.IsSubmit && x.Selected.ToUpper() == boardExercise.RightAnswer).OrderBy(x => x.Finishtime).ToList();
                    correctPercent = Math.Round((1.0 * correctList.Count) / boardExercise.OnLineCount, 2);
                }
                else
                {
                    // Other types average each result's RightPercent over the online count, so
                    // students who did not submit lower the rate.
                    correctPercent = Math.Round((1.0 * boardExercise.TestAnswerResult.Sum(x => x.RightPercent)) / boardExercise.OnLineCount, 2);
                }
                // The ratio rounded to two places is scaled to a percent: 0.5 becomes "50%".
                questioninfo.CorrectRate = (correctPercent * 100).ToString() + "%";
            }
            questioninfo.JoinExerciseSumNum = boardExercise.OnLineCount.ToString();
            questioninfo.SubmitNum = boardExercise.FinishedCount.ToString();
            List<ExerciseAnswerInfo> answerlist = new List<ExerciseAnswerInfo>();
            string answerImagePath = string.Empty;
            // Every student in the results gets an entry; only those who submitted get the time,
            // counts, score and image path.
            foreach (TestAnswerResult result in boardExercise.TestAnswerResult)
            {
                ExerciseAnswerInfo answerinfo = new ExerciseAnswerInfo();
                answerinfo.StudentId = result.StuInfo.Id;
                answerinfo.StudentName = result.StuInfo.Name;
                if (result.IsSubmit)
                {
                    // Only the image file name is kept, then rebased under the relative
                    // per-exercise folder.
                    answerImagePath = Path.GetFileName(result.AnswerImagePath);
                    answerinfo.AnswerImageFilePath = Path.Combine(GlobalConstant.FolderName_HtmlExercise, boardExercise.GuidForSave.ToString(), answerImagePath);
                    answerinfo.Times = result.Finishtime.ToString();
                    answerinfo.TrueNum = result.TrueNum;
                    answerinfo.ErrorNum = result.ErrorNum;
                    answerinfo.RightPercent = result.RightPercent.ToString();
                    answerinfo.AnswerReslut = result.AnswerReslut;
                    answerinfo.StartTime = result.StartTime;
                    answerinfo.EndTime = result.EndTime;
                    answerinfo.CheckNum = result.Checknum;
                    answerinfo.IsRecognise = result.IsRecognise;

                    answerinfo.OptionImgList = result.OptionImgList;
                    answerinfo.Score = result.Score;

                    answerinfo.OptionNum = result.OptionNum;
                }
                answerlist.Add(answerinfo);
            }
            htmlExerciseData.QuestionInfo = questioninfo;
            htmlExerciseData.StudentAnswerInfo = answerlist;
            // Adding the record here is what the duplicate check at the start of this method looks
            // for.
            InteractClassData.Instance.SingleHtmlExerciseData.Add(htmlExerciseData);
        }
    }
}
