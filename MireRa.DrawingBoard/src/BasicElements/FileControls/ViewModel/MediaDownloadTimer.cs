/*
 * Reference-counts a DispatcherTimer that runs the given tick handler: only the first Start starts
 * it, only the Stop that brings the count from 1 to 0 stops it, and Drop zeroes the count and
 * stops it at once.
 */
using System;
using System.Windows.Threading;

namespace MireRa.DrawingBoard.BasicElements.FileControls.ViewModel {
    public class MediaDownloadTimer {
        private int Interval;

        private DispatcherTimer timer = new DispatcherTimer();
        public MediaDownloadTimer(TimeSpan sp, EventHandler tick) {
            timer.Interval = sp;
            timer.Tick += tick;
        }

        public void Start() {
            if (Interval++ == 0) {
                timer.Start();
            }
        }

        public void Stop() {
            if (Interval-- == 1) {
                timer.Stop();
            }
        }
        public void Drop() {
            Interval = 0;
            timer.Stop();
        }
    }
}
