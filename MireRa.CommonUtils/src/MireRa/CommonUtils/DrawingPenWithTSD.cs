/*
 * Turns coordinates reported by a pen device into line segments in a shared WPF DrawingGroup. Pen
 * events arrive through the Handle methods: a connect adds a PGDevice record for the serial and
 * raises the connection flag, a pen-up clears its down flag, and each coordinate is scaled to the
 * drawing area and joined to that device's previous point. The first coordinate after a pen-up
 * only anchors the stroke, which is why down is set there rather than in HandlePenDown. The
 * drawing size in w and h, the Pen set by SetPen and the current group are shared by all devices
 * through the single Instance. Drawing stays off until a non-zero size is set.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Media;

namespace MireRa.CommonUtils
{
    /// <summary>
    /// Per-pen state keyed by serial: the last scaled point, whether a stroke is in progress, and
    /// the tip type from the last pen-down.
    /// </summary>
    internal class PGDevice
    {
        public string deviceSerial;
        public int currentX, currentY;
        public bool down;
        public Color color;
        public DPMainController.DP_PenType deviceType;
        public DPMainController.DP_PenTipType tipType;

        public PGDevice(string deviceSerial, DPMainController.DP_PenType type, Color c)
        {
            this.deviceSerial = deviceSerial;
            this.deviceType = type;
            tipType = DPMainController.DP_PenTipType.DP_PEN_TIP_TYPE_UNKNOW;
            currentX = 0;
            currentY = 0;
            color = c;
            down = false;
        }
        public void setColor(Color c)
        {
            color = c;
        }
        public void setTipType(DPMainController.DP_PenTipType tipType)
        {
            this.tipType = tipType;
        }
    };

    /// <summary>
    /// 处理TSD笔的类
    /// </summary>
    public class DrawingPenWithTSD
    {
        #region 成员字段
        //drawing对象
        private System.Windows.Media.DrawingGroup _currentDrawingGroup;

        //是否擦除笔迹
        private bool _isErased;

        //笔是否已连接
        private bool _isConnected;

        //记录屏幕的大小
        private double w, h;

        /// <summary>
        /// Set only by SetPen and used for every segment, so drawing uses whichever pen was set
        /// last.
        /// </summary>
        private Pen p;

        //TSD的笔管理器；
        DPMainController.DPPenManagerClass gspm;
        //设备名
        List<PGDevice> anotoDevices;
        #endregion

        #region 公有类和方法
        /// <summary>
        /// Created when the type is first used; Instance returns this one object.
        /// </summary>
        private static DrawingPenWithTSD instance = new DrawingPenWithTSD();

        public static DrawingPenWithTSD Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Raised from the IsConnected setter, and only when the value actually changes.
        /// </summary>
        public event Action<bool> ConnectedNotify;
        /// <summary>
        /// DrawingGroup对象
        /// </summary>
        public DrawingGroup CurrentDrawingGroup
        {
            get
            {
                return _currentDrawingGroup;
            }
            set
            {
                if (this._currentDrawingGroup != value)
                {
                    this._currentDrawingGroup = value;
                }
            }
        }
        /// <summary>
        /// 笔是否是擦除状态
        /// </summary>
        public bool IsErased
        {
            get
            {
                return this._isErased;
            }
            set
            {
                if (this._isErased != value)
                {
                    this._isErased = value;
                }
            }
        }

        public bool IsConnected
        {
            get
            {
                return this._isConnected;
            }
            set
            {
                if (this._isConnected != value)
                {
                    this._isConnected = value;

                    if(ConnectedNotify!=null)
                    {
                        ConnectedNotify(_isConnected);
                    }
                }
            }
        }

        public void SetPen(Pen pen)
        {
            this.p = pen;
        }

        /// <summary>
        /// 创建一个DrawingGroup对象，放到_currentDrawingGroup
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="drawing"></param>
        /// <returns></returns>
        public DrawingGroup CreateDrawingGroup(double width, double height, System.Windows.Media.Drawing drawing = null)
        {
            // _currentDrawingGroup 为null，则走if
            if (_currentDrawingGroup == null)
            {
                // Size is recorded only when no group exists yet; later calls ignore width and
                // height.
                w = width;
                h = height;
                if (drawing != null)
                {
                    _currentDrawingGroup = new DrawingGroup();
                    _currentDrawingGroup.Children.Add(drawing);
                }
                else
                {
                    // A transparent rectangle from (0,0) to (w,h), for example 800 by 600, makes
                    // the empty group's bounds span the whole area instead of being empty.
                    _currentDrawingGroup = new DrawingGroup();
                    using (DrawingContext context = _currentDrawingGroup.Open())
                    {
                        Pen tp = new Pen(new SolidColorBrush(Colors.Transparent), 1);
                        context.DrawRectangle(new SolidColorBrush(Colors.Transparent), tp,
                            new Rect(new Point(0, 0), new Point(w, h)));
                    }
                }
            }
            else
            {
                //Clone出来一个相同的对象
                DrawingGroup cdg = _currentDrawingGroup.Clone();
                // The old group is cloned and nested as the first child, so the returned group is
                // a new object and the earlier instance is not changed by later drawing.
                _currentDrawingGroup = new DrawingGroup();
                _currentDrawingGroup.Children.Add(cdg);
                if (drawing != null)
                {
                    _currentDrawingGroup.Children.Add(drawing);
                }
            }
            return _currentDrawingGroup;
        }

        /// <summary>
        /// Replaces the target group directly. Segments already queued by DrawNewCoord are added to
        /// whichever group is current when they run on the UI thread.
        /// </summary>
        public void ChangeDrawingGroup(double width, double height, DrawingGroup drawing)
        {
            w = width;
            h = height;
            this._currentDrawingGroup = drawing;
        }

        public void SetSize(double x, double y)
        {
            w = x;
            h = y;
        }
        public void Transform(double x, double y, double scale)
        {
            w = x;
            h = y;
            // A zero scale or a missing group only updates the size. Otherwise the content is
            // scaled into a new group over a transparent w by h rectangle; with scale 0.5, a line
            // drawn to (1000,600) shows at (500,300).
            if (_currentDrawingGroup != null && scale != 0.0)
            {
                DrawingGroup cloned = _currentDrawingGroup.Clone();
                cloned.Transform = new ScaleTransform(scale, scale);
                _currentDrawingGroup = new DrawingGroup();
                using (DrawingContext context = _currentDrawingGroup.Open())
                {
                    context.DrawRectangle(
                        new SolidColorBrush(Colors.Transparent),
                        new Pen(new SolidColorBrush(Colors.Transparent), 1),
                        new Rect(new Point(0, 0), new Point(w, h)));
                }
                _currentDrawingGroup.Children.Add(cloned);
            }
        }

        /// <summary>
        /// 启动笔管理器
        /// </summary>
        public void Start()
        {
            gspm.Start();
        }
        /// <summary>
        /// 关闭笔管理器
        /// </summary>
        public void Stop()
        {
            gspm.Stop();
        }
        #endregion

        #region 添加事件处理
        public void HandlePenConnected(string deviceSerial, DPMainController.DP_PenType type, ulong time, string productName, ushort pid)
        {

            // Every new pen gets red. Connecting the same serial twice adds a second record, and
            // lookups then find the first one.
            AddPGDevice(deviceSerial, type, Colors.Red);

            this.IsConnected = true;

        }


        public void HandlePenDisconnected(string deviceSerial, DPMainController.DP_PenType type, ulong time)
        {
            RemovePGDevice(deviceSerial);
            // Any disconnect sets IsConnected to false and raises ConnectedNotify if it was true.
            this.IsConnected = false;
        }

        public void HandlePenUp(string deviceSerial, DPMainController.DP_PenType type, ulong time, byte penDownSeqNbr, bool isSpcdGenerated)
        {
            PGDevice device = GetAnotoDevice(deviceSerial);
            // Clearing down makes the next coordinate start a new stroke instead of joining this
            // one.
            device.down = false;
        }

        public void HandlePenDown(string deviceSerial, DPMainController.DP_PenType type, ulong time, byte penDownSeqNbr, DPMainController.DP_PenTipType tipType, bool isValidColor, byte r, byte g, byte b, bool isSpcdGenerated)
        {
            PGDevice device = GetAnotoDevice(deviceSerial);
            // The pen-down colour arguments are not applied; only the tip type is stored.
            device.setTipType(tipType);
        }

        public void HandleNewCoordinate(string deviceSerial, DPMainController.DP_PenType type, ulong time, string page, int x, int y, byte imgSeqNbr, byte force)
        {
            DrawNewCoord(deviceSerial, x, y);
        }

        public void HandlePenDecodingStatus(string deviceSerial, DPMainController.DP_PenType type, ulong time, byte imgSeqNbr, DPMainController.DP_DecodingStatusType decodingStatusType)
        {
            // Decoding status is only written to the console.
            Console.WriteLine("Decoding status: " + decodingStatusType.ToString());
        }

        private void AddPGDevice(string deviceSerial, DPMainController.DP_PenType type, Color c)
        {
            PGDevice pgd = new PGDevice(deviceSerial, type, c);
            anotoDevices.Add(pgd);
        }

        private void RemovePGDevice(string deviceSerial)
        {
            // Returning right after Remove means the foreach never advances over the changed list;
            // only the first record with the serial is removed.
            foreach (PGDevice device in anotoDevices)
            {
                if (device.deviceSerial == deviceSerial)
                {
                    anotoDevices.Remove(device);
                    return;
                }
            }
        }

        private PGDevice GetAnotoDevice(string deviceSerial)
        {
            PGDevice device = null;
            // A linear search that returns null when no record has the serial.
            foreach (PGDevice tempDevice in anotoDevices)
            {
                if (tempDevice.deviceSerial == deviceSerial)
                {
                    device = tempDevice;
                    break;
                }
            }
            return device;
        }

        /// <summary>
        /// 绘画新坐标点
        /// </summary>
        /// <param name="deviceSerial"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        private void DrawNewCoord(string deviceSerial, int x, int y)
        {
            // Zero width or height (as before any size is set) or erase mode drops the point
            // without updating the device's position.
            if (w == 0 || h == 0 || IsErased)
            {
                return;
            }

            // Both axes scale by w/6500. For example, with w = 1300 a raw (3250, 1300) becomes
            // (650, 260).
            int xx = (int)(x * w / 6500);
            int yy = (int)(y * w / 6500);//基于TSD板的特性，按照x为基础比例。
            PGDevice device = GetAnotoDevice(deviceSerial);
            if (device != null)
            {

                // A pen not yet down only records the point, so the first coordinate of a stroke
                // draws nothing.
                if (!device.down)
                {
                    device.currentX = xx;
                    device.currentY = yy;
                    device.down = true;
                    return;
                }
                try
                {
                    Point currentPoint = new Point(xx, yy);
                    // A point outside 0..w, 0..h is clamped but nothing is drawn. The stored
                    // position still becomes the unclamped point, so the next segment starts from
                    // outside the area.
                    if (CheckEdgePoint(currentPoint))
                    {
                        currentPoint = GetEdgePoint(currentPoint);
                    }
                    else
                    {
                        // Drawing goes to the UI thread asynchronously; the previous point is read
                        // before the work is queued.
                        Point previousPoint = new Point(device.currentX, device.currentY);
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                            var dv = new DrawingVisual();
                            DrawingContext dc = dv.RenderOpen();
                            dc.DrawLine(p, previousPoint, currentPoint);
                            dc.Close();
                            // The lambda reads _currentDrawingGroup when it runs, so a group
                            // swapped in meanwhile receives the segment; each segment becomes a
                            // separate child drawing.
                            this._currentDrawingGroup.Children.Add(dv.Drawing);
                        }));
                    }
                    device.currentX = xx;
                    device.currentY = yy;
                    device.down = true;
                    // The calling thread waits 5 ms after each point that reaches this line.
                    System.Threading.Thread.Sleep(5);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Exception: (drawNewCoord)" + e.Message);
                }
            }
            else
            {
                Console.WriteLine("No matching Anoto device found");
            }
        }
        /// <summary>
        /// 判断当前坐标是否超过窗口边界
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        private bool CheckEdgePoint(Point p)
        {
            bool sign = false;
            // Bounds are inclusive: an X equal to w is still inside.
            if (p.X < 0 || p.X > w || p.Y < 0 || p.Y > h)
            {
                sign = true;
            }
            return sign;
        }
        /// <summary>
        /// 获取超过边界点的边界坐标
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        private Point GetEdgePoint(Point p)
        {

            // Each axis is clamped on its own; with w = 800 and h = 600, the point (900, -10)
            // becomes (800, 0).
            Point edgePoint = new Point(p.X, p.Y);
            if (p.X < 0)
            {
                edgePoint.X = 0;
            }
            if (p.X > w)
            {
                edgePoint.X = w;
            }
            if (p.Y < 0)
            {
                edgePoint.Y = 0;
            }
            if (p.Y > h)
            {
                edgePoint.Y = h;
            }
            return edgePoint;

        }
        #endregion

    }
}
