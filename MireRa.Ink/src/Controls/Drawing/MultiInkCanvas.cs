/*
 * Extends InkCanvas so that each further finger draws its own stroke at once, beside the ink the
 * base canvas collects itself, and finished strokes are tapered or replaced by pen-specific stroke
 * types. The touch handlers leave the first recorded touch id to the base canvas. Strokes for
 * other ids are built in dic, keyed by touch id, and are tapered and dropped on touch up.
 * StrokeCollected post-processes the base canvas's own strokes according to
 * PenSettings.Default.PenType. Dependency properties map colour, thickness, highlight, brush,
 * eraser and editing mode onto DefaultDrawingAttributes, EditingMode, EraserShape and Cursor, and
 * ToBoardIndex swaps the canvas strokes with Course.Instance.BoardList entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Ink;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input.StylusPlugIns;
using MireRa.DrawingBoard.Core.PageManager;
using System.Threading.Tasks;
using MireRa.CommonUtils;



namespace MireRa.Controls.Drawing
{
    /// <summary>
    /// 多墨水批注InkCanvas
    /// </summary>
    public class MultiInkCanvas:InkCanvas
    {

        #region 擦除图片
        /// <summary>
        /// Last cursor URI built; it is static, so every instance shares it and each cursor change
        /// overwrites it.
        /// </summary>
        private static Uri _uri = null;
        /// <summary>
        /// Eraser rectangle size used to build RectangleStylusShape; these statics are shared by
        /// all instances and rewritten by SetEraserImageByScreenWidth.
        /// </summary>
        public static int EraserWidth = 58;
        public static int EraserHeight = 78;

        /// <summary>
        /// Picks one of three eraser cursors by primary screen width and, as a side effect, sets
        /// EraserWidth and EraserHeight to match. Callers must call it before building the
        /// RectangleStylusShape. Example: 1600 fails the first test and passes the second, giving
        /// 44 x 62; 1366 falls to the last branch, giving 38 x 54.
        /// </summary>
        public static string SetEraserImageByScreenWidth(double primaryScreenWidth) 
        {
            string eraserImageSource = "";
            if (primaryScreenWidth >= 1920)
            {
                eraserImageSource = "pack://application:,,,/MireRa.Ink;component/Images/Eraser/擦对象 大.cur";
                EraserWidth = 58;
                EraserHeight = 78;
            } 
            else if (primaryScreenWidth >= 1400 && primaryScreenWidth < 1920)
            {
                eraserImageSource = "pack://application:,,,/MireRa.Ink;component/Images/Eraser/擦对象 中.cur";
                EraserWidth = 44;
                EraserHeight = 62;
            } 
            else
            {
                eraserImageSource = "pack://application:,,,/MireRa.Ink;component/Images/Eraser/擦对象 小.cur";
                EraserWidth = 38;
                EraserHeight = 54;
            }
            return eraserImageSource;
        }
        #endregion

        public MultiInkCanvas()
        {
            // Saves the canvas's stock renderer before anything replaces it; ChangeDr restores it
            // from this field, so this must run before any renderer swap.
            dr = DynamicRenderer;
            this.Background = Brushes.Transparent;
            // Makes InkCanvas show the Cursor set below instead of its own editing-mode cursor.
            this.UseCustomCursor = true;
            this.EditingMode = InkCanvasEditingMode.Ink;
            this.DrawingThickness = 1;
            this.FillColor = Colors.Black;
            this.IsHighLight = false;
            // Uses whatever size the statics hold when the instance is created: 58 x 78 unless
            // SetEraserImageByScreenWidth has already run.
            this.EraserShape = new RectangleStylusShape(EraserWidth, EraserHeight);
            _uri = new Uri(@"pack://application:,,,/MireRa.Ink;component/Images/DrawPen/画笔光标.cur", UriKind.RelativeOrAbsolute);
            this.Cursor = new System.Windows.Input.Cursor(Application.GetResourceStream(_uri).Stream);
            this.StrokeCollected += new InkCanvasStrokeCollectedEventHandler(MultiInkCanvas_StrokeCollected);
            this.StrokeErasing += new InkCanvasStrokeErasingEventHandler(MultiInkCanvas_StrokeErasing);
        }

        /// <summary>
        /// Laser-pen strokes are disposed as they are erased, the same as when StrokeCollected
        /// replaces one with a newer laser stroke; other strokes need no extra step.
        /// </summary>
        void MultiInkCanvas_StrokeErasing(object sender, InkCanvasStrokeErasingEventArgs e)
        {
            if (e.Stroke is CustomStrokeLaserPen)
            {
                (e.Stroke as CustomStrokeLaserPen).Dispose();
            }
        }

        #region 自定义渲染模块
        /// <summary>
        /// Fallback stroke that AdaptStroke(int) uses when given -1 or an id with no dic entry.
        /// </summary>
        Stroke sk;
        /// <summary>
        /// One in-progress stroke per extra touch id: StartStroke adds it, AddPointStroke extends
        /// it, OnTouchUp removes it.
        /// </summary>
        Dictionary<int, Stroke> dic = new Dictionary<int, Stroke>();
        public DynamicRenderer dr;

        /// <summary>
        /// Id of the first touch that reached the deviceid check in OnPreviewTouchDown, or -1
        /// before that. All three touch handlers return early for it, leaving it to the base
        /// canvas. Nothing in this class resets it.
        /// </summary>
        int deviceid = -1;
        /// <summary>
        /// Touch id recorded when the canvas had no captured touches at touch down. In HighLight
        /// mode, StartStroke and AddPointStroke skip this id, so it gets no manual stroke.
        /// </summary>
        int id = -100;

        /// <summary>
        /// When true, ChangeDr leaves the renderer as it is, and StrokeCollected only tapers the
        /// collected stroke, whatever the pen type.
        /// </summary>
        public bool isfromZoomOutNew = false;

        /// <summary>
        /// Raised when a further finger starts a stroke; the main program closes its page thumbnail popup on it.
        /// </summary>
        public static event Action TouchStrokeStarted;
        /// <summary>
        /// Installs the renderer that matches the current pen type. Call it after changing the pen
        /// type or thickness so the live preview matches what StrokeCollected produces. In custom
        /// brush mode a new renderer is made on each call, with width thickness / 6 * 10 (3 gives
        /// 5), the same formula used for the final brush stroke.
        /// </summary>
        public void ChangeDr()
        {
            if(isfromZoomOutNew)
            {
                return;
            }
            switch (PenSettings.Default.PenType)
            {
                case PenMode.DynamicRenderer:
                case PenMode.HighLight:
                case PenMode.Stroke:
                case PenMode.LaserPen:
                    DynamicRenderer = dr;
                    break;
                case PenMode.CustomDynamicRenderer:
                    double drthickness = DrawingThickness;
                    customRenderer = new CustomDynamicRenderer();
                    customRenderer.StrokeWidth = (drthickness / 6.0) * 10.0;
                    DynamicRenderer = customRenderer;
                    break;
                default:
                    break;
            }
        }


        CustomDynamicRenderer customRenderer;
        CustomStrokeMaobi customStroke;
        CustomStrokeLaserPen pd;
        /// <summary>
        /// StrokeCollected fires for ink the base canvas collects itself (mouse, stylus and the
        /// deviceid touch), not for the strokes this class adds to Strokes through dic.
        /// </summary>
        void MultiInkCanvas_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            // Read here on the UI thread because the task below cannot read a dependency property
            // from its worker thread.
            double thickness = DrawingThickness;
            if (isfromZoomOutNew)
            {
                AdaptStroke(e.Stroke);
                return;
            }
            switch (PenSettings.Default.PenType)
            {
                case PenMode.HighLight:
                    break;
                case PenMode.DynamicRenderer:
                    AdaptStroke(e.Stroke);
                    break;
                case PenMode.CustomDynamicRenderer:
                    IsHighLight = false;//关闭荧光笔
                    // Builds the brush stroke on a worker task, then swaps it in through the
                    // Dispatcher because Strokes belongs to the UI thread. The new stroke is added
                    // before the collected one is removed.
                    Task.Factory.StartNew(() =>
                    {
                        CustomStrokeMaobi maobiStroke = new CustomStrokeMaobi(e.Stroke.StylusPoints);
                        maobiStroke.StrokeWidth = (thickness / 6.0) * 10.0;
                        customStroke = maobiStroke;
                        this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Strokes.Add(maobiStroke);
                                this.Strokes.Remove(e.Stroke);
                            }));
                    });


                    break;
                case PenMode.Stroke:

                    break;
                case PenMode.LaserPen:
                    // Keeps at most one laser stroke: the previous one is disposed and removed
                    // before the new one, built from the collected points with the current
                    // thickness and colour, takes the collected stroke's place.
                    if (pd != null)
                    {
                        pd.Dispose();

                        this.Strokes.Remove(pd);
                    }
                    CustomStrokeLaserPen strokelaserpen = new CustomStrokeLaserPen(e.Stroke.StylusPoints);
                    strokelaserpen.DrawingAttributes.Width = thickness;
                    strokelaserpen.DrawingAttributes.Height = thickness;
                    strokelaserpen.DrawingAttributes.Color = FillColor;
                    this.Strokes.Add(strokelaserpen);
                    pd = strokelaserpen;
                    this.Strokes.Remove(e.Stroke);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// dic holds one stroke per extra touch id that is down. While it holds more than 11
        /// entries, down and move are ignored and up only drops its entry.
        /// </summary>
        static int MAX_StrokeCount = 11;
        /// <summary>
        /// Upper bound on how many trailing points AdaptStroke tapers.
        /// </summary>
        public static int MAX_SpcCount = 6;
        /// <summary>
        /// Ignored while erasing or selecting. The first touch id seen is stored in deviceid and
        /// returns; later touches with other ids start a manual stroke and capture the touch,
        /// except in custom brush and laser modes.
        /// </summary>
        protected override void OnPreviewTouchDown(TouchEventArgs e)
        {
            if (EditingModeType == EditingModeType.Erase || EditingModeType == EditingModeType.Select)
            {
                return;
            }
            if (dic.Count > MAX_StrokeCount)
            { return; }
            // TouchesCaptured counts the touches captured to this canvas; when there are none,
            // this touch becomes id, which HighLight mode keeps out of manual strokes.
            if (TouchesCaptured.Count() == 0)
            {
                id = e.TouchDevice.Id;
            }
            // The first recorded touch returns here, so it does not raise TouchStrokeStarted.
            if (deviceid == -1)
            {
                deviceid = e.TouchDevice.Id;
                return;
            }
            if (deviceid == e.TouchDevice.Id)
            {
                return;
            }
            // Custom brush and laser modes draw only through the base canvas, so no stroke or
            // capture is made here, yet TouchStrokeStarted below still fires.
            if (PenSettings.Default.PenType != PenMode.CustomDynamicRenderer && PenSettings.Default.PenType != PenMode.LaserPen)
            {
                TouchPoint tp = e.GetTouchPoint(this);
                StartStroke(e.TouchDevice.Id, tp.Position);
                // Set Touch Capture
                e.TouchDevice.Capture(this);

            }
            // Only touches past the early returns above close the page thumbnail popup (the main program's
            // App.BoardWindow.BoardView.bottomFuncControl.turnPageControl.PopupThumbnail, through TouchStrokeStarted).
            TouchStrokeStarted?.Invoke();
        }

        /// <summary>
        /// Only captured touches pass the first check, so touches that started no manual stroke
        /// return at once.
        /// </summary>
        protected override void OnPreviewTouchMove(TouchEventArgs e)
        {
            // Still Pressing...
            if (e.TouchDevice.Captured == null || EditingModeType == EditingModeType.Erase)
            { return; }
            if (dic.Count > MAX_StrokeCount)
            { return; }

            if (deviceid == e.TouchDevice.Id)
            {
                return;
            }
            if (PenSettings.Default.PenType != PenMode.CustomDynamicRenderer && PenSettings.Default.PenType != PenMode.LaserPen)
            {
                TouchPoint tp = e.GetTouchPoint(this);
                AddPointStroke(e.TouchDevice.Id, tp.Position);
            }
            // Marks the move handled so its routing stops at this canvas.
            e.Handled = true;
        }
        /// <summary>
        /// Tapers the finished manual stroke, forgets its dic entry and releases capture.
        /// </summary>
        protected override void OnTouchUp(TouchEventArgs e)
        {
            if (EditingModeType == EditingModeType.Erase)
            { return; }
            if (dic.Count > MAX_StrokeCount)
            { dic.Remove(e.TouchDevice.Id); return; }
            if (deviceid == e.TouchDevice.Id)
            {
                return;
            }
            if (PenSettings.Default.PenType != PenMode.CustomDynamicRenderer && PenSettings.Default.PenType != PenMode.LaserPen)
            {
                // AdaptStroke(int) falls back to sk when this id has no dic entry.
                AdaptStroke(e.TouchDevice.Id);
            }
            dic.Remove(e.TouchDevice.Id);

            // Releasing capture makes any later move from this device return at the Captured ==
            // null check.
            e.TouchDevice.Capture(null);//释放捕获
            e.Handled = true;

        }
        /// <summary>
        /// Seeds a one-point stroke at pressure 0.5, styled for the pen type, and adds it to
        /// Strokes at once so it shows while AddPointStroke extends it. A repeated id replaces its
        /// dic entry; the older stroke stays on the canvas.
        /// </summary>
        private void StartStroke(int id, Point pt)
        {
            StylusPointCollection _stock = new StylusPointCollection();
            _stock.Add(new StylusPoint(pt.X, pt.Y, (float)0.5));
            switch (PenSettings.Default.PenType)
            {
                // Custom brush and laser modes make no stroke; OnPreviewTouchDown does not call
                // here in those modes.
                case PenMode.CustomDynamicRenderer:

                    break;
                case PenMode.DynamicRenderer:

                    Stroke stroke = new Stroke(_stock);
                    stroke.DrawingAttributes.Width = DrawingThickness;
                    stroke.DrawingAttributes.Height = DrawingThickness;
                    stroke.DrawingAttributes.Color = FillColor;

                    if (!dic.ContainsKey(id))
                    {
                        dic.Add(id, stroke);
                    }
                    else
                    {
                        dic[id] = stroke;
                    }
                    this.Strokes.Add(stroke);

                    break;
                case PenMode.HighLight:

                    // Skips the touch recorded in id, so in HighLight mode that touch gets no
                    // manual stroke.
                    if (id == this.id && PenSettings.Default.PenType == PenMode.HighLight)
                    {

                        return;
                    }

                    Stroke maobi = new Stroke(_stock);
                    maobi.DrawingAttributes.Width = DrawingThickness;
                    maobi.DrawingAttributes.Height = DrawingThickness;
                    // Color is a struct, so setting ScA to 0.5 changes only this copy and gives a
                    // half-transparent stroke without touching FillColor.
                    Color ss = FillColor;
                    ss.ScA = Convert.ToSingle(0.5);
                    maobi.DrawingAttributes.Color = ss;
                    if (!dic.ContainsKey(id))
                    {
                        dic.Add(id, maobi);
                    }
                    else
                    {
                        dic[id] = maobi;
                    }
                    this.Strokes.Add(maobi);

                    break;
                case PenMode.Stroke:
                    Stroke stk = new Stroke(_stock);
                    // Narrow, tall nib: a thickness of 9 gives width 3 and height 9.
                    stk.DrawingAttributes.Width = DrawingThickness / 3;
                    stk.DrawingAttributes.Height = DrawingThickness;
                    stk.DrawingAttributes.Color = FillColor;
                    if (!dic.ContainsKey(id))
                    {
                        dic.Add(id, stk);
                    }
                    else
                    {
                        dic[id] = stk;
                    }
                    this.Strokes.Add(stk);

                    break;
                case PenMode.LaserPen:

                    break;
                default:
                    break;
            }


        }

        /// <summary>
        /// Appends a point at pressure 0.5 to this id's stroke. Ids without an entry, such as the
        /// HighLight-excluded id, are ignored.
        /// </summary>
        private void AddPointStroke(int id, Point pt)
        {
            if (id == this.id && PenSettings.Default.PenType == PenMode.HighLight)
            {

                return;

            }
            if (dic.ContainsKey(id) && dic[id] != null)
            {
                dic[id].StylusPoints.Add(new StylusPoint(pt.X, pt.Y, (float)0.5));
            }

        }
        /// <summary>
        /// -1 selects sk; any other id selects its dic entry, or sk if it has none.
        /// </summary>
        private void AdaptStroke(int id = -1)
        {
            Stroke stroke;
            if (id == -1)
            {
                stroke = sk;

            }
            else
            {

                stroke = dic.ContainsKey(id) ? dic[id] : sk;

            }
            AdaptStroke(stroke);
        }
        /// <summary>
        /// Tapers the end of a stroke: if the first and last points are more than DrawingThickness
        /// apart, the pressure of up to MAX_SpcCount trailing points is lowered, most at the tip. A
        /// one-point stroke has zero length and is left as it is.
        /// </summary>
        private void AdaptStroke(Stroke stroke)
        {
            if (stroke != null)
            {
                StylusPointCollection points = stroke.StylusPoints;
                if (points != null)
                {
                    Point pt = points.First().ToPoint();
                    Vector v = points.Last().ToPoint() - pt;

                    if (v.Length > DrawingThickness)
                    {
                        int spccount = points.Count > MAX_SpcCount ? MAX_SpcCount : points.Count;
                        // Example: 10 points gives spccount 6 and step 0.075, so factors run 0.45,
                        // 0.375, ... 0.075 from the last point backwards.
                        float factorStep = 0.45f / spccount;
                        for (int i = 1; i <= spccount; i++)
                        {
                            int count = points.Count;
                            // StylusPoint is a struct, so this copy is changed and written back by
                            // removing and reinserting it at the same index; the count is
                            // unchanged at the end of each round.
                            StylusPoint removedSpc = points[count - i];
                            points.RemoveAt(count - i);
                            float factor = factorStep * (spccount - i + 1);
                            // Pressure 0.5 minus 0.45 gives 0.05 at the tip; a pressure at or
                            // below the factor becomes 0.01 instead of going to zero or below.
                            removedSpc.PressureFactor = removedSpc.PressureFactor > factor ? removedSpc.PressureFactor - factor : 0.01f;

                            points.Insert(count - i, removedSpc);
                        }


                    }
                }
            }
        }
        #endregion

        #region 重写InkCanvas属性
        /// <summary>
        /// Base ink colour; the callback applies it to DefaultDrawingAttributes with alpha 0.5 when
        /// IsHighLight is set and 1 otherwise.
        /// </summary>
        public static readonly DependencyProperty FillColorProperty = DependencyProperty.Register("FillColor",
           typeof(Color),
           typeof(MultiInkCanvas), new PropertyMetadata(Colors.Black, new PropertyChangedCallback(FillColorPropertyChangedCallback)));

        public Color FillColor
        {
            get { return (Color)GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }

        /// <summary>
        /// Nib size; the callback sets the default height to this value and the width to it, or to
        /// a quarter of it when IsBrush is set.
        /// </summary>
        public static readonly DependencyProperty DrawingThicknessProperty = DependencyProperty.Register("DrawingThickness",
            typeof(double),
            typeof(MultiInkCanvas), new PropertyMetadata((double)1, new PropertyChangedCallback(DrawingThicknessPropertyChangedCallback)));

        public double DrawingThickness
        {
            get { return (double)GetValue(DrawingThicknessProperty); }
            set { SetValue(DrawingThicknessProperty, value); }
        }
        /// <summary>
        /// 缩放大小
        /// </summary>
        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register("Scale",
            typeof(double),
            typeof(MultiInkCanvas), new PropertyMetadata((double)1, new PropertyChangedCallback(ScalePropertyChangedCallback)));
        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }
        /// <summary>
        /// 橡皮类型
        /// </summary>
        public static readonly DependencyProperty EraserTypeProperty = DependencyProperty.Register("EraserType",
           typeof(EraseType),
           typeof(MultiInkCanvas), new PropertyMetadata(EraseType.Partial, new PropertyChangedCallback(EraserTypePropertyChangedCallback)));
        public EraseType EraserType
        {
            get { return (EraseType)GetValue(EraserTypeProperty); }
            set { SetValue(EraserTypeProperty, value); }
        }
        /// <summary>
        /// 编辑模式
        /// </summary>
        public static readonly DependencyProperty EditingModeTypeProperty = DependencyProperty.Register("EditingModeType",
          typeof(EditingModeType),
          typeof(MultiInkCanvas), new PropertyMetadata(EditingModeType.Ink, new PropertyChangedCallback(EditingModeTypePropertyChangedCallback)));
        public EditingModeType EditingModeType
        {
            get { return (EditingModeType)GetValue(EditingModeTypeProperty); }
            set { SetValue(EditingModeTypeProperty, value); }
        }
        /// <summary>
        /// 呈现墨迹的黑板序号
        /// </summary>
        public static readonly DependencyProperty ToBoardIndexProperty = DependencyProperty.Register("ToBoardIndex",
         typeof(int),
         typeof(MultiInkCanvas), new PropertyMetadata(0, new PropertyChangedCallback(ToBoardIndexPropertyChangedCallback)));
        /// <summary>
        /// 1-based index into Course.Instance.BoardList; 0 means no board.
        /// </summary>
        public int ToBoardIndex
        {
            get { return (int)GetValue(ToBoardIndexProperty); }
            set { SetValue(ToBoardIndexProperty, value); }
        }
        /// <summary>
        /// 手写笔和鼠标是否可以绘制
        /// </summary>
        public static readonly DependencyProperty IsAllowedPenDrawingProperty = DependencyProperty.Register("IsAllowedPenDrawing",
         typeof(bool),
         typeof(MultiInkCanvas), null);
        public bool IsAllowedPenDrawing
        {
            get { return (bool)GetValue(IsAllowedPenDrawingProperty); }
            set { SetValue(IsAllowedPenDrawingProperty, value); }
        }
        /// <summary>
        /// 是否是荧光笔
        /// </summary>
        public static readonly DependencyProperty IsHighLightProperty = DependencyProperty.Register("IsHighLight",
           typeof(bool),
           typeof(MultiInkCanvas), new PropertyMetadata(false, new PropertyChangedCallback(IsHighLightPropertyChangedCallback)));
        public bool IsHighLight
        {
            get { return (bool)GetValue(IsHighLightProperty); }
            set { SetValue(IsHighLightProperty, value); }
        }
        /// <summary>
        /// 是不是毛笔 
        /// </summary>
        public static readonly DependencyProperty IsBrushProperty = DependencyProperty.Register("IsBrush",
           typeof(bool),
           typeof(MultiInkCanvas), new PropertyMetadata(false, new PropertyChangedCallback(IsBrushPropertyChangedCallback)));
        public bool IsBrush
        {
            get { return (bool)GetValue(IsBrushProperty); }
            set { SetValue(IsBrushProperty, value); }
        }


        #region 依赖属性回调函数
        /// <summary>
        /// Brush mode quarters only the width: a thickness of 8 gives width 2, while the height
        /// stays 8.
        /// </summary>
        private static void IsBrushPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MultiInkCanvas mi = d as MultiInkCanvas;
            if ((bool)e.NewValue)
            {
                mi.DefaultDrawingAttributes.Width = mi.DrawingThickness / 4;
            }
            else
            {
                mi.DefaultDrawingAttributes.Width = mi.DrawingThickness;

            }
        }

        /// <summary>
        /// Reapplies FillColor with alpha 0.5 or 1; the FillColor callback applies the same rule,
        /// so either change order ends with the same default colour.
        /// </summary>
        private static void IsHighLightPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MultiInkCanvas mi = d as MultiInkCanvas;
            Color fillColor = mi.FillColor;
            if ((bool)e.NewValue)
            {
                fillColor.ScA = Convert.ToSingle(0.5);
            }
            else
            {
                fillColor.ScA = Convert.ToSingle(1);
            }

            mi.DefaultDrawingAttributes.Color = fillColor;
        }
        private static void FillColorPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MultiInkCanvas mi = d as MultiInkCanvas;
            Color fillColor = (Color)e.NewValue;
            if (mi.IsHighLight)
            {
                fillColor.ScA = Convert.ToSingle(0.5);
            }
            else
            {
                fillColor.ScA = Convert.ToSingle(1);
            }

            mi.DefaultDrawingAttributes.Color = fillColor;
        }

        /// <summary>
        /// The height follows the new value directly; the width is quartered in brush mode.
        /// </summary>
        private static void DrawingThicknessPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            MultiInkCanvas mi = d as MultiInkCanvas;
            if (mi.IsBrush)
            {
                mi.DefaultDrawingAttributes.Width = (double)e.NewValue / 4;
            }
            else
            {
                mi.DefaultDrawingAttributes.Width = (double)e.NewValue;

            }
            mi.DefaultDrawingAttributes.Height = (double)e.NewValue;
        }
        private static void ScalePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        /// <summary>
        /// Partial switches to point erasing with the screen-sized cursor and rectangle; Whole
        /// switches to stroke erasing with a fixed cursor and leaves EraserShape as it is.
        /// </summary>
        private static void EraserTypePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MultiInkCanvas mi = d as MultiInkCanvas;
            switch ((EraseType)e.NewValue)
            {
                case EraseType.Partial:
                    _uri = new Uri(SetEraserImageByScreenWidth(SystemParameters.PrimaryScreenWidth), UriKind.RelativeOrAbsolute);
                    mi.Cursor = new System.Windows.Input.Cursor(Application.GetResourceStream(_uri).Stream);
                    mi.EditingMode = InkCanvasEditingMode.EraseByPoint;

                    mi.EraserShape = new RectangleStylusShape(EraserWidth, EraserHeight);
                    break;
                case EraseType.Whole:
                    _uri = new Uri(@"pack://application:,,,/MireRa.Ink;component/Images/Eraser/擦对象.cur", UriKind.RelativeOrAbsolute);
                    mi.Cursor = new System.Windows.Input.Cursor(Application.GetResourceStream(_uri).Stream);
                    mi.EditingMode = InkCanvasEditingMode.EraseByStroke;

                    break;
            }
        }
        /// <summary>
        /// Erase mode uses point erasing with the screen-sized eraser, whatever EraserType holds;
        /// Select turns editing off and shows the arrow cursor.
        /// </summary>
        private static void EditingModeTypePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MultiInkCanvas mi = d as MultiInkCanvas;
            switch ((EditingModeType)e.NewValue)
            {
                case EditingModeType.Ink:
                    _uri = new Uri(@"pack://application:,,,/MireRa.Ink;component/Images/DrawPen/画笔光标.cur", UriKind.RelativeOrAbsolute);
                    mi.Cursor = new System.Windows.Input.Cursor(Application.GetResourceStream(_uri).Stream);
                    mi.EditingMode = InkCanvasEditingMode.Ink;

                    break;
                case EditingModeType.Erase:
                    _uri = new Uri(SetEraserImageByScreenWidth(SystemParameters.PrimaryScreenWidth), UriKind.RelativeOrAbsolute);
                    mi.Cursor = new System.Windows.Input.Cursor(Application.GetResourceStream(_uri).Stream);
                    mi.EditingMode = InkCanvasEditingMode.EraseByPoint;

                    mi.EraserShape = new RectangleStylusShape(EraserWidth, EraserHeight);

                    break;
                case EditingModeType.Select:
                    mi.EditingMode = InkCanvasEditingMode.None;
                    mi.Cursor = Cursors.Arrow;

                    break;
            }
        }
        /// <summary>
        /// Saves the canvas strokes into the old board, then loads the new board's strokes.
        /// Example, 2 to 3: BoardList[1] is cleared and given the canvas strokes, the canvas is
        /// cleared, then BoardList[2]'s strokes are added. The save must come before the canvas is
        /// cleared. An index out of range, or 0, skips its half.
        /// </summary>
        private static void ToBoardIndexPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MultiInkCanvas mic = d as MultiInkCanvas;
            int oldvalue = (int)e.OldValue;
            int newvalue = (int)e.NewValue;
            if (oldvalue > 0)
            {
                if (oldvalue <= Course.Instance.BoardList.Count)
                {
                    Course.Instance.BoardList[oldvalue - 1].Strokes.Clear();
                    Course.Instance.BoardList[oldvalue - 1].Strokes.Add(mic.Strokes);
                    mic.Strokes.Clear();
                }

            }
            if (newvalue > 0)
            {
                if (newvalue <= Course.Instance.BoardList.Count)
                {
                    mic.Strokes.Clear();
                    mic.Strokes.Add(Course.Instance.BoardList[newvalue - 1].Strokes);
                }


            }
        } 
        #endregion
        #endregion
    }
}
