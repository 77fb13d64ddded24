/*
 * Shows a strip of group-scoring tiles in a draggable window and keeps them in step with the
 * class's groups and remote controllers. Each group gets two ScoreControl tiles that share one
 * ScoreModel: a full tile in stackPanel and a compact one in stackPanel_min. scoreControlList
 * holds the full tiles in the same order as stackPanel. The add, remove and remote-command paths
 * change the list and both panels together, so index i means the same group everywhere. When a
 * user is signed in, SetGroupScoreItem copies tile scores into the class's GroupModel objects and
 * sends them over UdpCommandSender; it is also passed to each full tile as a callback.
 */
using MireRa.CommonUtils;
using MireRa.CommonUtils.JsonObject;
using MireRa.Controls;
using MireRa.Core;
using MireRa.Core.Config;
using MireRa.Framework;
using MireRa.Model;
using MireRa.Modules;
using MireRa.Net;
using MireRa.NetTask;
using MireRa.RemoteControl;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelraTro.MireRa.Communication.Data;
using BelraTro.MireRa.Communication.Data.Command;

namespace MireRa.Modules.Tools.GroupScore
{
    /// <summary>
    /// ScoreWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ScoreWindow : DragWindow, INotifyPropertyChanged, IWindowControllable ,IAlwaysOnTop
    {
        #region 事件
        /// <summary>
        /// Min_Click and MinimizeByRemote raise this only after SetMinimize, and SetMinimize runs
        /// only when something has subscribed.
        /// </summary>
        public event EventHandler OnMinmizeTrans;
        public event EventHandler OnRestoreTrans;
        public event EventHandler OnMaximizeTrans;
        #endregion

        #region 属性、字段
        /// <summary>
        /// Static, so every window shares it; SetGroupScoreItem overwrites it with its own list, so
        /// it refers to whichever window last pushed scores.
        /// </summary>
        public static List<ScoreControl> staticscoreControlList;
        public List<ScoreControl> scoreControlList;
        public static bool StaticIsMin = false;

        /// <summary>
        /// These names are handed to VisualStateManager.GoToElementState and must match state names
        /// the window's visual states define.
        /// </summary>
        private const string VSN_NORMAL = "Normal";
        private const string VSN_MINIMIZED = "Minimized";
        #endregion


        /// <summary>
        /// Maps the index kept in a button Tag and in CustomConfiguration.LastGroupScore to an
        /// image file-name prefix; only keys 0 to 5 exist, and SetImageSource fails on any other
        /// key.
        /// </summary>
        Dictionary<int, string> dicScoreImage= new Dictionary<int, string> { { 0, "小红花" }, { 1, "星星" }, { 2, "点赞" }, { 3, "爱心" }, { 4, "勋章" }, { 5, "打分板" } };
        
        public ScoreWindow()
        {
            // Must run first, because LoadedScore fills stackPanel and stackPanel_min, which this
            // call creates.
            InitializeComponent();
            //小组评分
            scoreControlList = new List<ScoreControl>();

            // _isSet already starts false, so this assignment raises no change notification.
            IsSet = false;
            OnMinimizeWindow += new Action(ScoreWindow_OnMinimizeWindow);
            OnRestoreWindow += new Action(ScoreWindow_OnRestoreWindow);
            OnMaximizeWindow += new Action(DragWindow_Maximize);

            // Tiles are built before SetImageSource so the saved award image reaches every model
            // that was just created.
            LoadedScore();

            SetImageSource(CustomConfiguration.LastGroupScore);
        }

        void ScoreWindow_OnRestoreWindow()
        {
            if (OnRestoreTrans != null)
            {
                OnRestoreTrans(this, null);
            }
        }

        void ScoreWindow_OnMinimizeWindow()
        {
            // Min_Click ignores its arguments, so a minimize requested through the base window
            // takes the same path as a button click.
            Min_Click(null, null);
        }

        public bool _isSet;

        /// <summary>
        /// Both OnPropertyChanged and Notify raise the same PropertyChanged event, so listeners get
        /// two notifications for each change.
        /// </summary>
        public bool IsSet
        {
            get { return _isSet; }
            set
            {
                if (_isSet != value)
                {
                    _isSet = value;
                    this.OnPropertyChanged("IsSet");
                    Notify("IsSet");
                }
            }
        }

        /// <summary>
        /// 加载评分
        /// </summary>
        private void LoadedScore()
        {
            #region 每次进来恢复小组信息
            // With no user there is no class to mirror, so four default tiles are built and
            // nothing is synced or sent; otherwise one tile is built for each non-null group, with
            // Order taken from the group's index plus one.
            if (App.User == null)
            {
                //加载默认的四组
                for (int i = 0; i < 4; i++)
                {
                    var tempMod = new ScoreModel { Order = i + 1, Score = 0 };

                    // Only the first tile has zero margin; every later tile gets a 12-unit left
                    // gap from its neighbour.
                    if (i == 0)
                    {
                        var scoreControl = new ScoreControl(SetGroupScoreItem, tempMod, new Thickness(), false);
                        scoreControlList.Add(scoreControl);
                        stackPanel.Children.Add(scoreControl);

                        // The compact tile reuses tempMod, so score and image changes show in both
                        // strips; it gets no callback, so it never triggers a sync itself.
                        stackPanel_min.Children.Add(new ScoreControl(tempMod, new Thickness(), true));
                    }
                    else
                    {
                        var scoreControl = new ScoreControl(SetGroupScoreItem, tempMod, new Thickness(12, 0, 0, 0), false);
                        scoreControlList.Add(scoreControl);
                        stackPanel.Children.Add(scoreControl);

                        stackPanel_min.Children.Add(new ScoreControl(tempMod, new Thickness(12, 0, 0, 0), true));
                    }
                }
            }
            else
            {
                for (int i = 0; i < ClassModel.CurrentClass.Groups.Count; i++)
                {
                    if (ClassModel.CurrentClass.Groups[i] != null)
                    {
                        var tempModel = new ScoreModel { Order = i + 1, Score = 0 };

                        if (i == 0)
                        {
                            var scoreControl = new ScoreControl(SetGroupScoreItem, tempModel, new Thickness(), false);
                            scoreControlList.Add(scoreControl);
                            stackPanel.Children.Add(scoreControl);

                            stackPanel_min.Children.Add(new ScoreControl(tempModel, new Thickness(), true));
                        }
                        else
                        {
                            var scoreControl = new ScoreControl(SetGroupScoreItem, tempModel, new Thickness(12, 0, 0, 0), false);
                            scoreControlList.Add(scoreControl);
                            stackPanel.Children.Add(scoreControl);

                            stackPanel_min.Children.Add(new ScoreControl(tempModel, new Thickness(12, 0, 0, 0), true));
                        }
                    }
                }
                // 15 tiles is the cap. Reduce needs more than two tiles and more tiles than
                // groups; with 3 groups there are 3 tiles, so Reduce starts disabled.
                btnAdd.IsEnabled = stackPanel.Children.Count < 15;
                btnReduce.IsEnabled = stackPanel.Children.Count > 2 && stackPanel.Children.Count > ClassModel.CurrentClass.Groups.Count;

                // Pushes the initial zero scores so the class's groups and the server start out
                // matching the tiles.
                SetGroupScoreItem();
            }


            #endregion

        }

        #region 窗口事件

        /// <summary>
        /// 拖拽
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove is valid only while the left button is held, so plain mouse moves are
            // ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }



        /// <summary>
        /// 最小化事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Min_Click(object sender, RoutedEventArgs e)
        {
            // The state change and IsMinimize happen in every case; SetMinimize and the event
            // happen only when OnMinmizeTrans has a subscriber.
            VisualStateManager.GoToElementState(this, VSN_MINIMIZED, false);

            if (OnMinmizeTrans != null)
            {
                SetMinimize();

                OnMinmizeTrans(this, null);
            }

            IsMinimize = true;
        }

        /// <summary>
        /// 最大化事件
        /// </summary>
        public void DragWindow_Maximize()
        {

            // Listeners get both OnMaximizeTrans and OnRestoreTrans, in that order, with
            // IsMinimize cleared between the two.
            VisualStateManager.GoToElementState(this, VSN_NORMAL, false);

            if (OnMaximizeTrans != null)
            {

                OnMaximizeTrans(this, null);
            }

            IsMinimize = false;

            if (OnRestoreTrans != null)
            {
                OnRestoreTrans(this, null);
            }
        }

        /// <summary>
        /// 关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Hiding rather than closing keeps the tiles and their scores for the next time the
            // window is shown.
            Hide();
        }

