/*
 * Provides attached properties that let a Rectangle painted with an ImageBrush rescale itself when
 * its image or size changes. Turning IntelliScale on binds the private ImageSource property to the
 * rectangle's Fill.ImageSource, so each new image raises OnImageSourceChanged, which calls
 * IntelliScale unless the read-only IsScaled flag is set. A size change with positive width and
 * height also calls IntelliScale, passing a null source. CriticalScale is a per-element double
 * that defaults to 1.5. The file also holds a multi-value converter that ORs its boolean inputs.
 */
using MireRa.Windows.Data;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace MireRa.DrawingBoard.BasicElements.FileControls
{
    internal static partial class ImageDisplayerBehavior
    {
        /// <summary>
        /// Registered as a per-element double with a default of 1.5, so an element that has no
        /// value of its own reads 1.5.
        /// </summary>
        public static readonly DependencyProperty CriticalScaleProperty
            = DependencyProperty.RegisterAttached("CriticalScale", 
                typeof(double), typeof(ImageDisplayerBehavior), new PropertyMetadata(1.5));

        [AttachedPropertyBrowsableForType(typeof(Rectangle))]
        public static double GetCriticalScale(DependencyObject obj)
        {
            return (double)obj.GetValue(CriticalScaleProperty);
        }

        public static void SetCriticalScale(DependencyObject obj, double value)
        {
            obj.SetValue(CriticalScaleProperty, value);
        }

        /// <summary>
        /// 智能缩放的附加依赖属性
        /// </summary>
        public static readonly DependencyProperty IntelliScaleProperty
            = DependencyProperty.RegisterAttached("IntelliScale", typeof(bool), typeof(ImageDisplayerBehavior)
                , new PropertyMetadata(false, OnIntelliScaleChanged));

        [AttachedPropertyBrowsableForType(typeof(Rectangle))]
        public static bool GetIntelliScale(DependencyObject obj)
        {
            return (bool)obj.GetValue(IntelliScaleProperty);
        }

        public static void SetIntelliScale(DependencyObject obj, bool value)
        {
            obj.SetValue(IntelliScaleProperty, value);
        }

        /// <summary>
        /// 用于绑定的中间属性，由于Rectangle无Source属性，（single-valued）目标无法进行绑定
        /// </summary>
        private static readonly DependencyProperty ImageSourceProperty
            = DependencyProperty.RegisterAttached("ImageSource", typeof(ImageSource), typeof(ImageDisplayerBehavior)
                , new PropertyMetadata(null, OnImageSourceChanged));

        private static ImageSource GetImageSource(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(ImageSourceProperty);
        }

        private static void SetImageSource(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(ImageSourceProperty, value);
        }

        /// <summary>
        /// 标记是否刚刚缩放过，避免重复执行智能缩放
        /// </summary>
        private static readonly DependencyPropertyKey IsScaledPropertyKey
            = DependencyProperty.RegisterAttachedReadOnly("IsScaled", typeof(bool), typeof(ImageDisplayerBehavior)
                , new PropertyMetadata(false));

        /// <summary>
        /// Public face of the read-only key: outside code can read IsScaled, but only this class
        /// can write it through SetIsScaled, because it holds the private key.
        /// </summary>
        public static readonly DependencyProperty IsScaledProperty = IsScaledPropertyKey.DependencyProperty;

        [AttachedPropertyBrowsableForType(typeof(Rectangle))]
        public static bool GetIsScaled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsScaledProperty);
        }

        private static void SetIsScaled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsScaledPropertyKey, value);
        }

        private static void OnIntelliScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // True sets up a one-way binding whose source is the element itself and whose path
            // (0).(1) walks Fill and then ImageBrush.ImageSource. The path only yields a value
            // when Fill holds an ImageBrush.
            if ((bool)e.NewValue)
            {
                //智能缩放
                BindingOperations.SetBinding(d, ImageSourceProperty
                    , new Binding { Path = new PropertyPath("(0).(1)", new object[] { Shape.FillProperty, ImageBrush.ImageSourceProperty }), Mode = BindingMode.OneWay, Source = d });
            }
            else
            {
                // Turning it off drops the local value and the binding, so later Fill changes no
                // longer reach OnImageSourceChanged.
                d.ClearValue(ImageSourceProperty);
                BindingOperations.ClearBinding(d, ImageSourceProperty);
            }
        }

        private static void OnImageSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Skips IntelliScale while IsScaled is true, so setting that flag suppresses repeated
            // scaling on image changes.
            if (!GetIsScaled(d))
            {
                IntelliScale(d, e.NewValue as ImageSource);
            }
        }

        private static void Rectangle_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //exclude the invalid action
            if (e.NewSize.Width > 0 && e.NewSize.Height > 0)
            {
                // The sender must be a Rectangle. Null is passed as the source because only the
                // size changed here, not the image.
                IntelliScale((Rectangle)sender, null);
            }
        }
    }

    /// <summary>
    /// Markup-extension converter that returns true when at least one input is a true bool. Inputs
    /// that are not bools are skipped, and an empty array gives false; for example, {false, "x",
    /// true} gives true.
    /// </summary>
    internal sealed class MultiBooleanConverterExtension : MultiValueConverterExtension
    {
        //重写父类Convert方法，主要用到父类中存储的变量parameter、targetType
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //处理自己的转换逻辑
            bool result = false;
            foreach (var value in values)
            {
                if (value is bool)
                {
                    result |= (bool)value;
                }
            }
            return result;
        }
    }
}
