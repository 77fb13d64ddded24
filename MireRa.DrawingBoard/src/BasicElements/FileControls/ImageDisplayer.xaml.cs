/*
 * Shows the image file named by the data context's SourcePath and lets the user clip it inside its
 * parent DesignerItem. Animated GIFs load as an AnimateBitmap, and other images load as a frozen
 * BitmapImage decoded near the item's size with the rotation reported for the file. Setting
 * IsClipping switches the parent item between normal editing and clip mode. The OK command moves
 * and resizes the item's ArrangementModel to the clip bounds, writes the clipped picture as a new
 * PNG and points the FileModel at it, and that change flows back through the PathSource binding to
 * reload the image. Cancel puts back the last committed clip.
 */
using MireRa.Controls;
using MireRa.CommonUtils;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MireRa.DrawingBoard.BasicElements.FileControls.FileInterface;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Model;
using MireRa.DrawingBoard.Model.FileControls;
using MireRa.Windows;
using MireRa.Windows.Media.Imaging;

namespace MireRa.DrawingBoard.BasicElements.FileControls {
    /// <summary>
    /// 图片展示控件UserControl，支持GIF动画、图像剪裁、图像旋转
    /// </summary>
    public sealed partial class ImageDisplayer : IFileControl, INotifyPropertyChanged {
        /// <summary>
        /// Follows the parent item's RotateAngle through the binding made in the Loaded handler,
        /// and CoerceAngle snaps every incoming value to 0, 90, 180 or 270.
        /// </summary>
        private static readonly DependencyProperty AngleProperty
            = DependencyProperty.Register("Angle", typeof(double), typeof(ImageDisplayer), new PropertyMetadata(0.0, null, CoerceAngle));

        /// <summary>
        /// Bound to the data context's SourcePath in the constructor. ClipBitmapImage also reads it
        /// to choose the folder where it writes clipped PNGs.
        /// </summary>
        private static readonly DependencyProperty PathSourceProperty
            = DependencyProperty.Register("PathSource", typeof(string), typeof(ImageDisplayer), new PropertyMetadata(null, OnPathSourceChanged));

        private static readonly DependencyPropertyKey BitmapSourcePropertyKey
            = DependencyProperty.RegisterReadOnly("BitmapSource", typeof(BitmapSource), typeof(ImageDisplayer), new PropertyMetadata());

        public static readonly DependencyProperty BitmapSourceProperty = BitmapSourcePropertyKey.DependencyProperty;

        /// <summary>
        /// Kept so that ReleaseObject can dispose the GIF player.
        /// </summary>
        private AnimateBitmap animateBitmap;
        /// <summary>
        /// Set by the first OK only, so every later clip is rendered from the full picture and
        /// never from an image that was already clipped.
        /// </summary>
        private BitmapSource originalBitmap;

        /// <summary>
        /// 当剪裁成功完成之后，保存下剪裁图
        /// </summary>
        private BitmapSource clippedBitmap;

        /// <summary>
        /// 当开始剪裁时，保存下剪裁前的矩形
        /// </summary>
        private Rect adjustedRect;

        /// <summary>
        /// 保存图片源的PixelWidth，如果小于Item.Width则进行更改
        /// </summary>
        private int pixelWidth;

        /// <summary>
        /// 保存图片源的PixelHeight，如果小于Item.Height则进行更改
        /// </summary>
        private int pixelHeight;

        /// <summary>
        /// 当开始剪裁后，保存下矩形的Width，只有当OK之后才进行更改
        /// </summary>
        private uint originalWidth;

        /// <summary>
        /// 当开始剪裁后，保存下矩形的Height，只有当OK之后才进行更改
        /// </summary>
        private uint originalHeight;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 获取图像源
        /// </summary>
        public BitmapSource BitmapSource {
            get { return (BitmapSource) GetValue(BitmapSourceProperty); }
            private set {
                if(Equals(BitmapSource, value)) return;
                SetValue(BitmapSourcePropertyKey, value);
                // OK and Cancel build a new command object on each read, so raising their names
                // makes bindings fetch fresh commands.
                RaisePropertyChanged("OK");
                RaisePropertyChanged("BitmapSource");
            }
        }

