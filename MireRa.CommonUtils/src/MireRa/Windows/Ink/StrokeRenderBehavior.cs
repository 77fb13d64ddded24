/*
 * Attaches to a VisualBrush, makes an InkCanvas its visual, and draws on it the ink strokes
 * decoded from the Data bytes. Decoding goes through the framework's internal ISF serializer. The
 * constructor reaches it by reflection and binds it to one reused StrokeCollection, so each decode
 * refills that collection. Scale and the canvas size set the InkCanvas size and the rectangle that
 * gates decoding, and OnAttached creates the stream that decoding writes to. Data therefore only
 * takes effect after attach and after a non-zero Scale, and a Data value set earlier is not
 * decoded again later. Displayed strokes are updated on the dispatcher, either replaced wholesale
 * or with only the tail appended.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Threading;
namespace MireRa.Windows.Ink
{
    /// <summary>
    /// 表示 Ink 渲染行为的类。
    /// </summary>
    public sealed partial class StrokeRenderBehavior : Behavior<VisualBrush>
    {
        /// <summary>
        /// 获取生成 MireRa ISF 笔迹的验证基准，相关属性：<seealso cref="Scale"/>、<seealso cref="CanvasWidth"/>、<seealso cref="CanvasHeight"/>。
        /// </summary>
        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register(nameof(Scale), typeof(double), typeof(StrokeRenderBehavior), new PropertyMetadata(default(double), OnScaleChanged));
        /// <summary>
        /// 获取 MireRa ISF 笔迹绘制的数据，相关属性：<seealso cref="Scale"/>、<seealso cref="CanvasWidth"/>、<seealso cref="CanvasHeight"/>。
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(nameof(Data), typeof(IList<byte>), typeof(StrokeRenderBehavior), new PropertyMetadata(null, OnDataChanged));
        /// <summary>
        /// 获取画布的宽度，相关属性：<seealso cref="Scale"/>。
        /// </summary>
        public static readonly DependencyProperty CanvasWidthProperty = DependencyProperty.Register(nameof(CanvasWidth), typeof(double), typeof(StrokeRenderBehavior), new PropertyMetadata(794.0, OnCanvasSizeChanged));
        /// <summary>
        /// 获取画布的高度，相关属性：<seealso cref="Scale"/>。
        /// </summary>
        public static readonly DependencyProperty CanvasHeightProperty = DependencyProperty.Register(nameof(CanvasHeight), typeof(double), typeof(StrokeRenderBehavior), new PropertyMetadata(1123.0, OnCanvasSizeChanged));
        /// <summary>
        /// 获取或设置生成 MireRa ISF 笔迹的验证基准，相关属性：<seealso cref="Scale"/>、<seealso cref="CanvasWidth"/>、<seealso cref="CanvasHeight"/>。
        /// </summary>
        public double Scale
        {
            get => (double)GetValue(ScaleProperty);
            set => SetValue(ScaleProperty, value);
        }
        /// <summary>
        /// 获取或设置 MireRa ISF 笔迹绘制的数据相关属性：<seealso cref="Scale"/>、<seealso cref="CanvasWidth"/>、<seealso cref="CanvasHeight"/>。
        /// </summary>
        public IList<byte> Data
        {
            get => (IList<byte>)GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }
        /// <summary>
        /// 获取或设置画布的宽度，相关属性：<seealso cref="Scale"/>。
        /// </summary>
        public double CanvasWidth
        {
            get => (double)GetValue(CanvasWidthProperty);
            set => SetValue(CanvasWidthProperty, value);
        }
        /// <summary>
        /// 获取或设置画布的高度，相关属性：<seealso cref="Scale"/>。
        /// </summary>
        public double CanvasHeight
        {
            get => (double)GetValue(CanvasHeightProperty);
            set => SetValue(CanvasHeightProperty, value);
        }
        /// <summary>
        /// Delegate bound to the internal serializer's DecodeISF; each call reads ISF from the
        /// stream and adds the decoded strokes to strokes.
        /// </summary>
        private readonly Action<Stream> decodeISF;
        /// <summary>
        /// Receives decoded strokes; it belongs to the serializer instance bound in the
        /// constructor, so it must be cleared, never replaced, before each decode.
        /// </summary>
        private readonly StrokeCollection strokes;
        /// <summary>
        /// Copy of Scale kept by OnScaleChanged; it stays zero until Scale is set, and while it is
        /// zero no sizing happens.
        /// </summary>
        private double scale;
        /// <summary>
        /// Set only by OnCanvasSizeChanged; while its width or height is zero, OnDataChanged
        /// decodes nothing.
        /// </summary>
        private Rect rectangle;
        /// <summary>
        /// Created in OnAttached and closed in OnDetaching; while it is null, decoding is skipped.
        /// </summary>
        private MemoryStream memoryStream;
        private DrawingVisual drawingVisual;
        private InkCanvas inkCanvas = new InkCanvas();
        private readonly RectangleGeometry clipGeometry = new RectangleGeometry();
        private readonly SolidColorBrush transparent = Brushes.Transparent;
        /// <summary>
        /// Stylus point counts of every decoded stroke except the last, taken at the previous
        /// update; they show whether the earlier strokes are unchanged, so that only the tail needs
        /// redrawing.
        /// </summary>
        private readonly List<int> lastDataChangedCounts = new List<int>();
        /// <summary>
        /// 初始化 <see cref="StrokeRenderBehavior"/> 类的新实例。
        /// </summary>
        public StrokeRenderBehavior()
        {
            var type1 = typeof(StrokeCollection);
            // Looks up the internal serializer in the assembly that defines StrokeCollection; if
            // the type, its constructor or DecodeISF is not found, a null result makes
            // construction throw.
            var type2 = type1.Assembly.GetType("MS.Internal.Ink.InkSerializedFormat.StrokeCollectionSerializer");
            var constructor = type2.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { type1 }, null);
            // Creates the serializer around a new StrokeCollection, stored in strokes, and binds
            // DecodeISF to that instance so decodeISF(stream) fills strokes.
            decodeISF = type2.GetMethod("DecodeISF", BindingFlags.Instance | BindingFlags.NonPublic).CreateDelegate<Action<Stream>>(constructor.Invoke(new object[] { strokes = new StrokeCollection() }));
        }
        /// <inheritdoc/>
        protected override void OnAttached()
        {
            memoryStream = new MemoryStream();
            drawingVisual = new DrawingVisual();
            // The brush paints the InkCanvas; hit testing is off and the background is null, so
            // only the strokes appear.
            AssociatedObject.Visual = inkCanvas;
            inkCanvas.IsHitTestVisible = false;
            inkCanvas.Background = default(SolidColorBrush);
            base.OnAttached();
        }
        /// <inheritdoc/>
        protected override void OnDetaching()
        {
            // After detaching, memoryStream and drawingVisual are null, so OnDataChanged ignores
            // further data; the InkCanvas keeps its strokes for a later attach.
            memoryStream?.Close();
            memoryStream = null;
            drawingVisual = null;
            AssociatedObject.Visual = null;
            base.OnDetaching();
        }
        private void OnDataChanged(object newValue)
        {
            // Decoding needs an attached behavior and a non-zero rectangle; otherwise the new
            // value is dropped.
            if (memoryStream != null && drawingVisual != null && rectangle.Width > 0 && rectangle.Height > 0)
            {
                try
                {
                    // Only a byte[] longer than seven bytes is decoded; any other IList<byte>,
                    // null, or a shorter array leaves the shown strokes as they are.
                    if (newValue is byte[] bytes && bytes.Length > 7)
                    {
                        memoryStream.SetLength(0);
                        memoryStream.Write(bytes, 0, bytes.Length);
                        memoryStream.Seek(0, SeekOrigin.Begin);
                        // The serializer appends, so strokes is emptied before DecodeISF refills
                        // it.
                        strokes.Clear();
                        DecodeISF(newValue);
                        // The display update runs later on the InkCanvas dispatcher at DataBind
                        // priority; any exception there or during decoding is swallowed and the
                        // previous strokes stay shown.
                        inkCanvas.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
                        {
                            try
                            {
                                int count = inkCanvas.Strokes.Count;
                                bool replaceAll = false;
                                // An incremental update is possible only when strokes are shown
                                // and the decode has at least as many; each recorded point count
                                // must also match the decoded stroke at the same index. Example: 5
                                // shown, 7 decoded, 4 recorded counts all equal, so the fifth
                                // shown stroke is removed and decoded strokes 4 to 6 are appended.
                                if (strokes.Count >= count && count > 0)
                                {
                                    for (int i = 0; i < lastDataChangedCounts.Count(); i++)
                                    {
                                        if (strokes[i].StylusPoints.Count != lastDataChangedCounts[i])
                                        {
                                            replaceAll = true;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    replaceAll = true;
                                }
                                if (!replaceAll)
                                {
                                    StrokeCollection strokeCollection = new StrokeCollection();
                                    // The last shown stroke is dropped because its point count was
                                    // not recorded and it may have changed.
                                    inkCanvas.Strokes.RemoveAt(count - 1);
                                    for (int j = count - 1; j < strokes.Count; j++)
                                    {
                                        strokeCollection.Add(strokes[j]);
                                    }
                                    inkCanvas.Strokes.Add(CastStrokeCollection(strokeCollection));
                                }
                                else
                                {
                                    // Otherwise the whole displayed collection is swapped for the
                                    // decoded strokes.
                                    inkCanvas.Strokes = CastStrokeCollection(strokes);
                                }
                                // Counts are refreshed only when something was decoded, so an
                                // empty decode keeps the old counts; the last stroke is left out,
                                // so it is always redrawn next time.
                                if (strokes.Count > 0)
                                {
                                    lastDataChangedCounts.Clear();
                                    for (int i = 0; i < (strokes.Count - 1); i++)
                                    {
                                        lastDataChangedCounts.Add(strokes[i].StylusPoints.Count);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }));
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Loads the bytes into memoryStream from the start and runs the bound DecodeISF on it; the
        /// same length check as in OnDataChanged applies.
        /// </summary>
        private void DecodeISF(object newValue)
        {
            if (newValue is byte[] bytes && bytes.Length > 7)
            {
                memoryStream.SetLength(0);
                memoryStream.Write(bytes, 0, bytes.Length);
                memoryStream.Seek(0, SeekOrigin.Begin);
                decodeISF(memoryStream);
            }
        }
        /// <summary>
        /// Sets the clip rectangle to the unscaled canvas size and the InkCanvas to that size times
        /// scale; it is skipped while any of the three is zero. Example: 794 by 1123 at scale 2
        /// gives a 1588 by 2246 InkCanvas and a 794 by 1123 clip.
        /// </summary>
        private void OnCanvasSizeChanged()
        {
            double width = CanvasWidth;
            double height = CanvasHeight;
            if (width != 0 && height != 0 && scale != 0)
            {
                clipGeometry.Rect = rectangle = new Rect(0, 0, width, height);
                inkCanvas.Width = width * scale;
                inkCanvas.Height = height * scale;
            }
        }
        /// <summary>
        /// Caches the new Scale before resizing, because OnCanvasSizeChanged reads the field, not
        /// the property.
        /// </summary>
        private static void OnScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((StrokeRenderBehavior)d).scale = (double)e.NewValue;
            ((StrokeRenderBehavior)d).OnCanvasSizeChanged();
        }
        private static void OnDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((StrokeRenderBehavior)d).OnDataChanged(e.NewValue);
        }
        private static void OnCanvasSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((StrokeRenderBehavior)d).OnCanvasSizeChanged();
        }
    }
}
