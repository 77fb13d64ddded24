/*
 * Plays an animated GIF through a single BitmapSource. The constructor decodes every frame and
 * draws each one over the picture built so far, then stores the result as a frozen full-size
 * snapshot along with that frame's delay. A DispatcherTimer moves an index through those
 * snapshots, and every size, format and pixel member reads from the snapshot at that index. Clones
 * share the snapshots and the index but get no timer of their own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace MireRa.Windows.Media.Imaging
{
    /// <summary>
    /// An animated GIF as one bitmap: it shows the frames in turn, each for the delay the file
    /// gives it (10 ms units, 100 ms when none), and tells the elements showing it of each change.
    /// </summary>
    public sealed class AnimateBitmap : BitmapSource, IDisposable
    {
        /// <summary>
        /// Fully composed, frozen snapshots in playback order, each the size of the first frame;
        /// CopyFrom puts these same objects into clones.
        /// </summary>
        private readonly List<BitmapSource> frames = new List<BitmapSource>();
        /// <summary>
        /// Runs in step with frames: the delay at an index belongs to the frame at that index.
        /// </summary>
        private readonly List<TimeSpan> delays = new List<TimeSpan>();
        private DispatcherTimer timer;
        private int index;

        /// <summary>
        /// Used only by CreateInstanceCore; CopyFrom fills the empty lists afterwards.
        /// </summary>
        private AnimateBitmap()
        {
        }

        /// <summary>
        /// Decodes every frame of the file (each drawn over the frames before it); with
        /// <paramref name="autoStart"/> the animation starts at once.
        /// </summary>
        public AnimateBitmap(string path, bool autoStart)
        {
            BitmapDecoder decoder;
            // BitmapCacheOption.OnLoad decodes the pixels before Create returns, so the frames
            // stay usable after the stream is closed.
            using (Stream stream = File.OpenRead(path))
            {
                decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            }
            int width = decoder.Frames[0].PixelWidth, height = decoder.Frames[0].PixelHeight;
            RenderTargetBitmap canvas = null;
            foreach (BitmapFrame frame in decoder.Frames)
            {
                var metadata = frame.Metadata as BitmapMetadata;
                // Where this frame sits inside the full picture; when the metadata has no value,
                // it is drawn at 0,0.
                double left = ReadQuery(metadata, "/imgdesc/Left", 0), top = ReadQuery(metadata, "/imgdesc/Top", 0);
                // GIF delays count in 10 ms units: a value of 5 gives 50 ms, a missing value gives
                // 10 and so 100 ms, and 0 is raised to 1, which gives 10 ms.
                delays.Add(TimeSpan.FromMilliseconds(Math.Max(1, ReadQuery(metadata, "/grctlext/Delay", 10)) * 10));
                var visual = new DrawingVisual();
                using (DrawingContext dc = visual.RenderOpen())
                {
                    // The previous snapshot goes underneath, so the new frame only replaces the
                    // pixels inside its own rectangle.
                    if (canvas != null) dc.DrawImage(canvas, new Rect(0, 0, width, height));
                    dc.DrawImage(frame, new Rect(left, top, frame.PixelWidth, frame.PixelHeight));
                }
                // A new bitmap for each frame leaves the snapshots already stored unchanged; at 96
                // dpi its size in device-independent units equals its size in pixels.
                canvas = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                canvas.Render(visual);
                canvas.Freeze();
                frames.Add(canvas);
            }
            if (autoStart) Start();
        }

        private static double ReadQuery(BitmapMetadata metadata, string query, double fallback)
        {
            try
            {
                // A null metadata object yields the fallback, and the catch below also returns the
                // fallback when the query cannot be read or converted.
                object value = metadata?.GetQuery(query);
                return value == null ? fallback : Convert.ToDouble(value);
            }
            catch (Exception)
            {
                return fallback;
            }
        }

        private BitmapSource Current => frames[index];

        /// <summary>
        /// Starts (or goes on with) the animation.
        /// </summary>
        public void Start()
        {
            // A single frame has nothing to animate, and a running timer means a repeated call
            // does nothing; the index is kept, so playback resumes from the frame last shown.
            if (frames.Count < 2 || timer != null) return;
            timer = new DispatcherTimer { Interval = delays[index] };
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Wraps to the start: with 3 frames, index 2 moves on to 0.
            index = (index + 1) % frames.Count;
            timer.Interval = delays[index];
            // Together these two calls raise the Freezable Changed notification, so the elements
            // showing this bitmap redraw with the new frame.
            WritePreamble();
            WritePostscript();
        }

        /// <summary>
        /// Stops the animation.
        /// </summary>
        public void Dispose()
        {
            // A second call finds no timer and does nothing; the frames are kept, so Start can run
            // again later.
            if (timer != null)
            {
                timer.Stop();
                timer.Tick -= Timer_Tick;
                timer = null;
            }
        }

        /// <summary>
        /// Every metric comes from the current snapshot, and all snapshots share the size of the
        /// first frame.
        /// </summary>
        public override int PixelWidth => Current.PixelWidth;

        public override int PixelHeight => Current.PixelHeight;

        public override double DpiX => Current.DpiX;

        public override double DpiY => Current.DpiY;

        public override PixelFormat Format => Current.Format;

        public override BitmapPalette Palette => Current.Palette;

        public override double Width => Current.Width;

        public override double Height => Current.Height;

        public override void CopyPixels(Int32Rect sourceRect, Array pixels, int stride, int offset)
        {
            Current.CopyPixels(sourceRect, pixels, stride, offset);
        }

        public override void CopyPixels(Array pixels, int stride, int offset)
        {
            Current.CopyPixels(pixels, stride, offset);
        }

        public override void CopyPixels(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            Current.CopyPixels(sourceRect, buffer, bufferSize, stride);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new AnimateBitmap();
        }

        protected override void CloneCore(Freezable source)
        {
            base.CloneCore(source);
            // The clone starts at the same frame but does not animate until Start is called on it.
            CopyFrom((AnimateBitmap)source);
        }

        protected override void CloneCurrentValueCore(Freezable source)
        {
            base.CloneCurrentValueCore(source);
            CopyFrom((AnimateBitmap)source);
        }

        private void CopyFrom(AnimateBitmap source)
        {
            frames.AddRange(source.frames);
            delays.AddRange(source.delays);
            index = source.index;
        }
    }
}
