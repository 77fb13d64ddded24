using System.Windows;

namespace MireRa.DrawingBoard.BasicElements.FileControls {
    public sealed partial class ImageDisplayer {
        /// <summary>
        /// A picture is decoded for the control's size, so one whose path came before the control
        /// had a size is loaded once it gets one.
        /// </summary>
        private void ImageDisplayer_SizeChanged(object sender, SizeChangedEventArgs e) {
            if(BitmapSource == null && e.NewSize.Width > 0 && e.NewSize.Height > 0) {
                this.InvalidateImageSource();
            }
        }
    }
}
