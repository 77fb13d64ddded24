/*
 * Declares an attached Image property of type ImageSource with a null default, which XAML can set
 * on any element, for example for a button template to bind to. GetImage and SetImage are the
 * accessor pair WPF expects for the registered name Image.
 */
namespace MireRa.CommonUtils
{
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// 按钮上方附加属性
    /// </summary>
    public class PublicButtonAttachedProperty
    {
        public static readonly DependencyProperty ImageProperty = DependencyProperty.RegisterAttached("Image", typeof(ImageSource), typeof(PublicButtonAttachedProperty), new FrameworkPropertyMetadata(null));

        public static ImageSource GetImage(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(ImageProperty);
        }
        public static void SetImage(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(ImageProperty, value);
        }
    }
}
