/*
 * Handles erasing and the recognition hand-off for a StrokeCollection that it shares with its
 * caller. Touch and mouse erasing run through Start, Move and End calls; depending on editingMode
 * they either feed an incremental hit tester (a point-erasing rectangle or a whole-stroke ellipse)
 * or draw a lasso. Erasures and added strokes are reported through OnStrokeChangeEvent. For the
 * palm eraser, touch-downs add up contact area, the first manipulation delta compares the average
 * per finger with a threshold to start touch erasing, and a timer ends erasing 200 ms after the
 * manipulation completes. Text strokes are batched and handed on 500 ms after the last one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Controls;
using MireRa.CommonUtils.Logger;

namespace MireRa.Ink
{
    public class DrawComponent
    {
        //手背检测
        private double sum; //手背接触面积和
        /// <summary>
        /// sum holds the normalised contact areas added by touch-downs in the current gesture;
        /// ManipulationDelta divides it by the manipulator count into average, which then picks the
        /// palm eraser size in ResizeTouchEraser.
        /// </summary>
        private double average;//手背接触平均面积
        /// <summary>
        /// Set on each evaluated delta: 3000 in mode 0, 0 in every other mode.
        /// </summary>
        private double threshold; //手背接触面积阈值
        private Panel parentPanel; //手写业务父级容器
        private ContentControl inkControl;//手写容器
        private StrokeCollection currentStrokes;//当前手写笔迹集合
        private StrokeCollection recognizeStrokes = new StrokeCollection();//临时识别文字手写笔迹集合
        private FrameworkElement eraserImg;//橡皮擦
        private double eraserWidth = 1;//橡皮擦宽
        private double eraserHeight = 1;//橡皮擦高
        private double eScale = 1;//画布缩放比例
        private double eAngle = 0;//橡皮旋转角度
        private int penType;
        private int eraserType;
        private StylusShape currentEraserShape;//橡皮擦类型
        /// <summary>
        /// Modes as handled here: 0 is a palm-sized rectangle that erases points (touch only), 1 is
        /// a rectangle that erases points and raises the mask events, 2 is an ellipse that removes
        /// whole strokes, and 3 is a lasso.
        /// </summary>
        private int editingMode;//编辑模式
        /// <summary>
        /// Debounce for text recognition, armed by RecognizeTextStroke.
        /// </summary>
        private Timer recognizeTimer;//识别定时器
        private Timer endEraseTimer; //手背擦除 结束判断定时器
        private Path lassoErasePath;//套索擦除路径
        private List<System.Windows.Point> lassoErasePoint = new List<System.Windows.Point>();//套索路径点集合
        private List<System.Windows.Point> erasePoint = new List<System.Windows.Point>();//擦除路径点集合
        private IncrementalStrokeHitTester incrementalStrokeHitTester;
        private bool isErasing;//是否正在擦除
        /// <summary>
        /// Makes ManipulationDelta judge the palm only once per gesture; endEraseTimer clears it.
        /// </summary>
        private bool isDeltaed;//是否正在判断是否擦除 

        /// <summary>
        /// Arguments: added (true) or erased (false), pen type, points, colour, width, height.
        /// Erasures pass 0, Transparent and the eraser shape's size.
        /// </summary>
        public event Action<bool, int, List<Point>, System.Windows.Media.Color, double, double> OnStrokeChangeEvent;//当前操作envent
        /// <summary>
        /// The int is the id passed to RecognizeWisdomStroke.
        /// </summary>
        public event Action<int, StrokeCollection> ToRecognitionShapeNotifyEvent;//当前操作envent
        public event Action<StrokeCollection> ToRecognitionTextNotifyEvent;//临时手写envent
        public event Action<System.Windows.Point, double, double> OnMaskMouseEraseNotifyEvent;//鼠标橡皮擦envent
        public event Action<System.Windows.Point, double, double> OnMaskTouchEraseNotifyEvent;//触控橡皮擦envent

        public DrawComponent(Panel panel, ContentControl control, StrokeCollection current, FrameworkElement eraser, double eWidth, double eHeight)
        {
            parentPanel = panel;
            inkControl = control;
            currentStrokes = current;
            eraserImg = eraser;
            eraserWidth = eWidth;
            eraserHeight = eHeight;
            parentPanel.PreviewTouchDown += ParentCanvas_PreviewTouchDown;
            parentPanel.PreviewTouchUp += ParentCanvas_PreviewTouchUp;
            parentPanel.ManipulationStarted += ParentCanvas_ManipulationStarted;
            parentPanel.ManipulationDelta += ParentCanvas_ManipulationDelta;
            parentPanel.ManipulationCompleted += ParentCanvas_ManipulationCompleted;

            // A System.Threading.Timer callback runs on a thread-pool thread, not the UI thread.
            // It hands over recognizeStrokes itself and then sets an infinite due time, so it
            // fires once per arming.
            recognizeTimer = new Timer(w =>
            {
                ToRecognitionTextNotifyEvent?.Invoke(recognizeStrokes);
                recognizeTimer.Change(Timeout.Infinite, 100000);
            }, null, Timeout.Infinite, 100000);

            // One-shot timer armed for 200 ms by ManipulationCompleted; its work is posted to the
            // panel's dispatcher because it changes UI state.
            endEraseTimer = new Timer(w =>
            {
                parentPanel.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    average = 0;
                    sum = 0;
                    isDeltaed = false;
                    parentPanel.IsManipulationEnabled = true;
                    if (IsErasing)
                    {
                        IsErasing = false;
                        // A negative point is kept out of the hit tester by the check in
                        // EndTouchErase, so this only finishes the gesture.
                        EndTouchErase(new System.Windows.Point(-1000, -1000));
                    }
                    endEraseTimer.Change(-1, -1);
                }));
            }, null, Timeout.Infinite, -1);
        }

        /// <summary>
        /// Shows the eraser image centred on pt, hiding it first if it is already shown.
        /// </summary>
        private void CreateEraserAdorner(System.Windows.Point pt)
        {
            if (eraserImg.Visibility == Visibility.Visible)
            {
                DestroyEraserAdorner();
            }
            eraserImg.Visibility = Visibility.Visible;
            UpdateEraserAdornerLocation(pt);
        }

        //重设橡皮尺寸（鼠标）
        private StylusShape ResizeMouseEraser(double w, double h)
        {
            // Mouse erasers use the SetEraserSize values as given, with no eScale division; any
            // mode other than 2 gets a rectangle.
            if (editingMode == 1)//矩形橡皮擦
            {
                return new RectangleStylusShape(w, h, eAngle);
            }
            else if (editingMode == 2)//画圆橡皮
            {
                return new EllipseStylusShape(w, h, eAngle);
            }
            return new RectangleStylusShape(w, h, eAngle);
        }

        //重设橡皮尺寸（触控）
        private StylusShape ResizeTouchEraser()
        {
            // The rectangle grows with palm area. For example, an average of 12000 with eScale 2
            // gives scale 0.6, so the size is 120*0.6/2 = 36 by 180*0.6/2 = 54. An average of 0
            // gives 0.4, and an average above 0 but at or below the threshold keeps 0.7.
            if (editingMode == 0 || editingMode == 1)
            {
                double scale = 0.7;
                if (average > threshold && average < 5000)
                {
                    scale = 0.4;
                }
                else if (average >= 5000 && average < 20000)
                {
                    scale = 0.6;
                }
                else if (average >= 20000 && average < 30000)
                {
                    scale = 0.8;
                }
                else if (average >= 30000)
                {
                    scale = 1;
                }
                else if (average == 0)
                {
                    scale = 0.4;
                }
                // The hit-test shape takes the same rounded numbers as the image, so the drawn
                // eraser and the erased area agree in size.
                eraserImg.Width = Math.Round(120 * scale / eScale);
                eraserImg.Height = Math.Round(180 * scale / eScale);
                return new RectangleStylusShape(eraserImg.Width, eraserImg.Height, eAngle);
            }
            else if (editingMode == 2)//画圆橡皮
            {
                // Mode 2 has a fixed size, a 30/eScale ellipse with a 36 by 54 image over eScale,
                // whatever the contact area.
                double r = 30 / eScale;
                eraserImg.Width = 36 / eScale;
                eraserImg.Height = 54 / eScale;
                return new EllipseStylusShape(r, r, eAngle);
            }
            return new RectangleStylusShape(eraserImg.Width, eraserImg.Height, eAngle);
        }

        private void UpdateEraserAdornerLocation(System.Windows.Point point)
        {
            if (eraserImg.Visibility == Visibility.Visible)
            {
                // Requires eraserImg's RenderTransform to be a TranslateTransform; ActualWidth and
                // ActualHeight centre the image on the point.
                TranslateTransform tt = eraserImg.RenderTransform as TranslateTransform;
                tt.X = point.X - eraserImg.ActualWidth / 2;
                tt.Y = point.Y - eraserImg.ActualHeight / 2;
            }
        }

        private void DestroyEraserAdorner()
        {
            eraserImg.Visibility = Visibility.Collapsed;
        }

        private System.Windows.Point CheckPoint(System.Windows.Point pt)
        {
            if (editingMode == 2)
            {
                return new System.Windows.Point(pt.X - 3, pt.Y - 12);
            }
            return pt;
        }

        /// <summary>
        /// 开始触控擦除
        /// </summary>
        public void StartTouchErase(System.Windows.Point pt)
        {
            // Modes 0–2 share one hit tester per gesture, built on the first point with the shape
            // sized at that moment; repeated starts reuse it until an End call clears it.
            if (editingMode == 0 || editingMode == 1 || editingMode == 2)
            {
                erasePoint.Add(pt);
                CreateEraserAdorner(pt);
                if (incrementalStrokeHitTester == null)
                {
                    currentEraserShape = ResizeTouchEraser();
                    incrementalStrokeHitTester = currentStrokes.GetIncrementalStrokeHitTester(currentEraserShape);
                    incrementalStrokeHitTester.StrokeHit += IncrementalStrokeHitTester_StrokeHit;
                }
                incrementalStrokeHitTester.AddPoint(pt);
                // Mode 1 sends each position, with the shape size, to the mask handlers.
                if (editingMode == 1)
                {
                    if (currentEraserShape != null && this.OnMaskTouchEraseNotifyEvent != null)
                    {
                        this.OnMaskTouchEraseNotifyEvent(pt, currentEraserShape.Width, currentEraserShape.Height);
                    }
                }
            }
            else if (editingMode == 3)
            {
                StartCircleErase(pt);
            }

        }

        /// <summary>
        /// 移动触控擦除
        /// </summary>
        public void MoveTouchErase(System.Windows.Point pt)
        {
            if (editingMode == 0 || editingMode == 1 || editingMode == 2)
            {
                erasePoint.Add(pt);
                // Does nothing if no Start built a hit tester.
                incrementalStrokeHitTester?.AddPoint(pt);
                UpdateEraserAdornerLocation(pt);
                if (editingMode == 1)
                {
                    if (currentEraserShape != null && this.OnMaskTouchEraseNotifyEvent != null)
                    {
                        this.OnMaskTouchEraseNotifyEvent(pt, currentEraserShape.Width, currentEraserShape.Height);
                    }
                }
            }
            else if (editingMode == 3)
            {
                MoveCircleErase(pt);
            }
        }

        /// <summary>
        /// 结束触控擦除
        /// </summary>
        public void EndTouchErase(System.Windows.Point pt)
        {
            if (editingMode == 0 || editingMode == 1 || editingMode == 2)
            {
                erasePoint.Add(pt);
                // Non-positive points, such as the (-1000, -1000) sent by endEraseTimer, are not
                // hit-tested.
                if (pt.X > 0 && pt.Y > 0)
                {
                    incrementalStrokeHitTester?.AddPoint(pt);
                }

                if (incrementalStrokeHitTester != null)
                {
                    // The hit tester is unhooked, ended and dropped so that the next Start builds
                    // a fresh one at the current size.
                    incrementalStrokeHitTester.StrokeHit -= IncrementalStrokeHitTester_StrokeHit;
                    incrementalStrokeHitTester.EndHitTesting();
                    incrementalStrokeHitTester = null;
                }
                DestroyEraserAdorner();
                if (erasePoint.Count > 0)
                {
                    // Handlers get the erasePoint list itself, and it is cleared right after, so a
                    // handler must copy it to keep the points.
                    OnStrokeChangeEvent?.Invoke(false, 0, erasePoint, System.Windows.Media.Colors.Transparent, currentEraserShape.Width, currentEraserShape.Height);
                    erasePoint.Clear();
                }
                if (editingMode == 1)
                {
                    if (currentEraserShape != null && this.OnMaskTouchEraseNotifyEvent != null)
                    {
                        this.OnMaskTouchEraseNotifyEvent(pt, currentEraserShape.Width, currentEraserShape.Height);
                    }
                }
            }
            else if (editingMode == 3)
            {
                EndCircleErase(pt);
            }
        }

        /// <summary>
        /// 开始鼠标擦除
        /// </summary>
        public void StartMouseErase(System.Windows.Point pt)
        {
            // Mouse erasing handles modes 1–3 only; mode 0 is reached through touch.
            if (editingMode == 1 || editingMode == 2)
            {
                erasePoint.Add(pt);
                if (incrementalStrokeHitTester == null)
                {
                    currentEraserShape = ResizeMouseEraser(eraserWidth, eraserHeight);
                    incrementalStrokeHitTester = currentStrokes.GetIncrementalStrokeHitTester(currentEraserShape);
                    incrementalStrokeHitTester.StrokeHit += IncrementalStrokeHitTester_StrokeHit;
                }
                incrementalStrokeHitTester.AddPoint(pt);
                if (editingMode == 1)
                {
                    if (currentEraserShape != null && this.OnMaskMouseEraseNotifyEvent != null)
                    {
                        this.OnMaskMouseEraseNotifyEvent(pt, currentEraserShape.Width, currentEraserShape.Height);
                    }
                }
            }
            else if (editingMode == 3)
            {
                StartCircleErase(pt);
            }
        }

        /// <summary>
        /// 移动鼠标擦除
        /// </summary>
        public void MoveMouseErase(System.Windows.Point pt)
        {
            if (editingMode == 1 || editingMode == 2)
            {
                erasePoint.Add(pt);
                incrementalStrokeHitTester?.AddPoint(pt);
                if (editingMode == 1)
                {
                    if (currentEraserShape != null && this.OnMaskMouseEraseNotifyEvent != null)
                    {
                        this.OnMaskMouseEraseNotifyEvent(pt, currentEraserShape.Width, currentEraserShape.Height);
                    }
                }
            }
            else if (editingMode == 3)
            {
                MoveCircleErase(pt);
            }
        }

        /// <summary>
        /// 结束鼠标擦除
        /// </summary>
        public void EndMouseErase(System.Windows.Point pt)
        {
            if (editingMode == 1 || editingMode == 2)
            {
                // Unlike the touch path, the last point is always hit-tested, and the eraser image
                // is left as it is.
                erasePoint.Add(pt);
                incrementalStrokeHitTester?.AddPoint(pt);
                if (incrementalStrokeHitTester != null)
                {
                    incrementalStrokeHitTester.StrokeHit -= IncrementalStrokeHitTester_StrokeHit;
                    incrementalStrokeHitTester.EndHitTesting();
                    incrementalStrokeHitTester = null;
                }
                if (erasePoint.Count > 0)
                {
                    OnStrokeChangeEvent?.Invoke(false, 0, erasePoint, System.Windows.Media.Colors.Transparent, currentEraserShape.Width, currentEraserShape.Height);
                    erasePoint.Clear();
                }
                if (editingMode == 1)
                {
                    if (currentEraserShape != null && this.OnMaskMouseEraseNotifyEvent != null)
                    {
                        this.OnMaskMouseEraseNotifyEvent(pt, currentEraserShape.Width, currentEraserShape.Height);
                    }
                }
            }
            else if (editingMode == 3)
            {
                EndCircleErase(pt);
            }
        }

        /// <summary>
        /// Starts a lasso: an open, dashed blue outline on parentPanel, plus the point list that
        /// EndCircleErase erases with.
        /// </summary>
        private void StartCircleErase(System.Windows.Point pt)
        {
            PathGeometry eraserPathGeometry = new PathGeometry()
            {
                Figures = new PathFigureCollection()
            };
            PathFigure pathFigure = new PathFigure()
            {
                StartPoint = pt,
                IsFilled = true,
                IsClosed = false
            };
            eraserPathGeometry.Figures.Add(pathFigure);

            lassoErasePath = new Path()
            {
                Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 30, 177, 255)),
                StrokeThickness = 4,
                StrokeDashArray = new DoubleCollection() { 2, 4 }
            };
            lassoErasePath.Data = eraserPathGeometry;
            parentPanel.Children.Add(lassoErasePath);
            lassoErasePoint.Add(pt);
        }

        private void MoveCircleErase(System.Windows.Point pt)
        {
            // Move and End do nothing unless StartCircleErase built a path.
            if (lassoErasePath != null && lassoErasePath.Data != null && (lassoErasePath.Data as PathGeometry).Figures.Count > 0)
            {
                (lassoErasePath.Data as PathGeometry).Figures[0].Segments.Add(new LineSegment(pt, true));
                lassoErasePoint.Add(pt);
            }
        }

        private void EndCircleErase(System.Windows.Point pt)
        {
            if (lassoErasePath != null && lassoErasePath.Data != null && (lassoErasePath.Data as PathGeometry).Figures.Count > 0)
            {
                (lassoErasePath.Data as PathGeometry).Figures[0].Segments.Add(new LineSegment(pt, true));
                lassoErasePoint.Add(pt);
                parentPanel.Children.Remove(lassoErasePath);
                // StrokeCollection.Erase with a point list removes the ink inside that lasso; the
                // outline is then removed and the state reset for the next lasso.
                currentStrokes.Erase(lassoErasePoint);
                lassoErasePoint.Clear();
                lassoErasePath = null;
            }
        }

        //android和windows手背擦除不一致，android用EndTouchErase的位置，不支持手背擦除
        internal bool IsSupportHandEraser { get; set; }

        public bool IsErasing
        {
            get { return isErasing; }
            set
            {
                // Only a real change updates visibility; the ink container stays hidden for the
                // whole time erasing is on.
                if (value != isErasing)
                {
                    isErasing = value;
                    inkControl.Visibility = isErasing? Visibility.Collapsed: Visibility.Visible;
                }
            }
        }


        //手背擦除-手掌开始触摸
        private void ParentCanvas_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            if (!IsSupportHandEraser)
            {
                return;
            }
            // Area is only gathered before erasing starts, and only in modes 0 and 1.
            if (!IsErasing)
            {
                TouchPoint tp = e.GetTouchPoint(parentPanel);
                if (editingMode == 0 || editingMode == 1)
                {
                    // Normalises the area to a 1920-wide logical screen: the two factors multiply
                    // to 1920 / logical width. With a 3840-pixel screen at 2560 logical units the
                    // product is 0.75, so a 60 by 60 contact (3600) counts as 3600 / 0.5625 =
                    // 6400.
                    double scaleTop2K = 1920.0 / System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
                    double scaleReal2Logic = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / System.Windows.SystemParameters.PrimaryScreenWidth;
                    double pArea = tp.Bounds.Width * tp.Bounds.Height / (scaleTop2K * scaleTop2K) / (scaleReal2Logic * scaleReal2Logic);
                    sum += pArea;
                }
            }
        }

        private void ParentCanvas_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            if (!IsSupportHandEraser)
            {
                return;
            }
        }

        private void ParentCanvas_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            if (!IsSupportHandEraser)
            {
                return;
            }
        }

        //手背擦除-手掌大于阈值，启用触摸擦除
        private void ParentCanvas_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            if (!IsSupportHandEraser)
            {
                return;
            }
            // Judged once per gesture; later deltas are ignored until endEraseTimer clears
            // isDeltaed.
            if (!isDeltaed)
            {
                if (!IsErasing)
                {
                    // With threshold 0 any average passes, so outside mode 0 every palm gesture
                    // starts erasing at the first manipulator's position.
                    this.threshold = this.editingMode == 0 ? 3000 : 0;
                    average = sum / e.Manipulators.Count();
                    Log.Info("手背平均接触面积： " + average + " " + threshold);
                    if (average >= threshold)
                    {
                        sum = 0;
                        IsErasing = true;
                        StartTouchErase(e.Manipulators.ElementAt(0).GetPosition(parentPanel));
                    }
                    else
                    {
                        // A contact that is too small turns off manipulation on the panel;
                        // endEraseTimer turns it back on.
                        parentPanel.IsManipulationEnabled = false;
                    }
                    isDeltaed = true;
                }
            }
        }

        //手背擦除-手掌结束触摸，延时结束
        private void ParentCanvas_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            if (!IsSupportHandEraser)
            {
                return;
            }
            // The delay arms endEraseTimer, whose callback does the actual ending.
            endEraseTimer.Change(200, -1);
        }

        private void IncrementalStrokeHitTester_StrokeHit(object sender, StrokeHitEventArgs e)
        {
            try
            {
                // In modes 0 and 1, GetPointEraseResults gives the parts of the hit stroke outside
                // the eraser. The stroke is replaced by them, or removed outright if nothing is
                // left.
                if (editingMode == 0 || editingMode == 1)//矩形橡皮擦，只擦除橡皮覆盖区域，不删除整条笔迹
                {
                    StrokeCollection eraseResult = e.GetPointEraseResults();
                    StrokeCollection addition = new StrokeCollection();
                    addition.Add(e.HitStroke);
                    if (eraseResult.Count > 0)
                    {
                        currentStrokes.Replace(addition, eraseResult);
                    }
                    else
                    {
                        currentStrokes.Remove(addition);
                    }
                }
                else if (editingMode == 2)//画圆，删除整条笔迹
                {
                    currentStrokes.Remove(e.HitStroke);
                }
            }
            catch (ArgumentException ex)
            {
                // Argument exceptions whose Data holds the key System.Windows.Ink.StrokeCollection
                // are swallowed so the erase goes on; any other is rethrown.
                if (!ex.Data.Contains("System.Windows.Ink.StrokeCollection"))
                {
                    throw;
                }
                return;
            }
        }

        public void SetEditingMode(int mode)
        {
            this.editingMode = mode;
        }

        public void SetPenType(int type)
        {
            this.penType = type;
        }

        public void SetEraserType(int type)
        {
            this.eraserType = type;
        }

        public void SetEraserSize(double w, double h)
        {
            eraserWidth = w;
            eraserHeight = h;
        }

        /// <summary>
        /// The board's zoom: the palm eraser keeps its size on screen by shrinking by it on the board.
        /// </summary>
        public void SetEScale(double scale)
        {
            eScale = scale;
        }

        /// <summary>
        /// Rotation (degrees) of the eraser shapes, so that they stay upright on screen over a rotated board.
        /// </summary>
        public void SetEAngle(double angle)
        {
            eAngle = angle;
        }

        public void AddStrokeEvent(CustomStroke sk)
        {
            if (OnStrokeChangeEvent != null)
            {
                // StylusPointCollection converts explicitly to Point[]; pen type, colour and size
                // come from the stroke.
                OnStrokeChangeEvent.Invoke(true, sk.PenType, ((Point[])sk.StylusPoints).ToList(), sk.DrawingAttributes.Color, sk.DrawingAttributes.Width, sk.DrawingAttributes.Height);
            }
        }

        public void Reset()
        {
            currentStrokes.Clear();
            recognizeStrokes.Clear();
            lassoErasePoint.Clear();
        }

        public void Dispose()
        {
            // The timers are stopped and disposed before the collections are cleared.
            recognizeTimer?.Change(Timeout.Infinite, Timeout.Infinite);
            recognizeTimer?.Dispose();
            endEraseTimer?.Change(Timeout.Infinite, Timeout.Infinite);
            endEraseTimer?.Dispose();
            currentStrokes.Clear();
            recognizeStrokes.Clear();
            lassoErasePoint.Clear();
        }

        public void RecognizeWisdomStroke(Stroke sk, int id = -1)
        {
            if (ToRecognitionShapeNotifyEvent != null)
            {
                // Each stroke is sent alone, in a new collection, along with the caller's id.
                StrokeCollection strokes = new StrokeCollection { sk };
                ToRecognitionShapeNotifyEvent.Invoke(id, strokes);
            }
        }

        public void RecognizeTextStroke(Stroke sk)
        {
            recognizeStrokes.Add(sk);
            // Each call restarts the 500 ms countdown, so a quick run of strokes is handed on
            // once, 500 ms after the last one.
            recognizeTimer.Change(500, 100000);
        }

        internal void OnWisdomPenCallback(int id)
        {
            // SingleOrDefault throws if two CustomStrokes share this id, so ids must be unique
            // within currentStrokes.
            var stroke = currentStrokes.OfType<CustomStroke>().SingleOrDefault(s => s.Id == id);
            currentStrokes.Remove(stroke);
        }

        internal void OnRecognizeTextPenCallback()
        {
            // Removes every stroke sent for text recognition that is still present, in a single call.
            currentStrokes.Remove(new StrokeCollection(recognizeStrokes.Where(s => currentStrokes.Contains(s))));
            // Emptying the buffer lets the next RecognizeTextStroke start a new batch.
            recognizeStrokes.Clear();
        }
    }
}