        /// <summary>
        /// 切换固定状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Set_Click(object sender, RoutedEventArgs e)
        {
            IsSet = !IsSet;
        }
        /// <summary>
        /// 增加小组
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // More than 14 means 15 tiles are already shown, which is the cap that btnAdd also
            // enforces.
            if (stackPanel.Children.Count > 14)
            {
                //已超过最大数量
                return;
            }

            // New tiles copy the first tile's award image so every group shows the same icon. When
            // no tile exists yet, the model keeps its default image.
            var tempModel = new ScoreModel { Order = stackPanel.Children.Count + 1, Score = 0 };
            if (scoreControlList.Count > 0)
                tempModel.ScoreImage = scoreControlList[0].Model.ScoreImage;

            // A new tile always gets the 12-unit gap, even when it becomes the only tile.
            var scoreControl = new ScoreControl(SetGroupScoreItem, tempModel, new Thickness(12, 0, 0, 0), false);

            scoreControlList.Add(scoreControl);

            stackPanel.Children.Add(scoreControl);

            stackPanel_min.Children.Add(new ScoreControl(tempModel, new Thickness(12, 0, 0, 0), true));


            // Going from 14 to 15 tiles disables Add.
            btnAdd.IsEnabled = stackPanel.Children.Count < 15;


            // With no user, tiles can be removed down to one. With a user, only tiles beyond the
            // group count can be removed, and only that path syncs the scores.
            if (App.User == null)
                btnReduce.IsEnabled = stackPanel.Children.Count > 1;
            else
            {
                btnReduce.IsEnabled = stackPanel.Children.Count > ClassModel.CurrentClass.Groups.Count;
                SetGroupScoreItem();
            }


