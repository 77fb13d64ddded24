// Stand-in for AForge.Controls' video player, as a WPF element (the program hosts it in XAML as
// aforge:VideoPlayer): it starts its VideoSource, hands each frame to NewFrame (by ref) and shows it; errors
// while showing a frame go to ExceptionEvent. Members are those PhotoWindow and PhotoWindowViewModel call.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;
using AForge.Video;

namespace AForge.Controls
{
    public class VideoPlayer : System.Windows.Controls.Image
    {
        public delegate void NewFrameHandler(object sender, ref Bitmap image);

        public event NewFrameHandler NewFrame;

        public event Action<Exception> ExceptionEvent;

        public IVideoSource VideoSource { get; set; }

        public bool IsRunning
        {
            get { return VideoSource != null && VideoSource.IsRunning; }
        }

        public void Start()
        {
            if (VideoSource == null) return;
            VideoSource.NewFrame += VideoSource_NewFrame;
            VideoSource.Start();
        }

        public void SignalToStop()
        {
            if (VideoSource == null) return;
            VideoSource.NewFrame -= VideoSource_NewFrame;
            VideoSource.SignalToStop();
        }

        private void VideoSource_NewFrame(object sender, NewFrameEventArgs eventArgs)
        {
            try
            {
                Bitmap frame = (Bitmap)eventArgs.Frame.Clone();
                NewFrame?.Invoke(this, ref frame);
                var stream = new MemoryStream();
                using (frame)
                {
                    frame.Save(stream, ImageFormat.Bmp);
                }
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = stream;
                    image.EndInit();
                    stream.Dispose();
                    Source = image;
                }));
            }
            catch (Exception ex)
            {
                ExceptionEvent?.Invoke(ex);
            }
        }
    }
}
