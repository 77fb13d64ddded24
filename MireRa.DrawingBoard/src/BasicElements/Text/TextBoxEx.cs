/*
 * A TextBox that applies the application resource TextBoxDotStyle and shows a placeholder Hint
 * through a TextBlock named tbHint inside its template. The hint is written when the control loads
 * with empty text, and refreshed when keyboard focus leaves: empty text shows Hint, any text
 * clears it. Read-only boxes return early from both handlers and leave the hint alone.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MireRa.DrawingBoard.BasicElements.Text
{
    /// <summary>
    /// 自定义TextBox
    /// </summary>
    public class TextBoxEx : TextBox
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public TextBoxEx()
        {
            // The as-cast gives null when the resource is missing or isn't a Style, and a null
            // Style leaves the control on its default look.
            this.Style = Application.Current.Resources["TextBoxDotStyle"] as Style;
            // The hint is set on Loaded rather than here because the template, and with it tbHint,
            // has not been applied yet while the constructor runs.
            this.Loaded += TextBoxEx_Loaded;
        }

        /// <summary>
        /// 文本框加载事件
        /// </summary>
        /// <param name="sender">事件发起者</param>
        /// <param name="e">事件属性</param>
        private void TextBoxEx_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.IsReadOnly)
            {
                return;
            }
            if (string.IsNullOrEmpty(this.Text))
            {
                // FindName searches the applied template for tbHint; when the template has no such
                // element, the hint is skipped without error.
                TextBlock tbHint = this.Template.FindName("tbHint", this) as TextBlock;
                if (tbHint != null)
                {
                    tbHint.Text = this.Hint;
                }
            }
        }

        /// <summary>
        /// 失去键盘焦点处理函数
        /// </summary>
        /// <param name="e"> e-失去键盘焦点事件</param>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            if (this.IsReadOnly)
            {
                return;
            }
            if (string.IsNullOrEmpty(this.Text))
            {
                // A template without tbHint leaves the hint unset when focus is
                // lost.
                TextBlock tbHint = this.Template.FindName("tbHint", this) as TextBlock;
                if (tbHint != null)
                {
                    tbHint.Text = this.Hint;
                }
            }
            else
            {
                TextBlock tbHint = this.Template.FindName("tbHint", this) as TextBlock;
                if (tbHint != null)
                {
                    tbHint.Text = "";
                }
            }
            // Read-only boxes return before this line, so for them the base focus-loss handling
            // does not run.
            base.OnLostKeyboardFocus(e);
        }

        /// <summary>
        /// Hint属性
        /// </summary>
        public String Hint
        {
            get
            {
                return (String)GetValue(HintProperty);
            }
            set { SetValue(HintProperty, value); }
        }

        /// <summary>
        /// Hint属性
        /// </summary>
        public static readonly DependencyProperty HintProperty = DependencyProperty.Register("Hint", typeof(String), typeof(TextBoxEx), new PropertyMetadata());
    }
}