            // Scrolls to bring the newly appended tile into view.
            scrollViewer.ScrollToRightEnd();


            // The pool thread waits 100 ms and then returns to the dispatcher, giving layout time
            // to update mainBorder.ActualWidth. X is then clamped so the wider border stays inside
            // ViewboxWidth; with a width of 1920 and a border of 1000, X is capped at 920.
            ThreadPool.QueueUserWorkItem((state) =>
            {
                Thread.Sleep(100);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (this.myTranslate.X > GlobalConstantCU.ViewboxWidth - mainBorder.ActualWidth)
                    {
                        this.myTranslate.X = GlobalConstantCU.ViewboxWidth - mainBorder.ActualWidth;
                    }
                }));
            });
        }
        /// <summary>
        /// 减少小组
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Reduce_Click(object sender, RoutedEventArgs e)
        {
            if (App.User == null)
            {
                if (stackPanel.Children.Count <= 1)
                {
                    return;
                }

                // The last tile is removed from stackPanel, stackPanel_min and scoreControlList
                // together so their indices stay aligned.
                var index = stackPanel.Children.Count - 1;
                stackPanel.Children.RemoveAt(index);
                stackPanel_min.Children.RemoveAt(stackPanel_min.Children.Count - 1);

                scoreControlList.RemoveAt(index);
                btnAdd.IsEnabled = stackPanel.Children.Count < 15;
                btnReduce.IsEnabled = stackPanel.Children.Count > 1;
            }
            else
            {
                #region 分组表里面已经添加的不能直接移除
                // Tiles backed by groups in the class can't be removed; with 4 groups and 5 tiles,
                // one removal works and the next returns here.
                if (stackPanel.Children.Count <= ClassModel.CurrentClass.Groups.Count)
                {
                    return;
                }

                var index = stackPanel.Children.Count - 1;
                stackPanel.Children.RemoveAt(index);
                stackPanel_min.Children.RemoveAt(stackPanel_min.Children.Count - 1);

                scoreControlList.RemoveAt(index);
                btnAdd.IsEnabled = stackPanel.Children.Count < 15;
                btnReduce.IsEnabled = stackPanel.Children.Count > ClassModel.CurrentClass.Groups.Count;

                // Resends scores after the removal; only group-backed tiles are sent, so the
                // removed extra tile drops out of nothing.
                SetGroupScoreItem();
                #endregion
            }

        }
        #endregion

        #region 绑定

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the same event as OnPropertyChanged; the IsSet and IsMin setters call both.
        /// </summary>
        protected void Notify(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        public bool _isMin;

        /// <summary>
        /// Follows the same double-notification pattern as IsSet.
        /// </summary>
        public bool IsMin
        {
            get { return this._isMin; }
            set
            {
                if (this._isMin != value)
                {
                    this._isMin = value;
                    this.OnPropertyChanged("IsMin");
                    Notify("IsMin");
                }
            }
        }

        #endregion

        public void SetGroupScoreItem()
        {
            List<GroupInfoCmd> groupInfos1 = new List<GroupInfoCmd>();
            // Publishes this window's tile list through the static field before syncing.
            staticscoreControlList = scoreControlList;

            for (var i = 0; i < ClassModel.CurrentClass.Groups.Count; i++)
            {
                if (ClassModel.CurrentClass.Groups[i] == null)
                    continue;
                string temp = ClassModel.CurrentClass.Groups[i].Id;
                string temp1 = string.Empty;
                // Groups whose Id has no entry in GroupIdDic are skipped entirely: they are
                // neither sent nor given a new FlowerCount. The id that is sent is the key found
                // for that value.
                if (MireRa.Net.ClassManager.Instance.GroupIdDic.TryGetKey(temp, out temp1))
                {
                    GroupInfoCmd groupInfo1 = new GroupInfoCmd();
                    groupInfo1.Name = ClassModel.CurrentClass.Groups[i].Name;
                    // The score comes from the tile at the group's index, or 0 if there are fewer
                    // tiles than groups; with 3 tiles, the group at index 3 gets 0.
                    groupInfo1.Score = scoreControlList.Count < (i + 1) ? 0 : scoreControlList[i].Model.Score;
                    groupInfo1.Id = temp1;
                    groupInfos1.Add(groupInfo1);

                    if (scoreControlList.Count < (i + 1))
                        ClassModel.CurrentClass.Groups[i].FlowerCount = 0;
                    else
                        ClassModel.CurrentClass.Groups[i].FlowerCount = scoreControlList[i].Model.Score;
                }
            }

            // The command is sent even when no group was matched, in which case GroupsInfo is an
            // empty list.
            UdpCommandSender.Instance.Send(new GroupCommand { CommandTargetType = CommandTargetType.ToServer, GroupsInfo = groupInfos1 }, 0u);
        }

        /// <summary>
        /// 设置为课堂信息记录仪
        /// </summary>
        public void SetClassStatusInfoRecorder()
        {
            // Collects every tile's score, including extra tiles beyond the class's groups, in
            // tile order.
            var score = new List<int>();
            for (int i = 0; i < scoreControlList.Count; i++)
            {
                score.Add(scoreControlList[i].Model.Score);
            }

            // The group count sent with the scores is at least 1; a class with no groups reports
            // 1.
            TeacherNotifyCommandData data = new TeacherNotifyCommandData() { Command = TeacherNotifyOperType.PushGroupAwardsInfo, CommandParams = new ParamPair<int, List<int>>(ClassModel.CurrentClass.Groups.Count < 1 ? 1 : ClassModel.CurrentClass.Groups.Count, score) };
            string jsonData = JsonHelper.Serialize<TeacherNotifyCommandData>(data);
            // The command is serialized to JSON and sent to the remote controller as UTF-8 bytes.
            // The same list is then stored on the current recorder.
            MobilePlatformController.Instance.NotifyRemoteController(Encoding.UTF8.GetBytes(jsonData), true);
            ClassStatusInfoRecorder.CurrentRecorder.GroupAwardsList = score;
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // The controller is told about every left press before the window's normal handling
            // sees it.
            MobilePlatformController.Instance.OnMouseButtonStatusHooked();
            base.OnPreviewMouseLeftButtonDown(e);
        }

        public void ResponseToControl(LocalWindowOperCommandData remoteControllerCommand)
        {
            if (remoteControllerCommand == null)
                return;
            switch (remoteControllerCommand.Command)
            {
                case LocalWindowOperType.AddOneGroup:
                    // Scrolls to the end first so the tile that Add_Click appends is in view.
                    this.scrollViewer.ScrollToEnd();
                    Add_Click(null, null);
                    break;
                case LocalWindowOperType.RemoveOneGroup:
                    // Scrolls left by 119 from the current offset and then removes the last tile;
                    // if Reduce_Click refuses the removal, the scroll still happens.
                    double currX = scrollViewer.HorizontalOffset;
                    scrollViewer.ScrollToHorizontalOffset(currX - 119);
                    Reduce_Click(null, null);
                    break;
                case LocalWindowOperType.CloseGroupAwards:
                    MinimizeByRemote();
                    break;
                case LocalWindowOperType.AddAwardForSelectedGroup:
                    if (remoteControllerCommand.CommandParams != null)
                    {
                        if (remoteControllerCommand.CommandParams.GroupIndex != null && remoteControllerCommand.CommandParams.CurrentGroupScore != null)
                        {
                            try
                            {
                                // GroupIndex is 1-based, so 1 becomes 0. An index out of range is
                                // logged and the method returns, which skips the sync below.
                                int index = (int)(remoteControllerCommand.CommandParams.GroupIndex - 1);
                                if (index < 0 || index >= scoreControlList.Count)
                                {
                                    Logger.Log.Info("命令参数异常：添加分数的时候组索引index为" + index + ",小于零或者大于等于总组数" + scoreControlList.Count);
                                    return;
                                }
                                // The visible start index is the offset divided by 107, rounded
                                // up. If the target is 9 or more past that start, the view scrolls
                                // to (index-9)*119; if the target is at or before the start, it
                                // scrolls to index*119. For example, offset 0 and index 12 gives
                                // start 0, so the view scrolls to 357. Offset 300 and index 0
                                // gives start 3, so the view scrolls to 0.
                                double scrollItemNum = Math.Ceiling(scrollViewer.HorizontalOffset / 107);
                                if (index - scrollItemNum >= 9)
                                {
                                    this.scrollViewer.ScrollToHorizontalOffset((index - 9) * 119);
                                }
                                if (index + 1 <= scrollItemNum)
                                {
                                    this.scrollViewer.ScrollToHorizontalOffset(index * 119);
                                }

                                // The remote sends the group's new total, not a change, so the
                                // score is assigned directly; the Remove case below does the same.
                                int currentScore = (int)remoteControllerCommand.CommandParams.CurrentGroupScore;
                                scoreControlList[index].Model.Score = currentScore;
                            }
                            catch (Exception ex)
                            {
                                Logger.Log.Error("AddAwardForSelectedGroup->" + ex);
                            }

                            this.SetGroupScoreItem();
                        }
                    }
                    break;
                // This case matches AddAwardForSelectedGroup except for the log text; which case
                // fires does not change how the score is set.
                case LocalWindowOperType.RemoveAwardForSelectedGroup:
                    if (remoteControllerCommand.CommandParams != null)
                    {
                        if (remoteControllerCommand.CommandParams.GroupIndex != null && remoteControllerCommand.CommandParams.CurrentGroupScore != null)
                        {
                            try
                            {
                                int index = (int)(remoteControllerCommand.CommandParams.GroupIndex - 1);
                                if (index < 0 || index >= scoreControlList.Count)
                                {
                                    Logger.Log.Info("命令参数异常：减去分数的时候组索引index为" + index + ",小于零或者大于等于总组数" + scoreControlList.Count);
                                    return;
                                }
                                double scrollItemNum = Math.Ceiling(scrollViewer.HorizontalOffset / 107);
                                if (index - scrollItemNum >= 9)
                                {
                                    this.scrollViewer.ScrollToHorizontalOffset((index - 9) * 119);
                                }
                                if (index + 1 <= scrollItemNum)
                                {
                                    this.scrollViewer.ScrollToHorizontalOffset(index * 119);
                                }

                                int currentScore = (int)(remoteControllerCommand.CommandParams.CurrentGroupScore);
                                scoreControlList[index].Model.Score = currentScore;
                            }
                            catch (Exception ex)
                            {
                                Logger.Log.Error("RemoveAwardForSelectedGroup->" + ex);
                            }

                            this.SetGroupScoreItem();
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        private void scrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Turning the wheel up moves the view right by 50, and any other delta moves it left
            // by 50, so the vertical wheel pans horizontally.
            if (e.Delta > 0)
            {
                scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset + 50);
            }
            else
            {
                scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - 50);
            }
        }

        //直接将界面切换成最小化状态
        private void MinimizeByRemote()
        {
            // This is the same as Min_Click, except the current translate is first saved into
            // lastTranslate.
            VisualStateManager.GoToElementState(this, VSN_MINIMIZED, false);
            lastTranslate = new Point(myTranslate.X, myTranslate.Y);
            if (OnMinmizeTrans != null)
            {
                SetMinimize();
                OnMinmizeTrans(this, null);
            }
            IsMinimize = true;
        }

        private void scrollViewer_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Dragging the window is turned off while the pointer moves over the tile strip, so
            // scrolling gestures are not taken as window drags.
            canDrag = false;
        }

        private void scrollViewer_MouseLeave(object sender, MouseEventArgs e)
        {
            // Dragging is turned back on once the pointer leaves the strip.
            canDrag = true;
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            TImageButton btn = sender as TImageButton;
            // The button's Tag holds the image index. It is applied now and saved, so the next
            // constructor call picks the same image.
            SetImageSource(btn.Tag.ToString());
            CustomConfiguration.LastGroupScore = btn.Tag.ToString();
        }

        private void SetImageSource(string str)
        {
            string source = string.Empty;

            // A null or empty value falls back to index 0. A non-numeric value makes int.Parse
            // throw.
            int tag = int.Parse(string.IsNullOrEmpty(str) ? "0" : str);

            // A pack URI into the application's own resources, built from the index's prefix and
            // the 105x105 suffix.
            source = string.Format("/MireRaApp;component/Images/GroupScore/评分样式/{0}105x105.png", dicScoreImage[tag]);

            // Setting the shared models updates both the full and compact tiles; tiles added later
            // copy this value in Add_Click.
            foreach (var item in scoreControlList)
            {
                item.Model.ScoreImage = source;
            }

            // Group icons use the 24x24 variant of the same image and are skipped when there is no
            // current class.
            if (ClassModel.CurrentClass != null)
            {
                foreach (GroupModel item in ClassModel.CurrentClass.Groups)
                {
                    if (item != null)
                        item.FlowerImage = string.Format("/MireRaApp;component/Images/More/评分/{0}24x24.png", dicScoreImage[tag]);
                }
            }

        }


        public virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied into a local first, so an unsubscribe between the null check
            // and the call cannot leave it null.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