        /// <summary>
        /// 是否正在剪裁
        /// </summary>
        public bool IsClipping {
            get { return this.isClipping; }
            set {
                if(this.isClipping == value) return;
                this.isClipping = value;
                this.OnIsClippingChanged();
                this.RaisePropertyChanged("IsClipping");
            }
        }

        /// <summary>
        /// 获取该控件显示的文件的名称
        /// </summary>
        public string ResourceName {
            get { return this.resourceName; }
            set {
                if(string.Equals(this.resourceName, value, StringComparison.Ordinal)) return;
                this.resourceName = value;
                this.RaisePropertyChanged("ResourceName");
            }
        }

        public DesignerItem ParentItem {
            get { return this.parentItem; }
            set {
                if(Equals(this.parentItem, value)) return;
                this.parentItem = value;
                this.RaisePropertyChanged("OK");
                this.RaisePropertyChanged("Cancel");
                this.RaisePropertyChanged("ParentItem");
            }
        }

        private bool isClipping;
        private string resourceName;
        private DesignerItem parentItem;

        public ImageDisplayer() {
            InitializeComponent();
            Loaded += ImageDisplayer_Loaded;
            SizeChanged += this.ImageDisplayer_SizeChanged;
            // This binding has no Source, so it reads from the DataContext. When OnOK assigns
            // FileModel.SourcePath, the new path arrives here.
            SetBinding(PathSourceProperty, new Binding { Path = new PropertyPath("SourcePath"), Mode = BindingMode.OneWay });
        }

        private void ImageDisplayer_Loaded(object sender, RoutedEventArgs e) {
            // The handler removes itself so the binding is made only once. ParentItem must be
            // assigned before the control loads, because its ItemArrangementModel is the binding
            // source.
            this.Loaded -= ImageDisplayer_Loaded;
            SetBinding(AngleProperty, new Binding {
                Path = new PropertyPath("RotateAngle"),
                Mode = BindingMode.OneWay,
                Source = ParentItem.ItemArrangementModel
            });
        }

        /// <summary>
        /// 剪裁状态改变时调用
        /// </summary>
        private void OnIsClippingChanged() {
            bool clipping = this.IsClipping;
            DesignerItem parentItem = this.ParentItem;
            ArrangementModel model = parentItem.ItemArrangementModel;
            if(clipping) {
                // Clipping is refused when either side of the item is under 108 units.
                if(model.Width < 108 || model.Height < 108) {
                    MessageNotifier.Info("操作失败，请将裁剪范围调大后重试！");
                    // Setting the property to false re-enters this method through the setter,
                    // which restores the parent's flags and raises IsClipping. The return then
                    // skips the rest of this call.
                    this.IsClipping = false;
                    return;
                }
            }
            // Each flag follows !clipping, so leaving clip mode undoes exactly what entering it
            // did.
            parentItem.IsManipulationEnabled = !clipping;
            parentItem.ShowDragDecorator = !clipping;
            parentItem.CanShowDecorator = !clipping;
            parentItem.AllowDouleClick = !clipping;
            parentItem.AllowFadeOut = !clipping;
            parentItem.Select();
            if(clipping) {
                DesignerCanvas.BringToFront.Execute(null, parentItem);
                // After an earlier OK, this undoes that clip's offset and size, so the whole
                // original image is visible again. For example, a clip at X 20 on a 400 wide item
                // moves LocationX back by 20 and restores Width to 400. The clipped image is kept
                // so that Cancel can return to it.
                if(!adjustedRect.IsDefault()) {
                    model.LocationX -= this.adjustedRect.X;
                    model.LocationY -= this.adjustedRect.Y;
                    model.Width = this.originalWidth;
                    model.Height = this.originalHeight;
                    parentItem.RefreshPosition(parentItem);
                    this.clippedBitmap = this.BitmapSource;
                    BitmapSource = this.originalBitmap;
                }
            }
            parentItem.IsClipping = clipping;
        }

