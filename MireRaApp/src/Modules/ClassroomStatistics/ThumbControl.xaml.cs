/*
 * Pages a panel of student items sideways inside a canvas, either with the left and right buttons
 * or with a touch drag. Both paths compute a start offset, a target offset and a duration, then
 * start a storyboard through ShareClass.CeaterAnimation_Xmove. A completion handler then updates
 * currentSelect, pins the panel's Canvas.Left to -(currentSelect - 1) * pageWidth and clears
 * isInMove. isInMove is shared under changeLock and stops a button click from starting a page
 * change while one is still animating. Page width and page count are read again before each move,
 * and SetBtnStatus hides any button that would leave the page range.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using MireRa.Common;
using MireRa.Modules.GuidePages;

namespace MireRa.Modules.ClassroomStatistics
{
    /// <summary>
    /// ThumbControl.xaml 的交互逻辑
    /// </summary>
    public partial class ThumbControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        ///翻页总页数
        /// </summary>
        private int pageCount = 0;

        /// <summary>
        ///页面宽度 
        /// </summary>
        public double pageWidth = 0;

        /// <summary>
        ///动画进行中 
        /// </summary>
        private bool isInMove = false;

        /// <summary>
        /// Holds the storyboard of the move in progress. Each start replaces it, and the completion
        /// handlers stop whatever this field holds, so it must still be the storyboard that just
        /// finished.
        /// </summary>
        Storyboard sboard;

        public ThumbControl()
        {
            this.InitializeComponent();
            this.InitEvents();

            // XAML bindings resolve against this control's own properties, such as WrapWidth and
            // StudentDataList.
            DataContext = this;

            // Queued on the dispatcher so it runs after construction, when ItemsSource may already
            // be bound. If ItemsSource is still null, no grouping is added.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var view = CollectionViewSource.GetDefaultView(wrapPanelPages.ItemsSource);
                if (view != null) view.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
            }));
        }

        /// <summary>
        /// The manipulation events are attached to the canvas, but their handlers move
        /// wrapPanelPages inside it.
        /// </summary>
        private void InitEvents()
        {
            this.btnLeft.Click += BtnLeft_Click;
            this.btnRight.Click += BtnRight_Click;
            canvasPageContent.ManipulationStarted += Canvas_ManipulationStarted;
            canvasPageContent.ManipulationCompleted += Canvas_ManipulationCompleted;
            canvasPageContent.ManipulationDelta += Canvas_ManipulationDelta;
            canvasPageContent.ManipulationInertiaStarting += Canvas_ManipulationInertiaStarting;
            this.Loaded += BackgroundControl_Loaded;
        }

        #region Properties

        private int _WrapWidth = 340;

        public int WrapWidth
        {
            get { return _WrapWidth; }
            set
            {
                // An equal value returns early, so bindings are not notified when nothing changed.
                if (_WrapWidth == value) return;
                _WrapWidth = value;
                OnPropertyChanged("WrapWidth");
            }
        }

        StudentDataModel studentDataList;

        public StudentDataModel StudentDataList
        {
            get { return studentDataList; }
            set
            {
                // object.Equals handles null on either side, so setting the list from null or to
                // null needs no separate check.
                if (object.Equals(studentDataList, value)) return;
                studentDataList = value;
                OnPropertyChanged("StudentDataList");
            }
        }

        #endregion

        #region Function

        /// <summary>
        ///当前翻页数 
        /// </summary>
        public int currentSelect = 1;

        /// <summary>
        /// 设置按钮状态
        /// </summary>
        private void BackgroundControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Width is read on Loaded because ActualWidth is 0 until layout has run.
            pageWidth = this.canvasPageContent.ActualWidth;
            // itemsPerPage is a double so the division is not truncated: 5 items at 2 per page gives
            // 3 pages. An empty list gives 0 pages, and SetBtnStatus then hides both buttons.
            pageCount = (int)Math.Ceiling((double)StudentDataList.Count / itemsPerPage);
            // currentSelect starts at 1, so the left button is hidden and the right one shown,
            // unless there is at most one page.
            SetBtnStatus();
        }

        /// <summary>
        /// Number of items on one page. It is the divisor of every pageCount calculation.
        /// </summary>
        public double itemsPerPage = 2;

        private void BtnRight_Click(object sender, RoutedEventArgs e)
        {
            ChangePage(true);
        }

        private void BtnLeft_Click(object sender, RoutedEventArgs e)
        {
            ChangePage(false);
        }

        /// <summary>
        /// 切换页码
        /// </summary>
        /// <param name="isRight"></param>
        private void ChangePage(bool isRight)
        {
            // Width and page count are read again on each click, so a resized canvas or a changed
            // list is taken into account.
            pageWidth = canvasPageContent.ActualWidth;
            pageCount = (int)Math.Ceiling((double)StudentDataList.Count / itemsPerPage);

            // The check and the set happen together under the lock, so a click during a running
            // animation returns here and is dropped.
            lock (changeLock)
            {
                if (isInMove)
                    return;
                isInMove = true;
            }
            if (isRight)
            {
                // On the last page the flag set above is released before returning, so later moves
                // are not blocked.
                if (this.currentSelect == pageCount)
                {
                    lock (changeLock)
                    {
                        isInMove = false;
                    }
                    return;
                }
                isInMove = true;
                double formX = 0;
                // Goes from the settled position to one page further left. time is 1000 *
                // |pageWidth - 0| / pageWidth, so a button move always lasts 1000.
                double toX = -this.pageWidth;
                double time = 1000 * Math.Abs(Math.Abs(toX) - Math.Abs(formX)) / (this.pageWidth);

                sboardRightBegin(formX, toX, time);
            }
            else
            {
                if (currentSelect == 1)
                {
                    lock (changeLock)
                    {
                        isInMove = false;
                    }
                    return;
                }
                isInMove = true;
                double pageLeft = Canvas.GetLeft(this.wrapPanelPages);
                // formX is the current Left's offset from this page's settled position, normally
                // 0. For example, on page 3 at width 800, Left is -1600, formX is 0, and the move
                // goes to +800 over 1000.
                double formX = pageLeft + (this.currentSelect - 1) * this.pageWidth;
                double toX = this.pageWidth;
                double time = 1000 * Math.Abs(Math.Abs(toX) - Math.Abs(formX)) / (this.pageWidth);
                this.sboardLeftBegin(formX, toX, time);
            }
        }

        /// <summary>
        /// 惯性监听
        /// </summary>
        void Canvas_ManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            if (e.OriginalSource == this.canvasPageContent)
            {
                // Only gestures that start on the canvas itself get this very small deceleration.
                // WPF measures it in device-independent units per millisecond squared.
                e.TranslationBehavior = new InertiaTranslationBehavior
                {
                    InitialVelocity = e.InitialVelocities.LinearVelocity,
                    DesiredDeceleration = 0.0000096,
                };
                e.Handled = true;
            }
        }

        /// <summary>
        /// 手势动作监听
        /// </summary>
        void Canvas_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // The panel follows the finger by shifting its Canvas.Left by the horizontal change.
            Canvas.SetLeft(this.wrapPanelPages, Canvas.GetLeft(wrapPanelPages) + e.DeltaManipulation.Translation.X);
            if (e.IsInertial)
            {
                // At the first inertial delta the manipulation is completed, so inertia goes no
                // further. ManipulationCompleted, and with it changePos, follows at once.
                e.ReportBoundaryFeedback(e.DeltaManipulation);
                e.Complete();
            }
        }

        /// <summary>
        /// 启动手势动作
        /// </summary>
        void Canvas_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
        }

        /// <summary>
        /// 完成手势动作
        /// </summary>
        void Canvas_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            changePos();
        }

        /// <summary>
        /// 改变内容位置
        /// </summary>
        private void changePos()
        {
            // Width is read again and stored in the field, which the completion handlers also use
            // to place the content.
            pageWidth = canvasPageContent.ActualWidth;
            pageCount = (int)Math.Ceiling((double)StudentDataList.Count / itemsPerPage);
            double pageLeft = Canvas.GetLeft(wrapPanelPages);
            // cpw is the settled Left of the current page; page 2 at width 800 gives -800. A Left
            // below cpw means the panel was dragged left, towards the next page.
            double cpw = -(this.currentSelect - 1) * pageWidth;

            if (pageLeft < cpw)
            {
                // On the last page a leftward drag always springs back, whatever its length.
                if (currentSelect == pageCount)
                {
                    //最后一页，不能再往右翻页
                    isInMove = true;
                    // formX equals pageLeft - cpw, the drag offset. Left is reset to cpw, and the
                    // animation runs from that offset to 0, taking 1000 per page width dragged.
                    double formX = pageLeft + (this.currentSelect - 1) * pageWidth;
                    double toX = 0;
                    double time = 1000 * Math.Abs(formX) / (pageWidth);
                    Canvas.SetLeft(wrapPanelPages, cpw);
                    this.sboard = ShareClass.CeaterAnimation_Xmove(wrapPanelPages, formX, toX, time, 0.0);
                    sboard.Completed += sboardNoChange_Completed;
                    sboard.Begin();
                }
                else
                {
                    bool isRight = false;
                    // A drag of 150 or more turns the page; this is a fixed distance, not a share
                    // of the page width. For example, at width 800 on page 2, a Left of -1000 is
                    // 200 past cpw.
                    if ((Math.Abs(pageLeft - cpw) >= 150))
                        isRight = true;

                    if (isRight)
                    {
                        isInMove = true;
                        double formX = pageLeft + (currentSelect - 1) * pageWidth;
                        double toX = -pageWidth;
                        // Continuing the example, formX is -200, toX is -800 and time is 1000 *
                        // (800 - 200) / 800 = 750. Only the remaining distance is animated.
                        double time = 1000 * Math.Abs(Math.Abs(toX) - Math.Abs(formX)) / (pageWidth);

                        Canvas.SetLeft(wrapPanelPages, cpw);
                        this.sboard = ShareClass.CeaterAnimation_Xmove(wrapPanelPages, formX, toX, time, 0.0);
                        sboard.Completed += sboardRight_Completed;
                        sboard.Begin();
                    }
                    else
                    {
                        isInMove = true;
                        double formX = pageLeft + (this.currentSelect - 1) * pageWidth;
                        double toX = 0;
                        // A short drag springs back; a drag of 100 at width 800 takes 1000 * 100 /
                        // 800 = 125.
                        double time = 1000 * Math.Abs(formX) / (pageWidth);
                        Canvas.SetLeft(wrapPanelPages, cpw);
                        this.sboard = ShareClass.CeaterAnimation_Xmove(wrapPanelPages, formX, toX, time, 0.0);
                        sboard.Completed += sboardNoChange_Completed;
                        sboard.Begin();
                    }
                }
            }
            else
            {
                // A Left equal to cpw, as after a tap without movement, also comes here. It is
                // handled as a rightward drag of 0.
                if (currentSelect == 1)
                {
                    //第一页不能再往左翻页了
                    isInMove = true;
                    double formX = pageLeft + (this.currentSelect - 1) * pageWidth;
                    double toX = 0;
                    double time = 1000 * Math.Abs(formX) / (pageWidth);
                    Canvas.SetLeft(wrapPanelPages, cpw);
                    this.sboard = ShareClass.CeaterAnimation_Xmove(wrapPanelPages, formX, toX, time, 0.0);
                    sboard.Completed += sboardNoChange_Completed;
                    sboard.Begin();
                }
                else
                {
                    bool isLeft = false;
                    if ((Math.Abs(pageLeft - cpw) >= 150))
                        isLeft = true;

                    if (isLeft)
                    {
                        isInMove = true;
                        double formX = pageLeft + (currentSelect - 1) * pageWidth;
                        double toX = pageWidth;
                        // Here formX is positive, so time is 1000 * (pageWidth - formX) /
                        // pageWidth. A drag of 300 at width 800 takes 625.
                        double time = 1000 * Math.Abs(Math.Abs(toX) - Math.Abs(formX)) / (pageWidth);

                        Canvas.SetLeft(wrapPanelPages, cpw);
                        this.sboard = ShareClass.CeaterAnimation_Xmove(wrapPanelPages, formX, toX, time, 0.0);
                        sboard.Completed += sboardLeft_Completed;
                        sboard.Begin();
                    }
                    else
                    {
                        isInMove = true;
                        double formX = pageLeft + (this.currentSelect - 1) * pageWidth;
                        double toX = 0;
                        double time = 1000 * Math.Abs(formX) / (pageWidth);
                        Canvas.SetLeft(wrapPanelPages, cpw);
                        this.sboard = ShareClass.CeaterAnimation_Xmove(wrapPanelPages, formX, toX, time, 0.0);
                        sboard.Completed += sboardNoChange_Completed;
                        sboard.Begin();
                    }
                }
            }
        }


        private void sboardLeftBegin(double formX, double toX, double time)
        {
            this.sboard = ShareClass.CeaterAnimation_Xmove(wrapPanelPages, formX, toX, time, 0.0);
            sboard.Completed += sboardLeft_Completed;
            sboard.Begin();
        }


        private void sboardRightBegin(double formX, double toX, double time)
        {
            this.sboard = ShareClass.CeaterAnimation_Xmove(wrapPanelPages, formX, toX, time, 0.0);
            sboard.Completed += sboardRight_Completed;
            sboard.Begin();
        }

        /// <summary>
        /// The page number changes only when the animation ends, so currentSelect still names the
        /// old page while the move runs.
        /// </summary>
        private void sboardRight_Completed(object sender, EventArgs e)
        {
            currentSelect = currentSelect + 1;
            // The storyboard is stopped before Left is pinned to the new page's settled position.
            // The flag is cleared last, so a new click is accepted only once the position is
            // final.
            this.sboard.Stop();
            SetBtnStatus();
            Canvas.SetLeft(this.wrapPanelPages, -(this.currentSelect - 1) * this.pageWidth);
            lock (changeLock)
            {
                isInMove = false;
            }
        }

        private void sboardLeft_Completed(object sender, EventArgs e)
        {
            // Mirrors the rightward completion: page 3 becomes page 2, and at width 800 Left
            // becomes -800.
            this.currentSelect = this.currentSelect - 1;
            this.sboard.Stop();
            SetBtnStatus();
            Canvas.SetLeft(this.wrapPanelPages, -(this.currentSelect - 1) * this.pageWidth);
            lock (changeLock)
            {
                isInMove = false;
            }
        }

        /// <summary>
        /// Ends a move without changing the page: it stops the storyboard, clears the flag and
        /// refreshes the buttons.
        /// </summary>
        private void sboardPageLeft_Completed(object sender, EventArgs e)
        {
            this.sboard.Stop();
            lock (changeLock)
            {
                isInMove = false;
            }
            SetBtnStatus();
        }

        /// <summary>
        /// Spring-back completion: the page and Left stay as they are, and only the flag and the
        /// buttons change.
        /// </summary>
        private void sboardNoChange_Completed(object sender, EventArgs e)
        {
            lock (changeLock)
            {
                isInMove = false;
            }
            SetBtnStatus();
        }

        private void SetBtnStatus()
        {
            // Page 1 hides the left button, the last page hides the right one, and any other page
            // shows both.
            if (currentSelect == 1)
            {
                btnLeft.Visibility = Visibility.Hidden;
                btnRight.Visibility = Visibility.Visible;
            }
            else if (currentSelect == pageCount)
            {
                btnLeft.Visibility = Visibility.Visible;
                btnRight.Visibility = Visibility.Hidden;
            }
            else
            {
                btnLeft.Visibility = Visibility.Visible;
                btnRight.Visibility = Visibility.Visible;
            }

            // Runs last, so it overrides the cases above. With an empty list, pageCount is 0; the
            // first case shows the right button, and this then hides both.
            if (pageCount <= 1)
            {
                btnLeft.Visibility = Visibility.Hidden;
                btnRight.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Guards isInMove between the check in ChangePage and the handlers that clear it.
        /// </summary>
        private object changeLock = new object();

        #region INotifyPropertyChanged Members

        /// <summary>
        /// The attribute applies to the event's backing field, so subscribers are excluded from
        /// serialization of the control.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying to a local means an unsubscribe between the null check and the call cannot
            // leave a null handler.
            PropertyChangedEventHandler h = PropertyChanged;
            if (h != null) h(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #endregion

        private Point _oldPositoin = new Point(0, 0);
    }
}
