/*
 * Lets markup show an image that may still be downloading by setting it onto a chosen dependency
 * property once it is ready. The attached Property names the target property, Original supplies
 * the BitmapSource, and Failed is the image shown if downloading or decoding fails. Setting
 * Original creates a small event sink. The sink either applies the image at once or waits for the
 * source's download events and then applies the image or the failure image. The sink writes only
 * while Original still refers to its source, so replacing Original makes older results stale.
 * Because an already-loaded image is applied at once, Property must be set before Original.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using JetBrains.Annotations;
namespace MireRa.Windows.Media.Imaging
{
    /// <summary>
    /// 表示以本机化方式获取图像的类。
    /// </summary>
    public static class ImageSourceService
    {
        /// <summary>
        /// 获取当前图像要设置的依赖属性。
        /// </summary>
        public static readonly DependencyProperty PropertyProperty = DependencyProperty.RegisterAttached("Property", typeof(DependencyProperty), typeof(ImageSourceService), new PropertyMetadata(default(DependencyProperty)));
        /// <summary>
        /// 获取属于动态获取图像的原始文件。
        /// </summary>
        public static readonly DependencyProperty OriginalProperty = DependencyProperty.RegisterAttached("Original", typeof(ImageSource), typeof(ImageSourceService), new PropertyMetadata(default(ImageSource), OnOriginalChanged));
        /// <summary>
        /// 获取当获取图像失败时显示的图像。
        /// </summary>
        public static readonly DependencyProperty FailedProperty = DependencyProperty.RegisterAttached("Failed", typeof(ImageSource), typeof(ImageSourceService), new PropertyMetadata(default(ImageSource)));
        /// <summary>
        /// 初始化 <see cref="ImageSourceService"/> 类的静态成员。
        /// </summary>
        static ImageSourceService()
        {
            // The static constructor adds TLS 1.2 process-wide for all ServicePointManager
            // connections, keeping whatever the process had set, the first time this type is
            // used; the system default is left as it is.
            if (ServicePointManager.SecurityProtocol != 0) ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
        }
        /// <summary>
        /// 获取当前图像要设置的依赖属性。
        /// </summary>
        /// <param name="obj">获取图像的 <see cref="Image"/> 对象。</param>
        public static DependencyProperty GetProperty([NotNull]this DependencyObject obj) => (DependencyProperty)obj.GetValue(PropertyProperty);
        /// <summary>
        /// 设置当前图像要设置的依赖属性。
        /// </summary>
        /// <param name="obj">获取图像的 <see cref="Image"/> 对象。</param>
        public static void SetProperty([NotNull]this DependencyObject obj, DependencyProperty value) => obj.SetValue(PropertyProperty, value);
        /// <summary>
        /// 获取属于动态获取图像的原始文件。
        /// </summary>
        /// <param name="obj">需要获取动态图像的 <see cref="ImageSource"/> 对象。</param>
        public static ImageSource GetOriginal([NotNull]this DependencyObject obj) => (ImageSource)obj.GetValue(OriginalProperty);
        /// <summary>
        /// 设置属于动态获取图像的原始文件。
        /// </summary>
        /// <param name="obj">需要获取动态图像的 <see cref="ImageSource"/> 对象。</param>
        /// <param name="value">要设置的值。</param>
        public static void SetOriginal([NotNull]this DependencyObject obj, ImageSource value) => obj.SetValue(OriginalProperty, value);
        /// <summary>
        /// 获取当获取图像失败时显示的图像。
        /// </summary>
        /// <param name="obj">需要获取动态图像的 <see cref="ImageSource"/> 对象。</param>
        public static ImageSource GetFailed([NotNull]this DependencyObject obj) => (ImageSource)obj.GetValue(FailedProperty);
        /// <summary>
        /// 设置当获取图像失败时显示的图像。
        /// </summary>
        /// <param name="obj">需要获取动态图像的 <see cref="ImageSource"/> 对象。</param>
        /// <param name="value">要设置的值。</param>
        public static void SetFailed([NotNull]this DependencyObject obj, ImageSource value) => obj.SetValue(FailedProperty, value);
        /// <summary>
        /// Setting Original to anything other than a BitmapSource, including clearing it to null,
        /// throws InvalidOperationException.
        /// </summary>
        private static void OnOriginalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is BitmapSource source)
            {
                BitmapSourceEventSink.Attach(d, source);
            }
            else
            {
                throw new InvalidOperationException($"仅支持派生自“{typeof(BitmapSource)}”类型的图像。");
            }
        }
        /// <summary>
        /// Holds one target and source pair; while the source downloads, its event subscriptions
        /// keep the sink reachable, and otherwise it is dropped right after its constructor applies
        /// the image.
        /// </summary>
        private sealed class BitmapSourceEventSink
        {
            private readonly DependencyObject target;
            private readonly BitmapSource source;
            private BitmapSourceEventSink(DependencyObject target, BitmapSource source)
            {
                this.target = target;
                this.source = source;
                // A source still downloading is applied when DownloadCompleted fires, and either
                // failure event switches to the Failed image; a loaded source is applied
                // immediately.
                if (source.IsDownloading)
                {
                    source.DownloadCompleted += Source_DownloadCompleted;
                    source.DownloadFailed += Source_Failed;
                    source.DecodeFailed += Source_Failed;
                }
                else
                {
                    SetCurrentValue(source);
                }
            }
            private void Source_DownloadCompleted(object sender, EventArgs e)
            {
                // For a source that is not frozen, all three subscriptions are removed before the
                // result is applied, so later events from that source are not handled.
                DetachHandlers(sender);
                SetCurrentValue(sender);
            }
            private void Source_Failed(object sender, ExceptionEventArgs e)
            {
                DetachHandlers(sender);
                // If no Failed image is set, GetFailed returns null and SetCurrentValue leaves the
                // target unchanged.
                SetCurrentValue(target.GetFailed());
            }
            private void DetachHandlers(object sender)
            {
                if (sender is BitmapSource source && !source.IsFrozen)
                {
                    source.DownloadCompleted -= Source_DownloadCompleted;
                    source.DownloadFailed -= Source_Failed;
                    source.DecodeFailed -= Source_Failed;
                }
            }
            private void SetCurrentValue(object sender)
            {
                // Applies only while Original still refers to this sink's source, so a slow
                // download finishing after Original was replaced does not overwrite the newer
                // image; nothing happens when Property is unset.
                if (ReferenceEquals(target.GetOriginal(), source) && sender is ImageSource image && target.GetProperty() is DependencyProperty property)
                {
                    // SetCurrentValue changes the effective value without replacing a binding or
                    // local value already on that property.
                    target.SetCurrentValue(property, image);
                }
            }
            /// <summary>
            /// Constructing the sink does all the work; the instance is not stored.
            /// </summary>
            internal static void Attach(DependencyObject target, BitmapSource source) => new BitmapSourceEventSink(target, source);
        }
    }
}