        /// <summary>
        /// 剪裁成功完成后调用
        /// </summary>
        /// <param name="geometry"></param>
        private void OnOK(GeometryGroup geometry) {
            DesignerItem item = this.ParentItem;
            ArrangementModel model = item.ItemArrangementModel;

            // Leaving clip mode first gives the parent item its normal interaction back before it
            // is moved.
            this.IsClipping = false;
            // Only the first clip captures the full size and bitmap. Before any later OK,
            // OnIsClippingChanged has already restored the model to that full size.
            if(this.adjustedRect.IsDefault()) {
                this.originalWidth = model.Width;
                this.originalHeight = model.Height;
                this.originalBitmap = BitmapSource;
            }
            // The clip bounds are measured from the item's top left corner. An item at (100, 50)
            // with a clip of (20, 30, 200, 100) becomes an item at (120, 80) sized 200 by 100, and
            // the uint casts drop any fractions.
            this.adjustedRect = geometry.Children[1].Bounds;
            model.LocationX += this.adjustedRect.X;
            model.LocationY += this.adjustedRect.Y;
            model.Width = (uint) adjustedRect.Width;
            model.Height = (uint) adjustedRect.Height;
            item.RefreshPosition(item);
            var path = ClipBitmapImage(this.originalBitmap, geometry.AsFrozen());
            var filemodel = (FileModel) DataContext;
            item.ImagePath = path;
            item.UpLoadPath = path;
            // Assigning SourcePath reaches PathSource through the binding, and its change callback
            // reloads the image from the new PNG.
            filemodel.SourcePath = path;
            filemodel.SourceName = Path.GetFileName(path);
        }

        /// <summary>
        /// 剪裁取消时调用
        /// </summary>
        private void OnCancel() {
            DesignerItem parentItem = this.ParentItem;
            ArrangementModel model = parentItem.ItemArrangementModel;

            this.IsClipping = false;
            // This mirrors the undo in OnIsClippingChanged: the previous clip's offset, size and
            // image are applied again. When nothing was clipped before, only clip mode is left.
            if(!adjustedRect.IsDefault()) {
                model.LocationX += this.adjustedRect.X;
                model.LocationY += this.adjustedRect.Y;
                model.Width = (uint)adjustedRect.Width;
                model.Height = (uint)adjustedRect.Height;
                parentItem.RefreshPosition(parentItem);
                BitmapSource = this.clippedBitmap;
            }
        }

        /// <summary>
        /// 确认图像剪裁完成的命令
        /// </summary>
        public ICommand OK => new DelegateCommand<GeometryGroup>(this.OnOK);

        /// <summary>
        /// 取消图像剪裁的命令
        /// </summary>
        public ICommand Cancel => new DelegateCommand(this.OnCancel);

        public void Load() {
            this.InvalidateImageSource();
        }

        public void Remove() {
            this.ReleaseObject();
        }

        /// <summary>
        /// The incoming element is not used, and the factory builds the saved element from this
        /// control alone.
        /// </summary>
        public System.Xml.Linq.XElement Save(System.Xml.Linq.XElement rawitem) {
            return FileControlFactory.SaveFileControl(this);
        }

        public Interface.IElementControl Load(System.Xml.Linq.XElement item, bool isEdited = false) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Releases the GIF player and clears the displayed image. The animateBitmap field keeps
        /// its reference afterwards.
        /// </summary>
        public void ReleaseObject() {
            this.animateBitmap?.Dispose();
            BitmapSource = null;
        }

        public void LoadResource() {
            FileControlFactory.LoadResource(this);
        }

        public void SetRichTextBoxScale() {
            throw new NotSupportedException();
        }

        public void Selected() {
        }

        public void UnSelected() {
        }

        #region --->图像剪裁

        private string ClipBitmapImage(BitmapSource bitmapSource, GeometryGroup geometry) {
            var imageGeometry = geometry.Children[0];
            var clip = geometry.Children[1];

            var bitmapImage = new DrawingImage(new DrawingGroup {
                ClipGeometry = clip,
                Children = {
                    new ImageDrawing(bitmapSource, imageGeometry.Bounds)
                }
            });

            // A DrawingImage takes its size from the drawing's bounds, and here the clip limits
            // those bounds. The output bitmap therefore has the size of the clipped area, at 96
            // dpi.
            var renderBitmap = new RenderTargetBitmap((int) bitmapImage.Width, (int) bitmapImage.Height,
                96.0, 96.0, PixelFormats.Pbgra32);

            var drawingVisual = new DrawingVisual();
            using(DrawingContext dc = drawingVisual.RenderOpen()) {
                // Drawing into a rectangle at the origin maps the clipped area to the top left
                // corner of the bitmap, which removes the clip's offset.
                dc.DrawImage(bitmapImage, new Rect(0, 0,
                    bitmapImage.Width, bitmapImage.Height));
            }
            renderBitmap.Render(drawingVisual);

            var png = new PngBitmapEncoder();
            // A fresh GUID name in the current image's folder means each OK writes a new file and
            // leaves the source image untouched.
            var path = Path.GetDirectoryName((string) GetValue(PathSourceProperty)) + @"\" + Guid.NewGuid().ToString("D") + ".png";
            png.Frames.Add(BitmapFrame.Create(renderBitmap));
            using(var stream = File.OpenWrite(path)) {
                png.Save(stream);
            }
            return path;
        }

