/*
 * Runs a full-screen roll that picks one student from the whole class or from one group,
 * optionally only students marked online. Window_Loaded wires the controls, InitData builds the
 * group menu and the name strip, and a 500 ms one-shot timer then starts the first roll without a
 * click. Start runs the 10 ms timer_Tick, which slides a three-student window over the shared
 * students list while StoryLoad scrolls names on the canvas. Tick 32 takes the middle student,
 * shows the name, reports the pick to the remote controller and PickStudentClient, and counts it
 * in the class statistics. ResponseToControl lets the remote side choose group and online mode,
 * start a pick, or close the window.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using MireRa.CommonUtils.PopWindow;
using MireRa.Controls;
using MireRa.Core;
using MireRa.Model;
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using MireRa.CommonUtils.JsonObject;
using MireRa.RemoteControl;
using System.Text;
using MireRa.Model.InteractClassData;


namespace MireRa.Modules.Tools
{
    public partial class RandomSelectStudent : TWindow, IWindowControllable, IAlwaysOnTop
    {



        /// <summary>
        /// Names shown by the three scrolling text blocks. It is filled only in InitData, from the
        /// pool of the first group entry.
        /// </summary>
        List<string> ls_string = new List<string>();
        /// <summary>
        /// Pool the roll picks from. It is null when the chosen group gives no students, and
        /// otherwise has at least three entries because GetStudentsFromGroup pads it.
        /// </summary>
        List<StudentModel> students;
        /// <summary>
        /// Copy of the class groups, with the added "全部" entry at index 0.
        /// </summary>
        List<GroupModel> groups;

        /// <summary>
        /// Drives timer_Tick during a roll. Start creates it once and reuses it, so Tick is
        /// subscribed only once.
        /// </summary>
        DispatcherTimer dispatcherTimer;
        Timer rollTimer;
        /// <summary>
        /// Running position in ls_string. It wraps by modulo so the scrolling names cycle through
        /// the list.
        /// </summary>
        int n_index;
        /// <summary>
        /// Canvas height. Each scroll step moves the text blocks up by this distance.
        /// </summary>
        double n_height;
        /// <summary>
        /// The three text blocks stand at Canvas.Top 0, n_height / 2 and n_height, and the
        /// storyboard shifts all of them up by n_height.
        /// </summary>
        TextBlock tb2 = new TextBlock();
        TextBlock tb1 = new TextBlock();
        TextBlock tb3 = new TextBlock();
        /// <summary>
        /// Built once by StoryLoad. Its Completed handler restarts it, so it loops until something
        /// calls Stop.
        /// </summary>
        Storyboard storyboard_imgs = new Storyboard();

        /// <summary>
        /// One-shot timer that starts the first roll 500 ms after load.
        /// </summary>
        DispatcherTimer timer1;

        /// <summary>
        /// Start of the three-student window in students. timer_Tick moves it forward one place per
        /// tick.
        /// </summary>
        int beginIndex;
        /// <summary>
        /// Ticks since Start. The interval grows from tick 27, and tick 32 ends the roll.
        /// </summary>
        int rollCount;
        /// <summary>
        /// Length in seconds of one scroll step of storyboard_imgs.
        /// </summary>
        double cose = 0.2;


        /// <summary>
        /// 仅挑选在线学生
        /// </summary>
        public bool selectsonline = false;

        /// <summary>
        /// Repeating storyboard that pans a picked name too wide for its canvas.
        /// </summary>
        Storyboard s = new Storyboard();

        public RandomSelectStudent()
        {
            InitializeComponent();

            // The rest of the setup waits for Loaded, because InitData reads the canvas size and
            // the named controls.
            this.Loaded += Window_Loaded;

            // The three code-built text blocks take the same "ListTextBlock" style. FindResource
            // throws if the key is missing.
            var style = (Style)this.FindResource("ListTextBlock");
            this.tb1.Style = style;
            this.tb2.Style = style;
            this.tb3.Style = style;

        }
        private void InitData()
        {
            // With no groups, groups and students stay null, so the Start button later reports
            // that there are no students.
            if (ClassModel.CurrentClass.Groups == null || ClassModel.CurrentClass.Groups.Count == 0)
            {
                return;
            }

            DataContext = this;
            groups = ClassModel.CurrentClass.Groups.ToList();

            // Checks the first real group before "全部" is inserted. When it is empty, the window
            // shows a message and students stays null.
            if (groups[0].Students.Count == 0)
            {
                Window window = new MessageWindowAutoHide("当前班级无学生，请添加学生后再试！", EMessageType.Success);
                window.Owner = GetWindow(this);
                window.ShowDialog();
                return;
            }
            // Adds a catch-all entry. GetStudentsFromGroup recognises it by its Name "全部", and
            // remote commands find it by its Id "all".
            this.groups.Insert(0, new GroupModel { Name = "全部", Id = "all" });
            this.listGroup.ItemsSource = groups;
            // Fewer than four entries shrink the menu and its clip to 40 per row. For example, 3
            // entries give 120.
            if (groups.Count < 4)
            {
                scrollViewerMenu.Height = 40 * groups.Count;
                clipRectangle.Rect = new Rect(0, 0, 100, scrollViewerMenu.Height);
            }
            // Index 0 is the "全部" entry, so the first pool is the whole roster, filtered by
            // selectsonline.
            var group = groups[0];
            if (group != null)
            {
                var students = GetStudentsFromGroup(group);
                this.students = students;
                foreach (var stu in this.students)
                {
                    this.ls_string.Add(stu.Name);
                }

                // Fills the three text blocks from the name list before any scrolling.
                this.tb1.Text = ls_string[n_index + 2 % ls_string.Count];
                this.tb2.Text = ls_string[n_index++ % ls_string.Count];
                this.tb3.Text = ls_string[n_index % ls_string.Count];

                _canvasBoard.ClipToBounds = true;

                this.SetMagin(_canvasBoard, this.tb1);
                this.SetMagin(_canvasBoard, this.tb2);
                this.SetMagin(_canvasBoard, this.tb3);

                this._canvasBoard.Children.Add(this.tb1);
                this._canvasBoard.Children.Add(this.tb2);
                this._canvasBoard.Children.Add(this.tb3);

                // Taken after the blocks are added. StoryLoad and the Completed handler build
                // every position from this value.
                n_height = _canvasBoard.Height;
            }
        }

        /// <summary>
        /// Centres a text block horizontally by its measured width. For example, a 200-wide panel
        /// and 120-wide text give a left margin of 40. Text as wide as the panel or wider starts 3
        /// from the left edge.
        /// </summary>
        public void SetMagin(Canvas panel, TextBlock control)
        {
            var mainWidth = MeasureTextWidth(control.Text, control.FontSize, control.FontFamily.ToString());
            if (mainWidth < panel.Width)
            {
                control.Margin = new Thickness((panel.Width - mainWidth) / 2, 0, 0, 0);
            }
            else
            {
                control.Margin = new Thickness(3, 0, 0, 0);
            }
        }

        /// <summary>
        /// A group named "全部" yields the class roster, reduced to students with IsActived when
        /// selectsonline is set. Any other group yields its own Students with no online filter, and
        /// a null group yields the full roster. ToList makes a new list, so the padding below never
        /// changes the class model.
        /// </summary>
        private List<StudentModel> GetStudentsFromGroup(GroupModel groupModel)
        {
            List<StudentModel> students = null;
            if (groupModel != null)
            {
                students = groupModel.Name == "全部" ? (selectsonline ? ClassModel.CurrentClass.StudentCollectionModel.StudentInfo.ToList().Where(sd => sd.IsActived).ToList() : ClassModel.CurrentClass.StudentCollectionModel.StudentInfo.ToList()) : groupModel.Students.ToList();
            }
            else
            {
                students = ClassModel.CurrentClass.StudentCollectionModel.StudentInfo.ToList();
            }
            // An empty pool comes back as null, not as an empty list. Callers test for null.
            if (students.Count == 0)
            {
                return null;
            }
            // The display always needs three rows. One student gets two copies and two students
            // get a copy of the first, so there are always three. The copies carry only Name and
            // Id. Because Id is shared, picking a copy counts toward the real student.
            if (students.Count == 1)
            {
                var student = students[0];
                for (var i = 0; i < 2; i++)
                {
                    students.Add(new StudentModel
                    {
                        Name = student.Name,
                        Id = student.Id,
                    });
                }
            }
            else if (students.Count == 2)
            {
                var student = students[0];
                students.Add(new StudentModel
                {
                    Name = student.Name,
                    Id = student.Id,
                });
            }
            return students;
        }

        /// <summary>
        /// A second or later roll reuses the animations built on the first call.
        /// </summary>
        private void StoryLoad()
        {
            //重新开始
            if (storyboard_imgs.Children.Count > 0)
            {
                storyboard_imgs.Begin();
                return;
            }

            DoubleAnimationUsingKeyFrames doubleAnimationUsingKeyFrame1 = new DoubleAnimationUsingKeyFrames();
            LinearDoubleKeyFrame linearDoubleKeyFrame1 = new LinearDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0)));
            // tb1 goes from 0 to -n_height, tb2 from n_height/2 to -n_height/2, and tb3 from
            // n_height to 0. Each block rises one canvas height in cose seconds.
            LinearDoubleKeyFrame linearDoubleKeyFrame2 = new LinearDoubleKeyFrame(-this.n_height, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(cose)));
            doubleAnimationUsingKeyFrame1.KeyFrames.Add(linearDoubleKeyFrame1);
            doubleAnimationUsingKeyFrame1.KeyFrames.Add(linearDoubleKeyFrame2);
            this.storyboard_imgs.Children.Add(doubleAnimationUsingKeyFrame1);
            Storyboard.SetTarget(doubleAnimationUsingKeyFrame1, this.tb1);
            Storyboard.SetTargetProperty(doubleAnimationUsingKeyFrame1, new PropertyPath("(Canvas.Top)"));


            DoubleAnimationUsingKeyFrames doubleAnimationUsingKeyFrame2 = new DoubleAnimationUsingKeyFrames();
            LinearDoubleKeyFrame linearDoubleKeyFrame3 = new LinearDoubleKeyFrame(this.n_height / 2, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0)));
            LinearDoubleKeyFrame linearDoubleKeyFrame4 = new LinearDoubleKeyFrame(-this.n_height / 2, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(cose)));
            doubleAnimationUsingKeyFrame2.KeyFrames.Add(linearDoubleKeyFrame3);
            doubleAnimationUsingKeyFrame2.KeyFrames.Add(linearDoubleKeyFrame4);
            this.storyboard_imgs.Children.Add(doubleAnimationUsingKeyFrame2);
            Storyboard.SetTarget(doubleAnimationUsingKeyFrame2, this.tb2);
            Storyboard.SetTargetProperty(doubleAnimationUsingKeyFrame2, new PropertyPath("(Canvas.Top)"));


            DoubleAnimationUsingKeyFrames doubleAnimationUsingKeyFrame3 = new DoubleAnimationUsingKeyFrames();
            LinearDoubleKeyFrame linearDoubleKeyFrame5 = new LinearDoubleKeyFrame(n_height, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0)));
            LinearDoubleKeyFrame linearDoubleKeyFrame6 = new LinearDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(cose)));
            doubleAnimationUsingKeyFrame3.KeyFrames.Add(linearDoubleKeyFrame5);
            doubleAnimationUsingKeyFrame3.KeyFrames.Add(linearDoubleKeyFrame6);
            this.storyboard_imgs.Children.Add(doubleAnimationUsingKeyFrame3);
            Storyboard.SetTarget(doubleAnimationUsingKeyFrame3, this.tb3);
            Storyboard.SetTargetProperty(doubleAnimationUsingKeyFrame3, new PropertyPath("(Canvas.Top)"));


            // With FillBehavior.Stop the animated Top values drop away at the end. The Completed
            // handler then sets the base positions itself.
            this.storyboard_imgs.FillBehavior = FillBehavior.Stop;
            // The handler is attached only on this first build, so it runs once per cycle.
            this.storyboard_imgs.Completed += this.storyboard_imgs_Completed;

            this.storyboard_imgs.Begin();


        }

        /// <summary>
        /// Puts the blocks back at their start positions and loads the next three names, which
        /// moves n_index on by 3. It then restarts the storyboard, so the scroll loops until Stop
        /// is called.
        /// </summary>
        private void storyboard_imgs_Completed(object sender, EventArgs e)
        {
            tb1.SetValue(Canvas.TopProperty, 0.0);

            tb2.SetValue(Canvas.TopProperty, n_height / 2);

            tb3.SetValue(Canvas.TopProperty, n_height);

            this.tb1.Text = ls_string[n_index++ % ls_string.Count];
            this.tb2.Text = ls_string[n_index++ % ls_string.Count];
            this.tb3.Text = ls_string[n_index++ % ls_string.Count];
            SetMagin(_canvasBoard, this.tb1);
            SetMagin(_canvasBoard, this.tb2);
            SetMagin(_canvasBoard, this.tb3);
            storyboard_imgs.Begin();

        }

        /// <summary>
        /// Records the module use in GlobalConstantCU.clsassenumerator even when there is nothing
        /// to pick.
        /// </summary>
        private void Start()
        {
            btnStart.Content = "";
            GlobalConstantCU.clsassenumerator.Add(ClassroomStatisticsICModuleEnum.随机挑人);
            if (students == null)
            {
                (new MessageWindowAutoHide("当前组没有学生在线", EMessageType.Success)).Show();
            }
            else
            {
                if (rollTimer != null)
                {
                    rollTimer.Dispose();
                    rollTimer = null;
                }

                if (dispatcherTimer == null)
                {
                    dispatcherTimer = new DispatcherTimer();
                    dispatcherTimer.Tick += timer_Tick;
                }

                rollCount = 0;
                // The roll starts at the value GlobalMethod.GetDifferentNum gives for the pool
                // size.
                beginIndex = GlobalMethod.GetDifferentNum(students.Count);
                dispatcherTimer.Interval = TimeSpan.FromMilliseconds(10);
                dispatcherTimer.Start();
                // The name scroll runs alongside the timer. Storyboard_Completed stops it when the
                // pick ends.
                StoryLoad();//开始选择时文字滚动
            }
        }

        void timer_Tick(object sender, EventArgs e)
        {
            if (students == null)
            {
                return;
            }
            try
            {
                // Moves the window on by one and counts how many students remain from there.
                int seed = ++beginIndex;
                int max = students.Count - seed;
                if (max >= 3)
                {
                    // Three or more remain, so the window shows them directly.
                    rollStudents.ItemsSource = students.Skip(seed).Take(3);
                }
                else if (max > 0)
                {
                    // Near the end the window wraps around. For example, with 5 students and seed
                    // 3, max is 2, so it shows students 3 and 4 and then student 0.
                    rollStudents.ItemsSource = students.Skip(seed).Take(max).Union(students.Take(3 - max));
                }
                else
                {
                    // Past the end it resets. The next tick's seed becomes 1.
                    beginIndex = 0;
                    rollStudents.ItemsSource = students.Take(3);
                }
                rollCount++;
                // Ticks 1–26 run at 10 ms, ticks 27–30 at 20 ms and tick 31 at 30 ms, so the roll
                // slows just before it stops.
                if (rollCount == 26)
                {
                    dispatcherTimer.Interval = TimeSpan.FromMilliseconds(10);
                }
                else if (rollCount == 27)
                {
                    dispatcherTimer.Interval = TimeSpan.FromMilliseconds(20);
                }
                else if (rollCount == 28)
                {
                    dispatcherTimer.Interval = TimeSpan.FromMilliseconds(20);
                }
                else if (rollCount == 29)
                {
                    dispatcherTimer.Interval = TimeSpan.FromMilliseconds(20);
                }
                else if (rollCount == 30)
                {
                    dispatcherTimer.Interval = TimeSpan.FromMilliseconds(20);
                }

                else if (rollCount == 31)
                {
                    dispatcherTimer.Interval = TimeSpan.FromMilliseconds(30);

                }
                else if (rollCount == 32)
                {
                    // Tick 32 ends the roll. The winner is the middle of the three names on
                    // screen, Items[1].
                    dispatcherTimer.Stop();
                    var student = this.rollStudents.Items[1] as StudentModel;

                    // A DispatcherTimer already ticks on the UI thread, so this Invoke runs at
                    // once. Storyboard_Completed then stops the scroll and shows the name.
                    App.Current.Dispatcher.Invoke(new Action(delegate
                   {
                       this.btnStartContent.Text = student.Name;
                       Storyboard_Completed(null, null);  //选择结束文字取消滚动
                   }));

                    // Sends the picked student's Id to the remote controller as UTF-8 JSON.
                    var extDatas = new TeacherNotifyCommandData()
                    {
                        Command = TeacherNotifyOperType.NotifyPickedPerson,
                        CommandParams = new ParamSingle<string>(student.Id)
                    };

                    var msg = JsonHelper.Serialize(extDatas);
                    MobilePlatformController.Instance.NotifyRemoteController(Encoding.UTF8.GetBytes(msg), true);

                    this.CountSelectStudent(student);

                    Net.PickStudentClient.Instance.Start();
                    Net.PickStudentClient.Instance.Pick(student.Id, false);
                }
            }
            catch (Exception ex)
            {
                if (dispatcherTimer != null)
                {
                    dispatcherTimer.Stop();
                }

                if (storyboard_imgs != null)
                {
                    storyboard_imgs.Stop();
                }

                btnStart.Visibility = Visibility.Visible;
                rollPanel.Visibility = Visibility.Collapsed;
                btnStart.Content = "Start";
                btnStartContent.Text = "";

                Log.Error("随机挑人错误：" + ex);
            }
        }

        /// <summary>
        /// 统计课堂数据
        /// </summary>
        /// <param name="model"></param>
        public void CountSelectStudent(StudentModel model)
        {
            //获取本堂课中已经选中的学生
            var stu = InteractClassData.Instance.StudentClassData.FirstOrDefault(x => x.StudentId == model.Id);
            if (stu == null)
            {
                // First pick in this lesson: PickedCount starts at "1" and the other counters at
                // "0".
                InteractClassData.Instance.StudentClassData.Add(new StudentClassData()
                {
                    StudentId = model.Id,
                    StudentName = model.Name,
                    AnswerCount = "0",
                    GroupScore = "0",
                    PickedCount = "1",
                    ShowTimes = "0",
                });
            }
            else
            {
                // The counters are stored as strings. int.Parse throws a FormatException if
                // PickedCount is not numeric.
                var temp = int.Parse(stu.PickedCount);
                stu.PickedCount = (++temp).ToString();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Stops both timers so neither ticks after the window is gone, then stops the pick
            // client and brings the main board window forward.
            if (dispatcherTimer != null)
            {
                dispatcherTimer.Stop();
                dispatcherTimer = null;
            }
            if (timer1 != null)
            {
                timer1.Stop();
                timer1 = null;
            }
            Net.PickStudentClient.Instance.Stop();
            (App.BoardWindow as MainWindow).Activate();
            base.OnClosed(e);
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Reports each left-button press to MobilePlatformController before normal handling.
            MobilePlatformController.Instance.OnMouseButtonStatusHooked();
            base.OnPreviewMouseLeftButtonDown(e);
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Start stays disabled until the auto-start timer has fired.
            this.btnStart.IsEnabled = false;
            groupListPopup.Visibility = Visibility.Collapsed;
            btnClose.Click += (a, b) => Close();
            btnStart.Click += btnStart_Click;
            this.groupLbl.Click += (a, b) => SetCavansLoaction(groupLbl, groupListPopup);
            this.listGroup.SelectionChanged += listGroup_SelectionChanged;
            InitData();
            this.timer1 = new DispatcherTimer();
            this.timer1.Interval = TimeSpan.FromMilliseconds(500);
            this.timer1.Tick += timer1_Tick;
            this.timer1.Start();
        }

        /// <summary>
        /// Starts the first roll automatically. If btnStart_Click throws, Stop is never reached, so
        /// it tries again every 500 ms until a start succeeds.
        /// </summary>
        void timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                this.btnStart_Click(null, null);
                this.btnStart.IsEnabled = true;
                this.timer1.Stop();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Places the popup canvas just left of the button, top-aligned, in bd1 coordinates. For
        /// example, a button at X 300 and a canvas 100 wide give a left margin of 200.
        /// </summary>
        void SetCavansLoaction(Button btn, Canvas canvas)
        {
            var point = btn.TransformToVisual(bd1).Transform(new Point(0, 0));
            canvas.SetValue(Canvas.MarginProperty, new Thickness(point.X - canvas.Width, point.Y, 0, 0));
        }

        void listGroup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection leaves the current pool unchanged.
            if (listGroup.SelectedItem == null)
            {
                return;
            }
            var group = (listGroup.SelectedItem as GroupModel);
            var students = GetStudentsFromGroup(group);
            this.students = students;

            // Names longer than four characters are cut. For example, "Group A" shows as
            // "Grou...".
            if (group.Name.Length <= 4)
            {
                this.groupLbl.Content = group.Name;
            }
            else
            {
                this.groupLbl.Content = string.Format("{0}...", group.Name.Substring(0, 4));
            }
            groupListPopup.Visibility = Visibility.Collapsed;
        }


        #region 远程控制


        /// <summary>
        /// Handles commands from the remote controller. An unknown command does nothing.
        /// </summary>
        public void ResponseToControl(LocalWindowOperCommandData remoteControllerCommand)
        {
            if (remoteControllerCommand == null)
            {
                return;
            }

            switch (remoteControllerCommand.Command)
            {
                case LocalWindowOperType.StartPick:
                    {
                        //选择课堂组序号
                        dynamic orderObj = remoteControllerCommand.CommandParams;
                        // GroupId is matched against the group Ids, including "all" for the
                        // catch-all entry. SingleOrDefault throws if two groups share an Id.
                        if (orderObj != null && orderObj.GroupId != null)
                        {
                            var groupId = (string)orderObj.GroupId.ToString();
                            var group = groups.SingleOrDefault(g => g.Id == groupId);
                            if (group != null)
                            {
                                this.groupLbl.Content = group.Name;
                                // Setting SelectedItem can also raise listGroup_SelectionChanged,
                                // which rebuilds the pool in the same way.
                                this.listGroup.SelectedItem = group;
                                this.students = GetStudentsFromGroup(group);
                            }
                        }

                        //是否选择在线学生，否则选择全部学生
                        dynamic onlineObj = remoteControllerCommand.CommandParams;
                        int online = 0;
                        if (onlineObj != null && onlineObj.online != null)
                        {
                            // A missing online flag counts as 0, which means all students. Any
                            // nonzero value means online only.
                            online = (int)onlineObj.online;
                        }
                        var isOnlineStu = online != 0;
                        this.selectsonline = isOnlineStu;

                        // Rebuilt after selectsonline changes, so the online filter applies before
                        // the pick starts.
                        RefreshStudents();
                        if (selectsonline)
                        {
                            this.btnOnline.IsChecked = true;
                        }
                        else
                        {
                            this.btnALL.IsChecked = true;
                        }
                        // 开始挑人
                        btnStart_Click(null, null);
                    }
                    break;
                case LocalWindowOperType.ClosePickPerson:
                    {
                        // 关闭窗口
                        this.Close();
                    }
                    break;
                default:
                    break;
            }

        }

        #endregion

        /// <summary>
        /// Online mode with an empty pool sends "0" as the picked person, so the remote side still
        /// gets an answer.
        /// </summary>
        void btnStart_Click(object sender, RoutedEventArgs e)
        {
            //考虑只考虑在线同学的情况
            if (selectsonline && students == null)
            {
                //发送挑人结果，挑到的同学是0个，平台也好做一个响应
                var extDatas = new TeacherNotifyCommandData()
                {
                    Command = TeacherNotifyOperType.NotifyPickedPerson,
                    CommandParams = new ParamSingle<string>("0")
                };
                var msg = JsonHelper.Serialize(extDatas);
                MobilePlatformController.Instance.NotifyRemoteController(Encoding.UTF8.GetBytes(msg), true);

                (new MessageWindowAutoHide("没有学生在线", EMessageType.Success)).Show();
            }
            else
            {
                // Checks for an empty pool in all-students mode before the roll panel takes over
                // the display.
                if (students == null || students.Count == 0)
                {
                    (new MessageWindowAutoHide("班级没有学生", EMessageType.Success)).Show();
                    return;
                }
                groupListPopup.Visibility = Visibility.Collapsed;
                btnStart.Visibility = Visibility.Hidden;
                btnStart.Tag = "normal";
                rollPanel.Visibility = Visibility.Visible;
                btnStartContent.Visibility = Visibility.Collapsed;
                Start();
            }
        }

        /// <summary>
        /// FindResource throws when the key is missing. The null check only catches a resource that
        /// is not a Storyboard.
        /// </summary>
        void ShowAnimation()
        {
            var storyboard = this.FindResource("storyboard") as Storyboard;
            if (storyboard != null)
            {
                storyboard.Begin();
            }
        }

        /// <summary>
        /// Ends a roll: hides the roll panel, shows the picked name and a highlighted Start button,
        /// stops the name scroll, and then sets up the name's panning.
        /// </summary>
        void Storyboard_Completed(object sender, EventArgs e)
        {
            rollPanel.Visibility = Visibility.Hidden;
            btnStartContent.Visibility = Visibility.Visible;
            btnStart.Visibility = Visibility.Visible;
            btnStart.Tag = "highlight";


            storyboard_imgs.Stop();

            try
            {
                RollingPlayStudentName();
            }
            catch (Exception ex)
            {
                Log.Error("SelectStudentWindow1->RollingPlayStudentName():", ex);
            }

        }

        /// <summary>
        /// The width is measured at font size 50, not at the control's own size. Names under 205
        /// wide are centred with no panning.
        /// </summary>
        void RollingPlayStudentName()
        {
            double strLength = MeasureTextWidth(btnStartContent.Text, 50, this.btnStartContent.FontFamily.ToString());

            if (strLength < 205)
            {
                btnStartContent.Margin = new Thickness((canvas.Width - strLength) / 2, 0, 0, 0);
                s.Stop();
            }
            else
            {
                btnStartContent.Margin = new Thickness(3, 0, 0, 0);
                // For long names, distance is negative. For example, with Scale 1 and a width of
                // 314, distance is 204 − 10 − 314 = −120. At 60 units per second the text pans
                // left for 2 s and comes back by 4 s, and this repeats.
                var distance = 204 * GlobalConstantCU.Scale - 10 - strLength;

                DoubleAnimationUsingKeyFrames doubleAnimationUsingKeyFrame = new DoubleAnimationUsingKeyFrames();
                doubleAnimationUsingKeyFrame.KeyFrames.Add(new LinearDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))));
                doubleAnimationUsingKeyFrame.KeyFrames.Add(new LinearDoubleKeyFrame(distance, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(distance / -60))));
                doubleAnimationUsingKeyFrame.KeyFrames.Add(new LinearDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(distance / -60 * 2))));
                DependencyProperty[] propertyChain = new DependencyProperty[]
                {
                UIElement.RenderTransformProperty,
                TranslateTransform.XProperty
                };
                s.Children.Add(doubleAnimationUsingKeyFrame);
                s.RepeatBehavior = RepeatBehavior.Forever;
                Storyboard.SetTarget(doubleAnimationUsingKeyFrame, btnStartContent);
                // The path animates RenderTransform.X, which needs btnStartContent to have a
                // TranslateTransform as its RenderTransform.
                Storyboard.SetTargetProperty(doubleAnimationUsingKeyFrame, new PropertyPath("(0).(1)", propertyChain));
                s.Begin();
            }
        }

        /// <summary>
        /// Measures the laid-out width of the text in invariant culture, left to right, including
        /// trailing spaces.
        /// </summary>
        double MeasureTextWidth(string text, double fontSize, string fontFamily)
        {
            var formattedText = new FormattedText(
                                       text,
                                       System.Globalization.CultureInfo.InvariantCulture,
                                       System.Windows.FlowDirection.LeftToRight,
                                       new Typeface(fontFamily),
                                       fontSize,
                                       Brushes.Black);
            return formattedText.WidthIncludingTrailingWhitespace;
        }

        void scrollViewerMenu_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking the event handled stops the window from shifting when a touch pan reaches
            // the end of the group list.
            e.Handled = true;
            return;
        }

        private void Grid_PreviewMouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            // Using the preview event closes the group popup on any press inside the grid, before
            // child controls handle it.
            groupListPopup.Visibility = Visibility.Collapsed;
            return;
        }


        /// <summary>
        /// 开始随机展示动画
        /// </summary>
        void BeginBallStoryboard()
        {
            // Picks two numbers from 0 to 9 and starts the resources "Storyboard{n}" on imageFish
            // and imageFish2. The two numbers may be equal.
            Random random = new Random();
            int n = random.Next(10);  //n为随机的0-9的数
            int n1 = random.Next(10);
            string storyboardName = string.Format("Storyboard{0}", n);
            string storyboardName2 = string.Format("Storyboard{0}", n1);


            Storyboard storyboard = this.FindResource(storyboardName) as Storyboard;
            Storyboard.SetTargetName(storyboard, "imageFish");
            storyboard.Begin();
            Storyboard storyboard2 = this.FindResource(storyboardName2) as Storyboard;
            Storyboard.SetTargetName(storyboard2, "imageFish2");
            storyboard2.Begin();
        }

        private void btnStroke_Checked(object sender, RoutedEventArgs e)
        {
            // Changing mode stops any roll in progress and returns the window to its ready state.
            if (dispatcherTimer != null)
            {
                dispatcherTimer.Stop();
            }

            if (storyboard_imgs != null)
            {
                storyboard_imgs.Stop();
            }

            btnStart.Visibility = Visibility.Visible;
            rollPanel.Visibility = Visibility.Collapsed;
            var currentClock = sender as RadioButton;
            btnStart.Content = "Start";
            btnStartContent.Text = "";
            // Tag "0" selects all students. Any other tag selects online students only.
            if (currentClock.Tag.ToString() == "0")
            {
                selectsonline = false;
            }
            else
            {
                selectsonline = true;
            }
            // Without groups there is no pool to rebuild.
            if (groups == null)
                return;

            RefreshStudents();
        }

        /// <summary>
        /// Rebuilds the pool from the selected group, or from the "全部" entry when nothing is
        /// selected, using the current selectsonline. Any error is logged and the old pool is kept.
        /// </summary>
        public void RefreshStudents()
        {
            try
            {
                if (groups != null && groups.Count > 0)
                {
                    var selectgroup = (listGroup.SelectedItem as GroupModel) ?? groups[0];
                    if (selectgroup != null)
                    {
                        var students = GetStudentsFromGroup(selectgroup);
                        this.students = students;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("随机挑人：" + ex);
            }
        }
    }
}
