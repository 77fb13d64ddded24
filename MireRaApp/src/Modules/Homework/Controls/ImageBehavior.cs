/*
 * Attached properties that let an Image or ImageBrush show a picture downloaded from a URI and
 * cached on disk in a fixed folder under the temp directory. Setting Source marks the target as
 * loading and starts a pool task that downloads the file unless it is already cached and opens it;
 * the continuation runs on a scheduler captured when the class initialises, sets IsFaulted and
 * IsLoading, and assigns either the decoded bitmap or FaultedSource. DefaultSource is applied only
 * while no load is in progress, and GetLocalPath lets other code find an already cached copy.
 */
using MireRa.CommonUtils;
using MireRa.Threading.Tasks;
using MireRa.Windows;
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MireRa.Modules.Homework.Controls
{
    /// <summary>
    /// 为 <see cref="System.Windows.Controls.Image"/> 和 <see cref="System.Windows.Media.ImageBrush"/> 提供图片下载功能的行为
    /// </summary>
    internal static class ImageBehavior
    {
        /// <summary>
        /// Held for each whole check-download-open step, so two requests for the same URI cannot
        /// write one cache file at once; downloads therefore run one at a time.
        /// </summary>
        private static readonly object sync = new object();

        /// <summary>
        /// EndGetBitmapStream runs on this scheduler and sets dependency properties, so the class
        /// must first be used on the UI thread; FromCurrentSynchronizationContext throws if the
        /// initialising thread has no synchronization context.
        /// </summary>
        private static readonly TaskScheduler synchronizationScheduler = TaskScheduler.FromCurrentSynchronizationContext();

        /// <summary>
        /// A fixed folder name, so cached files are reused across runs and shared by every target.
        /// </summary>
        private static readonly string cacheDirectory = Path.Combine(Path.GetTempPath(), "{E9F6A10E-44D1-4F64-8EED-01E79DDFC5A2}");

        /// <summary>
        /// 获取图片缓存目录
        /// </summary>
        public static string CacheDirectory
        {
            get
            {
                return cacheDirectory;
            }
        }

        /// <summary>
        /// <see cref="SourceProperty"/> 附加属性的访问器
        /// </summary>
        public static Uri GetSource(DependencyObject obj)
        {
            return (Uri)obj.GetValue(SourceProperty);
        }

        /// <summary>
        /// <see cref="SourceProperty"/> 附加属性的修改器
        /// </summary>
        public static void SetSource(DependencyObject obj, Uri value)
        {
            obj.SetValue(SourceProperty, value);
        }

        /// <summary>
        /// <see cref="DefaultSourceProperty"/> 附加属性的访问器
        /// </summary>
        public static ImageSource GetDefaultSource(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(DefaultSourceProperty);
        }

        /// <summary>
        /// <see cref="DefaultSourceProperty"/> 附加属性的修改器
        /// </summary>
        public static void SetDefaultSource(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(DefaultSourceProperty, value);
        }

        /// <summary>
        /// <see cref="FaultedSourceProperty"/> 附加属性的访问器
        /// </summary>
        public static ImageSource GetFaultedSource(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(FaultedSourceProperty);
        }

        /// <summary>
        /// <see cref="FaultedSourceProperty"/> 附加属性的修改器
        /// </summary>
        public static void SetFaultedSource(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(FaultedSourceProperty, value);
        }

        /// <summary>
        /// <see cref="IsLoadingProperty"/> 附加属性的访问器
        /// </summary>
        public static bool GetIsLoading(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsLoadingProperty);
        }

        private static void SetIsLoading(DependencyObject obj, bool value)
        {
            obj.SetValue(IsLoadingPropertyKey, value);
        }

        /// <summary>
        /// <see cref="IsFaultedProperty"/> 附加属性的访问器
        /// </summary>
        public static bool GetIsFaulted(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsFaultedProperty);
        }

        private static void SetIsFaulted(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFaultedPropertyKey, value);
        }

        /// <summary>
        /// Returns the cached file for url only if it was already downloaded, otherwise null; new
        /// Uri throws UriFormatException for a relative or malformed string.
        /// </summary>
        public static string GetLocalPath(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return null;
            }

            string localFileName = Path.Combine(cacheDirectory, GetLocalFileName(new Uri(url)));
            return File.Exists(localFileName) ? localFileName : null;
        }

        /// <summary>
        /// Source 附加属性
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.RegisterAttached("Source", typeof(Uri), typeof(ImageBehavior),
            new PropertyMetadata(null, OnSourceChanged));

        /// <summary>
        /// DefaultSource 附加属性
        /// </summary>
        public static readonly DependencyProperty DefaultSourceProperty =
            DependencyProperty.RegisterAttached("DefaultSource", typeof(ImageSource), typeof(ImageBehavior),
            new PropertyMetadata(null, OnDefaultSourceChanged));

        /// <summary>
        /// FaultedSource 附加属性
        /// </summary>
        public static readonly DependencyProperty FaultedSourceProperty =
            DependencyProperty.RegisterAttached("FaultedSource", typeof(ImageSource), typeof(ImageBehavior),
            new PropertyMetadata(null));

        private static readonly DependencyPropertyKey IsLoadingPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly("IsLoading", typeof(bool), typeof(ImageBehavior),
            new PropertyMetadata(false));

        /// <summary>
        /// <see cref="IsLoadingPropertyKey"/> 的依赖属性
        /// </summary>
        public static readonly DependencyProperty IsLoadingProperty = IsLoadingPropertyKey.DependencyProperty;

        /// <summary>
        /// IsFaulted 只读附加属性的键
        /// </summary>
        public static readonly DependencyPropertyKey IsFaultedPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly("IsFaulted", typeof(bool), typeof(ImageBehavior),
            new PropertyMetadata(false));

        /// <summary>
        /// <see cref="IsFaultedPropertyKey"/> 的依赖属性
        /// </summary>
        public static readonly DependencyProperty IsFaultedProperty = IsFaultedPropertyKey.DependencyProperty;

        /// <summary>
        /// Names the cache file by the upper-case hex MD5 of the URI's original string plus the
        /// extension of its path, so an address ending in /a/b.png maps to 32 hex digits followed
        /// by ".png". The same string always hits the same file, while two spellings of one address
        /// get separate entries.
        /// </summary>
        private static string GetLocalFileName(Uri uri)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder builder = new StringBuilder(32);

                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(uri.OriginalString)))
                {
                    builder.Append(b.ToString("X2"));
                }

                return builder.ToString() + Path.GetExtension(uri.LocalPath);
            }
        }

        /// <summary>
        /// Runs on a pool thread with the target and URI as state; any download or open exception
        /// faults the task and is handled in EndGetBitmapStream.
        /// </summary>
        private static Tuple<DependencyObject, FileStream> BeginGetBitmapStream(Tuple<DependencyObject, Uri> state)
        {
            lock (sync)
            {
                using (WebClient client = new WebClient())
                {
                    Uri uri = state.Item2;
                    string localFileName = Path.Combine(cacheDirectory, GetLocalFileName(uri));
                    
                    if (!Directory.Exists(cacheDirectory))
                    {
                        Directory.CreateDirectory(cacheDirectory);
                    }

                    if (!File.Exists(localFileName))
                    {
                        client.DownloadFile(uri, localFileName);
                    }

                    // The stream is returned open; it is passed to BitmapImage in
                    // CreateImageSource, or disposed in the catch of EndGetBitmapStream.
                    return Tuple.Create(state.Item1, File.OpenRead(localFileName));
                }
            }
        }

        /// <summary>
        /// Called after the download task whether it succeeded or faulted, because ContinueWith is
        /// used without continuation options.
        /// </summary>
        private static void EndGetBitmapStream(Task<Tuple<DependencyObject, FileStream>> task)
        {
            DependencyObject d = null;
            ImageSource faultedSource = null;

            if (task.IsFaulted)
            {
                // Result is unavailable on a faulted task, so the target is recovered from
                // AsyncState, the tuple passed to StartNew.
                Tuple<DependencyObject, Uri> state = task.AsyncState as Tuple<DependencyObject, Uri>;
                Logger.Log.Warning(string.Format("图片“{0}”下载失败！详细信息：{1}{2}", state.Item2.ToString(), Environment.NewLine, task.Exception.ToString()));
                if ((d = state.Item1) != null)
                {
                    faultedSource = GetFaultedSource(d);
                    SetIsFaulted(d, true);
                }
            }
            else if (task.Result != null)
            {
                SetIsFaulted(d = task.Result.Item1, false);
            }

            try
            {
                SetIsLoading(d, false);
                // On success faultedSource is null, so the bitmap is decoded. On a fault with no
                // FaultedSource set, the ?? reaches task.Result, which rethrows the task's
                // exception and lands in the catch, where the same null FaultedSource is assigned.
                // SetCurrentValue keeps any binding on the image property in place.
                d.SetCurrentValue(GetKnownImageSourceProperty(d), faultedSource ?? CreateImageSource(task.Result.Item2));
            }
            catch (Exception ex)
            {
                // Only a successful download has a stream; it is closed and the cache file
                // deleted, so a file that fails to decode is downloaded again next time.
                if (!task.IsFaulted && task.Result != null && task.Result.Item2 != null)
                {
                    task.Result.Item2.Dispose();
                    File.Delete(task.Result.Item2.Name);
                }

                d.SetCurrentValue(GetKnownImageSourceProperty(d), GetFaultedSource(d));
                Logger.Log.Error("图片解析失败：", ex);
            }
        }

        /// <summary>
        /// Rotation is read before EndInit, and the stream is rewound afterwards because
        /// GetRotation leaves it wherever BitmapFrame stopped reading.
        /// </summary>
        private static ImageSource CreateImageSource(FileStream fileStream)
        {
            BitmapImage image = new BitmapImage();

            image.BeginInit();
            image.StreamSource = fileStream;
            image.Rotation = GetRotation(fileStream);

            if (fileStream.CanSeek)
            {
                fileStream.Seek(0, SeekOrigin.Begin);
            }

            image.EndInit();
            return image.Frozen<BitmapImage>();
        }

        /// <summary>
        /// Reads the EXIF Orientation tag (274) in the APP1 block. Values 1 to 8 map in pairs to 0,
        /// 180, 90 and 270 degrees clockwise, so 6 gives Rotate90; the mirrored values 2, 4, 5 and
        /// 7 get only the rotation of their pair. Missing metadata, a missing tag or a null value
        /// gives Rotate0.
        /// </summary>
        private static Rotation GetRotation(FileStream fileStream)
        {
            if (fileStream.CanSeek)
            {
                fileStream.Seek(0L, SeekOrigin.Begin);
            }

            BitmapMetadata metadata = BitmapFrame.Create(fileStream,
                BitmapCreateOptions.DelayCreation | BitmapCreateOptions.IgnoreColorProfile,
                BitmapCacheOption.None)
                .Metadata as BitmapMetadata;

            if (metadata == null || metadata.ContainsQuery("/app1/{ushort=0}/{ushort=274}") == false)
            {
                return Rotation.Rotate0;
            }

            object rotation = metadata.GetQuery("/app1/{ushort=0}/{ushort=274}");

            if (rotation == null)
            {
                return Rotation.Rotate0;
            }

            // A parsed value outside 1 to 8 falls to Rotate0.
            switch (ushort.Parse(rotation.ToString()))
            {
                // 0度旋转
                case 1:
                case 2:
                    return Rotation.Rotate0;
                // 顺时180度旋转
                case 3:
                case 4:
                    return Rotation.Rotate180;
                // 顺时针90度旋转
                case 5:
                case 6:
                    return Rotation.Rotate90;
                // 顺时针270度旋转
                case 7:
                case 8:
                    return Rotation.Rotate270;
                default:
                    return Rotation.Rotate0;
            }
        }

        /// <summary>
        /// Only Image and ImageBrush are handled; any other target throws NotSupportedException as
        /// soon as an image has to be assigned.
        /// </summary>
        private static DependencyProperty GetKnownImageSourceProperty(DependencyObject d)
        {
            if (d is Image)
            {
                return Image.SourceProperty;
            }

            if (d is ImageBrush)
            {
                return ImageBrush.ImageSourceProperty;
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Only a Uri value starts a load; setting Source to null leaves the current image and
        /// loading state as they are.
        /// </summary>
        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is Uri)
            {
                SetIsLoading(d, true);

                Task.Factory
                    .StartNew(BeginGetBitmapStream, Tuple.Create(d, (Uri)e.NewValue))
                    .ContinueWith(EndGetBitmapStream, synchronizationScheduler);
            }
        }

        private static void OnDefaultSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // 当正在加载时，就不调用设置默认图片了
            if (e.NewValue is ImageSource && !GetIsLoading(d))
            {
                d.SetCurrentValue(GetKnownImageSourceProperty(d), e.NewValue);
            }
        }
    }
}