        #endregion

        /// <summary>
        /// 判断资源是否存在，并根据情况加载白板中的图片
        /// </summary>
        /// <returns></returns>
        private bool InvalidateImageSource(string pathSource = null) {
            // A null, empty or whitespace argument falls back to the bound PathSource. The return
            // value is true only for an animated GIF, and a missing file clears the image and
            // returns false.
            if(string.IsNullOrWhiteSpace(pathSource)) {
                pathSource = (string) GetValue(PathSourceProperty);
            }
            if(File.Exists(pathSource)) {
                var isGifAnimation = BitmapImageUtilities.IsGifAnimation(pathSource);
                if(isGifAnimation) {
                    BitmapSource = this.animateBitmap = new AnimateBitmap(pathSource, true);
                    return isGifAnimation;
                }
                var bi = new BitmapImage();
                bi.BeginInit();
                // Freezing the image makes it read-only and lets it be shared across threads.
                bi.CacheOption = BitmapCacheOption.Default;
                bi.CreateOptions = BitmapCreateOptions.DelayCreation | BitmapCreateOptions.IgnoreColorProfile;
                bi.UriSource = new Uri(pathSource, UriKind.RelativeOrAbsolute);
                // Decode size and rotation can only be set between BeginInit and EndInit.
                this.SetDecodePixeSizeAndRotation(bi);
                bi.EndInit();
                bi.Freeze();
                BitmapSource = bi;
                return isGifAnimation;
            }
            BitmapSource = null;
            return false;
        }

        private void SetDecodePixeSizeAndRotation(BitmapImage bitmapImage) {
            // The target size is the parent item's size, or this control's rendered size when
            // there is no parent.
            int width = (int) (ParentItem?.Width ?? ActualWidth),
                height = (int) (ParentItem?.Height ?? ActualHeight);

            Rotation rotation;
            var size = BitmapImageUtilities.GetPixelSizeAndRotation(bitmapImage.UriSource, out rotation, true);
            // Each flag is true when the image is smaller than the target in that direction. The
            // pixel size is also stored in the fields.
            bool pixelWidthFlag = (this.pixelWidth = size.Width) < width,
                 pixelHeightFlag = (this.pixelHeight = size.Height) < height;
            bitmapImage.Rotation = rotation;
            // When the image is smaller in both directions, no decode size is set and the image
            // decodes at its own size.
            if(pixelWidthFlag && pixelHeightFlag) ;
            else if(pixelWidthFlag) {
                bitmapImage.DecodePixelWidth = size.Width;
            }
            else if(pixelHeightFlag) {
                bitmapImage.DecodePixelHeight = size.Height;
            }
            else {
                // Setting only one decode dimension keeps the aspect ratio. A 1600 by 1200 image
                // for a 400 by 300 item decodes with width 400 and height 300.
                if(width < height)
                    bitmapImage.DecodePixelHeight = height;
                else
                    bitmapImage.DecodePixelWidth = width;
            }
        }

        private static object CoerceAngle(DependencyObject d, object baseValue) {
            // Negative angles wrap into the range 0 to 360, then round down to a right angle:
            // 135 gives 90, 400 gives 0, -100 gives 180.
            var angle = (double) baseValue % 360;
            if(angle < 0) angle += 360;
            if(angle >= 270) return 270.0;
            if(angle >= 180) return 180.0;
            if(angle >= 90) return 90.0;
            return 0.0;
        }

        private static void OnPathSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var displayer = (ImageDisplayer) d;
            // A path that changes before the control has a size is not loaded here, and Load reads
            // PathSource later.
            if(displayer.ActualWidth > 0 && displayer.ActualHeight > 0) {
                displayer.InvalidateImageSource((string) e.NewValue);
            }
        }

        private void RaisePropertyChanged(string propertyName) {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
