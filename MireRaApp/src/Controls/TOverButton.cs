/*
 * Extends TButton with two brushes, one for pointer hover and one for click, for use by its
 * default style. OnApplyTemplate supplies translucent grey defaults for any brush left unset, and
 * IsOverBrushNull reports whether a hover brush is present.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MireRa.Controls
{
    /// <summary>
    /// 鼠标放上去有背景颜色变化的按钮
    /// </summary>
    public class TOverButton : TButton
    {
        /// <summary>
        /// The field name differs from the registered name; XAML and bindings refer to the property
        /// as OverBrush.
        /// </summary>
        public static readonly DependencyProperty MoverBrushProperty =
            DependencyProperty.Register("OverBrush", typeof(System.Windows.Media.Brush), typeof(TOverButton)
            , new PropertyMetadata(null));

        public static readonly DependencyProperty EnterBrushProperty =
            DependencyProperty.Register("EnterBrush", typeof(System.Windows.Media.Brush), typeof(TOverButton)
            , new PropertyMetadata(null));

        /// <summary>
        /// 鼠标移上去时底图
        /// </summary>
        public Brush OverBrush
        {
            get
            {
                return this.GetValue(MoverBrushProperty) as Brush;
            }
            set
            {
                this.SetValue(MoverBrushProperty, value);
            }
        }

        /// <summary>
        /// 鼠标单击时底图
        /// </summary>
        public Brush EnterBrush
        {
            get
            {
                return this.GetValue(EnterBrushProperty) as Brush;
            }
            set
            {
                this.SetValue(EnterBrushProperty, value);
            }
        }
        static TOverButton()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TOverButton), new FrameworkPropertyMetadata(typeof(TOverButton)));
        }

        public override void OnApplyTemplate()
        {
            if (this.OverBrush == null)
            {
                // Mid grey (0x80 per channel) at alpha 0x1F, about 12% opacity (31/255).
                this.OverBrush = new SolidColorBrush(Color.FromArgb(0x1F, 0x80, 0x80, 0x80));
            }
            if (this.EnterBrush == null)
            {
                // The same grey at alpha 0x3F, about 25% opacity (63/255), so a click shows darker
                // than a hover.
                this.EnterBrush = new SolidColorBrush(Color.FromArgb(0x3F, 0x80, 0x80, 0x80));
            }
            base.OnApplyTemplate();
        }

        /// <summary>
        /// 是否没有鼠标滑过效果
        /// </summary>
        public bool IsOverBrushNull
        {
            // A plain property with no change notification; once OnApplyTemplate fills in the
            // default, it stays false unless OverBrush is later set to null.
            get
            {
                return this.OverBrush == null;
            }
        }
    }

}
