/*
 * Hosts an ink surface whose pen, color, thickness, eraser and mode dependency properties are
 * pushed into the InkCanvas default drawing attributes, into the cursor and into a DrawComponent
 * helper. The live strokes are one StrokeCollection, taken from ip at construction and shared with
 * DrawComponent, so every edit changes that object's contents in place rather than replacing it.
 * Undo and redo keep whole-collection snapshots: each change first pushes a clone of the current
 * strokes onto UndoList, and undoing or redoing swaps the live contents with the newest snapshot
 * of the other list. Pen strokes arrive through the stroke-collected handler. Erasing is driven by
 * the control's own mouse and touch handlers, which bracket each gesture with start, move and end
 * calls on DrawComponent. ChangeBoard moves these snapshot lists in and out, so one control can
 * serve several boards in turn.
 */
using System;
using System.Windows.Input;
using System.Collections.Generic;
using System.IO.Packaging;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Linq;
using System.Windows.Threading;

namespace MireRa.Ink
{
    /// <summary>
    /// MultiInkCanvas.xaml 的交互逻辑
    /// </summary>
    public partial class MultiInkCanvas : UserControl
    {
        /// <summary>
        /// Init must run first because it loads the markup that creates InkCanvas, ip, layoutGrid
        /// and touchEraser, all of which the rest of the constructor touches. Setting FillColor to
        /// Black, its registered default, leaves the value unchanged, so its property-changed
        /// callback does not fire; that is why the cursor and the default drawing attributes are
        /// assigned explicitly here instead of being left to the callbacks.
        /// </summary>
        public MultiInkCanvas()
        {
            this.Init();
            this.MouseDown += MultiInkCanvas_MouseDown;
            this.MouseMove += MultiInkCanvas_MouseMove;
            this.MouseUp += MultiInkCanvas_MouseUp;

            this.TouchDown += MultiInkCanvas_TouchDown;
            this.TouchMove += MultiInkCanvas_TouchMove;
            this.TouchUp += MultiInkCanvas_TouchUp;
            this.ForceCursor = true;
            this.FillColor = Colors.Black;
            this.Cursor = this.GetPenCursor(this.FillColor);

            this.InkCanvas.DefaultDrawingAttributes.Color = Colors.Black;
            this.InkCanvas.DefaultDrawingAttributes.Width = 4.0;
            this.InkCanvas.DefaultDrawingAttributes.Height = 4.0;
            this.InkCanvas.DefaultDrawingAttributes.PenCount = 10;

            // CurrentStrokes becomes the very collection ip holds, and the same reference goes to
            // DrawComponent, so undo, redo and clearing all edit this object in place and both
            // stay in step. EraserWidth and EraserHeight still hold their field defaults of 58 and
            // 78 here, because no eraser cursor has been chosen yet.
            CurrentStrokes = this.ip.Strokes;
            DrawComponent = new DrawComponent(this.layoutGrid, this.InkCanvas, CurrentStrokes, this.touchEraser, EraserWidth, EraserHeight);
        }

        #region DependencyProperty
        /// <summary>
        /// 是否遮挡墨迹 默认为true会影响到手指触摸兼容
        /// </summary>

        public static readonly DependencyProperty IsTouchesOverProperty =
            DependencyProperty.Register("IsTouchesOver"
            , typeof(bool)
            , typeof(MultiInkCanvas)
            , new PropertyMetadata(false, new PropertyChangedCallback(IsTouchesOverPropertyChangedCallback)));

        /// <summary>
        /// When true, the mouse handlers return at once and the callback clears the cursor, while
        /// the touch handlers do not check this flag and keep erasing.
        /// </summary>
        public bool IsTouchesOver
        {
            get { return (bool)GetValue(IsTouchesOverProperty); }
            set { SetValue(IsTouchesOverProperty, value); }
        }


        /// <summary>
        /// 颜色
        /// </summary>

        public static readonly DependencyProperty FillColorProperty =
            DependencyProperty.Register("FillColor"
            , typeof(Color)
            , typeof(MultiInkCanvas)
            , new PropertyMetadata(Colors.Black, new PropertyChangedCallback(FillColorPropertyChangedCallback)));

