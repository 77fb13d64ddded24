/*
 * Draws a fading trail behind a moving point on a transparent ink surface. Start begins the trail,
 * SetPoint adds positions and Stop clears it, and all of them work on the single stroke that Start
 * leaves in the canvas. SetPoint keeps at most 50 points. A 10 ms timer runs only while the
 * control is loaded and drops the oldest point on each tick, so the trail shrinks to one point
 * when input stops. CustomStroke draws the points as overlapping dots whose size and alpha change
 * along the trail.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Ink;
using System.Windows;

namespace MireRa.Controls
{
    public class LaserControl : Border
    {
        private InkCanvas inkCanvas;
        private DispatcherTimer timer;

        public LaserControl()
        {
            // The overlay takes no mouse or stylus input, so strokes come only from Start and
            // SetPoint, and input passes through to the elements beneath it.
            IsHitTestVisible = false;

            inkCanvas = new InkCanvas();
            inkCanvas.Background = new SolidColorBrush(Colors.Transparent);

            Child = inkCanvas;

            this.Loaded += LaserControl_Loaded;
            this.Unloaded += LaserControl_Unloaded;

            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(10);
            timer.Tick += timer_Tick;
        }

        void timer_Tick(object sender, EventArgs e)
        {
            // The count check keeps the last remaining point, so a resting pointer still shows the
            // end marker. With no stroke, as after Stop, the tick does nothing.
            if (inkCanvas.Strokes.Count > 0 && inkCanvas.Strokes.Last().StylusPoints != null && inkCanvas.Strokes.Last().StylusPoints.Count > 1)
            {
                inkCanvas.Strokes.Last().StylusPoints.RemoveAt(0);
            }
        }

        void LaserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            timer.Stop();
        }

        void LaserControl_Loaded(object sender, RoutedEventArgs e)
        {
            timer.Start();
        }

        public void Start(Point pt)
        {
            // Clearing first leaves exactly one stroke, so the first stroke that SetPoint extends
            // and the last stroke that the timer trims are the same one.
            inkCanvas.Strokes.Clear();

            var stylusPointCollection = new StylusPointCollection();
            stylusPointCollection.Add(new StylusPoint(pt.X, pt.Y, 0.5f));

            var stroke = new CustomStroke(stylusPointCollection);
            stroke.DrawingAttributes.Width = 16;
            stroke.DrawingAttributes.Height = 16;
            stroke.DrawingAttributes.Color = Colors.Blue;

            inkCanvas.Strokes.Add(stroke);
        }

        public void SetPoint(Point pt)
        {
            var stroke = inkCanvas.Strokes.FirstOrDefault();

            if (stroke != null)
            {
                stroke.StylusPoints.Add(new StylusPoint(pt.X, pt.Y, 0.5f));

                if (stroke.StylusPoints.Count > 50)
                {
                    stroke.StylusPoints.RemoveAt(0);
                }
            }
        }

        public void Stop()
        {
            inkCanvas.Strokes.Clear();
        }

        public class CustomStroke : Stroke
        {
            public CustomStroke(StylusPointCollection spc)
                : base(spc)
            {
                this.StylusPoints = spc;
            }

            protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
            {
                if (this.StylusPoints.Count > 0)
                {
                    int count = this.StylusPoints.Count;
                    
                    double value = drawingAttributes.Width;
                double maxOpacity = 255;
                // This is integer division before widening: 50 points give 2, and 3 points give
                // 42.
                double opacityDistance = 128 / count;
                Point point = this.StylusPoints[0].ToPoint();
                double opacity = 255;

                    for (int i = 1; i < count; i++)
                    {
                        // Opacity falls by opacityDistance for each segment. With 50 points the
                        // first segment starts at 255 and segment 49 starts at 159.
                        opacity = maxOpacity - (opacityDistance * (i - 1));
                
                        Point par = this.StylusPoints[i].ToPoint(); //get the line end points

                        //Calculate when the previous line end to next line start there is large gap between them.
                        //We simulate the pen with more fluent behavior by adding more pen points in the middle area.
                        Vector v1 = new Vector(point.X, point.Y);
                        // Each segment is filled with dots about 4 units apart. With
                        // opacityDistance 2 and a segment 20 units long, gap is 0.4 and gapCount
                        // is 5, so pathW and pathH step one fifth of the segment each time. A
                        // segment shorter than 4 units still gets one dot.
                        Vector v2 = new Vector(par.X, par.Y) - v1;
                        //gap size
                        double gap = opacityDistance / v2.Length * 4;
                        //gap count
                        int gapCount = ((int)(opacityDistance / gap)) < 1 ? 1 : ((int)(opacityDistance / gap));

                        //centinal path offset
                        double pathW = (par.X - point.X) / gapCount;
                        double pathH = (par.Y - point.Y) / gapCount;

                        // Within a segment, each dot's alpha drops by gap per step. Its radius is
                        // half the stroke width less 0.1 for each point from the end, so with
                        // width 16 and 50 points the first segment uses radius 3.1 and the last
                        // uses 7.9.
                        for (int j = 0; j < gapCount; j++)
                        {
                            //gap opacity
                            SolidColorBrush brush = new SolidColorBrush(Color.FromArgb((byte)(int)(opacity - gap * j), 255, 17, 0));
                            Pen thinPen = new Pen(brush, 1);

                            //draw the single light point
                            drawingContext.DrawEllipse(brush, thinPen, new Point(point.X + pathW * j, point.Y + pathH * j), (value / 2 - 0.1 * (count - i)), (value / 2 - 0.1 * (count - i)));
                        }
                        point = par;
                    }
                    //mark this line     end point
                    SolidColorBrush sb = new SolidColorBrush(Color.FromArgb(255, 255, 17, 0));
                    Pen pen = new Pen(Brushes.White, 2);

                    // The newest point gets a fixed dot of radius 8 with a white outline, whatever
                    // the stroke width is.
                    drawingContext.DrawEllipse(sb, pen, point, 8, 8);

                }
            }
        }
    }
}
