/*
 * Shows a full-screen overlay on which the user drags out, resizes and moves a rectangular
 * selection, then hands the chosen area back through the Shoted event. In screen mode, Loaded
 * captures the screen into a bitmap, shows it as the background and stores it in the shared
 * ScreenShotModel; in camera mode the window keeps its own size and takes no capture. Two
 * rectangles are kept in step: the shot area held in the model, and rectShotControl, the draggable
 * middle frame, which is the shot area grown by 2 pixels on every side. Every mouse or thumb
 * change flows through UpdateUI or the middle-thumb handler, which clamp the rectangle, resize the
 * surrounding mask panels via UpdatePanelsSize and write the result back to the model. Drag-start
 * handlers must run before their delta handlers, because they set the fixed anchor (referencePoint
 * or refCoordinateValue) that the deltas measure from.
 */
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using MireRa.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;
using System.Drawing.Imaging;

namespace MireRa.WithInnerBoard.Controls
{
    /// <summary>
    /// ScreenShotWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ScreenShotWindow : Window
    {
        /// <summary>
        /// Middle frame rectangle, 2 pixels larger than the shot area on each side; vertex drag
        /// starts read its corners as anchors, and mouse moves read its bottom to decide whether to
        /// show the toolbar.
        /// </summary>
        private Rect rectShotControl;
        /// <summary>
        /// Bounds that all points and rectangles are clamped to; until Loaded assigns it, it is the
        /// zero-size default, so GetValidPoint would clamp every point to the origin.
        /// </summary>
        private Rect rectMaxShotArea;
        /// <summary>
        /// Fixed corner that the selection stretches from: the press point for a fresh selection,
        /// or the opposite corner of the frame during a vertex drag.
        /// </summary>
        private Point referencePoint;
        /// <summary>
        /// Counts left presses that arrive while a non-empty selection already exists; the second
        /// such press raises OnShoted.
        /// </summary>
        private int _clickcount;
        /// <summary>
        /// Toolbar size used by UpdatePanelsSize to centre the toolbar and to leave vertical room
        /// for it.
        /// </summary>
        double toolHeight = 26;
        double toolWidth = 90;
        /// <summary>
        /// Shared selection state: shot rectangle in window coordinates plus the captured bitmap;
        /// bound as middleGrid's DataContext and passed out through Shoted.
        /// </summary>
        private ScreenShotModel model = new ScreenShotModel();
        /// <summary>
        /// Set by the first left press; a left release without it closes the window instead of
        /// freezing the selection.
        /// </summary>
        bool IsValidPress;
        /// <summary>
        /// Fixed coordinate of the edge opposite the dragged edge thumb, in shot-area coordinates,
        /// set at drag start and read by GetRectFromIncrement.
        /// </summary>
        double refCoordinateValue;
        /// <summary>
        /// Re-entry guard for the double-click commit; false only while OnShoted and Close run.
        /// </summary>
        private bool CanClick = true;
        /// <summary>
        /// Mode-dependent setup is left to Loaded because IsFromCamer has an internal setter and
        /// can only be assigned after this constructor returns.
        /// </summary>
        public ScreenShotWindow()
        {
            InitializeComponent();
            Top = Left = 0;
            this.Width = SystemUtils.ScreenWidth;
            this.Height = SystemUtils.ScreenHeight;
            this.Loaded += ScreenShotWindow_Loaded;


        }

        public double ToolHeight
        {
            get { return toolHeight; }
        }
        public double ToolWidth
        {
            get { return toolWidth; }
        }

        /// <summary>
        /// Raised with the model after its position has been shifted into screen coordinates by the
        /// window's Left and Top.
        /// </summary>
        public event Action<ScreenShotModel> Shoted;

        /// <summary>
        /// Setting DialogResult closes a window shown with ShowDialog and throws if it was shown
        /// otherwise, so the exception is logged and event delivery still goes ahead. The offset is
        /// added to the shared model in place, so every call shifts it again; with Left and Top at
        /// 0, as Loaded sets them in screen mode, the shift is zero.
        /// </summary>
        protected void OnShoted(ScreenShotModel model)
        {
            if (IsActive)
            {
                try
                {
                    this.DialogResult = true;
                }
                catch (Exception ex)
                {
                    Log.Error("ScreenShowWindows Set DialogResult", ex);
                }
            }

            if (Shoted != null)
            {
                model.ShotLeft += this.Left;
                model.ShotTop += this.Top;
                Shoted(model);
            }
        }
        /// <summary>
        /// Chooses the setup in Loaded: false captures the screen and enables right-click close;
        /// true uses the window's current size with no capture.
        /// </summary>
        public bool IsFromCamer { get; internal set; }

        void ScreenShotWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (!IsFromCamer)
            {
                this.Left = this.Top = 0;
                this.Width = SystemUtils.ScreenWidth;
                this.Height = SystemUtils.ScreenHeight;
                // Bounds use the primary screen size plus fixed margins, and rootPanel is sized to
                // match so the four mask panels together cover exactly this area.
                rectMaxShotArea = new Rect(0, 0, SystemParameters.PrimaryScreenWidth + 16, SystemParameters.PrimaryScreenHeight + 14);
                // The mask stays hidden until the first left press makes it visible.
                rootPanel.Visibility = Visibility.Hidden;
                rootPanel.Width = rectMaxShotArea.Width;
                rootPanel.Height = rectMaxShotArea.Height;
            }
            else
            {
                // Camera mode bounds the selection by the window's own size at load time.
                rectMaxShotArea = new Rect(0, 0, this.Width, this.Height);
                rootPanel.Visibility = Visibility.Hidden;
                rootPanel.Width = rectMaxShotArea.Width;
                rootPanel.Height = rectMaxShotArea.Height;
            }
            if (!IsFromCamer)
            {
                // Captures a region of the window's size from the screen origin; the bitmap is
                // kept in the model so whoever handles Shoted can crop it with the shot rectangle.
                int h = int.Parse(this.Height.ToString());
                int w = int.Parse(this.Width.ToString());
                System.Drawing.Bitmap currentBitmap = ImgeTool.GetInstanse().ShotScreen(w, h, 0, 0);
                bg_image.Width = SystemParameters.PrimaryScreenWidth;
                bg_image.Height = SystemParameters.PrimaryScreenHeight;
                bg_image.Source = ImgeTool.GetInstanse().ToBitmapSource(currentBitmap);
                model.CurrentBitmap = currentBitmap;
                // Right-click close is wired only in screen mode, and closes without raising
                // Shoted.
                this.PreviewMouseRightButtonUp += ScreenShotWindow_PreviewMouseRightButtonUp;
            }
            // Binding happens before any selection exists, so bound elements see the model's
            // initial values first.
            middleGrid.DataContext = model;
            GetValidPoint(Mouse.GetPosition(this));
            // Activation matters for two things: keyboard input such as Escape reaching
            // root_PreviewKeyDown_1, and OnShoted, which sets DialogResult only while IsActive.
            this.Activate();

        }

