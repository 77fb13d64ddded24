/*
 * Extends TCheckBox with normal, pressed and disabled image properties for its default style. When
 * the template is applied, a missing pressed or disabled image falls back to the normal
 * ImageSource before the base template logic runs.
 */
using System.Windows.Media;
using System.Windows;

namespace MireRa.Controls
{
    /// <summary>
    /// 待图标的单选按钮
    /// </summary>
    public class TImageRadioButton : TCheckBox
    {
        /// <summary>
        /// Registered with no metadata, so each image property defaults to null until set.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(TImageRadioButton), null);

        public static readonly DependencyProperty PressedImageSourceProperty =
            DependencyProperty.Register("PressedImageSource", typeof(ImageSource), typeof(TImageRadioButton), null);

        public static readonly DependencyProperty DisableImageSourceProperty =
            DependencyProperty.Register("DisableImageSource", typeof(ImageSource), typeof(TImageRadioButton), null);

        /// <summary>		/// 正常图片		/// </summary>		
        public ImageSource ImageSource
        {
            get { return this.GetValue(ImageSourceProperty) as ImageSource; }
            set { this.SetValue(ImageSourceProperty, value); }
        }

        /// <summary>		/// 按下时图片		/// </summary>		
        public ImageSource PressedImageSource
        {
            get { return this.GetValue(PressedImageSourceProperty) as ImageSource; }
            set { this.SetValue(PressedImageSourceProperty, value); }
        }

        /// <summary>		/// 禁用图片		/// </summary>		
        public ImageSource DisableImageSource
        {
            get { return this.GetValue(DisableImageSourceProperty) as ImageSource; }
            set { this.SetValue(DisableImageSourceProperty, value); }
        }

        static TImageRadioButton()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TImageRadioButton), new FrameworkPropertyMetadata(typeof(TImageRadioButton)));
        }


        /// <summary>
        /// The default style comes from the style key override in the static constructor.
        /// </summary>
        public TImageRadioButton()
        {

        }

        public override void OnApplyTemplate()
        {
            // Copied as a local value, so a pressed or disabled image taken from ImageSource here
            // does not follow later changes to ImageSource.
            if (this.PressedImageSource == null)
            {
                this.PressedImageSource = this.ImageSource;
            }
            if (this.DisableImageSource == null)
            {
                this.DisableImageSource = this.ImageSource;
            }
            base.OnApplyTemplate();
        }
    }
}