        /// <summary>
        /// The attribute color can differ from this value: with PenType 1 the callbacks store it at
        /// half alpha.
        /// </summary>
        public Color FillColor
        {
            get { return (Color)GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }

        /// <summary>
        /// 笔粗
        /// </summary>

        public static readonly DependencyProperty DrawingThicknessProperty =
            DependencyProperty.Register("DrawingThickness"
            , typeof(double)
            , typeof(MultiInkCanvas)
            , new PropertyMetadata(4.0, new PropertyChangedCallback(DrawingThicknessPropertyChangedCallback)));

        public double DrawingThickness
        {
            get { return (double)GetValue(DrawingThicknessProperty); }
            set { SetValue(DrawingThicknessProperty, value); }
        }

        /// <summary>
        /// 纸张类型
        /// </summary>
        public static readonly DependencyProperty TextureTypeProperty =
            DependencyProperty.Register("TextureType"
            , typeof(int)
            , typeof(MultiInkCanvas)
            , new PropertyMetadata(1, new PropertyChangedCallback(TextureTypePropertyChangedCallback)));

        /// <summary>
        /// Copied as is into InkCanvas.DefaultDrawingAttributes by its callback, with no range
        /// check.
        /// </summary>
        public int TextureType
        {
            get { return (int)GetValue(TextureTypeProperty); }
            set { SetValue(TextureTypeProperty, value); }
        }

        /// <summary>
        /// 印章类型
        /// </summary>

        public static readonly DependencyProperty SealTypeProperty =
            DependencyProperty.Register("SealType"
            , typeof(int)
            , typeof(MultiInkCanvas)
            , new PropertyMetadata(1, new PropertyChangedCallback(SealTypePropertyChangedCallback)));

        public int SealType
        {
            get { return (int)GetValue(SealTypeProperty); }
            set { SetValue(SealTypeProperty, value); }
        }

        /// <summary>
        /// 缩放比例
        /// </summary>

        public static readonly DependencyProperty ScaleProperty =
            DependencyProperty.Register("Scale"
            , typeof(double)
            , typeof(MultiInkCanvas)
            , new PropertyMetadata(1.0, new PropertyChangedCallback(ScalePropertyChangedCallback)));

        /// <summary>
        /// Read as a divisor by the two eraser-size helpers, so a new value is felt the next time
        /// an eraser cursor is chosen; Zoom multiplies it.
        /// </summary>
        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }
        /// <summary>
        /// The constructor's PenCount of 10 matches what the type-0 branch of the callback would
        /// set for this default.
        /// </summary>
        public static readonly DependencyProperty PenTypeProperty =
            DependencyProperty.Register("PenType"
            , typeof(int)
            , typeof(MultiInkCanvas)
            , new PropertyMetadata(0, new PropertyChangedCallback(PenTypePropertyChangedCallback)));

        public int PenType
        {
            get { return (int)GetValue(PenTypeProperty); }
            set { SetValue(PenTypeProperty, value); }
        }

        /// <summary>
        /// 橡皮类型
        /// </summary>
        public static readonly DependencyProperty EraserTypeProperty =
            DependencyProperty.Register("EraserType"
            , typeof(int)
            , typeof(MultiInkCanvas)
            , new PropertyMetadata(0, new PropertyChangedCallback(EraserTypePropertyChangedCallback)));

        /// <summary>
        /// Values 0, 1 and 2 select DrawComponent editing modes 1, 2 and 3; any other value is
        /// ignored by the callback.
        /// </summary>
        public int EraserType
        {
            get { return (int)GetValue(EraserTypeProperty); }
            set { SetValue(EraserTypeProperty, value); }
        }

        /// <summary>
        /// 编辑模式设置
        /// </summary>

        public static readonly DependencyProperty EditingModeTypeProperty =
            DependencyProperty.Register("EditingModeType"
            , typeof(int)
            , typeof(MultiInkCanvas)
            , new PropertyMetadata(1, new PropertyChangedCallback(EditingModeTypePropertyChangedCallback)));

        /// <summary>
        /// The default of 1 does not run the callback at construction, so InkCanvas keeps the
        /// visibility its markup gives it until the value first changes.
        /// </summary>
        public int EditingModeType
        {
            get { return (int)GetValue(EditingModeTypeProperty); }
            set { SetValue(EditingModeTypeProperty, value); }
        }

        /// <summary>
        /// 手擦功能
        /// </summary>

        public static readonly DependencyProperty IsSupportHandEraserProperty =
            DependencyProperty.Register("IsSupportHandEraser"
            , typeof(bool)
            , typeof(MultiInkCanvas)
            , new PropertyMetadata(false, new PropertyChangedCallback(IsSupportHandEraserPropertyChangedCallback)));

        /// <summary>
        /// Mirrored into DrawComponent and into layoutGrid's manipulation flag by its callback.
        /// </summary>
        public bool IsSupportHandEraser
        {
            get { return (bool)GetValue(IsSupportHandEraserProperty); }
            set { SetValue(IsSupportHandEraserProperty, value); }
        }
        #endregion
        #region DependencyPropertyCallBack

        /// <summary>
        /// 是否遮挡墨迹 默认为true会影响到手指触摸兼容
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void IsTouchesOverPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Turning the flag on clears the cursor. Turning it off restores a cursor only if the
            // cursor is still null, so a cursor set meanwhile by another callback is kept. The
            // restored cursor follows EditingModeType: the pen cursor for 1, Arrow for 0, and the
            // current EraserType's cursor for 2.
            var element = d as MultiInkCanvas;
            if ((bool)e.NewValue)
            {
                element.Cursor = null;
            }
            else
            {
                if (element.Cursor != null)
                    return;
                if (element.EditingModeType == 1)
                    element.Cursor = element.GetPenCursor(element.FillColor);
                else if (element.EditingModeType == 2)
                {
                    // Each eraser type gets its .cur path from its own helper, which is given the
                    // width of the whole virtual desktop. The first two helpers also recompute
                    // EraserWidth and EraserHeight and push them to DrawComponent.
                    if (element.EraserType == 0)
                    {
                        System.Uri resourceLocater = new System.Uri(element.SetEraserImageByScreenWidth(System.Windows.Forms.SystemInformation.VirtualScreen.Width), System.UriKind.RelativeOrAbsolute);
                        System.Windows.Resources.StreamResourceInfo streamInfo = Application.GetResourceStream(resourceLocater);
                        element.Cursor = new Cursor(streamInfo.Stream);
                    }
                    else if (element.EraserType == 1)
                    {
                        System.Uri resourceLocater2 = new System.Uri(element.SetInstanceEraserImageByScreenWidth(System.Windows.Forms.SystemInformation.VirtualScreen.Width), System.UriKind.RelativeOrAbsolute);
                        System.Windows.Resources.StreamResourceInfo streamInfo2 = Application.GetResourceStream(resourceLocater2);
                        element.Cursor = new Cursor(streamInfo2.Stream);
                    }
                    else if (element.EraserType == 2)
                    {
                        System.Uri resourceLocater3 = new System.Uri(element.SetCircleEraserImageByScreenWidth(System.Windows.Forms.SystemInformation.VirtualScreen.Width), System.UriKind.RelativeOrAbsolute);
                        element.Cursor = new Cursor(Application.GetResourceStream(resourceLocater3).Stream);
                    }
                }
                else if (element.EditingModeType == 0)
                    element.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        /// <summary>
        /// 颜色
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void FillColorPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as MultiInkCanvas;

            // Color is a struct, so lowering alpha on newColor leaves the FillColor property
            // itself untouched.
            var newColor = (Color)e.NewValue;

            if (element.PenType == 1)//荧光笔
            {
                // ScA is the alpha channel as a 0 to 1 float; a highlighter keeps its hue at half
                // opacity.
                newColor.ScA = Convert.ToSingle(0.5);
            }

            element.InkCanvas.DefaultDrawingAttributes.Color = newColor;

            // The cursor is swapped only in pen mode, so an eraser or pointer cursor is not
            // replaced by a pen.
            if (element.EditingModeType == 1)
                element.Cursor = element.GetPenCursor(newColor);
        }

