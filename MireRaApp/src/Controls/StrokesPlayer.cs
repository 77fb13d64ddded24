using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System;
using System.Windows.Threading;
using System.Windows;
using System.Linq;

namespace MireRa.Controls
{
    /// <summary>
    /// An InkCanvas that plays a selected StrokeCollection over time
    /// </summary>
    public class StrokesPlayer : InkCanvas
    {
        public event Action NotifyEvent;

        private DispatcherTimer timer;
        /// <summary>
        /// currentStroke is the stroke being rebuilt, i indexes the source stroke and j the point within it.
        /// </summary>
        private Stroke currentStroke;
        private StrokeCollection data;
        private int i, j;
        /// <summary>
        /// A tick every 20 ms drawing pointsPerTick points gives 50, 100 or 200 points per second for pointsPerTick 1,
        /// 2 or 4.
        /// </summary>
        private int interval = 20, gap = 4, pointsPerTick = 2;

        private void OnNotify()
        {
            if (NotifyEvent != null)
            {
                NotifyEvent();
            }
        }

        public StrokesPlayer()
            : base()
        {
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(interval);
            timer.Tick += TimerProc;
        }

        /// <summary>
        /// Sets the StrokeCollection that will be used
        /// </summary>
        public void SetData(StrokeCollection sc)
        {
            // Null or empty collections are ignored and the earlier data is kept.
            if (sc != null && sc.Count > 0)
            {
                data = sc;
            }
        }

        /// <summary>
        /// Starts replays the selected StrokeCollection
        /// </summary>
        public void Play()
        {
            if (data == null)
            {
                return;
            }

            // If the last playback finished, it restarts from the beginning; otherwise it resumes.
            // Strokes cannot be empty here, because the counts match and data is non-empty.
            if (this.Strokes.Count == data.Count && this.Strokes.Last().StylusPoints.Count == data.Last().StylusPoints.Count)
            {
                Reset();
            }

            if (timer != null)
            {
                timer.Start();
            }
        }

        /// <summary>
        /// Pauses the play.
        /// </summary>
        public void Pause()
        {
            if (data == null)
            {
                return;
            }

            if (timer != null)
            {
                timer.Stop();
            }
        }

        /// <summary>
        /// Stops this instance.
        /// </summary>
        public void Stop()
        {
            if (timer != null)
            {
                timer.Stop();
            }

            Reset();

            if (data != null)
            {
                // Stop leaves the whole recording shown at once.
                this.Strokes.Add(data);
            }
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public void Reset()
        {
            i = 0;
            j = 0;
            currentStroke = null;
            this.Strokes.Clear();
        }

        /// <summary>
        /// Makes the animation half the speed defined in the recording
        /// </summary>
        public void HalfSpeed()
        {
            if (timer != null)
            {
                pointsPerTick = 1;
            }
        }

        /// <summary>
        /// Makes the animation play as fast as defined in the recording (default)
        /// </summary>
        public void OneSpeed()
        {
            if (timer != null)
            {
                pointsPerTick = 2;
            }
        }

        /// <summary>
        /// Makes the animation twice as fast as defined in the recording
        /// </summary>
        public void TwoSpeed()
        {
            if (timer != null)
            {
                pointsPerTick = 4;
            }
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            this.Strokes.Clear();

            if (timer != null)
            {
                timer.Stop();
                // After this, Play, Pause, Stop and the speed methods no longer touch the timer or
                // pointsPerTick.
                timer = null;
            }
        }

        /// <summary>
        /// The timer tick
        /// </summary>

        private void TimerProc(object sender, EventArgs e)
        {
            if (data == null)
            {
                return;
            }

            // as long as there are strokes in the
            // collections, we draw new strokes
            if (data.Count > i)
            {
                // draw a few points
                for (int x = 0; x < pointsPerTick; x++)
                {
                    if (data[i].StylusPoints.Count > j)
                    {
                        StylusPoint sp = data[i].StylusPoints[j];

                        // prepare next stroke
                        if (currentStroke == null)
                        {
                            StylusPointCollection firstPoints = new StylusPointCollection();
                            firstPoints.Add(sp);
                            currentStroke = new Stroke(firstPoints);
                            // Cloned, so the replayed stroke does not share attributes with the
                            // recording.
                            currentStroke.DrawingAttributes = data[i].DrawingAttributes.Clone();
                            this.Strokes.Add(currentStroke);
                        }
                        // add points to the stroke one by one
                        else
                        {
                            currentStroke.StylusPoints.Add(sp);
                        }
                        j++;
                    }
                    else
                    {
                        // After a stroke's last point, j keeps counting as idle steps. With gap 4,
                        // that makes 6 steps of pause before the next stroke.
                        if (j > data[i].StylusPoints.Count + gap)
                        {
                            i++;
                            j = 0;
                            currentStroke = null;
                            // Ends the tick early so the next stroke starts on a fresh tick.
                            return;
                        }
                        else
                        {
                            j++;
                        }
                    }
                }
            }
            else
            {
                // Once every stroke is drawn, the timer stops and listeners are notified.
                timer.Stop();
                OnNotify();
            }
        }
    }
}
