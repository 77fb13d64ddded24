/*
 * Shows student messages as lines of text across the screen and keeps a scrollable record of them
 * in a popup. Messages from MessageClient are added to the shared record list
 * BarrageMsgManager.Instance.SourceItems and also queued; a thread-pool loop in MsgRun dequeues
 * them one at a time, waits in GetNullLine for a line with room, and adds each message to that
 * line's collection on the dispatcher thread. The record list is capped at MaxExistRecordNum
 * student messages by pushing the oldest entries onto BarrageMsgStack, and the More command pops
 * them back. IsLoadHistoryRecord suspends the cap while older records are being browsed. A
 * draggable toolbar maps click positions to start/pause, clear, record and exit, and closing the
 * window stops the loop and the client and saves the per-student tally built by CountBarrage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;
using MireRa.Core;
using MireRa.Modules.Barrage.Controls;
using BelraTro.MireRa.Communication.Data;
using System.Collections.ObjectModel;
using System.Collections;
using MireRa.CommonUtils.Logger;
using MireRa.CommonUtils;
using MireRa.Model;
using MireRa.Model.InteractClassData;
using System.Threading.Tasks;
using MireRa.Net;
using BelraTro.MireRa.Communication.Toolkit;
using BelraTro.MireRa.Communication.Data.TerminalData;

namespace MireRa.Modules.Barrage
{
    /// <summary>
    /// BarrageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BarrageWindow : Window, MireRa.Core.IAlwaysOnTop
    {
        /// <summary>
        /// Bound command for loading older records: OnMore runs it, and CanMore enables it only
        /// while the history stack holds a student message.
        /// </summary>
        public ICommand More { get; private set; }
        /// <summary>
        /// One collection per display line, indexed by grid row. InitSetting makes entry i the
        /// ItemsSource of listContainer[i], so adding a model here puts it on row i.
        /// </summary>
        public List<ObservableCollection<BarrageMsgModel>> listBarrageMsgSource { get; private set; }
        /// <summary>
        /// 生成随机数
        /// </summary>
        private Random random = new Random();
        /// <summary>
        /// 弹幕行数
        /// </summary>
        private int barrageLineNum = 8;
        /// <summary>
        /// 弹幕行高
        /// </summary>
        private int barrageLineHeight = 90;
        /// <summary>
        /// 顶部留空高度
        /// </summary>
        private double topMargin = 0;

        /// <summary>
        /// 是否暂停
        /// </summary>
        private bool isShowPause = false;
        /// <summary>
        /// 是否停止
        /// </summary>
        private bool isShowStop = false;

        /// <summary>
        /// Shared between the thread raising MsgArrived, which enqueues, and the MsgRun loop, which
        /// dequeues; both lock on the queue itself. Messages that arrive while paused wait here.
        /// </summary>
        private Queue<BarrageMsgModel> BarrageMsgQueue = new Queue<BarrageMsgModel>();

        /// <summary>
        /// Upper bound on items across all lines; SetBarrage waits while the total exceeds it.
        /// </summary>
        private int MaxNumOnShow = 12;

        /// <summary>
        /// Entry i sits in grid row i; GetNullLine chooses among these.
        /// </summary>
        private List<MessageContainer> listContainer = new List<MessageContainer>();

        /// <summary>
        /// Stays true until the first message of a window session adds a timestamp header to the
        /// record list; OnClosed sets it back to true.
        /// </summary>
        public bool IsNewTimeBarrage = true;

        /// <summary>
        /// Number of student messages kept in SourceItems before the oldest are moved to the
        /// history stack; OnMore also restores entries in batches of this size.
        /// </summary>
        public int MaxExistRecordNum = 30;

        /// <summary>
        /// Per-session tally of messages per student, appended to
        /// InteractClassData.Instance.SingleBarrageData on close; Order numbers it after the
        /// existing sessions.
        /// </summary>
        private SingleBarrageData TempSingleBarrageData;

        /// <summary>
        /// While true the record list is not trimmed, so restored or browsed entries stay. OnMore
        /// and scrolling up to the top set it; closing the popup or the window clears it.
        /// </summary>
        private bool IsLoadHistoryRecord = false;//是否加载历史记录
        public BarrageWindow()
        {
            InitializeComponent();
            More = new DelegateCommand(OnMore, CanMore);

            listBarrageMsgSource = new List<ObservableCollection<BarrageMsgModel>>();
            DataContext = this;
            // Must run before Start, which sets IsPaused on every entry of listContainer, and
            // before MsgRun, which indexes listBarrageMsgSource.
            InitSetting();
            TempSingleBarrageData = new SingleBarrageData();
            TempSingleBarrageData.Order = InteractClassData.Instance.SingleBarrageData.Count + 1;
            TempSingleBarrageData.StudentBarrageData = new List<StudentBarrageData>();
            // The welcome tip is shown once per application run; it is queued before the loop
            // starts, so it is the first item displayed.
            if (App.Current.IsBarrageFirstStart)
            {
                App.Current.IsBarrageFirstStart = false;
                BarrageMsgQueue.Enqueue(new BarrageMsgModel()
                {
                    Sender = string.Empty,
                    SendTime = DateTime.Now.ToString("HH:mm:ss"),
                    Msg = "欢迎使用弹幕功能！",
                    Content = "",
                    IsWelcomeTip = true
                });
            }

            // Subscribes to incoming messages and starts the client before the display loop is
            // queued on the thread pool.
            Start();          
            ThreadPool.QueueUserWorkItem(MsgRun);
            Loaded += BarrageWindow_Loaded;

            // Replaces the earlier DataContext, so bindings from here on resolve against the
            // shared message manager.
            DataContext = BarrageMsgManager.Instance;
            // A placeholder header fills an empty record list until the first message arrives.
            if (BarrageMsgManager.Instance.SourceItems.Count==0)
            {
                BarrageMsgManager.Instance.SourceItems.Add(new BarrageStarter()
                {
                    StartTime = "还没有学生发送弹幕哦"
                });
            }
        }

        private void OnMore()
        {
            IsLoadHistoryRecord = true;//加载历史记录
            
            // The insertions are posted to the dispatcher because SourceItems is a UI-bound
            // collection.
            Task.Factory.StartNew(() =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Trimming pushed items oldest-first, so each Pop yields the newest remaining
                    // older entry, and Insert(0) rebuilds chronological order above the current
                    // list. With 45 stacked items, 30 are restored and 15 remain.
                    if (BarrageMsgManager.Instance.BarrageMsgStack.Count >= MaxExistRecordNum)
                    {
                        for (int i = MaxExistRecordNum; i > 0; i--)
                        {
                            BarrageMsgManager.Instance.SourceItems.Insert(0, BarrageMsgManager.Instance.BarrageMsgStack.Pop());
                        } 
                    }
                    else
                    {
                        for (int i = BarrageMsgManager.Instance.BarrageMsgStack.Count; i > 0; i--)
                        {
                            BarrageMsgManager.Instance.SourceItems.Insert(0, BarrageMsgManager.Instance.BarrageMsgStack.Pop());
                        }
                    }
                    //if上一条是非学生信息，将其弹出
                    if (BarrageMsgManager.Instance.BarrageMsgStack.Count > 0 && BarrageMsgManager.Instance.BarrageMsgStack.Peek() != null && !BarrageMsgManager.Instance.BarrageMsgStack.Peek().IsStuMsg)
                    {
                        // Pulling a non-student entry such as a time header along keeps it with
                        // the messages that follow it.
                        BarrageMsgManager.Instance.SourceItems.Insert(0, BarrageMsgManager.Instance.BarrageMsgStack.Pop());
                    }
                }));
            });
        }

        private bool CanMore()
        {
            // Counts only student messages, so a stack holding only headers leaves the command
            // disabled; the enabled state is requeried when ScrollChanged calls
            // InvalidateRequerySuggested.
            return BarrageMsgManager.Instance.BarrageMsgStack.Where(x => x.IsStuMsg).Count() > 0;
        }

        private void BarrageWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Centres the 600-high record popup vertically in the layout: with an ActualHeight of
            // 1000, the offset is 200. The horizontal offset scales with GlobalConstantCU.Scale.
            POP_Record.VerticalOffset = (Layout.ActualHeight - 600) / 2;
            POP_Record.HorizontalOffset = -320 * GlobalConstantCU.Scale;
        }


        /// <summary>
        /// Handles one message from MessageClient: adds a session header once, checks the text and
        /// sender, queues the message for display, counts it per student and appends it to the
        /// record list.
        /// </summary>
        void Instance_MsgArrived(object sender, MireRa.Net.MsgDataEventArgs e)
        {            
            // The header is added on the dispatcher before the message is checked, so a blank
            // first message, or one from an unknown sender, still produces it.
            Dispatcher.Invoke(new Action(delegate()
            {
                if (IsNewTimeBarrage)
                {
                    // Removes a lone item, which is the constructor's placeholder when the list
                    // started empty.
                    if (BarrageMsgManager.Instance.SourceItems.Count == 1)
                    {
                        BarrageMsgManager.Instance.SourceItems.RemoveAt(0);
                    }
                    BarrageMsgManager.Instance.SourceItems.Add(new BarrageStarter()
                    {
                        StartTime = DateTime.Now.ToString("HH:mm:ss")
                    });
                    IsNewTimeBarrage = false;
                }
            }));
            try
            {
                // Newlines become spaces so the text stays on one line; for example, "a\nb "
                // becomes "a b".
                string msg = e.Msg.Message.Replace("\n", " ").Trim();

                if (string.IsNullOrEmpty(msg)) return;

                // Messages from ids that GetStuById cannot resolve are dropped without being
                // counted.
                var stuModel = BarrageMsgModel.GetStuById(e.Msg.StudentId);
                if (null == stuModel) return;

                BarrageMsgModel tempModel = new BarrageMsgModel()
                {
                    Sender = stuModel.Name,
                    SendTime = DateTime.Now.ToString("HH:mm:ss"),
                    Msg = stuModel.Name + "：" + msg,
                    Content = msg,
                    IsWelcomeTip = false
                };
                lock (BarrageMsgQueue)
                {
                    BarrageMsgQueue.Enqueue(tempModel);
                }
                // The tally stores the raw e.Msg.Message, not the trimmed text.
                CountBarrage(stuModel, e.Msg, true);
                BarrageMsgManager.Instance.NewBarrageMsg = tempModel;

                this.Dispatcher.Invoke(new Action(delegate
                {
                    // Shows the jump-to-latest indicator when the reader has scrolled up in a
                    // scrollable record list.
                    if (scrollViewer != null && !IsVerticalScrollBarAtButtom(scrollViewer) && scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible)
                    {
                        gridLatest.Visibility = System.Windows.Visibility.Visible;
                    }
                    // Trimming runs before the add, so the list can hold MaxExistRecordNum + 1
                    // student messages. At 30, nothing is moved and the add makes 31. The next
                    // message first moves items from the front, including any headers there, until
                    // 30 remain.
                    while (!IsLoadHistoryRecord && BarrageMsgManager.Instance.SourceItems.Where(x => x.IsStuMsg).Count() > MaxExistRecordNum)
                    {
                            var oldestItem = BarrageMsgManager.Instance.SourceItems[0];
                            BarrageMsgManager.Instance.BarrageMsgStack.Push(oldestItem);
                            BarrageMsgManager.Instance.SourceItems.Remove(oldestItem);
                    }
                    
                    BarrageMsgManager.Instance.SourceItems.Add(tempModel);
                }));
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread until OnClosed sets isShowStop. While paused, it yields
        /// with Sleep(0) and keeps checking the stop flag. Otherwise it calls SetBarrage and logs
        /// any exception, so one failure does not end the loop.
        /// </summary>
        private void MsgRun(object state)
        {
            while (true)
            {
                if (isShowPause)
                {
                    if (isShowStop)
                        break;
                    Thread.Sleep(0);
                    continue;
                }
                else
                {
                    if (isShowStop)
                        break;
                    try
                    {
                        SetBarrage();
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex);
                    }

                }

            }

        }

        public void SetBarrage()
        {
            if (BarrageMsgQueue.Count > 0)
            {
                int index = 1;
                BarrageMsgModel model;
                // Dequeues under the same lock that guards enqueues from the message handler.
                lock (BarrageMsgQueue)
                {
                    model = BarrageMsgQueue.Dequeue();
                }
                if (null != model)
                {
                    // Polls every 50 ms until the total number of items on all lines is at most
                    // MaxNumOnShow (12).
                    while (listBarrageMsgSource.Sum(r => r.Count) > MaxNumOnShow)
                    {
                        Thread.Sleep(50);
                    }

                    MessageContainer container = null;
                    // GetNullLine returns null when no line has room, so this retries until one
                    // does; each full scan sleeps 50 ms per line.
                    while (null == container)
                    {
                        container = GetNullLine();
                    }
                    this.Dispatcher.Invoke(new Action(delegate
                        {
                            // The welcome tip always goes on row barrageLineNum / 2 - 1, row 3 of
                            // 8, whatever free line was found. Other messages go on the free
                            // line's own row, because the +1 and -1 cancel.
                            if(model.IsWelcomeTip)
                            {
                                index = barrageLineNum / 2;
                            }
                            else
                            {
                                index = Grid.GetRow(container) + 1;
                            }
                            listBarrageMsgSource[index-1].Add(model);
                        })

                    );
                }

                // The 500 ms pause spaces out new messages, so at most two begin per second.
                Thread.Sleep(500);
            }

        }

        /// <summary>
        /// Builds barrageLineNum rows of barrageLineHeight each and pushes the grid down by half
        /// the leftover height to centre the block. With a ViewboxHeight of 1080, the block is 720
        /// high and topMargin is 180.
        /// </summary>
        public void InitSetting()
        {
            topMargin = (GlobalConstantCU.ViewboxHeight - barrageLineHeight * barrageLineNum) / 2;
            gridContainer.Margin = new Thickness(0, topMargin, 0, 0);
            for (int i = 0; i < barrageLineNum; i++)
            {
                var rd = new RowDefinition();
                rd.Height = new GridLength(barrageLineHeight);

                gridContainer.RowDefinitions.Add(rd);
            }

            // Each container's row equals its index in listContainer, which SetBarrage relies on
            // through Grid.GetRow.
            for (int i = 0; i < barrageLineNum; i++)
            {
                MessageContainer item = new MessageContainer();                
                gridContainer.Children.Add(item);
                Grid.SetRow(item, i);
                listContainer.Add(item);
            }

            for (int i = 0; i < barrageLineNum; i++)
            {
                listBarrageMsgSource.Add(new ObservableCollection<BarrageMsgModel>());
                listContainer[i].ItemsSource = listBarrageMsgSource[i];
            }
        }

        /// <summary>
        /// Returns a line that can take a new message, or null when none can.
        /// </summary>
        public MessageContainer GetNullLine()
        {
            // The first choice is a random line that shows nothing.
            List<MessageContainer> array = listContainer.Where(r => r.Items.Count == 0).ToList();
            MessageContainer container = array.Count > 0 ? array[random.Next(array.Count - 1)] : null;
            array.Clear();
            array = null;
            if (null == container)
            {
                // With no empty line, lines are tried in shuffled order, and the first whose
                // newest item has moved far enough is returned.
                List<MessageContainer> list = new List<MessageContainer>(listContainer);
                GetRandomArray(list);
                foreach (var content in list)
                {
                    Thread.Sleep(50);
                    if (content.Items.Count > 0)
                    {
                        double left = 0;
                        // This is the generated element of the line's last item; the line is
                        // skipped while that element is not yet generated or measured.
                        FrameworkElement frameworkElement = content.ItemContainerGenerator.ContainerFromIndex(content.Items.Count - 1) as FrameworkElement;
                        if (null == frameworkElement || frameworkElement.ActualWidth == 0)
                        {
                            continue;
                        }
                        double width1 = frameworkElement.ActualWidth;
                        if (null != frameworkElement)
                        {
                            // The transform is read on the dispatcher thread; if the element has
                            // no TranslateTransform, left stays 0.
                            this.Dispatcher.Invoke(
                                new Action(delegate
                                {
                                    var transform = frameworkElement.RenderTransform as TranslateTransform;
                                    if (null != transform)
                                        left = transform.X;

                                })
                            );
                        }

                        // Accepts the line when the newest item's X offset leaves more than 100 px
                        // between its right edge and the line's end. For a 1920-wide line and a
                        // 400-wide item, X must be below 1420.
                        if (content.ActualWidth - width1 - 100 > left)
                        {
                            container = content;
                            break;
                        }
                    }
                }

            }

            return container;

        }

        /// <summary>
        /// Shuffles in place by making Count swaps of two random positions, using a new Random on
        /// each call.
        /// </summary>
        public void GetRandomArray<T>(List<T> arr)
        {
            Random _r = new Random();
            var length = arr.Count;
            for (int i = 0; i < length; i++)
            {
                int g = _r.Next(0, arr.Count);
                int j = _r.Next(0, arr.Count);
                T temp = arr[g];
                arr[g] = arr[j];
                arr[j] = temp;
            }
        }

        /// <summary>
        /// Adds a time header, then loops without exit. Every 800 ms it trims the record list,
        /// shows the latest indicator when scrolled up, and feeds a fixed test message to both the
        /// display queue and the record list. Unlike Instance_MsgArrived, it adds the message after
        /// trimming, in a separate dispatcher call, and does not count it.
        /// </summary>
        private void CreateBarrageMsg(object o)
        {
            Dispatcher.Invoke(new Action(delegate()
            {
                BarrageMsgManager.Instance.SourceItems.Add(new BarrageStarter()
                {
                    StartTime = DateTime.Now.ToString("HH:mm:ss")
                });
            }));

            while (true)
            {
                this.Dispatcher.Invoke(new Action(delegate
                {
                    while (!IsLoadHistoryRecord && BarrageMsgManager.Instance.SourceItems.Where(x => x.IsStuMsg).Count() > MaxExistRecordNum)
                    {
                        var oldestItem = BarrageMsgManager.Instance.SourceItems[0];
                        BarrageMsgManager.Instance.BarrageMsgStack.Push(oldestItem);
                        BarrageMsgManager.Instance.SourceItems.Remove(oldestItem);
                    }
                    if (scrollViewer != null && !IsVerticalScrollBarAtButtom(scrollViewer) && scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible)
                    {
                        gridLatest.Visibility = System.Windows.Visibility.Visible;
                    } 
                }));
                BarrageMsgModel tempModel = new BarrageMsgModel()
                {
                    Sender = "学生",
                    SendTime = DateTime.Now.ToString("HH:mm:ss"),
                    Msg = "测试消息",
                    Content = "测试消息",
                    IsWelcomeTip = false
                }; ;
                lock (BarrageMsgQueue)
                {
                    BarrageMsgQueue.Enqueue(tempModel);
                }
                BarrageMsgManager.Instance.NewBarrageMsg = tempModel;
                this.Dispatcher.Invoke(new Action(delegate
                {
                    BarrageMsgManager.Instance.SourceItems.Add(tempModel);
                }));

                Thread.Sleep(800);
            }
        }

        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb thumb = (Thumb)sender;
            // The toolbar grid is positioned by its Canvas bottom and right offsets, so drag
            // deltas are negated: dragging 10 px right lowers Right by 10.
            double nowBottom = Canvas.GetBottom(grid) + (-1 * e.VerticalChange);
            double nowRight = Canvas.GetRight(grid) + (-1 * e.HorizontalChange);

            // Right is clamped to 0 first and then to ViewboxWidth minus the grid width. Bottom is
            // clamped to ViewboxHeight minus the thumb height first and then to 0, so 0 wins if
            // those bounds cross.
            if (nowRight <= 0)
            {
                nowRight = 0;
            }
            if (nowBottom >= GlobalConstantCU.ViewboxHeight - thumb.ActualHeight)
            {
                nowBottom = GlobalConstantCU.ViewboxHeight - thumb.ActualHeight;
            }
            if (nowBottom <= 0)
            {
                nowBottom = 0;
            }
            if (nowRight >= GlobalConstantCU.ViewboxWidth - grid.ActualWidth)
            {
                nowRight = GlobalConstantCU.ViewboxWidth - grid.ActualWidth; ;
            }
            Canvas.SetBottom(grid, nowBottom);
            Canvas.SetRight(grid, nowRight);
        }

        /// <summary>
        /// Time of the last left-button press, compared on release to tell a click from a longer
        /// press.
        /// </summary>
        private int TickCount = 0;
        /// <summary>
        /// Right edges of the four toolbar buttons in grid coordinates: [0,70) start or pause,
        /// [70,136) clear, [136,202) record, [202,272) exit.
        /// </summary>
        List<int> OffsetXList = new List<int>() { 70, 136, 202, 272 };
        /// <summary>
        /// Tracks whether display is running so the first button toggles; Start sets it true and
        /// Pause sets it false.
        /// </summary>
        bool IsStart = true;
        private void virtualHome_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var P = e.GetPosition(grid);

            var DownX = P.X;

            // Only releases within 200 ms of the press count as clicks, and longer presses such as
            // drags trigger nothing. For example, a release at X=150 within 150 ms toggles the
            // record panel.
            if (Environment.TickCount - TickCount < 200)
            {
                if (DownX < OffsetXList[0] && DownX >= 0)
                {
                    if (!IsStart)
                    {
                        Start();
                    }
                    else
                    {
                        Pause();
                    }
                }
                else if (DownX >= OffsetXList[0] && DownX < OffsetXList[1])
                {
                    Clear();
                }
                else if (DownX >= OffsetXList[1] && DownX < OffsetXList[2])
                {
                    // Mouse capture is released before the popup is toggled.
                    Mouse.Capture(null);
                    Record();
                }
                else if (DownX >= OffsetXList[2] && DownX < OffsetXList[3])
                {
                    Exit();
                }
            }
        }
        private void virtualHome_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TickCount = Environment.TickCount;
        }

        private void Start()
        {
            try
            {
                GlobalMethod.UnLockScreen();

                // Removing the handler before adding it keeps a single subscription, even though
                // Start runs at construction and on every resume.
                MessageClient.Instance.MsgArrived -= Instance_MsgArrived;
                MessageClient.Instance.MsgArrived += Instance_MsgArrived;
                MessageClient.Instance.Start(false);
                MutualFuncHelper.Instance.UpdateModulNetState(MutualFuncModule.Barrage, true);
                // Clearing isShowPause lets MsgRun resume dequeuing; each line's IsPaused is set
                // to match.
                isShowPause = false;
                for (int i = 0; i < barrageLineNum; i++)
                {
                    listContainer[i].IsPaused = false;
                }

                this.thumbStart.Visibility = Visibility.Hidden;
                thumbPause.Visibility = Visibility.Visible;
                HidePanel();
                IsStart = true;
            }
            catch (Exception ex)
            {
                Log.Error("BarrageMainWindow->Start()" + ex);
            }
        }

        /// <summary>
        /// Stops MsgRun from dequeuing but keeps the MsgArrived subscription, so new messages still
        /// reach the record list and wait in the queue until Start.
        /// </summary>
        private void Pause()
        {
            try
            {
                isShowPause = true;
                for (int i = 0; i < barrageLineNum; i++)
                {
                    listContainer[i].IsPaused = true;
                }

                thumbStart.Visibility = Visibility.Visible;
                thumbPause.Visibility = Visibility.Hidden;
                IsStart = false;
                HidePanel();
            }
            catch (Exception ex)
            {
                Log.Error("BarrageMainWindow->Pause()" + ex);
            }
        }

        /// <summary>
        /// Empties only what is on screen; queued messages, the record list and the tally are
        /// untouched.
        /// </summary>
        private void Clear()
        {
            for (int i = 0; i < barrageLineNum; i++)
            {
                listBarrageMsgSource[i].Clear();
            }
        }

        public void Exit()
        {
            try
            {

                // Closing runs OnClosed, which performs the teardown.
                this.Close();
            }
            catch (Exception ex)
            {
                Log.Error("BarrageMainWindow->Exit()" + ex);
            }

        }
        private void Stop()
        {
            // Detaches the handler before stopping the client, so no further messages reach this
            // window.
            MessageClient.Instance.MsgArrived -= Instance_MsgArrived;
            MessageClient.Instance.Stop();
        }
        protected override void OnClosed(EventArgs e)
        {
            // Setting isShowStop first ends MsgRun's loop at its next check.
            isShowStop = true;
            Stop();
            MutualFuncHelper.Instance.UpdateModulNetState(MutualFuncModule.Barrage, false);
            MutualFuncHelper.Instance.UpdateModulWinState(MutualFuncModule.Barrage, false);

            // The session record is added once, even if nothing was counted. The field is then
            // nulled, so CountBarrage cannot be used after close.
            if (!InteractClassData.Instance.SingleBarrageData.Contains(TempSingleBarrageData))
            {
                InteractClassData.Instance.SingleBarrageData.Add(TempSingleBarrageData);
            }
            TempSingleBarrageData = null;
            IsNewTimeBarrage = true;//及时清空数据
            IsLoadHistoryRecord = false;//及时清空数据
            base.OnClosed(e);
        }

        /// <summary>
        /// Appends the message to the session tally under its student, creating the student's entry
        /// on their first message. IsShowName is stored as "True" or "False", and the time as
        /// "yyyy-MM-dd HH:mm:ss".
        /// </summary>
        private void CountBarrage(StudentModel model, BarrageMessageData msg, bool isShowName)
        {
            var temp = TempSingleBarrageData.StudentBarrageData.FirstOrDefault(x => x.StudentId == model.Id);
            if (null == temp)
            {
                TempSingleBarrageData.StudentBarrageData.Add(new StudentBarrageData()
                {
                    StudentId = model.Id,
                    StudentName = model.Name,
                    StudentBarrage = new List<StudentBarrage>()
                    {
                        new StudentBarrage(){
                            Content=msg.Message, IsShowName=isShowName.ToString(), Time=msg.Time.ToString("yyyy-MM-dd HH:mm:ss")
                        }
                    }
                });
            }
            else
            {
                temp.StudentBarrage.Add(new StudentBarrage()
                {
                    Content = msg.Message,
                    IsShowName = isShowName.ToString(),
                    Time = msg.Time.ToString("yyyy-MM-dd HH:mm:ss")
                });
            }
        }

        private void HidePanel()
        {
            POP_Record.IsOpen = false;
        }

        private void ShowPanel()
        {
            POP_Record.IsOpen = true;
        }

        private void Record()
        {
            // Toggles the record popup between open and closed.
            if (!POP_Record.IsOpen)
            {
                ShowPanel();
            }
            else
            {
                HidePanel();
            }
        }

        private ScrollViewer scrollViewer;
        private void POP_Record_Opened(object sender, EventArgs e)
        {
            // The ScrollViewer is found and its ScrollChanged hooked once, on the first opening.
            if (scrollViewer == null)
            {
                scrollViewer = VisualTreeHelperEx.FindChild<ScrollViewer>(itemControl1);
                scrollViewer.ScrollChanged += scrollViewer_ScrollChanged;
            }
            if (scrollViewer != null && !IsVerticalScrollBarAtButtom(scrollViewer) && scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible)
            {
                gridLatest.Visibility = System.Windows.Visibility.Visible;
            }

            // Repeats the indicator check and applies, on the dispatcher, the same trimming
            // Instance_MsgArrived uses.
            Task.Factory.StartNew(() =>
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    if (scrollViewer != null && !IsVerticalScrollBarAtButtom(scrollViewer) && scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible)
                    {
                        gridLatest.Visibility = System.Windows.Visibility.Visible;
                    }
                    while (!IsLoadHistoryRecord && BarrageMsgManager.Instance.SourceItems.Where(x => x.IsStuMsg).Count() > MaxExistRecordNum)
                    {
                        var oldestItem = BarrageMsgManager.Instance.SourceItems[0];
                        BarrageMsgManager.Instance.BarrageMsgStack.Push(oldestItem);
                        BarrageMsgManager.Instance.SourceItems.Remove(oldestItem);
                    }
                }));
            });
            
                    // Opening scrolls to the newest record.
                    if (null != scrollViewer)
                    {
                        scrollViewer.ScrollToBottom();
                    }
        }

        void scrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Hides the latest indicator once the reader reaches the bottom.
            if (IsVerticalScrollBarAtButtom(sender as ScrollViewer))
            {
                gridLatest.Visibility = System.Windows.Visibility.Collapsed;
            }
            // Within 30 px of the top with the scrollbar shown, the More button's enabled state is
            // requeried. awayFromTop limits this to once per approach and is reset after leaving that
            // zone.
            if (scrollViewer.VerticalOffset < 30 && scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible)
            {
                CommandManager.InvalidateRequerySuggested();
                if (awayFromTop)
                {
                    awayFromTop = false;
                    if (e.VerticalChange < 0)
                    {
                        // Only an upward scroll into the top zone suspends trimming, so records
                        // being browsed are not moved back to the stack by new messages.
                        IsLoadHistoryRecord = true;
                    }
                }              
            }
            else
            {
                awayFromTop = true;
            }

        }

        /// <summary>
        /// True whenever the view is outside the 30 px top zone.
        /// </summary>
        private bool awayFromTop = true;

        /// <summary>
        /// Reports the bottom when offset plus viewport equals extent exactly, for example 400 +
        /// 300 = 700. An offset of 0 counts as not at the bottom, and a Disabled or Hidden
        /// scrollbar setting counts as at the bottom.
        /// </summary>
        public bool IsVerticalScrollBarAtButtom(ScrollViewer _scrollViewer)
        {
            bool result = false;
            double verticalOffSet = _scrollViewer.VerticalOffset;
            double height = _scrollViewer.ViewportHeight;
            double extentHeight = _scrollViewer.ExtentHeight;
            if (verticalOffSet == 0)
            {
                result = false;
            }
            else
            {
                if (verticalOffSet + height == extentHeight)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            if (_scrollViewer.VerticalScrollBarVisibility == ScrollBarVisibility.Disabled || _scrollViewer.VerticalScrollBarVisibility == ScrollBarVisibility.Hidden)
            {
                result = true;
            }
            return result;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            POP_Record.IsOpen = false;
        }

        private void POP_Record_Closed(object sender, EventArgs e)
        {
            // Closing the popup lets trimming resume on the next message or opening.
            IsLoadHistoryRecord = false;//关闭时加载最新记录
        }

        private void gridLatest_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Jumping to the newest record also makes ScrollChanged hide the indicator.
            if (null != scrollViewer)
            {
                scrollViewer.ScrollToBottom();
            }
        }

    }
}
