/*
 * Switches an attached Image between Stretch.Uniform and Stretch.None depending on whether the
 * image fits inside an observed element. OnAttached binds a private Source property to the image's
 * own Source, so any new picture reaches OnSourceChanged. Changes to Target or to its size also
 * lead to PolicyStretch, which makes the choice. A bitmap that is still downloading is checked
 * again once its download completes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MireRa.Windows.Interactivity
{
    /// <summary>
    /// 智能拉伸图片行为
    /// </summary>
    public sealed class SmartStretchBehavior : Behavior<Image>
    {
        /// <summary>
        /// Element whose ActualWidth and ActualHeight are compared with the image size. Its
        /// SizeChanged event is observed only while it is set as Target.
        /// </summary>
        public static readonly DependencyProperty TargetProperty;

        /// <summary>
        /// Private mirror of Image.Source, fed by the binding set in OnAttached, so that image
        /// changes raise OnSourceChanged.
        /// </summary>
        private static readonly DependencyProperty SourceProperty;

        /// <summary>
        /// Stretch used only when there is no element to measure against or no image source.
        /// </summary>
        public static readonly DependencyProperty DefaultStretchProperty;

        static SmartStretchBehavior()
        {
            TargetProperty = DependencyProperty.Register("Target", typeof(FrameworkElement), typeof(SmartStretchBehavior), new PropertyMetadata(null, OnTargetChanged));

            SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(SmartStretchBehavior), new PropertyMetadata(null, OnSourceChanged));

            DefaultStretchProperty = DependencyProperty.Register("DefaultStretch", typeof(Stretch), typeof(SmartStretchBehavior), new PropertyMetadata(Stretch.Uniform));
        }

        /// <summary>
        /// 获取源图片
        /// </summary>
        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
        }

        /// <summary>
        /// 获取或设置图片缩放方式
        /// <para>默认为 <see cref="Stretch.Uniform"/></para>
        /// </summary>
        public Stretch DefaultStretch
        {
            get { return (Stretch)GetValue(DefaultStretchProperty); }
            set { SetValue(DefaultStretchProperty, value); }
        }

        /// <summary>
        /// 获取或设置目标观察对象
        /// </summary>
        public FrameworkElement Target
        {
            get { return (FrameworkElement)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }

        /// <summary>
        /// 当添加至行为对象上时触发
        /// </summary>
        protected override void OnAttached()
        {
            // The binding is one-way from the image to the behavior, so the behavior never writes
            // back into Image.Source.
            var binding = new Binding()
            {
                Path = new PropertyPath(Image.SourceProperty),
                Mode = BindingMode.OneWay,
                Source = AssociatedObject
            };

            BindingOperations.SetBinding(this, SourceProperty, binding);

            base.OnAttached();
        }

        /// <summary>
        /// 从行为对象中移除时触发
        /// </summary>
        protected override void OnDetaching()
        {
            if (Target != null)
            {
                // Unhooks here because OnTargetChanged subscribed to this event and does not run
                // on detach.
                Target.SizeChanged -= FrameworkElement_SizeChanged;
            }

            // Removing the Source binding stops later image changes from reaching OnSourceChanged.
            BindingOperations.ClearAllBindings(this);

            base.OnDetaching();
        }

        /// <summary>
        /// 指定策略
        /// </summary>
        private void PolicyStretch()
        {
            Image image = AssociatedObject;

            if (image != null)
            {
                // Falls back to FindParent when Target is null, but the fallback element's size
                // changes are not observed.
                FrameworkElement element = Target ?? image.FindParent<FrameworkElement>();

                ImageSource imageSource = Source;

                if (element == null || imageSource == null)
                {
                    // SetCurrentValue changes the effective Stretch without replacing a binding or
                    // style on it.
                    image.SetCurrentValue(Image.StretchProperty, DefaultStretch);
                }
                else
                {
                    double actualWidth = element.ActualWidth;
                    double actualHeight = element.ActualHeight;

                    // Uniform is chosen if either dimension overflows. For example, an element of
                    // 200×100 and an image of 300×80 gives Uniform, because 200 < 300. An element
                    // of 400×300 with the same image gives None, so the image is drawn at its own
                    // size.
                    if (actualWidth < imageSource.Width || actualHeight < imageSource.Height)
                    {
                        image.SetCurrentValue(Image.StretchProperty, Stretch.Uniform);
                    }
                    else
                    {
                        image.SetCurrentValue(Image.StretchProperty, Stretch.None);
                    }
                }
            }
        }

        /// <summary>
        /// 图片下载完成后指定策略
        /// </summary>
        private void PolicyStretch(BitmapSource bitmapSource)
        {
            // While downloading, the bitmap's size is not yet final, so the decision waits for
            // DownloadCompleted.
            bitmapSource.DownloadCompleted += BitmapSource_DownloadCompleted;
        }

        private void BitmapSource_DownloadCompleted(object sender, EventArgs e)
        {
            BitmapSource bitmapSource = sender as BitmapSource;
            if (bitmapSource != null)
            {
                // Unsubscribing makes the handler run once per bitmap and releases the bitmap's
                // reference to this behavior.
                bitmapSource.DownloadCompleted -= BitmapSource_DownloadCompleted;
            }

            PolicyStretch();
        }

        /// <summary>
        /// 目标大小改变时
        /// </summary>
        private void FrameworkElement_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            PolicyStretch();
        }

        /// <summary>
        /// Target 属性值改变时触发
        /// </summary>
        private static void OnTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SmartStretchBehavior behavior = (SmartStretchBehavior)d;
            FrameworkElement frameworkElement = e.NewValue as FrameworkElement;

            FrameworkElement oldFrameworkElement = e.OldValue as FrameworkElement;
            if (oldFrameworkElement != null)
            {
                // The old target is detached first, so a replaced element no longer drives this
                // behavior.
                oldFrameworkElement.SizeChanged -= behavior.FrameworkElement_SizeChanged;
            }

            if (frameworkElement != null)
            {
                // Recomputes at once for the new target, then follows its later resizes. A null
                // new value only unhooks and leaves Stretch as it is.
                behavior.PolicyStretch();
                frameworkElement.SizeChanged += behavior.FrameworkElement_SizeChanged;
            }
        }

        /// <summary>
        /// 源图片改变时触发
        /// </summary>
        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BitmapSource bitmapSource = e.NewValue as BitmapSource;

            SmartStretchBehavior behavior = ((SmartStretchBehavior)d);

            // Only a BitmapSource reports IsDownloading. Any other ImageSource, or null, is
            // handled immediately, and null falls to DefaultStretch.
            if (bitmapSource != null && bitmapSource.IsDownloading)
            {
                behavior.PolicyStretch(bitmapSource);
            }
            else
            {
                behavior.PolicyStretch();
            }
        }
    }
}
