/*
 * Pairs each student of a class, in list order, with an answer card or a pen, using a fresh view
 * model per student. Each SwitchStudentNotice from the current view model runs
 * viewModel_SwitchStudentNotice, which counts a success and shows the new card or pen number. It
 * then starts a background thread that waits briefly, builds the next student's view model, binds
 * it as DataContext on the UI thread and, after the last student, shows a full or partial success
 * summary. StartPenService switches between pen and card mode, restarts from the first student on
 * a change and keeps one success count per mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MireRa.ClassManager.Model;
using MireRa.ClassManager.ViewModel;
using MireRa.Device.AnswerCard;
using System.Windows.Documents;
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using System.Threading;
using MireRa.CommonUtils.PopWindow;
using WPFInterop;
using MireRa.Core.Pipe;
using System.Windows.Media;
using MireRa.ClassManager.Locators;

namespace MireRa.Modules.StudentManage
{
    /// <summary>
    /// OneKeyPairStudentView.xaml 的交互逻辑
    /// </summary>
    public partial class OneKeyPairStudentView
    {
        private string lastPairStudentName = string.Empty;
        public ClassModel currentClass;
        /// <summary>
        /// Pen listener shared by every student's view model; its PenEvent is reassigned for each
        /// student, and it is started only by StartPenService(true).
        /// </summary>
        private BulePenClient PenClient = new BulePenClient();
        ///全局变量,用于保存当前视图对应的ViewModel
        private OneKeyPairStudentViewModel currentOneKeyPairStudentViewModel;
        ///当前结束索引
        private int currentStudentIndex;

        ///配对成功个数
        private int sumSuccessCount;
        ///当前配对的学生
        private StudentModel CurrentStudent;
        ///弹窗是否弹出(写卡不弹出)
        private bool acceptSwitchNotice = true;
        ///配对线程列表
        private List<Thread> threadList = new List<Thread>();
        /// <summary>
        /// Only loads the XAML components; the public constructor chains to it before wiring
        /// events.
        /// </summary>
        private OneKeyPairStudentView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="classModel"></param>
        public OneKeyPairStudentView(ClassModel classModel)
            : this()
        {
            // Set before the first switch call below, because the worker thread reads
            // currentClass.Students.
            currentClass = classModel;
            this.Closing += OneKeyPairStudentView_Closing;
            // With no view model yet and null arguments, the teardown, number display and tally
            // are skipped, so this call only starts the worker that binds student index 0.
            viewModel_SwitchStudentNotice(null, null);
            // Removed again in the Closing handler.
            AnswerCardServer.GetInstance().AnswerCardDeviceArrived += OneKeyPairStudentView_AnswerCardDeviceArrived;
        }

        //当配对序列为写卡时重写相应方法
        void OneKeyPairStudentView_AnswerCardDeviceArrived(object sender, MireRa.Device.AnswerCard.DeviceEventArgs e)
        {
            // Only in card mode (isPenOrCard false) does a newly arrived answer-card device re-run
            // card initialization for the current student; in pen mode arrivals are ignored.
            if (!isPenOrCard)
            {
                if (currentOneKeyPairStudentViewModel != null)
                {
                    // Queued through the dispatcher because DataContext is a property of the
                    // window and must be set on its thread.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        DataContext =
                        currentOneKeyPairStudentViewModel;
                        currentOneKeyPairStudentViewModel.CardInitializtion();
                    }));
                }
            }
        }
        ///配对成功个数
        private int sumSuccessCount_card = 0;
        /// <summary>
        /// One counter per mode; sumSuccessCount mirrors whichever of the two belongs to the active
        /// mode.
        /// </summary>
        private int sumSuccessCount_pen = 0;
        ///当前配对的序列标记
        private bool isPenOrCard;

        ///重写序列启动方法（本地监听）
        public void StartPenService(bool sps)
        {
            // true selects pen mode, false card mode; both branches differ only in which counter
            // is copied and whether PenClient is started or stopped.
            if (sps == true)
            {
                if (currentOneKeyPairStudentViewModel != null)
                {
                    // Only a real mode change resets progress; repeating the current mode keeps
                    // the counters, the index and the bound student.
                    if (sps != isPenOrCard)
                    {
                        // Every worker thread started so far is aborted before the counters and
                        // currentStudentIndex are set back to zero.
                        foreach (var s in threadList)
                        {
                            s.Abort();
                        }
                        sumSuccessCount_pen = 0;
                        sumSuccessCount_card = 0;
                        currentStudentIndex = 0;
                        gridAllSuccess.Visibility = Visibility.Hidden;
                        tblFailCount.Text = "0";
                        gridPartSuccess.Visibility = Visibility.Hidden;
                        // acceptSwitchNotice must be true before the restart call, or the guard in
                        // viewModel_SwitchStudentNotice would return without starting the first
                        // student again.
                        acceptSwitchNotice = true;
                        // IsExistRepeated true keeps the coming switch call from counting the old
                        // view model as a success, and IsSuccess false skips the number display
                        // and the worker's delay.
                        currentOneKeyPairStudentViewModel.IsExistRepeated = true;
                        currentOneKeyPairStudentViewModel.IsSuccess = false;
                        // Disposes the current view model and starts a worker that binds the first
                        // student again.
                        viewModel_SwitchStudentNotice(null, null);
                        tblLastPairStudent.Text = "---";
                    }
                    // After a reset this is 0; without a mode change it is the pen count so far.
                    sumSuccessCount = sumSuccessCount_pen;
                }
                PenClient.Start();
                isPenOrCard = true;
            }
            else
            {
                if (currentOneKeyPairStudentViewModel != null)
                {
                    if (sps != isPenOrCard)
                    {
                        foreach (var s in threadList)
                        {
                            s.Abort();
                        }
                        sumSuccessCount_pen = 0;
                        sumSuccessCount_card = 0;
                        currentStudentIndex = 0;
                        gridAllSuccess.Visibility = Visibility.Hidden;
                        tblFailCount.Text = "0";
                        gridPartSuccess.Visibility = Visibility.Hidden;
                        acceptSwitchNotice = true;
                        currentOneKeyPairStudentViewModel.IsExistRepeated = true;
                        currentOneKeyPairStudentViewModel.IsSuccess = false;
                        viewModel_SwitchStudentNotice(null, null);
                        tblLastPairStudent.Text = "---";
                    }
                    sumSuccessCount = sumSuccessCount_card;
                }
                PenClient.Stop();
                isPenOrCard = false;
            }
            // Example: 30 students with 12 paired shows 12 paired and 18 waiting.
            tblTotalStudentSuccessNumber.Text = sumSuccessCount.ToString();
            tblTotalStudentWaitPair.Text = (currentClass.Students.Count - sumSuccessCount).ToString();
        }

        /// <summary>
        /// 关闭window事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OneKeyPairStudentView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (currentOneKeyPairStudentViewModel != null)
            {
                // Handlers are removed before Dispose so the window no longer reacts to this view
                // model.
                currentOneKeyPairStudentViewModel.SwitchStudentNotice -= viewModel_SwitchStudentNotice;
                currentOneKeyPairStudentViewModel.RequestNotice -= viewModel_RequestNotice;
                currentOneKeyPairStudentViewModel.Dispose();
            }
            AnswerCardServer.GetInstance().AnswerCardDeviceArrived -= OneKeyPairStudentView_AnswerCardDeviceArrived;
            AnswerCardServer.GetInstance().Stop();
            // PenEvent is cleared before stopping, so no pen id is forwarded to the disposed view
            // model from here on.
            PenClient.PenEvent = null;
            PenClient.Stop();
            foreach (var s in threadList)
            {
                s.Abort();
            }
        }

        /// <summary>
        /// 启动新的线程切换到下一个学生进行配对
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void viewModel_SwitchStudentNotice(object sender, NotificationEventArgs<string, bool> e)
        {
            //配对写卡专门设置（写卡先把弹窗关闭）
            if (!acceptSwitchNotice)
            {
                // acceptSwitchNotice is false from the moment a success shows its number until the worker thread
                // has waited and set it back to true. Switch notices in that window are dropped.
                return;
            }
            // The retiring view model loses its handlers and is disposed, yet its IsSuccess,
            // DeviceIdentification and numbers are still read just below.
            if (currentOneKeyPairStudentViewModel != null)
            {
                currentOneKeyPairStudentViewModel.SwitchStudentNotice -= viewModel_SwitchStudentNotice;
                currentOneKeyPairStudentViewModel.RequestNotice -= viewModel_RequestNotice;
                currentOneKeyPairStudentViewModel.Dispose();
                // 0 shows the paired card number, 1 the paired pen number; any other value shows
                // neither.
                if (currentOneKeyPairStudentViewModel.DeviceIdentification == 0)
                {
                    if (currentOneKeyPairStudentViewModel.IsSuccess)
                    {
                        // Blocks further switch notices until the worker has finished its delay,
                        // so the shown number is not replaced at once.
                        acceptSwitchNotice = false;
                        tblCardNumber.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#3595d9"));
                        tblCardNumber.Text = currentOneKeyPairStudentViewModel.CardNumber.ToString();
                    }
                }
                else if (currentOneKeyPairStudentViewModel.DeviceIdentification == 1)
                {
                    if (currentOneKeyPairStudentViewModel.IsSuccess)
                    {
                        acceptSwitchNotice = false;
                        tblCardNumber.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#3595d9"));
                        tblCardNumber.Text = currentOneKeyPairStudentViewModel.PenNumber;
                    }
                }
                this.UpdateLayout();
            }
            if (CurrentStudent != null)
            {
                tblLastPairStudent.Text = CurrentStudent.Name;
            }
            // A Data value of "1" marks the class as changed; a null argument, as from the
            // constructor or a mode switch, skips this.
            if (e != null && e.Data != null)
            {
                if (e.Data == "1")
                {
                    currentClass.HasChanged = true;
                }
            }
            if (currentOneKeyPairStudentViewModel != null)
            {
                //设置卡号，对配成功的计数
                if (!(currentOneKeyPairStudentViewModel.IsExistRepeated ?? true))
                {
                    if (currentOneKeyPairStudentViewModel.DeviceIdentification == 0)
                    {
                        sumSuccessCount_card++;
                        sumSuccessCount = sumSuccessCount_card;
                    }
                    else
                    {
                        sumSuccessCount_pen++;
                        sumSuccessCount = sumSuccessCount_pen;
                    }
                }
            }
            ///启动线程执行配对操作
            Thread t = new Thread(new ThreadStart(() =>
            {
                try
                {
                    // Once the index has passed the last student, no view model is built and only
                    // the summary step below runs.
                    if (currentStudentIndex < currentClass.Students.Count)
                    {
                        // The pen listener is detached and stopped before the next student and is
                        // not restarted in this method.
                        PenClient.PenEvent = null;
                        PenClient.Stop();

                        if (currentOneKeyPairStudentViewModel != null)
                        {
                            //判断是否确定为配对成功，成功则切换下一个学生
                            if (currentOneKeyPairStudentViewModel.IsSuccess)
                            {
                                if (currentOneKeyPairStudentViewModel.DeviceIdentification == 0)
                                {
                                    // The wait keeps the success number visible before the next
                                    // student's setup resets it to "---": 500 ms for a card, 2000
                                    // ms for a pen.
                                    Thread.Sleep(500);
                                }
                                else { 
                                    Thread.Sleep(2000);    
                                }
                                acceptSwitchNotice = true;
                            }
                        }
                        // Read on the worker thread; the field then points at the new student for
                        // the next switch call.
                        CurrentStudent = currentClass.Students[currentStudentIndex];
                        currentOneKeyPairStudentViewModel = ViewModelLocator.GetInstance().CreateOneKeyPairStudentViewModel(CurrentStudent);
                        currentOneKeyPairStudentViewModel.AutoFillCard = true;

                        currentOneKeyPairStudentViewModel.SwitchStudentNotice += viewModel_SwitchStudentNotice;
                        currentOneKeyPairStudentViewModel.RequestNotice += viewModel_RequestNotice;
                        // Lets the new view model switch between pen and card mode through
                        // StartPenService.
                        currentOneKeyPairStudentViewModel.EventStartPenService += StartPenService;
                        // The delegate reads currentOneKeyPairStudentViewModel when a pen id
                        // arrives, so the id goes to whichever view model is current then.
                        PenClient.PenEvent = delegate(string penId)
                        {
                            Log.Info(penId);
                            currentOneKeyPairStudentViewModel.StudentDetailViewModel_ReceivePenMsg(penId);
                        };
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            DataContext = currentOneKeyPairStudentViewModel;
                            tblCardNumber.Text = "---";
                            tblCardNumber.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#a2a2a2"));
                            if (!isPenOrCard)
                            {
                                currentOneKeyPairStudentViewModel.CardInitializtion();
                            }
                            else
                            {
                                currentOneKeyPairStudentViewModel.PenInitializtion();
                            }
                        }));
                    }
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // The queued action reads currentStudentIndex when the UI thread runs it.
                        // With 3 students, the pass at index 3 builds nothing and raises the index
                        // to 4, and 4 - 1 == 3 shows the summary.
                        if (currentStudentIndex - 1 == currentClass.Students.Count)
                        {
                            if (currentOneKeyPairStudentViewModel.DeviceIdentification == 0)
                            {
                                // A card number of -1 or 0 counts as not paired.
                                if (!currentClass.Students.Any(s => s.CardNumber == -1 || s.CardNumber == 0))
                                {
                                    gridAllSuccess.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    int failCount = currentClass.Students.Count(s => s.CardNumber == -1 || s.CardNumber == 0);
                                    tblFailCount.Text = failCount.ToString();
                                    gridPartSuccess.Visibility = Visibility.Visible;
                                }
                            }
                            else
                            {
                                // An empty pen number counts as not paired; the pen listener is
                                // stopped after the summary.
                                if (!currentClass.Students.Any(s => s.PenNumber == ""))
                                {
                                    gridAllSuccess.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    int failCount = currentClass.Students.Count(s => s.PenNumber == "");
                                    tblFailCount.Text = failCount.ToString();
                                    gridPartSuccess.Visibility = Visibility.Visible;
                                }
                                PenClient.Stop();
                            }
                        }
                        tblTotalStudentSuccessNumber.Text = sumSuccessCount.ToString();
                        tblTotalStudentWaitPair.Text = (currentClass.Students.Count - sumSuccessCount).ToString();
                    }));
                    // Raised after the UI action is queued, so that action may see the new value.
                    currentStudentIndex++;
                }
                catch (Exception)
                {
                    
                }
            }));
            // Background threads do not keep the process alive after the window's application
            // ends.
            t.IsBackground = true;
            threadList.Add(t);
            t.Start();
        }
 
        private void viewModel_RequestNotice(object sender, NotificationEventArgs<string, bool> e)
        {
            // Shows the view model's message in a modal popup; a null dialog result is passed back
            // as false.
            var confirm = new ConfirmPopWindow(ConfirmMessageType.Ok, e.Data, "关  闭").ShowDialog();
            e.Completed(confirm ?? false);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The Closing handler does all teardown when the window closes here.
            this.DialogResult = false;
            this.Close();
        }
    }
}