        /// <summary>
        /// 笔粗
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void DrawingThicknessPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as MultiInkCanvas;
            // For pen type 2 the tip is half as wide as it is tall: a thickness of 8 gives Width 4
            // and Height 8. Every other type gets a square 8 by 8 tip.
            if (element.PenType == 2)//书法笔
            {
                element.InkCanvas.DefaultDrawingAttributes.Width = (double)e.NewValue / 2.0f;
            }
            else
            {
                element.InkCanvas.DefaultDrawingAttributes.Width = (double)e.NewValue;
            }

            element.InkCanvas.DefaultDrawingAttributes.Height = (double)e.NewValue;
        }

        /// <summary>
        /// 个性化纸张
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void TextureTypePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as MultiInkCanvas;
            element.InkCanvas.DefaultDrawingAttributes.TextureType = (int)e.NewValue;
        }

        /// <summary>
        /// 印章
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void SealTypePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as MultiInkCanvas;
            element.InkCanvas.DefaultDrawingAttributes.SealType = (int)e.NewValue;
        }

        /// <summary>
        /// 功能区设置  0默认   1书写   2橡皮擦
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void EditingModeTypePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Maps the public mode onto DrawComponent's editing mode: 0 gives -1, 1 gives 0, and 2
            // gives 1, which EraserType may then refine.
            var element = d as MultiInkCanvas;

            switch ((int)e.NewValue)
            {
                case 0:
                    element.Cursor = System.Windows.Input.Cursors.Arrow;
                    element.DrawComponent?.SetEditingMode(-1);
                    // A collapsed InkCanvas takes no input, so no strokes are collected in pointer
                    // mode.
                    element.InkCanvas.Visibility = Visibility.Collapsed;
                    break;
                case 1:
                    element.DrawComponent?.SetEditingMode(0);
                    element.Cursor = element.GetPenCursor(element.FillColor);
                    element.InkCanvas.Visibility = Visibility.Visible;
                    System.GC.Collect();
                    break;
                case 2:
                    element.DrawComponent?.SetEditingMode(1);
                    // The standard eraser cursor is set first, which also sizes the eraser in
                    // DrawComponent. For EraserType 1 or 2 the eraser-type callback then runs
                    // again, with old and new both equal to the current type, and overrides the
                    // mode and cursor just chosen. Example: with EraserType 2 the result is
                    // editing mode 3 and the circle cursor, while the eraser size stays the one
                    // SetEraserImageByScreenWidth computed.
                    System.Uri resourceLocater = new System.Uri(element.SetEraserImageByScreenWidth(System.Windows.Forms.SystemInformation.VirtualScreen.Width), System.UriKind.RelativeOrAbsolute);
                    System.Windows.Resources.StreamResourceInfo streamInfo = Application.GetResourceStream(resourceLocater);
                    element.Cursor = new Cursor(streamInfo.Stream);
                    if (element.DrawComponent != null && (element.EraserType == 1 || element.EraserType == 2))
                        EraserTypePropertyChangedCallback(element, new DependencyPropertyChangedEventArgs(EraserTypeProperty, element.EraserType, element.EraserType));
                    // With InkCanvas collapsed, erasing runs only through this control's mouse and
                    // touch handlers.
                    element.InkCanvas.Visibility = Visibility.Collapsed;
                    System.GC.Collect();
                    break;
                default:
                    // Unknown modes only hide InkCanvas; the cursor and DrawComponent's mode stay
                    // as they were.
                    element.InkCanvas.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// 缩放比例
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void ScalePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        /// <summary>
        /// 笔的类型
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void PenTypePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Every pen-type change first restores a neutral state: FillColor at full opacity and
            // a square tip of DrawingThickness. It then tells DrawComponent the new type and puts
            // it into editing mode 0, even when EditingModeType is 0 or 2. The switch below then
            // overrides these values per type.
            var element = d as MultiInkCanvas;

            Color c = element.FillColor;
            c.ScA = Convert.ToSingle(1);
            element.InkCanvas.DefaultDrawingAttributes.Color = c;
            element.InkCanvas.DefaultDrawingAttributes.Width = element.DrawingThickness;

            element.InkCanvas.DefaultDrawingAttributes.Height = element.DrawingThickness;

            element.DrawComponent?.SetPenType((int)e.NewValue);

            element.DrawComponent?.SetEditingMode(0);

            // PenCount is 10 for types 0, 1, 2 and 6 and 1 for types 3, 4, 5, 7 and 8. Values
            // outside 0 to 8 keep the neutral color and size and leave PenType and PenCount
            // unchanged.
            switch ((int)e.NewValue)
            {
                case 0:
                    element.InkCanvas.DefaultDrawingAttributes.PenType = 0;
                    element.InkCanvas.DefaultDrawingAttributes.PenCount = 10;
                    break;
                case 1:
                    // An opaque FillColor keeps its RGB and gets ScA 0.5, the same halving
                    // FillColorPropertyChangedCallback applies.
                    Color temp = element.FillColor;
                    temp.ScA = Convert.ToSingle(0.5);

                    element.InkCanvas.DefaultDrawingAttributes.Color = temp;
                    element.InkCanvas.DefaultDrawingAttributes.PenType = 1;
                    element.InkCanvas.DefaultDrawingAttributes.PenCount = 10;
                    break;
                case 2:
                    // Type 2 draws with a narrow tip: a thickness of 9 gives Width 3 and Height 9.
                    element.InkCanvas.DefaultDrawingAttributes.Width = element.DrawingThickness / 3.0;
                    element.InkCanvas.DefaultDrawingAttributes.Height = element.DrawingThickness;
                    element.InkCanvas.DefaultDrawingAttributes.PenType = 2;
                    element.InkCanvas.DefaultDrawingAttributes.PenCount = 10;
                    break;
                case 3:
                    element.InkCanvas.DefaultDrawingAttributes.PenType = 3;
                    element.InkCanvas.DefaultDrawingAttributes.PenCount = 1;
                    break;
                case 4:
                    element.InkCanvas.DefaultDrawingAttributes.PenType = 4;
                    element.InkCanvas.DefaultDrawingAttributes.PenCount = 1;
                    break;
                case 5:
                    element.InkCanvas.DefaultDrawingAttributes.PenType = 5;
                    element.InkCanvas.DefaultDrawingAttributes.PenCount = 1;
                    break;
                case 6:
                    element.InkCanvas.DefaultDrawingAttributes.PenType = 6;
                    element.InkCanvas.DefaultDrawingAttributes.PenCount = 10;
                    break;
                case 7:
                    element.InkCanvas.DefaultDrawingAttributes.PenType = 7;
                    element.InkCanvas.DefaultDrawingAttributes.PenCount = 1;
                    break;
                case 8:
                    element.InkCanvas.DefaultDrawingAttributes.PenType = 8;
                    element.InkCanvas.DefaultDrawingAttributes.PenCount = 1;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 橡皮的类型
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void EraserTypePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Each case sets DrawComponent's mode (1, 2 or 3) and loads the matching cursor. Types
            // 0 and 1 also set the image shown under a touch eraser; type 2 leaves touchEraser's
            // image as it was. The mode changes even when EditingModeType is not 2. DrawComponent
            // is dereferenced directly, so it must already exist.
            var element = d as MultiInkCanvas;

            switch ((int)e.NewValue)
            {
                case 0:
                    element.DrawComponent.SetEditingMode(1);
                    System.Uri resourceLocater = new System.Uri(element.SetEraserImageByScreenWidth(System.Windows.Forms.SystemInformation.VirtualScreen.Width), System.UriKind.RelativeOrAbsolute);
                    System.Windows.Resources.StreamResourceInfo streamInfo = Application.GetResourceStream(resourceLocater);
                    element.Cursor = new Cursor(streamInfo.Stream);
                    element.touchEraser.Source = new BitmapImage(new Uri("pack://application:,,,/MireRa.Ink;component/Images/Eraser/手背擦.png", UriKind.RelativeOrAbsolute));
                    break;
                case 1:
                    {
                        element.DrawComponent.SetEditingMode(2);
                        System.Uri resourceLocater2 = new System.Uri(element.SetInstanceEraserImageByScreenWidth(System.Windows.Forms.SystemInformation.VirtualScreen.Width), System.UriKind.RelativeOrAbsolute);
                        System.Windows.Resources.StreamResourceInfo streamInfo2 = Application.GetResourceStream(resourceLocater2);
                        element.Cursor = new Cursor(streamInfo2.Stream);
                        element.touchEraser.Source = new BitmapImage(new Uri("pack://application:,,,/MireRa.Ink;component/Images/Eraser/手背擦2.png", UriKind.RelativeOrAbsolute));
                        break;
                    }
                case 2:
                    {
                        element.DrawComponent.SetEditingMode(3);
                        System.Uri resourceLocater2 = new System.Uri(element.SetCircleEraserImageByScreenWidth(System.Windows.Forms.SystemInformation.VirtualScreen.Width), System.UriKind.RelativeOrAbsolute);
                        System.Windows.Resources.StreamResourceInfo streamInfo2 = Application.GetResourceStream(resourceLocater2);
                        element.Cursor = new Cursor(streamInfo2.Stream);
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// 手擦功能
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void IsSupportHandEraserPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // WPF raises manipulation events for an element only while IsManipulationEnabled is
            // true, so the grid's manipulation input follows this flag together with
            // DrawComponent.
            var element = d as MultiInkCanvas;

            if (((bool)e.NewValue) == false)
            {
                element.DrawComponent.IsSupportHandEraser = false;
                element.layoutGrid.IsManipulationEnabled = false;
            }
            else
            {
                element.DrawComponent.IsSupportHandEraser = true;
                element.layoutGrid.IsManipulationEnabled = true;
            }


        }

        #endregion
        #region 事件

        /// <summary>
        /// Assigned only in the constructor, from ip.Strokes. Undo, redo and board changes copy
        /// snapshots into and out of this same object.
        /// </summary>
        public StrokeCollection CurrentStrokes { get; private set; }

        /// <summary>
        /// Receives the shared strokes, layoutGrid, InkCanvas and touchEraser at construction, and
        /// gets the start, move and end calls of every erase gesture.
        /// </summary>
        public DrawComponent DrawComponent { get; private set; }

        public InkControl InkCanvas => this.inkCanvas;

        /// <summary>
        /// 橡皮宽度
        /// </summary>
        private int EraserWidth = 58;

        /// <summary>
        /// 橡皮高度
        /// </summary>
        private int EraserHeight = 78;

        /// <summary>
        /// 当前擦除的触摸设备
        /// </summary>
        private int deviceid = -1;

        /// <summary>
        /// 按下的触摸设备
        /// </summary>
        private Dictionary<int, TouchDevice> TouchDevices = new Dictionary<int, TouchDevice>();

        /// <summary>
        /// 墨迹写入完成事件
        /// </summary>
        private void InkCanvas_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            // The snapshot is pushed before this handler adds the stroke to CurrentStrokes, and a
            // new stroke empties the redo list. The cloned stroke's static type is CustomStroke,
            // so the call binds to the private AddStroke(CustomStroke), which keeps no history of
            // its own, and not to the public AddStroke(Stroke).
            UndoList.Add(CurrentStrokes.Clone());
            DoList.Clear();
            var stroke = e.Stroke.Clone() as CustomStroke;
            AddStroke(stroke);
            this.DrawComponent?.AddStrokeEvent(stroke);
        }

        private void OnUpdateStroke()
        {
            // Attached to each laser stroke's OnUpdateEvent in AddStroke; invalidating ip's
            // measure schedules a new layout pass for it.
            this.ip.InvalidateMeasure();
        }

        private void MultiInkCanvas_TouchDown(object sender, TouchEventArgs e)
        {
            // Touch erasing runs in eraser mode, or whenever DrawComponent reports IsErasing.
            // Every finger is recorded and captured so its TouchUp reaches this control, but only
            // the first finger of a gesture (deviceid -1) takes the undo snapshot and starts the
            // erase. Example: fingers 5 then 7 land; deviceid becomes 5 and TouchDevices holds 5
            // and 7.
            if (EditingModeType == 2 || this.DrawComponent.IsErasing)
            {
                if (!TouchDevices.ContainsKey(e.TouchDevice.Id))
                {
                    TouchDevices.Add(e.TouchDevice.Id, e.TouchDevice);
                }

                this.CaptureTouch(e.TouchDevice);

                if (deviceid == -1)
                {
                    UndoList.Add(CurrentStrokes.Clone());
                    deviceid = e.TouchDevice.Id;
                    var point = e.GetTouchPoint(this).Position;
                    this.DrawComponent?.StartTouchErase(point);
                }
            }
        }

        private void MultiInkCanvas_TouchMove(object sender, TouchEventArgs e)
        {
            // In eraser mode only the driving finger moves the eraser, so a second finger does not
            // drag it; while IsErasing is true, every touch's moves are forwarded.
            if ((EditingModeType == 2 && deviceid == e.TouchDevice.Id) || this.DrawComponent.IsErasing)
            {
                var point = e.GetTouchPoint(this).Position;
                this.DrawComponent?.MoveTouchErase(point);
            }
        }

        private void MultiInkCanvas_TouchUp(object sender, TouchEventArgs e)
        {
            // If the driving finger lifts while others remain, whichever entry FirstOrDefault
            // returns takes over and is recaptured, so the gesture goes on without a new snapshot.
            // Continuing the example: when 5 lifts, deviceid becomes 7. When 7 lifts, the
            // dictionary is empty, EndTouchErase gets 7's position and deviceid returns to -1,
            // ready for the next gesture.
            if (EditingModeType == 2 || this.DrawComponent.IsErasing)
            {
                if (TouchDevices.ContainsKey(e.TouchDevice.Id))
                {
                    TouchDevices.Remove(e.TouchDevice.Id);
                }

                this.ReleaseTouchCapture(e.TouchDevice);

                if (e.TouchDevice.Id == deviceid && TouchDevices.Count > 0)
                {
                    deviceid = TouchDevices.FirstOrDefault().Key;
                    TouchDevices[deviceid].Capture(this);
                }

                if (TouchDevices.Count == 0)
                {
                    var point = e.GetTouchPoint(this).Position;
                    this.DrawComponent?.EndTouchErase(point);
                    deviceid = -1;
                }
            }
        }

        private void MultiInkCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Each left press in eraser mode takes one undo snapshot, so a whole drag undoes as
            // one step.
            if (IsTouchesOver || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            if (EditingModeType == 2)
            {
                UndoList.Add(CurrentStrokes.Clone());
                var point = e.GetPosition(this);
                this.DrawComponent?.StartMouseErase(point);
            }
        }

        private void MultiInkCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves count only while the left button is held, so hovering never erases.
            if (IsTouchesOver || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            if (EditingModeType == 2)
            {
                var point = e.GetPosition(this);
                this.DrawComponent?.MoveMouseErase(point);
            }
        }

        private void MultiInkCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The button state is not checked here, so releasing any button in eraser mode ends
            // the mouse erase.
            if (IsTouchesOver)
            {
                return;
            }

            if (EditingModeType == 2)
            {
                var point = e.GetPosition(this);
                this.DrawComponent?.EndMouseErase(point);
            }
        }
        #endregion

        #region 方法

        /// <summary>
        /// 加载界面
        /// </summary>
        private void Init()
        {
            // Loads the control's compiled markup by reflection. It fetches the resource part
            // through the non-public Application.GetResourceOrContentPart and builds a
            // ParserContext on the non-public BaseUriHelper.PackAppBaseUri, so relative URIs in
            // the markup resolve against the application pack. It then invokes the non-public
            // XamlReader.LoadBaml with this instance as the root, which populates this object. If
            // a member is not found, GetMethod or GetProperty returns null and the next call
            // throws.
            var resourceUri = new Uri("/MireRa.Ink;component/MultiInkCanvas.xaml", UriKind.Relative);
            var getPartMethod = typeof(Application).GetMethod("GetResourceOrContentPart", BindingFlags.Static | BindingFlags.NonPublic);
            var stream = ((PackagePart)getPartMethod.Invoke(null, new object[] { resourceUri })).GetStream();
            var packAppBaseUri = (Uri)typeof(BaseUriHelper).GetProperty("PackAppBaseUri", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null, null);
            var parserContext = new ParserContext { BaseUri = new Uri(packAppBaseUri, resourceUri) };
            var loadBamlMethod = typeof(XamlReader).GetMethod("LoadBaml", BindingFlags.Static | BindingFlags.NonPublic);
            loadBamlMethod.Invoke(null, new object[] { stream, parserContext, this, true });
        }

        private void RegisterEvent()
        {
            // Unsubscribing first means repeated calls never attach a handler twice; removing a
            // handler that is not attached does nothing.
            UnRegisterEvent();

            this.MouseDown += MultiInkCanvas_MouseDown;
            this.MouseMove += MultiInkCanvas_MouseMove;
            this.MouseUp += MultiInkCanvas_MouseUp;

            this.TouchDown += MultiInkCanvas_TouchDown;
            this.TouchMove += MultiInkCanvas_TouchMove;
            this.TouchUp += MultiInkCanvas_TouchUp;
        }

        private void UnRegisterEvent()
        {
            this.MouseDown -= MultiInkCanvas_MouseDown;
            this.MouseMove -= MultiInkCanvas_MouseMove;
            this.MouseUp -= MultiInkCanvas_MouseUp;

            this.TouchDown -= MultiInkCanvas_TouchDown;
            this.TouchMove -= MultiInkCanvas_TouchMove;
            this.TouchUp -= MultiInkCanvas_TouchUp;
        }

        /// <summary>
        /// 设置墨迹层显示
        /// </summary>
        public void SetInkVisibility(bool isVisible)
        {
            // Only the InkCanvas layer changes, and a later EditingModeType change sets its
            // visibility again.
            inkCanvas.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// 设置背景与墨迹层显示
        /// </summary>
        public void SetVisibility(bool isVisible)
        {
            rc.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
            inkCanvas.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// 设置笔数
        /// </summary>
        public void SetInkNum(int num)
        {
            // A later PenType change overwrites this PenCount with the value for that type.
            inkCanvas.DefaultDrawingAttributes.PenCount = num;
        }

        /// <summary>
        /// 根据颜色获取笔光标
        /// </summary>
        private Cursor GetPenCursor(Color color)
        {
            // Color.ToString gives the #AARRGGBB form, lowered here to match the table. Each of
            // the twelve listed colors picks a numbered .cur file. Any other color, including any
            // whose alpha is not ff, falls back to cursor 1, the file used for Colors.Black.
            string cursorName = "1";
            switch (color.ToString().ToLower())
            {
                case "#ff000000":
                    cursorName = "1";
                    break;
                case "#ffc97036":
                    cursorName = "2";
                    break;
                case "#ffffffff":
                    cursorName = "3";
                    break;
                case "#ff8659f7":
                    cursorName = "4";
                    break;
                case "#ff007aff":
                    cursorName = "5";
                    break;
                case "#ff21c0ff":
                    cursorName = "6";
                    break;
                case "#ff4fc25d":
                    cursorName = "7";
                    break;
                case "#ff96da3e":
                    cursorName = "8";
                    break;
                case "#ffffcb06":
                    cursorName = "9";
                    break;
                case "#fff5699a":
                    cursorName = "10";
                    break;
                case "#ffff8200":
                    cursorName = "11";
                    break;
                case "#ffff1100":
                    cursorName = "12";
                    break;
            }

            var uri = new Uri(string.Format("pack://application:,,,/MireRa.Ink;component/Images/DrawPen/PenCursor/{0}.cur", cursorName), UriKind.RelativeOrAbsolute);
            return new Cursor(Application.GetResourceStream(uri).Stream);
        }

        /// <summary>
        /// 根据屏幕宽度设置擦笔迹橡皮
        /// </summary>
        private string SetEraserImageByScreenWidth(double primaryScreenWidth)
        {
            // Besides returning the cursor path, this method sets EraserWidth and EraserHeight and
            // pushes them to DrawComponent. The base size comes from the width passed in: 1920 or
            // more gives 45 by 64, 1400 up to 1920 gives 32 by 46, and anything smaller gives 26
            // by 37.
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

            // The base size is divided by Scale times the ratio of the Forms primary-screen width
            // to SystemParameters.PrimaryScreenWidth, then truncated to int. Example: a ratio of
            // 1920/1280 = 1.5 with Scale 1 turns the big eraser into 45/1.5 = 30 wide and 64/1.5 =
            // 42.67, truncated to 42, tall.
            double dpiRatio = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / SystemParameters.PrimaryScreenWidth;
            EraserWidth = (int)(EraserWidth / (Scale * dpiRatio));
            EraserHeight = (int)(EraserHeight / (Scale * dpiRatio));
            this.DrawComponent?.SetEraserSize(EraserWidth, EraserHeight);
            return path;
        }

        /// <summary>
        /// 根据屏幕宽度设置擦对象橡皮
        /// </summary>
        private string SetInstanceEraserImageByScreenWidth(double primaryScreenWidth)
        {
            // Uses the same thresholds and scaling as SetEraserImageByScreenWidth, with square
            // base sizes of 30, 20 or 18. Example: the middle size with Scale 2 and ratio 1 gives
            // 10 by 10.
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

            double dpiRatio = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / SystemParameters.PrimaryScreenWidth;
            EraserWidth = (int)(EraserWidth / (Scale * dpiRatio));
            EraserHeight = (int)(EraserHeight / (Scale * dpiRatio));
            this.DrawComponent?.SetEraserSize(EraserWidth, EraserHeight);
            return path;
        }

        /// <summary>
        /// 根据屏幕宽度设置圈选擦除光标
        /// </summary>
        private string SetCircleEraserImageByScreenWidth(double primaryScreenWidth)
        {
            // Picks only the cursor file, by the same width thresholds. Unlike the other two
            // helpers it leaves EraserWidth, EraserHeight and DrawComponent's eraser size
            // untouched.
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
        /// 根据墨迹写入的点集添加墨迹
        /// 用于图形匹配等功能
        /// </summary>
        /// <param name="ps">点集</param>
        /// <param name="type">笔类型</param>
        /// <param name="color">颜色</param>
        /// <param name="w">笔粗</param>
        /// <param name="h">笔粗</param>
        public void AddStrokeByPoint(List<Point> ps, int type, Color color, double w, double h)
        {
            // The snapshot and the redo clear come first, so one undo removes this stroke. Each
            // Point becomes a StylusPoint with default pressure, and a WPF Stroke needs at least
            // one point, so an empty list cannot form a stroke. FitToCurve draws the points as a
            // smooth curve instead of a polyline.
            UndoList.Add(CurrentStrokes.Clone());
            DoList.Clear();
            DrawingAttributes attri = new DrawingAttributes();
            attri.FitToCurve = true; ;
            attri.Color = color;
            attri.Width = w;
            attri.Height = h;

            var customStroke = new CustomStroke(new StylusPointCollection(ps), attri, type);
            CurrentStrokes.Add(customStroke);
        }

        /// <summary>
        /// 根据点集擦除墨迹
        /// </summary>
        /// <param name="ps">点集</param>
        /// <param name="type">类型 0方形 其他椭圆</param>
        /// <param name="w">笔粗</param>
        /// <param name="h">笔粗</param>
        public void EraseStrokeByPoint(List<Point> ps, int type, double w, double h)
        {
            // No snapshot is pushed when there is nothing to erase.
            if (CurrentStrokes.Count > 0)
                UndoList.Add(CurrentStrokes.Clone());

            StylusShape mysty;
            if (type == 0)
            {
                mysty = new RectangleStylusShape(w, h, 0);
            }
            else
            {
                mysty = new EllipseStylusShape(w, h);
            }

            // StrokeCollection.Erase cuts strokes along the path, removing only the parts the
            // shape covers and splitting strokes where needed. The shape is w by h, either an
            // unrotated rectangle or an ellipse.
            CurrentStrokes.Erase(ps, mysty);
        }

        private void AddStroke(CustomStroke sk)
        {
            // The branch follows the control's current PenType, not the stroke's. Type 4 keeps at
            // most one stroke of that type: every earlier one is removed and disposed, and the new
            // points are wrapped in a LaserStroke with cloned attributes, whose updates re-measure
            // ip. Example: with one type-4 stroke on the board, drawing another leaves only the
            // new one. Types 6 and 7 are passed to DrawComponent for recognition and then added as
            // drawn.
            if (this.PenType == 4)
            {
                var lasers = (from s in CurrentStrokes where (s as CustomStroke).PenType == 4 select s).ToList();
                if (lasers != null)
                {
                    foreach (var l in lasers)
                    {
                        CurrentStrokes.Remove(l);

                        (l as LaserStroke)?.Dispose();
                    }
                }
                LaserStroke stroke = new LaserStroke(sk.StylusPoints, sk.DrawingAttributes.Clone(), 4);
                stroke.OnUpdateEvent += OnUpdateStroke;
                CurrentStrokes.Add(stroke);
                return;
            }
            else if (this.PenType == 6)
            {

                this.DrawComponent?.RecognizeWisdomStroke(sk, (sk).Id);
            }
            else if (this.PenType == 7)
            {
                this.DrawComponent?.RecognizeTextStroke(sk);
            }
            CurrentStrokes.Add(sk);
        }
        #endregion

        /// <summary>
        /// 缩放比例
        /// </summary>
        public void Zoom(double scale)
        {
            // Multiplicative: Scale 1.5 followed by Zoom(2) gives 3, and Zoom(0.5) cancels a
            // Zoom(2).
            Scale *= scale;
        }

        /// <summary>
        /// 重做列表
        /// </summary>
        private List<StrokeCollection> DoList = new List<StrokeCollection>();

        /// <summary>
        /// 撤销列表
        /// </summary>
        private List<StrokeCollection> UndoList = new List<StrokeCollection>();

        /// <summary>
        /// 重做事件
        /// </summary>
        public void Do()
        {
            // The current strokes become a new undo snapshot, then the live collection is refilled
            // from the newest redo snapshot, which is dropped. Example: with strokes A and B,
            // drawing C leaves {A,B} on UndoList. Undo pushes {A,B,C} onto DoList and leaves
            // {A,B}; Do then pushes {A,B} back and restores {A,B,C}. With an empty DoList nothing
            // happens.
            if (DoList.Count > 0)
            {
                UndoList.Add(CurrentStrokes.Clone());
                CurrentStrokes.Clear();
                CurrentStrokes.Add(DoList.Last());
                DoList.Remove(DoList.Last());
            }

        }

        /// <summary>
        /// 撤销事件
        /// </summary>
        public void Undo()
        {
            // The mirror of Do. The live collection is cleared and refilled rather than replaced,
            // so ip and DrawComponent, which hold the same object, see the restored strokes.
            if (UndoList.Count > 0)
            {
                DoList.Add(CurrentStrokes.Clone());
                CurrentStrokes.Clear();
                CurrentStrokes.Add(UndoList.Last());
                UndoList.Remove(UndoList.Last());
            }


        }

        public void AddStroke(Stroke s)
        {
            // A null stroke is ignored without touching history; otherwise each added stroke gets
            // one snapshot and empties the redo list.
            if (s == null)
            {
                return;
            }

            UndoList.Add(CurrentStrokes.Clone());
            DoList.Clear();
            CurrentStrokes.Add(s);
        }

        public void AddInnerStroke(Stroke s)
        {
            if (s == null)
            {
                return;
            }

            // Same bookkeeping as AddStroke. AddInnerPoint can then extend this stroke without
            // further snapshots, so the whole stroke undoes as one step.
            UndoList.Add(CurrentStrokes.Clone());
            DoList.Clear();
            CurrentStrokes.Add(s);
        }

        public void AddInnerPoint(StylusPointCollection spc)
        {
            // Points go to whichever stroke is last in CurrentStrokes. An empty batch is skipped,
            // but with no strokes at all Last() throws InvalidOperationException.
            if (spc.Count > 0)
            {
                CurrentStrokes.Last().StylusPoints.Add(spc);
            }
        }

        public void EndInnerStroke()
        {

        }

        public void AddStrokes(StrokeCollection sc)
        {
            // One snapshot covers the whole batch, so a single Undo removes all of sc; an empty sc
            // records nothing.
            if (sc.Count == 0)
            {
                return;
            }

            UndoList.Add(CurrentStrokes.Clone());

            foreach (var s in sc)
            {
                CurrentStrokes.Add(s);
            }
        }

        public void RemoveStroke(Stroke s)
        {

        }

        /// <summary>
        /// 清空所有墨迹
        /// </summary>
        public void Clear()
        {
            // Skipping an empty board keeps an identical snapshot off the undo list; otherwise a
            // single Undo brings the cleared strokes back.
            if (CurrentStrokes.Count == 0)
            {
                return;
            }

            UndoList.Add(CurrentStrokes.Clone());
            CurrentStrokes.Clear();
        }

        /// <summary>
        /// 画规添加墨迹
        /// </summary>
        /// <param name="sk"></param>
        public void AddStrokeByCompass(Stroke sk)
        {
            // Same history handling as AddStroke, without the null check.
            UndoList.Add(CurrentStrokes.Clone());
            DoList.Clear();
            CurrentStrokes.Add(sk);

        }

        /// <summary>
        /// 矩阵变换
        /// </summary>
        /// <param name="matrix"></param>
        public void Transform(Matrix matrix)
        {
            // Changes every stroke in place. With applyToStylusTip true the tip shape is
            // transformed as well, so scaling also scales line thickness. No snapshot is taken.
            CurrentStrokes.Transform(matrix, true);
        }

        public void Reset()
        {
            // Drops both history lists and resets DrawComponent and InkCanvas; this method itself
            // does not clear CurrentStrokes.
            this.DrawComponent.Reset();
            DoList.Clear();
            UndoList.Clear();
            inkCanvas.Reset();
        }

        public void Dispose()
        {
            // Same steps as Reset, except that DrawComponent is disposed instead of reset.
            this.DrawComponent.Dispose();
            DoList.Clear();
            UndoList.Clear();
            inkCanvas.Reset();
        }

        public void ChangeBoard(List<StrokeCollection> last, List<StrokeCollection> current)
        {
            // Saves the outgoing board into last as its undo snapshots followed by a copy of the
            // live strokes; nothing is written when there is no undo history. It then resets and
            // loads current: the final entry is added to the live strokes, the rest becomes the
            // undo list, current is emptied and redo history starts empty. Round trip: UndoList
            // [s0, s1] with live c writes [s0, s1, c], and passing that list back restores c with
            // UndoList [s0, s1].
            if (UndoList.Count > 0)
            {
                last.AddRange(UndoList);
                last.Add(CurrentStrokes.Clone());
            }

            Reset();
            if (current.Count > 0)
            {
                var last2 = current.LastOrDefault();
                current.Remove(last2);
                CurrentStrokes.Add(last2);
                UndoList.AddRange(current);
                current.Clear();
            }
        }

        public void OnWisdomPenCallback(int id)
        {
            // Forwards to DrawComponent and does nothing while it is null.
            this.DrawComponent?.OnWisdomPenCallback(id);
        }

        public void OnRecognizeTextPenCallback()
        {
            // Forwards to DrawComponent and does nothing while it is null.
            this.DrawComponent?.OnRecognizeTextPenCallback();
        }
    }
}
