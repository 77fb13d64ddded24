/*
 * Moves a tool window's content inside a fixed viewbox area by changing a TranslateTransform taken
 * from its template, rather than moving the window itself. Mouse input comes from the template's
 * ThumbContent drag events and touch input from the window's own manipulation events. Both paths
 * pass rounded steps to SetLoaction, which clamps the offset to the viewbox and raises
 * OnMinimizeWindow when the content is pushed against the left or top edge. canDrag is shared by
 * both paths: MinimizeWindow clears it, and the next mouse release or completed manipulation sets
 * it again. While IsMinimize is true, a click, or a drag that leaves the offset away from (0,0),
 * raises OnMaximizeWindow instead.
 */
using MireRa.CommonUtils;
using MireRa.Modules.Tools.Clock;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace MireRa.Controls
{
    /// <summary>
    /// 工具箱窗口。
    /// </summary>
    public class DragWindow : Window
    {
        #region 定义依赖属性

        /// <summary>
        /// x偏移量
        /// </summary>
        public static readonly DependencyProperty DefaultXProperty =
      DependencyProperty.Register("DefaultX", typeof(double), typeof(DragWindow), null);

        /// <summary>
        /// y偏移量
        /// </summary>
        public static readonly DependencyProperty DefaultYProperty =
            DependencyProperty.Register("DefaultY", typeof(double), typeof(DragWindow), null);

        #region 回调函数
        /// <summary>
        /// 当最小化窗口
        /// </summary>
        public event Action OnMinimizeWindow;


        /// <summary>
        /// 当还原窗口
        /// </summary>
        public event Action OnRestoreWindow;

        /// <summary>
        /// 当最大化窗口
        /// </summary>
        public event Action OnMaximizeWindow;
        #endregion

        #endregion
        /// <summary>
        /// Offset of the template content. Every move and boundary check reads and writes its X and
        /// Y, so it must be found in the template before any drag or touch event arrives.
        /// </summary>
        public TranslateTransform myTranslate;
        /// <summary>
        /// Template part whose drag events drive mouse movement. Its ActualWidth and ActualHeight
        /// set the right and bottom limits of the offset.
        /// </summary>
        public ThumbContent mainBorder;
        static DragWindow()
        {
            // Makes the window look up a style keyed to DragWindow, whose template has to provide
            // the parts named mainBorder and myTranslate.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DragWindow), new FrameworkPropertyMetadata(typeof(DragWindow)));
        }

        public DragWindow()
        {
            // Loaded computes the centred default offsets, and the four manipulation handlers give
            // touch dragging with inertia.
            this.Loaded += DragWindow_Loaded;
            this.ManipulationStarting += DragWindow_ManipulationStarting;
            this.ManipulationDelta += DragWindow_ManipulationDelta;
            this.ManipulationCompleted += DragWindow_ManipulationCompleted;
            this.ManipulationInertiaStarting += DragWindow_ManipulationInertiaStarting;
        }

        #region 公共属性
        //默认x偏移量
        public double DefaultX
        {
            get { return (double)this.GetValue(DefaultXProperty); }
            set { this.SetValue(DefaultXProperty, value); }
        }
        //默认y偏移量
        public double DefaultY
        {
            get { return (double)this.GetValue(DefaultYProperty); }
            set { this.SetValue(DefaultYProperty, value); }
        }
        //是否最小化（缩略图）
        public bool IsMinimize { get; set; }
        #endregion

        /// <summary>
        /// Cleared by MinimizeWindow so the remaining steps of the same gesture are ignored. It is
        /// set to true again on mouse release and when a manipulation completes.
        /// </summary>
        protected bool canDrag = true;
        protected bool canMouseEvent = true;//在最小化后是否允许鼠标事件的触发
        /// <summary>
        /// Pointer position in window coordinates at the last left-button press, compared with the
        /// release position to tell a click from a drag.
        /// </summary>
        private Point _oldPosition = new Point(0, 0);


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.mainBorder = this.GetTemplateChild("mainBorder") as ThumbContent;
            this.myTranslate = this.GetTemplateChild("myTranslate") as TranslateTransform;

            // Mouse dragging is wired only when both parts exist; the touch handlers are attached
            // in the constructor regardless.
            if (mainBorder != null && myTranslate != null)
            {
                mainBorder.PreviewMouseLeftButtonDown += Thumb_PreviewMouseLeftButtonDown;
                mainBorder.PreviewMouseLeftButtonUp += Thumb_PreviewMouseLeftButtonUp;
                mainBorder.DragDelta += Thumb_DragDelta;
            }
        }
        private void DragWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes first so the centring runs on the first Loaded only.
            this.Loaded -= DragWindow_Loaded;
            // NewCountDownWindow is centred using a fixed 356 by 397 size, and other windows use
            // the measured size of mainBorder. Example: a viewbox 1920 wide and content 400 wide
            // give DefaultX = (1920 - 400) / 2 = 760.
            if (this is NewCountDownWindow)
            {
                DefaultX = (GlobalConstantCU.ViewboxWidth - 356) / 2.0;
                DefaultY = (GlobalConstantCU.ViewboxHeight - 397) / 2.0;
            }
            else
            {
                DefaultX = (GlobalConstantCU.ViewboxWidth - mainBorder.ActualWidth) / 2.0;
                DefaultY = (GlobalConstantCU.ViewboxHeight - mainBorder.ActualHeight) / 2.0;
            }
        }
        private void Thumb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!canMouseEvent)
                return;
            // The press position is kept for the release handler, and the offset is stored in
            // lastTranslate only while not minimized.
            _oldPosition = e.GetPosition(this);
            if (!IsMinimize)
                lastTranslate = new System.Windows.Point(myTranslate.X, myTranslate.Y);
        }


        private void Thumb_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            if (!canMouseEvent)
                return;
            canDrag = true;
            if (!IsMinimize)
                lastTranslate = new System.Windows.Point(myTranslate.X, myTranslate.Y);
            Point point = e.GetPosition(this);
            // A release close to the press point counts as a click, which on a minimized window
            // raises OnMaximizeWindow.
            if (Math.Abs(point.X - _oldPosition.X) < 5 || Math.Abs(point.Y - _oldPosition.Y) < 5)//单击
            {
                if (IsMinimize && OnMaximizeWindow != null)
                {

                    this.OnMaximizeWindow();
                }
            }
            else if (Math.Abs(point.X - _oldPosition.X) > 5 || Math.Abs(point.Y - _oldPosition.Y) > 5)//拖动
            {
                // If a drag ends on a minimized window with the offset moved off (0,0), that
                // offset is stored and OnMaximizeWindow is raised.
                if (IsMinimize)
                {
                    if (myTranslate.X != 0 || myTranslate.Y != 0)
                    {

                        if (IsMinimize)
                        {
                            this.lastTranslate = new System.Windows.Point(myTranslate.X, myTranslate.Y);
                            if (OnMaximizeWindow != null)
                                this.OnMaximizeWindow();
                        }
                    }
                }
            }
        }

        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Ignores the thumb's change while a minimize has frozen dragging for the rest of the
            // gesture.
            if (canDrag)
            {
                SetLoaction(e.HorizontalChange, e.VerticalChange);

            }
        }
        #region 触摸

        private void DragWindow_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            // Only translation is tracked, measured relative to the window, and the event is
            // marked handled so it goes no further.
            e.Mode = ManipulationModes.Translate; //拖拽模式
            e.ManipulationContainer = this; //拖拽容器

            //均标记为已处理
            e.Handled = true;
            if (!IsMinimize)
                lastTranslate = new System.Windows.Point(myTranslate.X, myTranslate.Y);
        }
        private void DragWindow_ManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            //以开始拖动时的速度为初速度，以 0.01 的减速度减速，实现惯性动画效果

            InertiaTranslationBehavior itb = new InertiaTranslationBehavior();
            // The deceleration is in device-independent units per square millisecond.
            itb.InitialVelocity = e.InitialVelocities.LinearVelocity;
            itb.DesiredDeceleration = 0.01;
            e.TranslationBehavior = itb;

            // isCompleteManipulation is set only after a step passes the 5-unit threshold, so a
            // tap ends without any inertia phase.
            if (!isCompleteManipulation)
                e.Cancel();

            e.Handled = true;
        }
        /// <summary>
        /// Set by ManipulationDelta once the gesture moves beyond 5 units, and cleared here when
        /// the manipulation completes so the next gesture starts from false.
        /// </summary>
        private bool isCompleteManipulation;
        private void DragWindow_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            if (!e.IsInertial || !isCompleteManipulation)
                e.Cancel();
            isCompleteManipulation = false;

            //拖拽完成
            canDrag = true;
            if (!IsMinimize)
                lastTranslate = new System.Windows.Point(myTranslate.X, myTranslate.Y);
            // Uses the same click and drag handling as the mouse release, but measures the total
            // translation of the gesture instead of comparing the press and release points.
            if (Math.Abs(e.TotalManipulation.Translation.X) < 5 || Math.Abs(e.TotalManipulation.Translation.Y) < 5)//单击
            {
                if (IsMinimize && OnMaximizeWindow != null)
                {
                    this.OnMaximizeWindow();
                }
            }
            else if (Math.Abs(e.TotalManipulation.Translation.X) > 5 || Math.Abs(e.TotalManipulation.Translation.Y) > 5)//拖动
            {
                if (IsMinimize)
                {
                    if (myTranslate.X != 0 || myTranslate.Y != 0)
                    {

                        if (IsMinimize)
                        {
                            this.lastTranslate = new System.Windows.Point(myTranslate.X, myTranslate.Y);
                            if (OnMaximizeWindow != null)
                                this.OnMaximizeWindow();
                        }
                    }
                }
            }

        }

        private void DragWindow_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // Steps are ignored until the cumulative movement passes 5 units on one axis, so small
            // finger jitter does not move the window. After that, each step is applied as it
            // comes.
            if (Math.Abs(e.CumulativeManipulation.Translation.X) > 5 || Math.Abs(e.CumulativeManipulation.Translation.Y) > 5)
            {
                if (canDrag)
                {

                    //每次移动的距离取整
                    SetLoaction(e.DeltaManipulation.Translation.X, e.DeltaManipulation.Translation.Y);
                }
                this.isCompleteManipulation = true;
            }
        }

        #endregion
        public System.Windows.Point lastTranslate;
        /// <summary>
        /// Distance past the left edge, as a positive number, that a minimized window must reach
        /// before MinimizeWindow resets its offset.
        /// </summary>
        public double _maxLeftMargin;
        /// <summary>
        /// Applies one rounded step to the offset, X first and then Y. Example: a viewbox 1920 wide
        /// and content 400 wide allow X up to 1520; at X = 1500 a step of 30.4 rounds to 30, and
        /// the resulting 1530 is clamped to 1520.
        /// </summary>
        private void SetLoaction(double deltaX, double deltaY)
        {
            //每次移动的距离 取整
            deltaX = Math.Round(deltaX);
            deltaY = Math.Round(deltaY);

            //控制左侧边界
            if (myTranslate.X + deltaX <= 0)
            {
                // Only a minimized window may go left of 0; a normal one stops at the edge.
                if (!IsMinimize)
                {
                    myTranslate.X = 0;
                }
                else
                {
                    this.myTranslate.X = myTranslate.X + deltaX;
                }
                // Moving left at the edge minimizes and returns before Y is touched, so the
                // vertical part of that step is dropped.
                if (deltaX < 0)//向左
                {
                    this.MinimizeWindow();
                    return;
                }
            }
            //控制右侧边界
            else if (myTranslate.X + deltaX >= (GlobalConstantCU.ViewboxWidth - mainBorder.ActualWidth))
            {

                myTranslate.X = GlobalConstantCU.ViewboxWidth - mainBorder.ActualWidth;
            }
            else
                myTranslate.X += deltaX;

            //控制上边界
            if (myTranslate.Y + deltaY <= 0)
            {
                myTranslate.Y = 0;
                // Moving up against the top edge also minimizes, after Y has been clamped to 0.
                if (deltaY < 0)//向上
                    this.MinimizeWindow();
            }
            //控制下边界
            else if (myTranslate.Y + deltaY >= (GlobalConstantCU.ViewboxHeight - mainBorder.ActualHeight))
            {
                myTranslate.Y = GlobalConstantCU.ViewboxHeight - mainBorder.ActualHeight;

            }
            else
                myTranslate.Y += deltaY;
        }


        #region 最小化

        /// <summary>
        /// 最小化窗口
        /// </summary>
        private void MinimizeWindow()
        {
            // Nothing happens when no OnMinimizeWindow handler is attached, and that includes the
            // minimized reset below.
            if (this.OnMinimizeWindow != null)
            {
                if (IsMinimize != true)
                {
                    // The first edge hit raises the event and freezes dragging, so later steps in
                    // the same gesture do not raise it again.
                    this.OnMinimizeWindow();
                    canDrag = false;
                }
                else
                {
                    //最小化的状态且移动到最左侧，则还原到原来的大小
                    if (IsMinimize && myTranslate.X <= -_maxLeftMargin)
                    {
                        // A minimized window that goes at least _maxLeftMargin past the left edge
                        // has its offset put back to (0,0), and dragging is frozen.
                        this.SetMinimize();
                        canDrag = false; //不可拖动
                    }

                }
            }

        }

       
        #endregion

        #region 恢复

        protected void SetMinimize()
        {
            // Puts the content back at the top-left of the viewbox, not at DefaultX and DefaultY.
            myTranslate.Y = 0;
            myTranslate.X = 0;

        }
        #endregion
    }
}
