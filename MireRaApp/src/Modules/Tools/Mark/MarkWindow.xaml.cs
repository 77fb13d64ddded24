/*
 * Runs a maximized annotation overlay that draws pen ink, moves a laser pointer, drives a
 * spotlight window or sets a full-screen magnifier, depending on the current BoardState. Drawing
 * messages arrive either from the local mouse panel or from outside, and both go through
 * OnMouseInfoEvent and MainWindow_MouseInfoEvent to a per-mode handler. The pen and laser handlers
 * share smoothing state: the last raw point, the last midpoint and a buffer of points. They turn
 * raw points into short Bezier runs and flush them to the UI in batches. The ink can be loaded,
 * saved, undone or combined with a background image into a PNG.
 */
using MireRa.CommonUtils.Logger;
using MireRa.Controls;
using MireRa.Modules.Tools;
using MireRa.RemoteControl.Mark;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Point = System.Windows.Point;
using ColorConverter = System.Windows.Media.ColorConverter;

namespace MireRa.Modules.Tools.Mark
{
    /// <summary>
    /// MarkWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MarkWindow : Window
    {
        #region MEMBERS
        /// <summary>
        /// Selects which handler MainWindow_MouseInfoEvent calls. It is set only by SetBoardState.
        /// </summary>
        BoardState BoardState;
        private System.Windows.Size MainSize;
        SpotLightWin SpotLightWin;
        /// <summary>
        /// Source rectangle of the current magnification. ChangeDefaultSize fills it with the whole
        /// board only while its width is still 0.
        /// </summary>
        Rectangle MagSetFullscreenTransformRect;//放大所用的矩形
        /// <summary>
        /// Chosen in the constructor from the OS version. Its MagInitializeAPI result decides
        /// whether zoom messages have any effect.
        /// </summary>
        IMagSet magSet;//放大缩小的接口
        public bool IsSupportZoom { get; private set; }//是否支持缩放
        /// <summary>
        /// Point collection that AddStroke gave to the stroke now being drawn. Later pen batches
        /// are appended to it instead of creating new strokes, and it is reset to null when the pen
        /// stroke ends.
        /// </summary>
        private StylusPointCollection lastStylusPointCollection;
        private int DrawThickness = 4;
        private System.Windows.Media.Color DrawColor = System.Windows.Media.Colors.Black;
        /// <summary>
        /// Bezier control points for one smoothing step: the previous midpoint (if any), the
        /// previous raw point and the new midpoint.
        /// </summary>
        private List<System.Windows.Point> forwardPoints = new List<System.Windows.Point>();
        /// <summary>
        /// Last raw point that passed the movement threshold. Each new point is measured against
        /// it.
        /// </summary>
        private System.Windows.Point forwardPoint;
        /// <summary>
        /// Midpoint that ended the previous Bezier run. It is reset to (0,0) on Start, and that
        /// value means there is no previous run.
        /// </summary>
        private System.Windows.Point lastPoint;
        private System.Windows.Rect startRect;
        /// <summary>
        /// Set only on Start. Once the stroke is older than the flush interval, every move that
        /// passes the threshold flushes the buffer.
        /// </summary>
        private DateTime lastDateTime = DateTime.Now;
        /// <summary>
        /// Smoothed points waiting to be handed to the UI in the next flush.
        /// </summary>
        private StylusPointCollection cacheStylusPointCollection = new StylusPointCollection();
        /// <summary>
        /// Spotlight mode for move messages: false moves the spotlight, true zooms it, and null
        /// ignores moves.
        /// </summary>
        bool? isZoomSpotlight = null;//聚光灯状态，默认null，true缩放，false移动
        private bool isMouseDown;
        /// <summary>
        /// Previous local mouse position. Move messages carry the offset from it.
        /// </summary>
        private System.Windows.Point lastMousePoint;
        /// <summary>
        /// Sequence number stamped on each MouseInfo that CreateMouseInfo builds. It increases by
        /// one per message.
        /// </summary>
        private int index;
        #endregion
        #region CONSTRUCTOR
        public MarkWindow()
        {
            InitializeComponent();

            // Preview events on the panel feed local mouse input into the same message path that
            // external messages use.
            mousePanel.PreviewMouseLeftButtonDown += MousePanel_MouseDown;
            mousePanel.PreviewMouseMove += MousePanel_MouseMove;
            mousePanel.PreviewMouseLeftButtonUp += MousePanel_MouseLeftButtonUp;
            this.Closed += MarkWindow_Closed;

            var os = Environment.OSVersion.Version;
            Version osVerion8 = new Version("6.2");
            Version osVeriond10 = new Version("10.0");
            // Version 6.2 and later get WindowsMagSet, 6.0 up to 6.2 get Win7MagSet, and anything
            // older gets NotSupportMagSet.
            if (os.CompareTo(osVerion8) >= 0)
            {
                magSet = new WindowsMagSet();//win8 win8.1 win10
            }
            else if (os.CompareTo(new Version("6.0")) >= 0)
            {
                magSet = new Win7MagSet();//win7 win_vista
            }
            else
            {
                magSet = new NotSupportMagSet();//win_xp
            }
            // If initialization reports failure, Zoom_MouseInfoEvent computes its rectangle but
            // never calls the magnifier.
            IsSupportZoom = magSet.MagInitializeAPI();
            Log.Info($"是否支持缩放:" + IsSupportZoom);
            Activated += MarkWindow_Activated;
            StateChanged += MarkWindow_StateChanged;
        }
        #endregion
        #region EVENT HANDLING
        /// <summary>
        /// Whenever the window returns to Normal state, it is maximized again, so the overlay keeps
        /// covering the screen.
        /// </summary>
        private void MarkWindow_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Normal)
            {
                this.WindowState = WindowState.Maximized;
            }
        }

        private void MarkWindow_Activated(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Normal)
            {
                this.WindowState = WindowState.Maximized;
            }
        }

        /// <summary>
        /// Uninitializing the magnifier is queued on the dispatcher, and it runs only when
        /// initialization succeeded. The spotlight window is closed right away.
        /// </summary>
        private void MarkWindow_Closed(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (IsSupportZoom)
                {
                    magSet.MagUninitializeAPI();//关闭放大API
                }
            }));
            if (SpotLightWin != null)
            {
                SpotLightWin.Close();
            }
        }

        /// <summary>
        /// Sends a message to the handler for the current mode. Any other BoardState value drops
        /// it.
        /// </summary>
        private void MainWindow_MouseInfoEvent(MireRa.RemoteControl.Mark.MouseInfo obj)
        {
            if (BoardState == BoardState.Pen)//画笔
            {
                Pen_MouseInfoEvent(obj);
            }
            else if (BoardState == BoardState.Laser)//激光笔
            {
                Laser_MouseInfoEvent(obj);
            }
            else if (BoardState == BoardState.Spotlight)//聚光灯
            {
                Spotlight_MouseInfoEvent(obj);
            }
            else if (BoardState == BoardState.None)//放大缩小模式
            {
                Zoom_MouseInfoEvent(obj);
            }
        }
        #endregion
        #region HANDLE TEACHER_END SIGNAL
        /// <summary>
        /// 放大缩小
        /// </summary>
        /// <param name="obj"></param>
        private void Zoom_MouseInfoEvent(MireRa.RemoteControl.Mark.MouseInfo obj)
        {
            // The zoom origin is the screen centre minus half the visible area, plus the sent
            // offset. For example, a width of 1920 at scale 2 gives xOff = (1920 - 960) / 2 = 480,
            // so pointX 100 becomes X 580.
            if (obj.centPoint == null) return;
            //（屏幕宽度-屏幕宽度/缩放比例）/2 + 偏移量
            double xOff = (System.Windows.SystemParameters.PrimaryScreenWidth - System.Windows.SystemParameters.PrimaryScreenWidth / obj.scale) / 2;
            double yOff = (System.Windows.SystemParameters.PrimaryScreenHeight - System.Windows.SystemParameters.PrimaryScreenHeight / obj.scale) / 2;
            Point dotPoint = new Point(obj.centPoint.pointX + xOff, obj.centPoint.pointY + yOff);

            if (IsSupportZoom)
            {
                App.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        // Stores the magnified source rectangle. At scale 2 on 1920x1080, its size
                        // is 960x540.
                        MagSetFullscreenTransformRect = new Rectangle((int)dotPoint.X, (int)dotPoint.Y, (int)(System.Windows.SystemParameters.PrimaryScreenWidth / obj.scale), (int)(System.Windows.SystemParameters.PrimaryScreenHeight / obj.scale));
                        var fdpi = System.Windows.Forms.SystemInformation.MenuFont.Size;
                        // The origin is scaled by the menu font size divided by 12. With font size
                        // 9, X 580 becomes 580 * 9 / 12 = 435 before it is passed to the
                        // magnifier.
                        dotPoint = new Point(dotPoint.X * fdpi / 12, dotPoint.Y * fdpi / 12);
                        magSet.MagSetFullscreenTransformAPI(obj.scale, (int)dotPoint.X, (int)dotPoint.Y);
                        Log.Debug($"scale:{obj.scale} centPoint:({obj.centPoint.pointX},{obj.centPoint.pointY})  dotPoint:({dotPoint.X},{dotPoint.Y}) ");
                    }
                    catch (Exception ex)
                    {
                        // A failed magnifier call is only logged, so the next zoom message still
                        // gets processed.
                        Log.Error(ex);
                    }
                }));
            }
        }
        /// <summary>
        /// 画笔
        /// </summary>
        /// <param name="obj"></param>
        private void Pen_MouseInfoEvent(MireRa.RemoteControl.Mark.MouseInfo obj)
        {
            // Fixed at 1, so incoming coordinates are used as they are, apart from the startRect
            // offset.
            float scale = 1;
            if (obj.point == null) return;

            var dotPoint = new System.Windows.Point(obj.point.pointX * scale + this.startRect.X, obj.point.pointY * scale + this.startRect.Y);

            // Start takes colour and thickness from the message only when they are present and
            // nonzero. It also resets the smoothing state so the new stroke does not join the old
            // one.
            if (obj.status == (int)DrawStatus.Start)
            {
                if (!string.IsNullOrEmpty(obj.penColor))
                {
                    // penColor is hex without the leading '#', such as "FF0080" from
                    // CreateMouseInfo.
                    DrawColor = (System.Windows.Media.Color)ColorConverter.ConvertFromString("#" + obj.penColor);
                }
                if (obj.penDiameter != 0)
                {
                    DrawThickness = obj.penDiameter;
                }
                lastDateTime = DateTime.Now;
                forwardPoint = dotPoint;
                lastPoint = new System.Windows.Point();
            }
            else if (obj.status == (int)DrawStatus.Move)
            {
                double moveXDis = Math.Abs(dotPoint.X - forwardPoint.X);
                double moveYDis = Math.Abs(dotPoint.Y - forwardPoint.Y);

                // Points that moved less than 3 units in both X and Y are ignored. forwardPoint
                // stays put, so small moves add up until the threshold is crossed.
                if (moveXDis >= (0.5 * 6) || moveYDis >= (0.5 * 6))
                {
                    // The run ends at the midpoint between the previous and current raw points,
                    // and the raw point acts as a control point. For example, forwardPoint (10,10)
                    // and dotPoint (14,10) end the run at (12,10).
                    double fdotx = (dotPoint.X + forwardPoint.X) / 2;
                    double fdoty = (dotPoint.Y + forwardPoint.Y) / 2;
                    forwardPoints = new List<System.Windows.Point>();
                    // After Start, lastPoint is (0,0), so the first run has only two control
                    // points and is a straight line. Later runs have three and curve through the
                    // previous midpoint.
                    if (lastPoint.X != 0)
                        forwardPoints.Add(lastPoint);
                    forwardPoints.Add(forwardPoint);
                    forwardPoints.Add(new System.Windows.Point(fdotx, fdoty));
                    var points = forwardPoints.ToArray();
                    lastPoint = new System.Windows.Point(fdotx, fdoty);
                    // Five segments give six points, at t = 0, 0.2, 0.4, 0.6, 0.8 and 1.
                    points = GetBezierApproximation(points, 5);
                    foreach (var item in points)
                    {
                        cacheStylusPointCollection.Add(new StylusPoint(item.X, item.Y));
                    }
                    // The buffer is copied and cleared before rendering, so the dispatcher call
                    // works on a snapshot. The first flush of a stroke creates it, and later
                    // flushes append to it.
                    if ((DateTime.Now - lastDateTime) > TimeSpan.FromMilliseconds(50))
                    {
                        StylusPointCollection stylusPointToRendered = new StylusPointCollection(cacheStylusPointCollection);
                        cacheStylusPointCollection.Clear();
                        // Invoke waits for the UI thread, so a flush finishes before the next
                        // message is processed.
                        inkCanvas.Dispatcher.Invoke(new Action(() =>
                        {
                            if (lastStylusPointCollection == null)
                            {
                                lastStylusPointCollection = stylusPointToRendered;
                                this.AddStroke(lastStylusPointCollection, DrawColor, DrawThickness);
                            }
                            else
                            {
                                lastStylusPointCollection.Add(stylusPointToRendered);
                            }
                        }), DispatcherPriority.Normal);
                    }
                    forwardPoint = dotPoint;
                }
            }
            else if (obj.status == (int)DrawStatus.End)
            {
                // Whatever is still buffered is flushed. If no stroke was created yet, the
                // remainder becomes a stroke of its own. Either way, lastStylusPointCollection is
                // cleared so the next Start begins a new stroke.
                forwardPoints.Clear();
                StylusPointCollection stylusPointToRendered = null;
                if (cacheStylusPointCollection.Count > 0)
                {
                    stylusPointToRendered = new StylusPointCollection(cacheStylusPointCollection);
                    cacheStylusPointCollection.Clear();
                }
                inkCanvas.Dispatcher.Invoke(new Action(() =>
                {
                    if (lastStylusPointCollection == null && stylusPointToRendered != null)
                    {
                        lastStylusPointCollection = stylusPointToRendered;
                        this.AddStroke(lastStylusPointCollection, DrawColor, DrawThickness);
                        lastStylusPointCollection = null;
                    }
                    else
                    {
                        if (lastStylusPointCollection != null)
                        {
                            if (stylusPointToRendered != null)
                            {
                                lastStylusPointCollection.Add(stylusPointToRendered);
                            }
                            lastStylusPointCollection = null;
                        }
                    }
                }), DispatcherPriority.Normal);
            }
        }
        /// <summary>
        /// 激光笔
        /// </summary>
        /// <param name="obj"></param>
        private void Laser_MouseInfoEvent(MireRa.RemoteControl.Mark.MouseInfo obj)
        {

            // Uses the same smoothing as the pen, but with three segments per run and a 30 ms
            // flush interval. The points go to the laser control instead of the ink canvas.
            float scale = 1;
            if (obj.point == null) return;

            var dotPoint = new System.Windows.Point(obj.point.pointX * scale + this.startRect.X, obj.point.pointY * scale + this.startRect.Y);

            if (obj.status == (int)DrawStatus.Start)
            {
                lastDateTime = DateTime.Now;
                forwardPoint = dotPoint;
                lastPoint = new System.Windows.Point();
                inkCanvas.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Queued with BeginInvoke, so the laser starts at the touch point without
                    // blocking the caller.
                    laserCtl.Start(dotPoint);
                }));
            }
            else if (obj.status == (int)DrawStatus.Move)
            {
                double moveXDis = Math.Abs(dotPoint.X - forwardPoint.X);
                double moveYDis = Math.Abs(dotPoint.Y - forwardPoint.Y);
                if (moveXDis >= (0.5 * 6) || moveYDis >= (0.5 * 6))
                {
                    double fdotx = (dotPoint.X + forwardPoint.X) / 2;
                    double fdoty = (dotPoint.Y + forwardPoint.Y) / 2;
                    forwardPoints = new List<System.Windows.Point>();
                    if (lastPoint.X != 0)
                        forwardPoints.Add(lastPoint);
                    forwardPoints.Add(forwardPoint);
                    forwardPoints.Add(new System.Windows.Point(fdotx, fdoty));
                    var points = forwardPoints.ToArray();
                    lastPoint = new System.Windows.Point(fdotx, fdoty);

                    // Three segments give four points, at t = 0, 1/3, 2/3 and 1.
                    var controllerPoints = GetBezierApproximation(points, 3);
                    points = controllerPoints;
                    foreach (var item in points)
                    {
                        cacheStylusPointCollection.Add(new StylusPoint(item.X, item.Y));
                    }
                    if ((DateTime.Now - lastDateTime) > TimeSpan.FromMilliseconds(30))
                    {
                        StylusPointCollection stylusPointToRendered = new StylusPointCollection(cacheStylusPointCollection);
                        cacheStylusPointCollection.Clear();
                        // Each point of the latest run is sent to the laser control in order, on
                        // the UI thread.
                        inkCanvas.Dispatcher.Invoke(new Action(() =>
                        {
                            foreach (var item in points)
                            {
                                laserCtl.SetPoint(item);
                            }
                        }), DispatcherPriority.Normal);
                    }
                    forwardPoint = dotPoint;
                }
            }
            else if (obj.status == (int)DrawStatus.End)
            {
                // End drops the buffered laser points and stops the laser control.
                forwardPoints.Clear();
                cacheStylusPointCollection.Clear();
                inkCanvas.Dispatcher.Invoke(new Action(() =>
                {
                    laserCtl.Stop();
                }), DispatcherPriority.Normal);
            }
        }
        /// <summary>
        /// 聚光灯
        /// </summary>
        /// <param name="obj"></param>
        private void Spotlight_MouseInfoEvent(MireRa.RemoteControl.Mark.MouseInfo obj)
        {
            var scale = obj.scale;
            // Status 0 and 2 select move mode, 261 selects zoom mode, and 1 and 262 clear the
            // mode. Status 2 then moves or zooms according to the mode that is set.
            switch (obj.status)
            {
                case 0://开始
                    isZoomSpotlight = false;
                    break;
                case 1://结束
                    isZoomSpotlight = null;
                    break;
                case 2://移动
                    if (isZoomSpotlight == false)
                    {
                        // The first entry of points is passed as the spotlight location. Local
                        // mouse moves fill it with the offset since the previous event.
                        var point = obj.points.FirstOrDefault();
                        inkCanvas.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            if (SpotLightWin != null)
                            {
                                SpotLightWin.ChangeLocation(point.pointX, point.pointY);
                            }
                        }));
                    }
                    else if (isZoomSpotlight == true)
                    {
                        inkCanvas.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            if (SpotLightWin != null)
                            {
                                // The scale is rounded to two decimals, so 1.2345 is passed as
                                // 1.23.
                                SpotLightWin.Zoom(Math.Round(scale, 2));
                            }
                        }));
                    }
                    break;
                case 261:
                    isZoomSpotlight = true;
                    break;
                case 262:
                    isZoomSpotlight = null;
                    break;
                default:
                    break;
            }
        }
        #endregion
        #region BOARD

        /// <summary>
        /// Only pen mode makes the mouse panel hit-testable with a white background, so local mouse
        /// drawing works only in that mode. In other modes the panel is transparent to input.
        /// </summary>
        public void SetBoardState(BoardState state, dynamic setting)
        {
            this.BoardState = state;
            this.mousePanel.IsHitTestVisible = BoardState == BoardState.Pen;
            this.mousePanel.Background = BoardState == BoardState.Pen ? new SolidColorBrush(Colors.White) : new SolidColorBrush(Colors.Transparent);
            if (BoardState == BoardState.Pen)
            {
                // setting is dynamic. Colour (hex without '#') and thickness are applied only when
                // both are present.
                if (setting != null && setting.color != null && setting.thickness != null)
                {
                    string _color = setting.color;
                    DrawThickness = setting.thickness;
                    DrawColor = (System.Windows.Media.Color)ColorConverter.ConvertFromString("#" + _color);
                }
            }
            if (BoardState == BoardState.Spotlight)
            {
                // The spotlight is opened through the shared tool window manager and fetched by
                // its key. Type 0 selects a rectangle, and any other type selects a circle.
                MireRa.Core.ToolWinowManage.Instance.OpenSpotLight();
                this.SpotLightWin = MireRa.Core.ToolWinowManage.Instance.GetWindow<SpotLightWin>("聚光灯");
                if (setting != null && setting.type != null)
                {
                    if ((int)setting.type == 0)
                    {
                        this.SpotLightWin.ChangeShape(MireRa.Modules.Tools.SpotLightWin.SpotLightType.Rectangle);
                    }
                    else
                    {
                        this.SpotLightWin.ChangeShape(MireRa.Modules.Tools.SpotLightWin.SpotLightType.Circle);
                    }
                }
            }
            else
            {
                // Leaving spotlight mode closes the spotlight window and drops the reference, so
                // later spotlight messages do nothing.
                if (this.SpotLightWin != null)
                {
                    this.SpotLightWin.Close();
                    this.SpotLightWin = null;
                }
            }
        }
        #endregion
        #region 更新窗口大小
        /// <summary>
        /// 更新窗口大小
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void ChangeDefaultSize(int width, int height)
        {
            // The rectangle is set to the full board only if no zoom has set it yet. Its width
            // being 0 marks it as unset.
            MainSize = new System.Windows.Size((double)width, (double)height);
            if (MagSetFullscreenTransformRect.Width == 0)
            {
                this.MagSetFullscreenTransformRect = new Rectangle(0, 0, width, height);
            }
            // The grid takes the given size while the viewbox fills the current screen, so the
            // drawing surface is scaled to fit the screen.
            mainGrid.Dispatcher.Invoke(new Action(() =>
            {
                mainGrid.Width = (double)width;
                mainGrid.Height = (double)height;
                this.viewBox.Height = MireRa.CommonUtils.GlobalConstantCU.CurrentScreenHeight;
                this.viewBox.Width = MireRa.CommonUtils.GlobalConstantCU.CurrentScreenWidth;
            }));
        }
        #endregion
        #region MOUSE HANDLING
        /// <summary>
        /// 鼠标左键涨起事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MousePanel_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The release position is sent with End status, and then tracking stops, so later
            // moves are no longer reported.
            var mouseInfo = CreateMouseInfo();
            var pos = e.MouseDevice.GetPosition(this.mainGrid);
            mouseInfo.point = new MouseInfo.Point(
                pos.X, pos.Y);
            mouseInfo.status = (int)DrawStatus.End;
            lastMousePoint = pos;
            this.OnMouseInfoEvent(mouseInfo);
            isMouseDown = false;
        }
        /// <summary>
        /// 鼠标移动事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MousePanel_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Moves are reported only between a press and a release on the panel.
            if (isMouseDown)
            {
                var mouseInfo = CreateMouseInfo();
                var pos = e.MouseDevice.GetPosition(this.mainGrid);
                mouseInfo.status = (int)DrawStatus.Move;
                mouseInfo.point = new MouseInfo.Point(pos.X, pos.Y);
                mouseInfo.points = new List<MouseInfo.Point>();
                // Besides the absolute position, points carries the offset from the previous
                // event. For example, moving from (100,50) to (104,47) gives (4,-3).
                mouseInfo.points.Add(new MouseInfo.Point(pos.X - lastMousePoint.X, pos.Y - lastMousePoint.Y));
                lastMousePoint = pos;
                this.OnMouseInfoEvent(mouseInfo);
            }
        }
        /// <summary>
        /// 鼠标按下事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MousePanel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The press starts tracking and records the start position, which the first move uses
            // to compute its offset.
            isMouseDown = true;
            var mouseInfo = CreateMouseInfo();
            lastMousePoint = e.MouseDevice.GetPosition(this.mainGrid);
            mouseInfo.point = new MouseInfo.Point(
                lastMousePoint.X,
                lastMousePoint.Y);
            this.OnMouseInfoEvent(mouseInfo);
        }
        #endregion

        /// <summary>
        /// 处理鼠标消息
        /// </summary>
        /// <param name="mo"></param>
        public void OnMouseInfoEvent(MireRa.RemoteControl.Mark.MouseInfo mo)
        {
            // The message is drawn locally first, then raised to subscribers, so listeners get the
            // same message this window just handled.
            this.FireMouseInfo(mo);
            if (this.MouseInfoEvent != null)
                this.MouseInfoEvent(mo);
        }

        public void FireMouseInfo(MireRa.RemoteControl.Mark.MouseInfo mo)
        {
            this.MainWindow_MouseInfoEvent(mo);
        }

        /// <summary>
        /// The message gets the current grid size, the next sequence index, a scale of 1, and the
        /// current pen colour and thickness. For example, colour R=255, G=0, B=128 is written as
        /// "FF0080".
        /// </summary>
        MireRa.RemoteControl.Mark.MouseInfo CreateMouseInfo()
        {
            return new MireRa.RemoteControl.Mark.MouseInfo()
            {
                height = (int)mainGrid.Height,
                width = (int)mainGrid.Width,
                index = index++,
                scale = 1,
                penColor = $"{this.DrawColor.R.ToString("X2")}{this.DrawColor.G.ToString("X2")}{this.DrawColor.B.ToString("X2")}",
                penDiameter = this.DrawThickness
            };
        }

        public event Action<MireRa.RemoteControl.Mark.MouseInfo> MouseInfoEvent;

        /// <summary>
        /// Width and height are both set to the pen diameter, so the tip is as tall as it is wide.
        /// </summary>
        private void AddStroke(System.Windows.Input.StylusPointCollection stylusPointCollection, System.Windows.Media.Color penColor, double penDiameter)
        {
            Stroke stroke = new Stroke(stylusPointCollection);
            stroke.DrawingAttributes = new DrawingAttributes()
            {
                Width = penDiameter,
                Height = penDiameter,
                Color = penColor,
            };
            inkCanvas.Strokes.Add(stroke);
        }

        /// <summary>
        /// Samples the curve at outputSegmentCount + 1 evenly spaced t values, from 0 to 1
        /// inclusive.
        /// </summary>
        private Point[] GetBezierApproximation(Point[] controlPoints, int outputSegmentCount)
        {
            System.Windows.Point[] points = new System.Windows.Point[outputSegmentCount + 1];
            for (int i = 0; i <= outputSegmentCount; i++)
            {
                double t = (double)i / outputSegmentCount;
                points[i] = GetBezierPoint(t, controlPoints, 0, controlPoints.Length);
            }
            return points;
        }
        /// <summary>
        /// 获取指定贝塞尔曲线上的某点
        /// </summary>
        /// <param name="t"></param>
        /// <param name="controlPoints"></param>
        /// <param name="index"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        private Point GetBezierPoint(double t, Point[] controlPoints, int index, int count)
        {
            // De Casteljau recursion blends the curves of the first count-1 and last count-1
            // points. For (0,0), (2,0), (2,2) at t=0.5, the two sub-results are (1,0) and (2,1),
            // and the blend is (1.5,0.5). The number of calls doubles with each extra point, and
            // here at most three are passed.
            if (count == 1)
            {
                return controlPoints[index];
            }
            var P0 = GetBezierPoint(t, controlPoints, index, count - 1);
            var P1 = GetBezierPoint(t, controlPoints, index + 1, count - 1);
            return new System.Windows.Point((1 - t) * P0.X + t * P1.X, (1 - t) * P0.Y + t * P1.Y);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 载入笔画集合
        /// </summary>
        /// <param name="sc"></param>
        public void LoadStorks(StrokeCollection sc)
        {
            // Replaces the canvas collection with the one passed in, so changes on the canvas go
            // into that object.
            this.inkCanvas.Strokes = sc;
        }
        /// <summary>
        /// 保存当前笔画
        /// </summary>
        /// <returns></returns>
        public StrokeCollection SaveStorks()
        {
            // Returns a clone, so drawing done later on the canvas does not change the returned
            // collection.
            return this.inkCanvas.Strokes.Clone();
        }
        /// <summary>
        /// 撤销
        /// </summary>
        /// <param name="mode"></param>
        public void Undo(BoardUndoMode mode)
        {
            // One removes only the newest stroke and does nothing when the canvas is empty. All
            // removes every stroke.
            if (mode == BoardUndoMode.One)
            {
                int count = this.inkCanvas.Strokes.Count;
                if (count > 0)
                {
                    this.inkCanvas.Strokes.RemoveAt(count - 1);
                }
            }
            else if (mode == BoardUndoMode.All)
            {
                this.inkCanvas.Strokes.Clear();
            }
        }

        /// <summary>
        /// 将矩形区域保存为图片数据
        /// </summary>
        /// <param name="backImageStream">置于最下方的图像</param>
        /// <param name="quality">图片质量1-100</param>
        /// <returns></returns>
        public byte[] SaveTransformRectBoard(System.IO.MemoryStream backImageStream, int quality = 60)
        {
            // The export covers the canvas at its current rendered size.
            Rectangle rect = new Rectangle(0, 0, (int)this.inkCanvas.ActualWidth, (int)this.inkCanvas.ActualHeight);
            double width = this.inkCanvas.ActualWidth;
            double height = this.inkCanvas.ActualHeight;
            try
            {
                // The ink is rendered through a VisualBrush at 96 DPI into a bitmap the size of
                // the canvas, then encoded as PNG so System.Drawing can read it.
                RenderTargetBitmap bmp = new RenderTargetBitmap((int)width, (int)height, 96, 96, PixelFormats.Default);
                VisualBrush brush = new VisualBrush(this.inkCanvas);
                DrawingVisual dv = new DrawingVisual();
                using (DrawingContext dc = dv.RenderOpen())
                {
                    dc.DrawRectangle(brush, null, new Rect(0, 0, (int)width, (int)height));
                }
                bmp.Render(dv);
                PngBitmapEncoder bitmapEncoder = new PngBitmapEncoder();
                bitmapEncoder.Frames.Add(BitmapFrame.Create(bmp));
                using (var imageStream = new System.IO.MemoryStream())
                {
                    bitmapEncoder.Save(imageStream);
                    imageStream.Position = 0;
                    int targetImageWidth = rect.Width;
                    int targetImageHeight = rect.Height;
                    // Images wider than 1280 are scaled down and keep their aspect ratio. For
                    // example, 1920x1080 becomes 1280 by 1080 * 1280 / 1920 = 720.
                    if (targetImageWidth > 1280)
                    {
                        targetImageWidth = 1280;
                        targetImageHeight = rect.Height * 1280 / rect.Width;
                    }
                    using (var targetStream = new System.IO.MemoryStream())
                    {
                        using (System.Drawing.Bitmap targetImage = new System.Drawing.Bitmap(targetImageWidth, targetImageHeight))
                        {
                            using (var g = System.Drawing.Graphics.FromImage(targetImage))
                            {
                                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
                                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                                var target = new System.Drawing.Rectangle(0, 0, targetImageWidth, targetImageHeight);
                                var source = rect;
                                // The background is drawn first and the ink on top, both from the
                                // same source rectangle into the target size.
                                g.DrawImage(System.Drawing.Image.FromStream(backImageStream), target, source, System.Drawing.GraphicsUnit.Pixel);
                                g.DrawImage(System.Drawing.Image.FromStream(imageStream), target, source, System.Drawing.GraphicsUnit.Pixel);
                                targetImage.Save(targetStream, ImageFormat.Png);
                                return targetStream.ToArray();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            // Any failure while rendering or encoding is logged, and the method returns null
            // instead of image bytes.
            return null;
        }
    }
}