        void ScreenShotWindow_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        #region 旧版截图使用到的方法

        /// <summary>
        /// Two roles. If the model already holds a positive width and height, the press commits the
        /// selection: it shows the toolbar, detaches the three mouse handlers and counts toward the
        /// two-press shot. Otherwise it starts a new selection anchored at the clamped press point.
        /// </summary>
        private void OnWindowMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsValidPress = true;
            grd.Background = new SolidColorBrush(Colors.Transparent);
            grd.Opacity = 1;
            if (model.ShotWidth > 0 && model.ShotHeight > 0)
            {
                toolPanel.Visibility = System.Windows.Visibility.Visible;
                this.PreviewMouseLeftButtonDown -= OnWindowMouseLeftButtonDown;
                this.PreviewMouseMove -= OnWindowMouseMove;
                this.PreviewMouseLeftButtonUp -= OnWindowMouseLeftButtonUp;
                _clickcount++;
                if (_clickcount == 2)
                {
                    OnShoted(model);
                }
                e.Handled = true;
                return;
            }


            // Anchor and pointer are the same point here, so UpdateUI takes its degenerate branch
            // and produces a minimum-size rectangle at the press location.
            Point mousePoint = GetValidPoint(e.GetPosition(this));
            referencePoint.X = mousePoint.X;
            referencePoint.Y = mousePoint.Y;

            UpdateUI(referencePoint, mousePoint);

