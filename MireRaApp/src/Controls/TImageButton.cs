/*
 * A button with two bindable image values: Image, a Brush, and Source, an ImageSource, both
 * defaulting to null. The class draws neither; a style or template has to use them.
 */
using System.Windows;
using System.Windows.Media;

namespace MireRa.Controls
{
    /// <summary>
    /// 图片按钮
    /// </summary>
    public class TImageButton : TButton
    {
        /// <summary>
        /// Registered as dependency properties, so they can be bound, styled and set in XAML.
        /// </summary>
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(Brush), typeof(TImageButton), new PropertyMetadata(null));

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(ImageSource), typeof(TImageButton), new PropertyMetadata(null));

        /// <summary>
        /// 底图
        /// </summary>
        public Brush Image
        {
            // The 'as' cast returns null instead of throwing for a null value.
            get { return this.GetValue(ImageProperty) as Brush; }
            set { this.SetValue(ImageProperty, value); }
        }

        /// <summary>
        /// 图标
        /// </summary>
        public ImageSource Source
        {
            get { return this.GetValue(SourceProperty) as ImageSource; }
            set { this.SetValue(SourceProperty, value); }
        }
    }
}
