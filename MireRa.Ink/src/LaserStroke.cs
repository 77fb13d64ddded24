/*
 * Draws a stroke as a filled outline in its own colour, and makes its opacity pulse while it is
 * alive. A 100 ms DispatcherTimer started in the constructor moves the alpha by 0.1 on each tick,
 * writes the colour back and raises OnUpdateEvent. Dispose stops the timer and sets full opacity
 * again.
 */
using System;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace MireRa.Ink
{
    public class LaserStroke : CustomStroke
    {
        private bool isAdd;
        private DispatcherTimer opacityTimer;
        public event Action OnUpdateEvent;
        public LaserStroke(StylusPointCollection stylusPoints, DrawingAttributes drawingAttributes, int type = 4) : base(stylusPoints, drawingAttributes, type)
        {
            this.StylusPoints = stylusPoints;

            opacityTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(100)
            };
            opacityTimer.Tick += ChangeOpacity;
            opacityTimer.Start();
        }

        protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
        {
            Geometry geometry = GetGeometry();
            drawingContext.DrawGeometry(new SolidColorBrush(drawingAttributes.Color), new System.Windows.Media.Pen(new SolidColorBrush(drawingAttributes.Color), 0.01), geometry);
        }

        private void ChangeOpacity(object sender, EventArgs e)
        {
            // Color is a value type, so the changed copy only takes effect once it is assigned
            // back below.
            Color color = DrawingAttributes.Color;
            if (isAdd)
            {
                color.ScA += 0.1f;
            }
            else
            {
                color.ScA -= 0.1f;
            }
            // isAdd starts false, so the first ticks fade. Reaching 1 turns toward fading, and
            // reaching 0.1 or less turns toward brightening.
            if (color.ScA >= 1)
            {
                isAdd = false;
            }
            else if (color.ScA <= 0.1f)
            {
                isAdd = true;
            }
            DrawingAttributes.Color = color;
            OnUpdateEvent?.Invoke();
        }

        public override void Dispose()
        {
            if (opacityTimer != null)
            {
                opacityTimer.Stop();
                opacityTimer = null;
            }
            Color color = DrawingAttributes.Color;
            color.ScA = 1;
            DrawingAttributes.Color = color;
        }
    }
}
