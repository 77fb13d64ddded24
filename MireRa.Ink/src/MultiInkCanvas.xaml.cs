/*
 * Hosts an ink surface that collects pen strokes, erases ink by mouse or touch through a
 * DrawComponent, and groups the stroke changes of each gesture into undo units held by
 * StrokeManager. Mouse and touch handlers open a StrokeUnit when a gesture starts. While that unit
 * is open, the StrokesChanged handler folds every addition and removal into it, and the unit is
 * appended to StrokeManager when the gesture ends. Dependency properties carry color, thickness,
 * pen type, eraser type, editing mode and scale, and their change callbacks push those values into
 * the ink control's default drawing attributes, the DrawComponent and the cursor. Undo, Do and
 * ChangeBoard replay or swap stroke sets in the one shared CurrentStrokes collection.
 */
namespace MireRa.Ink
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Forms;
    using System.Windows.Input;
    using System.Windows.Ink;
    using System.Windows.Media;
    using Application = System.Windows.Application;
    using Cursor = System.Windows.Input.Cursor;
    using MouseEventArgs = System.Windows.Input.MouseEventArgs;

    /// <summary>
    /// MultiInkCanvas.xaml 的交互逻辑
    /// </summary>
    public partial class MultiInkCanvas
    {
        #region DependencyProperty
        /// <summary>
        /// When true, the mouse handlers ignore all input and the cursor is hidden. When it returns
        /// to false, the cursor matching the current mode is restored.
        /// </summary>
        public static readonly DependencyProperty IsTouchesOverProperty =
            DependencyProperty.Register("IsTouchesOver", typeof(bool), typeof(MultiInkCanvas),
            new PropertyMetadata(false, IsTouchesOverPropertyChangedCallback));

        /// <summary>
        /// The change callback copies this color into the default drawing attributes and, in draw
        /// mode, into the pen cursor. For the highlighter pen the copy gets half opacity.
        /// </summary>
        public static readonly DependencyProperty FillColorProperty =
            DependencyProperty.Register("FillColor", typeof(Color), typeof(MultiInkCanvas),
            new PropertyMetadata(Colors.Black, FillColorPropertyChangedCallback));

        /// <summary>
        /// The callback writes this value to the default attribute height, and to the width too,
        /// except for the caption pen, which gets half of it as width.
        /// </summary>
        public static readonly DependencyProperty DrawingThicknessProperty =
            DependencyProperty.Register("DrawingThickness", typeof(double), typeof(MultiInkCanvas),
            new PropertyMetadata(4d, DrawingThicknessPropertyChangedCallback));

        /// <summary>
        /// The callback negates the value before handing it to DrawComponent.SetEAngle, so 30
        /// arrives as -30.
        /// </summary>
        public static readonly DependencyProperty AngleProperty =
            DependencyProperty.Register("Angle", typeof(double), typeof(MultiInkCanvas),
            new PropertyMetadata(0d, AnglePropertyChangedCallback));

        public static readonly DependencyProperty TextureTypeProperty =
            DependencyProperty.Register("TextureType", typeof(int), typeof(MultiInkCanvas),
            new PropertyMetadata(1, TextureTypePropertyChangedCallback));

        public static readonly DependencyProperty SealTypeProperty =
            DependencyProperty.Register("SealType", typeof(int), typeof(MultiInkCanvas),
            new PropertyMetadata(1, SealTypePropertyChangedCallback));

        /// <summary>
        /// Zoom factor. The callback divides the pen thickness and eraser size by it so that they
        /// keep the same on-screen size. The default of 1 leaves both unchanged.
        /// </summary>
        public static readonly DependencyProperty ScaleProperty =
            DependencyProperty.Register("Scale", typeof(double), typeof(MultiInkCanvas),
            new PropertyMetadata(1d, ScalePropertyChangedCallback));

        /// <summary>
        /// Holds a PenStyle value as an int. WPF runs a change callback only when the value differs
        /// from the current one, so the NormalPen default never triggers
        /// PenTypePropertyChangedCallback, and the constructor sets the matching attributes by
        /// hand.
        /// </summary>
        public static readonly DependencyProperty PenTypeProperty =
            DependencyProperty.Register("PenType", typeof(int), typeof(MultiInkCanvas),
            new PropertyMetadata((int)PenStyle.NormalPen, PenTypePropertyChangedCallback));

        public static readonly DependencyProperty EraserTypeProperty =
            DependencyProperty.Register("EraserType", typeof(int), typeof(MultiInkCanvas),
            new PropertyMetadata((int)EraserStyle.SingleEraser, EraserTypePropertyChangedCallback));

        /// <summary>
        /// Holds an EditingMode value as an int. Only Loop, DrawAndErase and Erase get dedicated
        /// handling in this class; the other values only collapse the ink control.
        /// </summary>
        public static readonly DependencyProperty EditingModeTypeProperty =
            DependencyProperty.Register("EditingModeType", typeof(int), typeof(MultiInkCanvas),
            new PropertyMetadata((int)EditingMode.DrawAndErase, EditingModeTypePropertyChangedCallback));

        /// <summary>
        /// Toggles the DrawComponent hand-eraser flag together with manipulation events on
        /// layoutGrid.
        /// </summary>
        public static readonly DependencyProperty IsSupportHandEraserProperty =
            DependencyProperty.Register("IsSupportHandEraser", typeof(bool), typeof(MultiInkCanvas),
            new PropertyMetadata(false, IsSupportHandEraserPropertyChangedCallback));

        #endregion

        /// <summary>
        /// The same StrokeCollection object as ip.Strokes, assigned once in the constructor. Undo,
        /// redo, page switching and the stroke-adding helpers all act on this instance.
        /// </summary>
        public StrokeCollection CurrentStrokes { get; private set; }

        public DrawComponent DrawComponent { get; private set; }

        public InkControl InkCanvas { get { return inkCanvas; } }

        /// <summary>
        /// The undo unit for the gesture in progress. While it is null, StrokesChanged records
        /// nothing, which keeps Undo, Do and ChangeBoard from feeding their own replays back into
        /// history.
        /// </summary>
        private StrokeUnit UndoStroke;

        /// <summary>
        /// Base eraser size before division by Scale and the display scale factor. The two
        /// eraser-image methods overwrite it for each screen-width band, and the Scale callback
        /// reuses whatever they stored last.
        /// </summary>
        private double EraserWidth = 58, EraserHeight = 78;

        public MultiInkCanvas()
        {
            // Must run first: it loads the markup, which creates inkCanvas, ip, layoutGrid and
            // touchEraser, and every following line dereferences them.
            Init();

            MouseDown += MultiInkCanvas_MouseDown;
            MouseMove += MultiInkCanvas_MouseMove;
            MouseUp += MultiInkCanvas_MouseUp;

            TouchDown += MultiInkCanvas_TouchDown;
            TouchMove += MultiInkCanvas_TouchMove;
            TouchUp += MultiInkCanvas_TouchUp;
            TouchLeave += MultiInkCanvas_TouchLeave;
            ForceCursor = true;

            // This equals the property default, so no change callback fires. That is why the
            // cursor and the ink attributes are set explicitly on the next lines.
            FillColor = Colors.Black;
            Cursor = GetPenCursor(FillColor);
            inkCanvas.DefaultDrawingAttributes.Color = Colors.Black;
            inkCanvas.DefaultDrawingAttributes.Width = 4;
            inkCanvas.DefaultDrawingAttributes.Height = 4;
            inkCanvas.DefaultDrawingAttributes.PenCount = 10;

            // Aliases the stroke store before DrawComponent is built, because the component
            // receives this very collection.
            CurrentStrokes = ip.Strokes;

            // Until this line DrawComponent is null, which is why the property callbacks mostly
            // reach it through the null-conditional operator.
            DrawComponent = new DrawComponent(layoutGrid, inkCanvas, CurrentStrokes, touchEraser, EraserWidth, EraserHeight);
            CurrentStrokes.StrokesChanged += CurrentStrokes_StrokesChanged;
        }

        /// <summary>
        /// Folds each change into the open unit. An added stroke is recorded once. A removed stroke
        /// that was added in the same unit is simply dropped from Added, so drawing and then
        /// erasing it in one gesture leaves no trace. Any other removed stroke is recorded once in
        /// Removed.
        /// </summary>
        private void CurrentStrokes_StrokesChanged(object sender, StrokeCollectionChangedEventArgs e)
        {
            if (UndoStroke != null)
            {
                if (e.Added.Count > 0)
                {
                    foreach (var item in e.Added)
                    {
                        if (!UndoStroke.Added.Contains(item))
                        {
                            UndoStroke.Added.Add(item);
                        }
                    }
                }
                if (e.Removed.Count > 0)
                {
                    foreach (var item in e.Removed)
                    {
                        if (UndoStroke.Added.Contains(item))
                        {
                            UndoStroke.Added.Remove(item);
                        }
                        else if (!UndoStroke.Removed.Contains(item))
                        {
                            UndoStroke.Removed.Add(item);
                        }
                    }
                }
            }
        }

        private void InkCanvas_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            // The collected stroke is cloned, so the collection stores an object separate from the
            // one the ink control produced.
            CustomStroke cs = e.Stroke.Clone() as CustomStroke;
            // AddStroke may swap cs for a LaserStroke, so in laser mode the object passed to
            // AddStrokeEvent below is not the one stored in CurrentStrokes.
            AddStroke(cs);

            //添加笔画事件
            DrawComponent?.AddStrokeEvent(cs);
        }

        /// <summary>
        /// Raised by each LaserStroke this class creates, so that ip re-measures whenever the
        /// stroke updates itself.
        /// </summary>
        private void OnUpdateStroke()
        {
            ip.InvalidateMeasure();
        }

        /// <summary>
        /// Touch ids currently down on the control, keyed so that a repeated TouchDown for the same
        /// id is not added twice.
        /// </summary>
        Dictionary<int, TouchDevice> TouchDevices = new Dictionary<int, TouchDevice>();
        /// <summary>
        /// Id of the touch that drives the eraser in Erase mode. -1 means no touch is erasing.
        /// </summary>
        int deviceid = -1;

        /// <summary>
        /// In draw mode this only registers the touch and opens one shared undo unit for all
        /// fingers. In erase mode the first finger alone starts erasing and opens a fresh unit;
        /// later fingers are registered and captured but do not restart the erase.
        /// </summary>
        private void MultiInkCanvas_TouchDown(object sender, TouchEventArgs e)
        {
            if (EditingModeType == (int)EditingMode.DrawAndErase)
            {
                if (!TouchDevices.ContainsKey(e.TouchDevice.Id))
                {
                    TouchDevices.Add(e.TouchDevice.Id, e.TouchDevice);
                }
                if (UndoStroke == null)
                {
                    UndoStroke = new StrokeUnit();
                }
            }
            else if (EditingModeType == (int)EditingMode.Erase)
            {
                if (!TouchDevices.ContainsKey(e.TouchDevice.Id))
                {
                    TouchDevices.Add(e.TouchDevice.Id, e.TouchDevice);
                }

                // Capture keeps TouchMove and TouchUp coming to this control even when the finger
                // slides outside it.
                CaptureTouch(e.TouchDevice); //发生 TouchDown 的元素会自动捕获触摸设备
                if (deviceid == -1)
                {
                    deviceid = e.TouchDevice.Id;
                    UndoStroke = new StrokeUnit();

                    Point p = e.GetTouchPoint(this).Position;

                    DrawComponent?.StartTouchErase(p);
                }
            }
        }

        /// <summary>
        /// Only the primary erasing touch moves the eraser in Erase mode. While DrawComponent
        /// reports IsErasing, every touch moves it, whatever the mode.
        /// </summary>
        private void MultiInkCanvas_TouchMove(object sender, TouchEventArgs e)
        {
            if ((EditingModeType == (int)EditingMode.Erase && deviceid == e.TouchDevice.Id) || DrawComponent.IsErasing)
            {
                Point p = e.GetTouchPoint(this).Position;
                DrawComponent?.MoveTouchErase(p);
            }
        }

        /// <summary>
        /// Only Erase mode acts here; in draw mode the touch is unregistered in TouchLeave instead.
        /// </summary>
        private void MultiInkCanvas_TouchUp(object sender, TouchEventArgs e)
        {
            if (EditingModeType == (int)EditingMode.Erase)
            {
                if (TouchDevices.ContainsKey(e.TouchDevice.Id))
                {
                    TouchDevices.Remove(e.TouchDevice.Id);
                }

                ReleaseTouchCapture(e.TouchDevice);  //显式释放触屏设备捕获
                // When the primary finger lifts while others remain, the first remaining entry of
                // the dictionary takes over and is captured, so erasing continues without a
                // restart.
                if (e.TouchDevice.Id == deviceid && TouchDevices.Count() > 0)
                {
                    deviceid = TouchDevices.FirstOrDefault().Key;
                    TouchDevices[deviceid].Capture(this);
                }
                // The erase ends only after the last finger lifts, using that finger's position,
                // and deviceid returns to -1 so that the next TouchDown starts a new erase.
                if (TouchDevices.Count() == 0)
                {
                    Point p = e.GetTouchPoint(this).Position;

                    DrawComponent?.EndTouchErase(p);
                    deviceid = -1;
                }
            }
        }

        /// <summary>
        /// The undo unit is committed here rather than in TouchUp, in both modes, once the last
        /// tracked touch has left. In Erase mode TouchUp has already removed the id, so the count
        /// is zero on arrival.
        /// </summary>
        private void MultiInkCanvas_TouchLeave(object sender, TouchEventArgs e)
        {
            if (EditingModeType == (int)EditingMode.DrawAndErase || EditingModeType == (int)EditingMode.Erase)
            {
                if (TouchDevices.ContainsKey(e.TouchDevice.Id))
                {
                    TouchDevices.Remove(e.TouchDevice.Id);
                }
                if (TouchDevices.Count() == 0)
                {
                    // This clears the field, so any stroke change after the gesture is no longer
                    // recorded into this unit.
                    StrokeManager.Instance.Append(UndoStroke);
                    UndoStroke = null;
                }
            }
        }

        /// <summary>
        /// Mouse gestures open one unit per left press. In Erase mode the press also starts the
        /// mouse eraser and captures the mouse, so the move and release events still arrive when
        /// the pointer leaves the control.
        /// </summary>
        private void MultiInkCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (IsTouchesOver || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            if (EditingModeType == (int)EditingMode.DrawAndErase)
            {
                UndoStroke = new StrokeUnit();
            }
            else if (EditingModeType == (int)EditingMode.Erase)
            {
                UndoStroke = new StrokeUnit();

                Point p = e.GetPosition(this);
                DrawComponent?.StartMouseErase(p);

                CaptureMouse();
            }
        }

        /// <summary>
        /// The eraser follows the pointer only while the left button is held; in draw mode the ink
        /// control collects the stroke itself.
        /// </summary>
        private void MultiInkCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (IsTouchesOver || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            if (EditingModeType == (int)EditingMode.Erase)
            {
                Point p = e.GetPosition(this);
                DrawComponent?.MoveMouseErase(p);
            }
        }

        /// <summary>
        /// This handler does not check the button state, so any release that is not blocked by
        /// IsTouchesOver commits the current unit.
        /// </summary>
        private void MultiInkCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (IsTouchesOver)
            {
                return;
            }

            if (EditingModeType == (int)EditingMode.DrawAndErase)
            {
                StrokeManager.Instance.Append(UndoStroke);
                UndoStroke = null;
            }
            else if (EditingModeType == (int)EditingMode.Erase)
            {
                Point p = e.GetPosition(this);
                DrawComponent?.EndMouseErase(p);

                // Capture is released only after EndMouseErase has taken the final point.
                ReleaseMouseCapture();

                StrokeManager.Instance.Append(UndoStroke);
                UndoStroke = null;
            }
        }

        /// <summary>
        /// Locates the compiled markup resource and the application base URI through non-public WPF
        /// members found by reflection, then parses the markup with this instance as its root.
        /// </summary>
        private void Init()
        {
            Uri resourceLocater = new Uri("/MireRa.Ink;component/MultiInkCanvas.xaml", System.UriKind.Relative);
            System.IO.Stream s = ((System.IO.Packaging.PackagePart)typeof(Application).GetMethod("GetResourceOrContentPart", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { resourceLocater })).GetStream();
            Uri baseUri = (Uri)typeof(System.Windows.Navigation.BaseUriHelper).GetProperty("PackAppBaseUri", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null, null);
            System.Windows.Markup.ParserContext p = new System.Windows.Markup.ParserContext();
            p.BaseUri = new System.Uri(baseUri, resourceLocater);
            typeof(System.Windows.Markup.XamlReader).GetMethod("LoadBaml", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { s, p, this, true });
        }

        /// <summary>
        /// Removing each handler before adding it again means repeated calls still leave exactly
        /// one subscription per event, because removing a handler that is not attached does
        /// nothing.
        /// </summary>
        private void RegisterEvent()
        {
            MouseDown -= MultiInkCanvas_MouseDown;
            MouseMove -= MultiInkCanvas_MouseMove;
            MouseUp -= MultiInkCanvas_MouseUp;

            TouchDown -= MultiInkCanvas_TouchDown;
            TouchMove -= MultiInkCanvas_TouchMove;
            TouchUp -= MultiInkCanvas_TouchUp;
            TouchLeave -= MultiInkCanvas_TouchLeave;

            MouseDown += MultiInkCanvas_MouseDown;
            MouseMove += MultiInkCanvas_MouseMove;
            MouseUp += MultiInkCanvas_MouseUp;

            TouchDown += MultiInkCanvas_TouchDown;
            TouchMove += MultiInkCanvas_TouchMove;
            TouchUp += MultiInkCanvas_TouchUp;
            TouchLeave += MultiInkCanvas_TouchLeave;
        }

        private void UnRegisterEvent()
        {
            MouseDown -= MultiInkCanvas_MouseDown;
            MouseMove -= MultiInkCanvas_MouseMove;
            MouseUp -= MultiInkCanvas_MouseUp;

            TouchDown -= MultiInkCanvas_TouchDown;
            TouchMove -= MultiInkCanvas_TouchMove;
            TouchUp -= MultiInkCanvas_TouchUp;
            TouchLeave -= MultiInkCanvas_TouchLeave;
        }

        public void SetInkVisibility(bool isVisible)
        {
            inkCanvas.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Unlike SetInkVisibility, this also switches rc to the same state.
        /// </summary>
        public void SetVisibility(bool isVisible)
        {
            rc.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
            inkCanvas.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Overwrites the PenCount that the pen-type callback assigned, and lasts until the next
        /// pen-type change.
        /// </summary>
        public void SetInkNum(int num)
        {
            inkCanvas.DefaultDrawingAttributes.PenCount = num;
        }

        /// <summary>
        /// Matches the color's lowercase ARGB string against twelve fixed values to choose a
        /// numbered .cur file from the pen-cursor folder; any other color falls back to file 1. The
        /// stream is wrapped straight into a new Cursor each time it is called.
        /// </summary>
        private Cursor GetPenCursor(Color color)
        {
            string path = "1";
            switch (color.ToString().ToLower())
            {
                case "#ff000000":
                    path = "1";
                    break;
                case "#ffc97036":
                    path = "2";
                    break;
                case "#ffffffff":
                    path = "3";
                    break;
                case "#ff8659f7":
                    path = "4";
                    break;
                case "#ff007aff":
                    path = "5";
                    break;
                case "#ff21c0ff":
                    path = "6";
                    break;
                case "#ff4fc25d":
                    path = "7";
                    break;
                case "#ff96da3e":
                    path = "8";
                    break;
                case "#ffffcb06":
                    path = "9";
                    break;
                case "#fff5699a":
                    path = "10";
                    break;
                case "#ffff8200":
                    path = "11";
                    break;
                case "#ffff1100":
                    path = "12";
                    break;
            }
            return new Cursor(Application.GetResourceStream(new Uri($"pack://application:,,,/MireRa.Ink;component/Images/DrawPen/PenCursor/{path}.cur", UriKind.RelativeOrAbsolute)).Stream);
        }

        /// <summary>
        /// Chooses a cursor image by screen width: 1920 and above gives the big image, 1400 to 1919
        /// the middle one, and anything smaller the small one. It stores the base eraser size for
        /// that band and passes DrawComponent that size divided by Scale times f.
        /// </summary>
        private string SetEraserImageByScreenWidth(double primaryScreenWidth)
        {
            string path = "";
            if (primaryScreenWidth >= 1920)
            {
                path = "pack://application:,,,/MireRa.Ink;component/Images/Eraser/擦笔迹big.cur";
                EraserWidth = 45;
                EraserHeight = 64;
            }
            else if (primaryScreenWidth >= 1400 && primaryScreenWidth < 1920)
            {
                path = "pack://application:,,,/MireRa.Ink;component/Images/Eraser/擦笔迹middle.cur";
                EraserWidth = 32;
                EraserHeight = 46;
            }
            else
            {
                path = "pack://application:,,,/MireRa.Ink;component/Images/Eraser/擦笔迹small.cur";
                EraserWidth = 26;
                EraserHeight = 37;
            }
            // f is the primary screen's pixel width divided by its width in device-independent
            // units, so it is 1.0 at 96 DPI and 1.5 at 144 DPI.
            double f = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / System.Windows.SystemParameters.PrimaryScreenWidth;
            // Example: width 2560 gives the big band, 45 by 64. With Scale 1.5 and f 1.25, the
            // divisor is 1.875, so DrawComponent receives 24 by about 34.1.
            double eraserWidth = EraserWidth / (Scale * f);
            double eraserHeight = EraserHeight / (Scale * f);
            DrawComponent?.SetEraserSize(eraserWidth, eraserHeight);
            return path;
        }

        /// <summary>
        /// Same banding as the single-stroke eraser, but with square sizes of 30, 20 or 18 for the
        /// whole-object eraser.
        /// </summary>
        private string SetInstanceEraserImageByScreenWidth(double primaryScreenWidth)
        {
            string path = "";
            if (primaryScreenWidth >= 1920)
            {
                path = "pack://application:,,,/MireRa.Ink;component/Images/Eraser/擦对象big.cur";
                EraserWidth = 30;
                EraserHeight = 30;
            }
            else if (primaryScreenWidth >= 1400 && primaryScreenWidth < 1920)
            {
                path = "pack://application:,,,/MireRa.Ink;component/Images/Eraser/擦对象middle.cur";
                EraserWidth = 20;
                EraserHeight = 20;
            }
            else
            {
                path = "pack://application:,,,/MireRa.Ink;component/Images/Eraser/擦对象small.cur";
                EraserWidth = 18;
                EraserHeight = 18;
            }
            double f = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / System.Windows.SystemParameters.PrimaryScreenWidth;
            double eraserWidth = EraserWidth / (Scale * f);
            double eraserHeight = EraserHeight / (Scale * f);
            DrawComponent?.SetEraserSize(eraserWidth, eraserHeight);
            return path;
        }

        /// <summary>
        /// Chooses only the cursor image. EraserWidth, EraserHeight and the DrawComponent eraser
        /// size keep whatever the last single or instance eraser set.
        /// </summary>
        private string SetCircleEraserImageByScreenWidth(double primaryScreenWidth)
        {
            string path = "";
            if (primaryScreenWidth >= 1920)
            {
                path = "pack://application:,,,/MireRa.Ink;component/Images/Eraser/圈选擦除big.cur";
            }
            else if (primaryScreenWidth >= 1400 && primaryScreenWidth < 1920)
            {
                path = "pack://application:,,,/MireRa.Ink;component/Images/Eraser/圈选擦除middle.cur";
            }
            else
            {
                path = "pack://application:,,,/MireRa.Ink;component/Images/Eraser/圈选擦除small.cur";
            }

            return path;
        }

        /// <summary>
        /// 通过坐标添加管理笔迹
        /// </summary>
        /// <param name="ps"></param>
        public void AddStrokeByPoint(List<Point> ps, int type, Color color, double w, double h)
        {
            DrawingAttributes da = new DrawingAttributes();
            da.FitToCurve = true;
            da.Color = color;
            da.Width = w;
            da.Height = h;

            var sp = new StylusPointCollection(ps);

            CustomStroke customStroke = new CustomStroke(sp, da, type);

            CurrentStrokes.Add(customStroke);
        }

        /// <summary>
        /// 通过坐标擦除笔迹
        /// type=0 擦笔迹，type=1 擦对象
        /// </summary>
        /// <param name="ps"></param>
        public void EraseStrokeByPoint(List<Point> ps, int type, double w, double h)
        {
            // Type 0 uses a rectangle shape with StrokeCollection.Erase, which cuts away only the
            // ink under the path and can split strokes. Any other type uses an ellipse and
            // HitTest, which removes each stroke the path touches in full.
            StylusShape ss;
            if (type == 0)
            {
                ss = new RectangleStylusShape(w, h, 0);
            }
            else
            {
                ss = new EllipseStylusShape(w, h);
            }
            if (type == 0)
            {
                CurrentStrokes.Erase(ps, ss);
            }
            else
            {
                CurrentStrokes.Remove(CurrentStrokes.HitTest(ps, ss));
            }
        }

        #region base
        /// <summary>
        /// Chooses what is stored according to the current PenType. Only the laser, wisdom, writing
        /// and texture pens are treated specially; every other pen stores the stroke unchanged.
        /// </summary>
        private void AddStroke(CustomStroke sk)
        {
            if (PenType == (int)PenStyle.LaserPen)
            {
                //擦除上一个
                var strokes = CurrentStrokes.Where(s => (s as CustomStroke).PenType == (int)PenStyle.LaserPen);
                if (strokes != null)
                {
                    // The Where query is lazy and re-reads CurrentStrokes on each FirstOrDefault
                    // call, so every removal shrinks it and the loop ends once no laser stroke
                    // remains. Turning it into a list first would keep returning the same removed
                    // stroke.
                    while (strokes.FirstOrDefault() != null)
                    {
                        var lastStroke = strokes.FirstOrDefault();
                        CurrentStrokes.Remove(lastStroke);
                        (lastStroke as LaserStroke)?.Dispose();
                    }
                }

                // The laser stroke takes the clone's points and a copy of its drawing attributes.
                LaserStroke ls = new LaserStroke(sk.StylusPoints, sk.DrawingAttributes.Clone(), (int)PenStyle.LaserPen);
                ls.OnUpdateEvent += OnUpdateStroke;
                CurrentStrokes.Add(ls);
            }
            else if (PenType == (int)PenStyle.WisdomPen)
            {
                // The stroke goes to recognition with its Id and is stored as drawn; the outcome
                // arrives later through OnWisdomPenCallback.
                DrawComponent?.RecognizeWisdomStroke(sk, sk.Id);
                CurrentStrokes.Add(sk);
            }
            else if (PenType == (int)PenStyle.WritingPen)
            {
                DrawComponent?.RecognizeTextStroke(sk);
                CurrentStrokes.Add(sk);
            }
            else if (PenType == (int)PenStyle.TexturePen)
            {
                // Applies the same tip matrix that PenTypePropertyChangedCallback gives the
                // texture pen's default attributes.
                sk.DrawingAttributes.StylusTipTransform = new Matrix(1, 0.7, 0, 1, 0, 0);
                CurrentStrokes.Add(sk);
            }
            else
            {
                CurrentStrokes.Add(sk);
            }
        }

        /// <summary>
        /// Multiplies the scale, so Zoom(2) from a scale of 1.5 gives 3. The Scale callback then
        /// rescales the pen and eraser.
        /// </summary>
        public void Zoom(double scale)
        {
            Scale *= scale;
        }

        public void ResetScale(double scale)
        {
            Scale = scale;
        }

        /// <summary>
        /// Redo: applies the unit that StrokeManager hands back in forward order, removing its
        /// Removed strokes before adding its Added ones.
        /// </summary>
        public void Do()
        {
            if (StrokeManager.Instance.CurrentPageUint.DoList.Count > 0)
            {
                StrokeUnit strokeUnit = StrokeManager.Instance.Append();
                foreach (var s in strokeUnit.Removed)
                {
                    CurrentStrokes.Remove(s);
                }
                CurrentStrokes.Add(strokeUnit.Added);
            }
        }

        /// <summary>
        /// Undo: reverses the popped unit, taking out the strokes it added and restoring the ones
        /// it removed.
        /// </summary>
        public void Undo()
        {
            if (StrokeManager.Instance.CurrentPageUint.UndoList.Count > 0)
            {
                StrokeUnit strokeUnit = StrokeManager.Instance.Pop();
                foreach (var s in strokeUnit.Added)
                {
                    CurrentStrokes.Remove(s);
                }
                CurrentStrokes.Add(strokeUnit.Removed);
            }
        }

        /// <summary>
        /// A null stroke is ignored. A non-null one is added directly, with no pen-type handling.
        /// </summary>
        public void AddStroke(Stroke s)
        {
            if (s == null)
            {
                return;
            }

            CurrentStrokes.Add(s);
        }

        public void AddInnerStroke(Stroke s)
        {
            if (s == null)
            {
                return;
            }
            CurrentStrokes.Add(s);
        }

        /// <summary>
        /// Appends points to the last stroke in the collection, so at least one stroke must exist;
        /// on an empty collection LINQ's Last throws InvalidOperationException. An empty point set
        /// does nothing.
        /// </summary>
        public void AddInnerPoint(StylusPointCollection spc)
        {
            if (spc.Count > 0)
            {
                CurrentStrokes.Last().StylusPoints.Add(spc);
            }
        }

        public void EndInnerStroke()
        {
        }

        /// <summary>
        /// An empty collection returns early; otherwise strokes are added one at a time, so
        /// StrokesChanged fires once per stroke.
        /// </summary>
        public void AddStrokes(StrokeCollection sc)
        {
            if (sc.Count == 0)
            {
                return;
            }

            foreach (var s in sc)
            {
                CurrentStrokes.Add(s);
            }
        }

        public void RemoveStroke(Stroke s)
        {
        }

        public void Clear()
        {
            if (CurrentStrokes.Count == 0)
            {
                return;
            }

            CurrentStrokes.Clear();
        }
        #endregion

        #region compass
        public void AddStrokeByCompass(Stroke sk)
        {
            CurrentStrokes.Add(sk);
        }
        #endregion

        #region lucency
        /// <summary>
        /// The second argument also transforms each stroke's stylus tip, so scaling the matrix
        /// scales the visible thickness as well.
        /// </summary>
        public void Transform(Matrix matrix)
        {
            CurrentStrokes.Transform(matrix, true);
        }
        #endregion

        #region common
        /// <summary>
        /// 重置绘制相关内容（包括清空笔迹）
        /// </summary>
        public void Reset()
        {
            DrawComponent.Reset();
            inkCanvas.Reset();
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            DrawComponent.Dispose();
            StrokeManager.Dispose();
            inkCanvas.Reset();
        }

        /// <summary>
        /// Stores the current strokes under the old page key, but only when that key is non-empty,
        /// and does this before Reset runs. It then adds the stored strokes of the new page.
        /// </summary>
        public void ChangeBoard(string last, string current)
        {
            if (!string.IsNullOrEmpty(last))
            {
                StrokeManager.Instance.SetPage(last, CurrentStrokes);
            }

            Reset();

            var strokeManager = StrokeManager.Instance.GetPage(current);
            // GetPage returns an object whose CurrentStrokes are copied into this control's own
            // collection; the collection object itself is never replaced.
            CurrentStrokes.Add(strokeManager.CurrentStrokes);
        }

        /// <summary>
        /// 神笔马良返回结果处理
        /// </summary>
        public void OnWisdomPenCallback(int id)
        {
            // Forwards to the DrawComponent, which received stroke ids through
            // RecognizeWisdomStroke.
            DrawComponent?.OnWisdomPenCallback(id);
        }

        /// <summary>
        /// 文字识别返回结果处理
        /// </summary>
        public void OnRecognizeTextPenCallback()
        {
            DrawComponent?.OnRecognizeTextPenCallback();
        }
        #endregion

        #region Properties
        public bool IsTouchesOver
        {
            get { return (bool)GetValue(IsTouchesOverProperty); }
            set { SetValue(IsTouchesOverProperty, value); }
        }

        public Color FillColor
        {
            get { return (Color)GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }

        public double DrawingThickness
        {
            get { return (double)GetValue(DrawingThicknessProperty); }
            set { SetValue(DrawingThicknessProperty, value); }
        }

        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }

        public int TextureType
        {
            get { return (int)GetValue(TextureTypeProperty); }
            set { SetValue(TextureTypeProperty, value); }
        }

        public int SealType
        {
            get { return (int)GetValue(SealTypeProperty); }
            set { SetValue(SealTypeProperty, value); }
        }

        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        public int PenType
        {
            get { return (int)GetValue(PenTypeProperty); }
            set { SetValue(PenTypeProperty, value); }
        }

        public int EraserType
        {
            get { return (int)GetValue(EraserTypeProperty); }
            set { SetValue(EraserTypeProperty, value); }
        }

        public int EditingModeType
        {
            get { return (int)GetValue(EditingModeTypeProperty); }
            set { SetValue(EditingModeTypeProperty, value); }
        }

        public bool IsSupportHandEraser
        {
            get { return (bool)GetValue(IsSupportHandEraserProperty); }
            set { SetValue(IsSupportHandEraserProperty, value); }
        }

        /// <summary>
        /// Setting true hides the cursor. Setting false rebuilds the mode's cursor only if it is
        /// still hidden, so a cursor another callback set in the meantime is kept. Modes other than
        /// Loop, DrawAndErase and Erase leave it hidden.
        /// </summary>
        private static void IsTouchesOverPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MultiInkCanvas mic = d as MultiInkCanvas;
            if ((bool)e.NewValue)
            {
                mic.Cursor = System.Windows.Input.Cursors.None;
            }
            else
            {
                if (mic.Cursor != System.Windows.Input.Cursors.None)
                {
                    return;
                }

                if (mic.EditingModeType == (int)EditingMode.DrawAndErase)
                {
                    mic.Cursor = mic.GetPenCursor(mic.FillColor);
                }
                else if (mic.EditingModeType == (int)EditingMode.Erase)
                {
                    if (mic.EraserType == (int)EraserStyle.SingleEraser)
                    {
                        // VirtualScreen.Width covers all monitors together, so two side-by-side
                        // 1920 screens give 3840 and select the big band.
                        Uri uri = new Uri(mic.SetEraserImageByScreenWidth(SystemInformation.VirtualScreen.Width), UriKind.RelativeOrAbsolute);
                        mic.Cursor = new Cursor(Application.GetResourceStream(uri).Stream);
                    }
                    else if (mic.EraserType == (int)EraserStyle.InstanceEraser)
                    {
                        Uri uri = new Uri(mic.SetInstanceEraserImageByScreenWidth(SystemInformation.VirtualScreen.Width), UriKind.RelativeOrAbsolute);
                        mic.Cursor = new Cursor(Application.GetResourceStream(uri).Stream);
                    }
                    else if (mic.EraserType == (int)EraserStyle.CircleEraser)
                    {
                        Uri uri = new Uri(mic.SetCircleEraserImageByScreenWidth(SystemInformation.VirtualScreen.Width), UriKind.RelativeOrAbsolute);
                        mic.Cursor = new Cursor(Application.GetResourceStream(uri).Stream);
                    }
                }
                else if (mic.EditingModeType == (int)EditingMode.Loop)
                {
                    mic.Cursor = System.Windows.Input.Cursors.Arrow;
                }
            }
        }

        private static void FillColorPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MultiInkCanvas mic = d as MultiInkCanvas;
            Color t = (Color)e.NewValue;
            if (mic.PenType == (int)PenStyle.HighlighterPen)
            {
                // Highlighter ink gets half opacity here, and again in the pen-type callback,
                // which first resets opacity to full.
                t.ScA = Convert.ToSingle(0.5);
            }
            mic.inkCanvas.DefaultDrawingAttributes.Color = t;
            if (mic.EditingModeType == (int)EditingMode.DrawAndErase)
            {
                mic.Cursor = mic.GetPenCursor(t);
            }
        }

        private static void DrawingThicknessPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MultiInkCanvas mic = d as MultiInkCanvas;
            double t = (double)e.NewValue;
            // The caption pen gets half the thickness as width here, while the pen-type callback
            // gives it a third; whichever of the two ran last decides the width.
            if (mic.PenType == (int)PenStyle.CaptionPen)
            {
                mic.inkCanvas.DefaultDrawingAttributes.Width = t / 2;
            }
            else
            {
                mic.inkCanvas.DefaultDrawingAttributes.Width = t;
            }
            mic.inkCanvas.DefaultDrawingAttributes.Height = t;
        }

        private static void AnglePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MultiInkCanvas mic = d as MultiInkCanvas;
            double t = -(double)e.NewValue;
            mic.DrawComponent.SetEAngle(t);
        }

        private static void TextureTypePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MultiInkCanvas mic = d as MultiInkCanvas;
            int t = (int)e.NewValue;
            mic.inkCanvas.DefaultDrawingAttributes.TextureType = t;
        }

        private static void SealTypePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MultiInkCanvas mic = d as MultiInkCanvas;
            int t = (int)e.NewValue;
            mic.inkCanvas.DefaultDrawingAttributes.SealType = t;
        }

        /// <summary>
        /// Maps the mode to the DrawComponent editing code: -1 for Loop, 0 for drawing, and 1, 2 or
        /// 3 for the single, instance and circle erasers. The ink control is visible only while
        /// drawing, so the Loop and erase modes do not collect strokes.
        /// </summary>
        private static void EditingModeTypePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MultiInkCanvas mic = d as MultiInkCanvas;
            int t = (int)e.NewValue;
            switch (t)
            {
                case (int)EditingMode.Loop:
                    mic.Cursor = System.Windows.Input.Cursors.Arrow;
                    mic.DrawComponent?.SetEditingMode(-1);
                    mic.inkCanvas.Visibility = Visibility.Collapsed;
                    break;
                case (int)EditingMode.DrawAndErase:
                    mic.DrawComponent?.SetEditingMode(0);
                    mic.Cursor = mic.GetPenCursor(mic.FillColor);
                    mic.inkCanvas.Visibility = Visibility.Visible;
                    GC.Collect();
                    break;
                case (int)EditingMode.Erase:
                    // The eraser type picks both the editing code and the cursor. An EraserType
                    // outside the three known values changes neither, but the ink control is still
                    // collapsed.
                    if (mic.EraserType == (int)EraserStyle.SingleEraser)
                    {
                        mic.DrawComponent?.SetEditingMode(1);
                        Uri uri = new Uri(mic.SetEraserImageByScreenWidth(SystemInformation.VirtualScreen.Width), UriKind.RelativeOrAbsolute);
                        mic.Cursor = new Cursor(Application.GetResourceStream(uri).Stream);
                    }
                    else if (mic.EraserType == (int)EraserStyle.InstanceEraser)
                    {
                        mic.DrawComponent?.SetEditingMode(2);
                        Uri uri = new Uri(mic.SetInstanceEraserImageByScreenWidth(SystemInformation.VirtualScreen.Width), UriKind.RelativeOrAbsolute);
                        mic.Cursor = new Cursor(Application.GetResourceStream(uri).Stream);
                    }
                    else if (mic.EraserType == (int)EraserStyle.CircleEraser)
                    {
                        mic.DrawComponent?.SetEditingMode(3);
                        Uri uri = new Uri(mic.SetCircleEraserImageByScreenWidth(SystemInformation.VirtualScreen.Width), UriKind.RelativeOrAbsolute);
                        mic.Cursor = new Cursor(Application.GetResourceStream(uri).Stream);
                    }
                    mic.inkCanvas.Visibility = Visibility.Collapsed;
                    GC.Collect();
                    break;
                // DrawingEraser, ObjectEraser and CircleEraser as editing modes end up here and
                // only hide the ink control.
                default:
                    mic.inkCanvas.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// 调整Scale值时，相应调整画笔、橡皮大小
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void ScalePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Rescales the pen by the old-to-new ratio: thickness 4 going from scale 1 to scale 2
            // becomes 4 × 1 / 2 = 2. Setting DrawingThickness runs its own callback, which updates
            // the default drawing attributes.
            if (e.NewValue != e.OldValue)
            {
                (d as MultiInkCanvas).DrawingThickness = (d as MultiInkCanvas).DrawingThickness * (double)e.OldValue / (double)e.NewValue;
                MultiInkCanvas mic = d as MultiInkCanvas;
                (d as MultiInkCanvas).DrawComponent?.SetEScale((double)e.NewValue);

                double f = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / System.Windows.SystemParameters.PrimaryScreenWidth;
                // Uses the base eraser size stored by the last eraser-image call, divided by the
                // new scale and the display factor, the same formula the eraser-image methods use.
                double eraserWidth = mic.EraserWidth / ((double)e.NewValue * f);
                double eraserHeight = mic.EraserHeight / ((double)e.NewValue * f);
                mic.DrawComponent?.SetEraserSize(eraserWidth, eraserHeight);
                mic.InvalidateArrange();
            }
        }

        /// <summary>
        /// Resets opacity to full and width and height to DrawingThickness, then lets each pen
        /// style adjust the attributes. The order matters: the highlighter and caption cases
        /// overwrite the color and width that were just reset.
        /// </summary>
        private static void PenTypePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MultiInkCanvas mic = d as MultiInkCanvas;
            Color t = mic.FillColor;
            t.ScA = Convert.ToSingle(1);
            mic.inkCanvas.DefaultDrawingAttributes.Color = t;
            mic.inkCanvas.DefaultDrawingAttributes.Width = mic.DrawingThickness;
            mic.inkCanvas.DefaultDrawingAttributes.Height = mic.DrawingThickness;

            mic.DrawComponent?.SetPenType((int)e.NewValue);
            // Any pen change switches DrawComponent back to drawing, code 0, without changing
            // EditingModeType.
            mic.DrawComponent?.SetEditingMode(0);

            // Only the texture pen gets the sheared tip matrix; every other pen returns to the
            // identity matrix, so no shear carries over from an earlier pen.
            mic.inkCanvas.DefaultDrawingAttributes.StylusTipTransform = (int)e.NewValue == (int)PenStyle.TexturePen ? new Matrix(1, 0.7, 0, 1, 0, 0) : Matrix.Identity;

            switch ((int)e.NewValue)
            {
                case (int)PenStyle.NormalPen:
                    mic.inkCanvas.DefaultDrawingAttributes.PenType = (int)PenStyle.NormalPen;
                    mic.inkCanvas.DefaultDrawingAttributes.PenCount = 10;
                    break;
                case (int)PenStyle.HighlighterPen:
                    Color tt = mic.FillColor;
                    tt.ScA = Convert.ToSingle(0.5);
                    mic.inkCanvas.DefaultDrawingAttributes.Color = tt;
                    mic.inkCanvas.DefaultDrawingAttributes.PenType = (int)PenStyle.HighlighterPen;
                    mic.inkCanvas.DefaultDrawingAttributes.PenCount = 10;
                    break;
                case (int)PenStyle.CaptionPen:
                    mic.inkCanvas.DefaultDrawingAttributes.Width = mic.DrawingThickness / 3;
                    mic.inkCanvas.DefaultDrawingAttributes.Height = mic.DrawingThickness;
                    mic.inkCanvas.DefaultDrawingAttributes.PenType = (int)PenStyle.CaptionPen;
                    mic.inkCanvas.DefaultDrawingAttributes.PenCount = 10;
                    break;
                case (int)PenStyle.CompassPen:
                    mic.inkCanvas.DefaultDrawingAttributes.PenType = (int)PenStyle.CompassPen;
                    mic.inkCanvas.DefaultDrawingAttributes.PenCount = 1;
                    break;
                case (int)PenStyle.LaserPen:
                    mic.inkCanvas.DefaultDrawingAttributes.PenType = (int)PenStyle.LaserPen;
                    mic.inkCanvas.DefaultDrawingAttributes.PenCount = 1;
                    break;
                case (int)PenStyle.ShadowPen:
                    mic.inkCanvas.DefaultDrawingAttributes.PenType = (int)PenStyle.ShadowPen;
                    mic.inkCanvas.DefaultDrawingAttributes.PenCount = 1;
                    break;
                case (int)PenStyle.WisdomPen:
                    mic.inkCanvas.DefaultDrawingAttributes.PenType = (int)PenStyle.WisdomPen;
                    mic.inkCanvas.DefaultDrawingAttributes.PenCount = 10;
                    break;
                case (int)PenStyle.WritingPen:
                    mic.inkCanvas.DefaultDrawingAttributes.PenType = (int)PenStyle.WritingPen;
                    mic.inkCanvas.DefaultDrawingAttributes.PenCount = 1;
                    break;
                case (int)PenStyle.HwPen:
                    mic.inkCanvas.DefaultDrawingAttributes.PenType = (int)PenStyle.HwPen;
                    mic.inkCanvas.DefaultDrawingAttributes.PenCount = 1;
                    break;
                case (int)PenStyle.TexturePen:
                    mic.inkCanvas.DefaultDrawingAttributes.PenType = (int)PenStyle.TexturePen;
                    mic.inkCanvas.DefaultDrawingAttributes.PenCount = 10;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Acts whatever EditingModeType is: it sets the DrawComponent eraser code and cursor at
        /// once. The touch-eraser image changes only for the single and instance types, so the
        /// circle type keeps the previous image.
        /// </summary>
        private static void EraserTypePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MultiInkCanvas mic = d as MultiInkCanvas;
            int t = (int)e.NewValue;
            switch (t)
            {
                case (int)EraserStyle.SingleEraser:
                    mic.DrawComponent.SetEditingMode(1);
                    Uri singleEraserCursorUri = new Uri(mic.SetEraserImageByScreenWidth(SystemInformation.VirtualScreen.Width), UriKind.RelativeOrAbsolute);
                    mic.Cursor = new Cursor(Application.GetResourceStream(singleEraserCursorUri).Stream);
                    mic.touchEraser.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/MireRa.Ink;component/Images/Eraser/手背擦.png", UriKind.RelativeOrAbsolute));
                    break;
                case (int)EraserStyle.InstanceEraser:
                    mic.DrawComponent.SetEditingMode(2);
                    Uri instanceEraserCursorUri = new Uri(mic.SetInstanceEraserImageByScreenWidth(SystemInformation.VirtualScreen.Width), UriKind.RelativeOrAbsolute);
                    mic.Cursor = new Cursor(Application.GetResourceStream(instanceEraserCursorUri).Stream);
                    mic.touchEraser.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/MireRa.Ink;component/Images/Eraser/手背擦2.png", UriKind.RelativeOrAbsolute));
                    break;
                case (int)EraserStyle.CircleEraser:
                    mic.DrawComponent.SetEditingMode(3);
                    Uri circleEraserCursorUri = new Uri(mic.SetCircleEraserImageByScreenWidth(SystemInformation.VirtualScreen.Width), UriKind.RelativeOrAbsolute);
                    mic.Cursor = new Cursor(Application.GetResourceStream(circleEraserCursorUri).Stream);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Manipulation on layoutGrid is switched together with the DrawComponent flag, so those
        /// manipulation events fire only while hand erasing is enabled.
        /// </summary>
        private static void IsSupportHandEraserPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MultiInkCanvas mic = d as MultiInkCanvas;
            if((bool)e.NewValue)
            {
                mic.DrawComponent.IsSupportHandEraser = true;
                mic.layoutGrid.IsManipulationEnabled = true;
            }
            else
            {
                mic.DrawComponent.IsSupportHandEraser = false;
                mic.layoutGrid.IsManipulationEnabled = false;
            }
        }
        #endregion
        /// <summary> 
        /// 显示笔迹可否超出画布
        /// </summary> 
        /// <param name="clipToBounds"></param>
        public void SetClipToBounds(bool clipToBounds)
        {
            this.ip.ClipToBounds = clipToBounds;
        }
    }

    /// <summary>
    /// Only Loop, DrawAndErase and Erase are handled separately by MultiInkCanvas; the other three
    /// members fall to its default branch.
    /// </summary>
    public enum EditingMode
    {
        /// <summary>
        /// 操作笔迹选择框
        /// </summary>
        Loop,

        /// <summary>
        /// 绘制和橡皮笔迹模式
        /// </summary>
        DrawAndErase,

        /// <summary>
        /// 实时擦除模式
        /// </summary>
        Erase,

        /// <summary>
        /// 绘制橡皮笔迹模式
        /// </summary>
        DrawingEraser,

        /// <summary>
        /// 擦除对象模式
        /// </summary>
        ObjectEraser,

        /// <summary>
        /// 圈选擦除模式
        /// </summary>
        CircleEraser
    }

    /// <summary>
    /// In the editing-mode and eraser-type callbacks these map to DrawComponent editing codes 1, 2
    /// and 3, in declaration order.
    /// </summary>
    public enum EraserStyle
    {
        /// <summary>
        /// 单笔擦除
        /// </summary>
        SingleEraser,

        /// <summary>
        /// 对象擦除
        /// </summary>
        InstanceEraser,

        /// <summary>
        /// 圈选擦除
        /// </summary>
        CircleEraser
    }
}