            // The mask and size popup appear only now, after UpdateUI has sized the panels, so no
            // stale layout is shown.
            rootPanel.Visibility = Visibility.Visible;
            sizeTipPop.IsOpen = true;

        }

        /// <summary>
        /// 鼠标左键释放事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWindowMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A release after a valid press freezes the selection by detaching the mouse handlers;
            // only the thumbs can change it after that. A release with no press in this window
            // hands focus back to the owner and closes.
            if (IsValidPress)
            {
                toolPanel.Visibility = System.Windows.Visibility.Visible;
                this.PreviewMouseLeftButtonDown -= OnWindowMouseLeftButtonDown;
                this.PreviewMouseMove -= OnWindowMouseMove;
                this.PreviewMouseLeftButtonUp -= OnWindowMouseLeftButtonUp;
            }
            else
            {
                if (this.Owner != null) this.Owner.Activate();
                Close();
            }
        }

        /// <summary>
        /// 鼠标移动时的事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWindowMouseMove(object sender, MouseEventArgs e)
        {

            // Moves before the first press are ignored, so hovering never draws a selection.
            if (!IsValidPress) return;

            Point position = e.GetPosition(this);

            Point mousePoint = GetValidPoint(e.GetPosition(this));


            // Shows the toolbar when the pointer is within 50 pixels of the right or bottom screen
            // edge, or when the frame's bottom is within 50 pixels of rootPanel's bottom; this
            // check runs even with the button released.
            if (position.X >= SystemParameters.PrimaryScreenWidth - 50 || position.Y >= SystemParameters.PrimaryScreenHeight - 50
                ||
                rectShotControl.Top + rectShotControl.Height + 50 > rootPanel.Height)
            {
                toolPanel.Visibility = System.Windows.Visibility.Visible;
            }

            //限制鼠标移动截图
            if (e.LeftButton == MouseButtonState.Released) return;

            // Each move rebuilds the rectangle from the fixed anchor to the clamped pointer, so
            // dragging back past the anchor flips the selection instead of giving a negative size.
            UpdateUI(referencePoint, mousePoint);
        }

        /// <summary>
        /// 顶点拖动开始
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnVertexThumbDragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // The Tag names the dragged corner, and the anchor becomes the opposite corner of the
            // frame. For example, with the frame at (98,98,204,104), dragging TopLeft anchors at
            // (302,202). An unknown Tag leaves the previous anchor unchanged.
            string position = (sender as System.Windows.Controls.Primitives.Thumb).Tag.ToString();

            switch (position)
            {
                case "TopLeft":
                    referencePoint = rectShotControl.BottomRight;
                    break;
                case "TopRight":
                    referencePoint = rectShotControl.BottomLeft;
                    break;
                case "BottomLeft":
                    referencePoint = rectShotControl.TopRight;
                    break;
                case "BottomRight":
                    referencePoint = rectShotControl.TopLeft;
                    break;
                default:
                    break;
            }
            toolPanel.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// 顶点拖动中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnVertexDragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Uses the absolute pointer position rather than the delta, so the corner follows the
            // pointer exactly; zero deltas are skipped.
            if (Math.Abs(e.VerticalChange) == 0 && Math.Abs(e.HorizontalChange) == 0) return;

            Point mousePoint = GetValidPoint(Mouse.GetPosition(this));

            UpdateUI(referencePoint, mousePoint);

        }

        /// <summary>
        /// 边界拖动开始
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnEdgeThumbDragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // Stores the coordinate of the opposite edge of the shot area; Top is capped at the
            // screen height. Example: ShotTop 100, ShotHeight 50 gives 150 for a Top drag, so the
            // bottom edge stays at 150.
            string position = (sender as System.Windows.Controls.Primitives.Thumb).Tag.ToString();

            switch (position)
            {
                case "Top":
                    refCoordinateValue = Math.Min(SystemParameters.PrimaryScreenHeight, model.ShotTop + model.ShotHeight);
                    break;
                case "Bottom":
                    refCoordinateValue = model.ShotTop;
                    break;
                case "Left":
                    refCoordinateValue = model.ShotLeft + model.ShotWidth;
                    break;
                case "Right":
                    refCoordinateValue = model.ShotLeft;
                    break;
                default:
                    break;
            }

            toolPanel.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// 边界拖动中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnEdgeDragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (Math.Abs(e.VerticalChange) == 0 && Math.Abs(e.HorizontalChange) == 0) return;

            Point mousePoint = GetValidPoint(Mouse.GetPosition(this));

            string position = (sender as System.Windows.Controls.Primitives.Thumb).Tag.ToString();

            // 计算逻辑尺寸
            Rect rect = GetRectFromIncrement(new Rect(Math.Min(SystemParameters.PrimaryScreenWidth - 64, model.ShotLeft),
                Math.Min(SystemParameters.PrimaryScreenHeight - 64, model.ShotTop),
                model.ShotWidth,
                model.ShotHeight), position, mousePoint);

            // GetRectFromIncrement replaces only the dragged axis and keeps the other from the
            // model, whose X and Y are capped at screen size minus 64. The Rect overload of
            // UpdateUI then clamps and applies the result.
            UpdateUI(rect, mousePoint);
        }

        /// <summary>
        /// 拖动完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnThumbDragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // Shared by both thumb kinds; the toolbar hidden at drag start reappears once the drag
            // ends.
            toolPanel.Visibility = System.Windows.Visibility.Visible;
        }
        #endregion
        /// <summary>
        /// 鼠标双击完成截图操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void middleThumb_MouseDoubleClick_1(object sender, MouseButtonEventArgs e)
        {
            // Hides the toolbar, lets WpfApplication.DoEvents run pending work, then blocks the UI
            // thread for 500 ms before OnShoted; CanClick is cleared only after the sleep and
            // restored after Close.
            if (!CanClick) return;
            toolPanel.Visibility = System.Windows.Visibility.Hidden;
            WpfApplication.DoEvents();
            Thread.Sleep(500);
            CanClick = false;
            OnShoted(model);
            Close();
            CanClick = true;
        }

        /// <summary>
        /// Moves the shot area by the drag delta at constant size and converts it to frame
        /// coordinates. If the frame leaves the bounds, TryModifyShotControlRect snaps it flush to
        /// the crossed edge; if that fails, the delta is dropped. Example: ShotLeft 10 and a delta
        /// of -20 give a frame X of -12; both right corners are still inside, so the frame snaps to
        /// X 0 and the shot X becomes 2.
        /// </summary>
        private void middleThumb_DragDelta_1(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (Math.Abs(e.HorizontalChange) == 0 && Math.Abs(e.VerticalChange) == 0) return;

            Rect model2ShotRect = new Rect(model.ShotLeft + e.HorizontalChange,
                                            model.ShotTop + e.VerticalChange,
                                            model.ShotWidth,
                                            model.ShotHeight);

            Rect rect = GetMiddleControlAreaFromShotArea(model2ShotRect);
            if (!rectMaxShotArea.Contains(rect))
            {
                Rect newRect = Rect.Empty;
                // 如果矩形框超出截图区域则移动至正确位置
                if (!TryModifyShotControlRect(rect, out newRect))
                {
                    return;
                }
                else
                {
                    rect = newRect;
                    // After a snap, the shot area is rebuilt from the snapped frame so the model
                    // and frame stay 2 pixels apart.
                    model2ShotRect = GetShotAreaFromMiddleControlArea(rect);
                }
            }

            rectShotControl = rect; // 移动准备
            UpdatePanelsSize(rectShotControl); // 移动

            // 计算实际截取的矩形框 用于实际截取的坐标
            model.ShotLeft = model2ShotRect.X;
            model.ShotTop = model2ShotRect.Y;
            model.ShotWidth = model2ShotRect.Width;
            model.ShotHeight = model2ShotRect.Height;
        }


        /// <summary>
        /// 鼠标在截屏框内按下时改变光标形状
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void middleThumb_PreviewMouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            // Hand cursor only while the left button is held inside the frame; released in the
            // handler below.
            middleThumb.Cursor = System.Windows.Input.Cursors.Hand;
        }

        /// <summary>
        /// 鼠标在截屏框内释放时恢复光标形状
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void middleThumb_PreviewMouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {
            middleThumb.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        #region 截图区域操作方法
        /// <summary>
        /// 根据截图框的大小来变化周围遮罩层的大小
        /// </summary>
        /// <param name="rectShotControl"></param>
        private void UpdatePanelsSize(Rect rectShotControl)
        {
            // The middle panel and grid always take the frame size, but if the frame extends past
            // rootPanel the method returns early and leaves the masks and toolbar as they were.
            middlePanel.Height = rectShotControl.Height;

            middleGrid.Height = rectShotControl.Height;
            middleGrid.Width = rectShotControl.Width;

            if ((rectShotControl.Top + rectShotControl.Height) > rootPanel.Height) return;
            if ((rectShotControl.Left + rectShotControl.Width) > rootPanel.Width) return;

            topPanel.Height = rectShotControl.Y;
            // The masks fill what is left around the frame, floored at 0. Example: rootPanel
            // height 1000, frame top 100 and height 200 give top 100 and bottom 700.
            bottomPanel.Height = Math.Max(0, rootPanel.Height - topPanel.Height - rectShotControl.Height);
            leftPanel.Width = rectShotControl.X;
            rightPanel.Width = Math.Max(0, rootPanel.Width - leftPanel.Width - rectShotControl.Width);


            double toolPanelMarginBottom;
            double toolPanelMarginLeft;

            // Vertical toolbar rule: below the frame when at least 150 pixels remain under it,
            // else above it when the frame top is below 60, else a fixed offset. With bottomPanel
            // at 700, the first case gives -690.
            if (rectShotControl.Top + rectShotControl.Height + 150 < rootPanel.Height)
            {
                toolPanelMarginBottom = -1 * bottomPanel.Height + 10;
            }
            else if (rectShotControl.Top > 60)
            {
                toolPanelMarginBottom = -1 * bottomPanel.Height - toolHeight - 48 - rectShotControl.Height;
            }
            else
            {
                toolPanelMarginBottom = -1 * bottomPanel.Height - toolHeight - 48;
            }

            // Centres the toolbar under the frame, capped at rootPanel width minus 110. Example:
            // left 100 and width 200 give 100 + (200 - 90) / 2 = 155, so the final left margin is
            // 147. A frame ending before 90 pixels uses 15.
            if (leftPanel.Width + middleGrid.Width >= toolWidth)
            {
                toolPanelMarginLeft = leftPanel.Width + (middleGrid.Width - toolWidth) / 2;
                toolPanelMarginLeft = toolPanelMarginLeft > rootPanel.Width - 110 ? rootPanel.Width - 110 : toolPanelMarginLeft;
            }
            else
            {
                toolPanelMarginLeft = 15;
            }

            toolPanel.Margin = new Thickness(toolPanelMarginLeft - 8, toolPanelMarginBottom + 16, toolPanel.Margin.Right, toolPanel.Margin.Bottom);

        }

        #endregion

        #region 鼠标截图区域计算操作及更新UI

        /// <summary>
        /// When the anchor and pointer share an X or Y, the pointer is pushed out by the model's
        /// minimum sizes. GetRectFromPoints then normalises the rectangle and enforces 64, and
        /// ModifyShotRect clamps it. Example: anchor (100,100) and pointer (60,130) give
        /// (60,100,64,64).
        /// </summary>
        private void UpdateUI(Point refPoint, Point mousePoint)
        {
            if (refPoint.X == mousePoint.X || refPoint.Y == mousePoint.Y)
            {
                mousePoint.X = refPoint.X + model.MINHEIGHT;
                mousePoint.Y = refPoint.Y + model.MINWIDTH;
            }

            var rect = GetRectFromPoints(refPoint, mousePoint);

            // 将截图矩形修正到截屏区域内
            ModifyShotRect(ref rect);

            var controlArea = GetMiddleControlAreaFromShotArea(rect);

            UpdatePanelsSize(controlArea);

            // The frame is stored only after the panels are resized; the model keeps the
            // unexpanded shot rectangle.
            rectShotControl = controlArea;
            model.ShotLeft = rect.X;
            model.ShotTop = rect.Y;
            model.ShotWidth = rect.Width;
            model.ShotHeight = rect.Height;


        }


        /// <summary>
        /// Used by edge drags: the rectangle is already built, so it is only clamped, mirrored to
        /// the frame and masks, and written to the model with X and Y capped at screen size minus
        /// 64.
        /// </summary>
        private void UpdateUI(Rect rectShotArea, Point mousePoint)
        {
            ModifyShotRect(ref rectShotArea);
            Rect controlArea = GetMiddleControlAreaFromShotArea(rectShotArea);
            UpdatePanelsSize(controlArea);
            rectShotControl = controlArea;
            model.ShotLeft = Math.Min(SystemParameters.PrimaryScreenWidth - 64, rectShotArea.X);
            model.ShotTop = Math.Min(SystemParameters.PrimaryScreenHeight - 64, rectShotArea.Y);
            model.ShotWidth = rectShotArea.Width;
            model.ShotHeight = rectShotArea.Height;
        }


        /// <summary>
        /// 截图点击按钮改变矩形截图大小时需要修改拖动矩形框的位置和大小
        /// 中间操作矩形框要比截图区域大4个像素
        /// </summary>
        /// <param name="rectShot"></param>
        /// <returns></returns>
        private Rect GetMiddleControlAreaFromShotArea(Rect rectShot)
        {
            // Grows the shot area by 2 on each side, caps X and Y at screen size minus 64, and
            // floors the size at the model minimums. Example: (100,100,200,100) becomes
            // (98,98,204,104).
            return new Rect(Math.Min(SystemParameters.PrimaryScreenWidth - 64, rectShot.X - 2),
                Math.Min(SystemParameters.PrimaryScreenHeight - 64, rectShot.Y - 2),
                Math.Max(model.MINWIDTH, rectShot.Width + 4),
                Math.Max(rectShot.Height + 4, model.MINHEIGHT));
        }

        /// <summary>
        /// 拖动矩形框之后需要修改截图矩形框的位置和大小
        /// 截图矩形框要比操作的矩形框小4个像素
        /// </summary>
        /// <param name="rectShotControl"></param>
        /// <returns></returns>
        private Rect GetShotAreaFromMiddleControlArea(Rect rectShotControl)
        {
            // Exact inverse of the growth above only when neither the position cap nor the minimum
            // size applied.
            return new Rect(rectShotControl.X + 2,
                rectShotControl.Y + 2,
                rectShotControl.Width - 4,
                rectShotControl.Height - 4
                );
        }

        /// <summary>
        /// The top-left is the smaller coordinate on each axis, and the size is the distance
        /// floored at 64. When the pointer is less than 64 away, the rectangle therefore extends
        /// past it.
        /// </summary>
        private Rect GetRectFromPoints(Point startPoint, Point mousePoint)
        {
            double x = startPoint.X >= mousePoint.X ? mousePoint.X : startPoint.X;
            double y = startPoint.Y >= mousePoint.Y ? mousePoint.Y : startPoint.Y;
            double w = Math.Max(64, Math.Abs(startPoint.X - mousePoint.X));
            double h = Math.Max(64, Math.Abs(startPoint.Y - mousePoint.Y));
            return new Rect(x, y, w, h);

        }

        /// <summary>
        /// Left and Right compute the same thing, as do Top and Bottom: the span runs between the
        /// fixed coordinate and the pointer, whichever is smaller being the origin. Example: fixed
        /// 300 and pointer 250 give x 250, width 50; pointer 340 gives x 300, width 40. Any other
        /// Tag returns Rect.Empty.
        /// </summary>
        private Rect GetRectFromIncrement(Rect rect, string refInfo, Point mousePoint)
        {
            if (refInfo == "Left")
            {
                var x = (mousePoint.X - refCoordinateValue) >= 0 ? refCoordinateValue : mousePoint.X;
                var width = Math.Abs(mousePoint.X - refCoordinateValue);
                return new Rect(x, rect.Y, width, rect.Height);
            }
            else if (refInfo == "Right")
            {
                var x = (mousePoint.X - refCoordinateValue) >= 0 ? refCoordinateValue : mousePoint.X;
                var width = Math.Abs(mousePoint.X - refCoordinateValue);
                return new Rect(x, rect.Y, width, rect.Height);
            }
            else if (refInfo == "Top")
            {
                var y = (mousePoint.Y - refCoordinateValue) >= 0 ? refCoordinateValue : mousePoint.Y;
                var height = Math.Abs(mousePoint.Y - refCoordinateValue);
                return new Rect(rect.X, y, rect.Width, height);
            }
            else if (refInfo == "Bottom")
            {
                var y = (mousePoint.Y - refCoordinateValue) >= 0 ? refCoordinateValue : mousePoint.Y;
                var height = Math.Abs(mousePoint.Y - refCoordinateValue);
                return new Rect(rect.X, y, rect.Width, height);
            }
            return Rect.Empty;
        }

        /// <summary>
        /// Clamps to 0 through the bound's width and height; only the size of rectMaxShotArea
        /// matters because its origin is 0.
        /// </summary>
        private Point GetValidPoint(Point pt)
        {
            Point validPoint = new Point(pt.X, pt.Y);
            if (validPoint.X > rectMaxShotArea.Width)
                validPoint.X = rectMaxShotArea.Width;
            if (validPoint.X < 0)
                validPoint.X = 0;
            if (validPoint.Y > rectMaxShotArea.Height)
                validPoint.Y = rectMaxShotArea.Height;
            if (validPoint.Y < 0)
                validPoint.Y = 0;
            return validPoint;
        }

        /// <summary>
        /// 修正截图矩形的位置和大小使其位于截屏区域内
        /// </summary>
        /// <param name="rectShot"></param>
        private void ModifyShotRect(ref Rect rectShot)
        {
            //矩形宽度修正
            rectShot.Width = (rectShot.Width >= 0) ? rectShot.Width : 0; // 领域内
            // Width is capped so that the width plus the 2-pixel frame on both sides fits.
            // Example: with a bound width of 1000 the shot width is at most 996.
            rectShot.Width = (rectShot.Width + 4 <= rectMaxShotArea.Width) ? rectShot.Width : rectMaxShotArea.Width - 4; // 截屏区域内

            //举行高度修正
            rectShot.Height = (rectShot.Height >= 0) ? rectShot.Height : 0; // 领域内
            rectShot.Height = (rectShot.Height + 4 <= rectMaxShotArea.Height) ? rectShot.Height : (rectMaxShotArea.Height - 4); // 截屏区域内

            //矩形X位置修正
            rectShot.X = (rectShot.X - 2 >= 0) ? rectShot.X : 2; // 领域内
            // X is kept within [2, width - 2] so the frame's 2-pixel border never starts outside
            // the bound.
            rectShot.X = (rectShot.X + 2 <= rectMaxShotArea.Width) ? rectShot.X : rectMaxShotArea.Width - 2; // 截屏区域内

            //举行Y位置修正
            rectShot.Y = (rectShot.Y - 2 >= 0) ? rectShot.Y : 2; // 领域内
            rectShot.Y = (rectShot.Y + 2 <= rectMaxShotArea.Height) ? rectShot.Y : rectMaxShotArea.Height - 2; // 截屏区域内

            // The final shift moves the rectangle back so its far edge plus 2 fits, keeping the
            // size. Example: bound width 1000, X 950, width 100 gives X 898.
            if (rectShot.X + rectShot.Width + 2 > rectMaxShotArea.Width)
            {
                rectShot.X = rectMaxShotArea.Width - 2 - rectShot.Width;
            }
            if (rectShot.Y + rectShot.Height + 2 > rectMaxShotArea.Height)
            {
                rectShot.Y = rectMaxShotArea.Height - 2 - rectShot.Height;
            }
        }

        /// <summary>
        /// 根据操作矩形框更新实际截图区域
        /// </summary>
        /// <param name="rectShotControl"></param>
        private void UpdateShotModel(Rect rectShotControl)
        {
            // Same 2-pixel conversion as GetShotAreaFromMiddleControlArea, but it writes straight
            // into the model.
            model.ShotLeft = rectShotControl.Left + 2;
            model.ShotTop = rectShotControl.Top + 2;
            model.ShotWidth = rectShotControl.Width - 4;
            model.ShotHeight = rectShotControl.Height - 4;
        }

        private bool TryModifyShotControlRect(Rect rectShotControl, out Rect rectModifiedShotControl)
        {
            // The first matching case wins. Two corners inside on one side mean the frame crossed
            // the opposite side, so it is placed flush there: top corners inside put it against
            // the bottom, left corners against the right, bottom corners at Y 0, right corners at
            // X 0.
            if (rectMaxShotArea.Contains(rectShotControl.TopLeft) && rectMaxShotArea.Contains(rectShotControl.TopRight))
            {
                rectModifiedShotControl = new Rect(rectShotControl.X, rectMaxShotArea.Height - rectShotControl.Height, rectShotControl.Width, rectShotControl.Height);
                return true;
            }
            if (rectMaxShotArea.Contains(rectShotControl.BottomLeft) && rectMaxShotArea.Contains(rectShotControl.TopLeft))
            {
                rectModifiedShotControl = new Rect(rectMaxShotArea.Width - rectShotControl.Width, rectShotControl.Y, rectShotControl.Width, rectShotControl.Height);
                return true;
            }
            if (rectMaxShotArea.Contains(rectShotControl.BottomRight) && rectMaxShotArea.Contains(rectShotControl.BottomLeft))
            {
                rectModifiedShotControl = new Rect(rectShotControl.X, 0, rectShotControl.Width, rectShotControl.Height);
                return true;
            }
            if (rectMaxShotArea.Contains(rectShotControl.TopRight) && rectMaxShotArea.Contains(rectShotControl.BottomRight))
            {
                rectModifiedShotControl = new Rect(0, rectShotControl.Y, rectShotControl.Width, rectShotControl.Height);
                return true;
            }

            // Three corners outside mean the frame crossed two sides, so it snaps to that corner
            // of the bound; these checks are reached only when no side pair is fully inside. Size
            // is never changed.
            if (!rectMaxShotArea.Contains(rectShotControl.TopLeft) && !rectMaxShotArea.Contains(rectShotControl.TopRight) && !rectMaxShotArea.Contains(rectShotControl.BottomLeft))
            {
                rectModifiedShotControl = new Rect(0, 0, rectShotControl.Width, rectShotControl.Height);
                return true;
            }

            if (!rectMaxShotArea.Contains(rectShotControl.TopLeft) && !rectMaxShotArea.Contains(rectShotControl.TopRight) && !rectMaxShotArea.Contains(rectShotControl.BottomRight))
            {
                rectModifiedShotControl = new Rect(rectMaxShotArea.Width - rectShotControl.Width, 0, rectShotControl.Width, rectShotControl.Height);
                return true;
            }

            if (!rectMaxShotArea.Contains(rectShotControl.TopRight) && !rectMaxShotArea.Contains(rectShotControl.BottomLeft) && !rectMaxShotArea.Contains(rectShotControl.BottomRight))
            {
                rectModifiedShotControl = new Rect(rectMaxShotArea.Width - rectShotControl.Width, rectMaxShotArea.Height - rectShotControl.Height, rectShotControl.Width, rectShotControl.Height);
                return true;
            }

            if (!rectMaxShotArea.Contains(rectShotControl.TopLeft) && !rectMaxShotArea.Contains(rectShotControl.BottomLeft) && !rectMaxShotArea.Contains(rectShotControl.BottomRight))
            {
                rectModifiedShotControl = new Rect(0, rectMaxShotArea.Height - rectShotControl.Height, rectShotControl.Width, rectShotControl.Height);
                return true;
            }
            rectModifiedShotControl = Rect.Empty;
            return false;
        }

        #endregion

        #region 截屏区域对应的按钮事件处理

        /// <summary>
        /// ESC退出截图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void root_PreviewKeyDown_1(object sender, KeyEventArgs e)
        {
            // Escape closes without raising Shoted, so no DialogResult is set here.
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// 截图确定按钮单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Confirm(object sender, RoutedEventArgs e)
        {
            // Same commit sequence as the double-click, including the toolbar hide and 500 ms
            // sleep, but without the CanClick guard.
            toolPanel.Visibility = System.Windows.Visibility.Hidden;
            WpfApplication.DoEvents();
            Thread.Sleep(500);
            OnShoted(model);
            this.Close();
        }
        /// <summary>
        /// 截图取消按钮单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel(object sender, RoutedEventArgs e)
        {
            // Closes without raising Shoted, so no selection is delivered.
            this.Close();
        }
        #endregion
    }
}
