/*
 * Code-behind for an authorization-code settings view. It binds a view model that is given this
 * view. It switches a hint message when the code box's text goes past its MaxLength, and it asks
 * the view model to reinitialize each time the view becomes visible.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace MireRa.Modules.Setting
{
    /// <summary>
    /// ClassAuthorizationView.xaml 的交互逻辑
    /// </summary>
    public partial class ClassAuthorizationView : UserControl
    {

        public ClassAuthorizationView()
        {
            InitializeComponent();
            // The view model is handed this view instance, and it is created after
            // InitializeComponent so the named controls already exist.
            this.DataContext = new ClassAuthorizationViewModel(this);
        }

       

        private void TWatermarkTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TWatermarkTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            Controls.TWatermarkTextBox textBox = sender as Controls.TWatermarkTextBox;
            if (textBox == null)
                return;
            // With a MaxLength of 14, 15 characters show the length warning and 14 restore the
            // default hint, so the warning clears as soon as the text shrinks back.
            if (textBox.Text.Length > textBox.MaxLength)
            {
                codeTips.Text = "* 授权码不能超过14位";
            }
            else
                codeTips.Text = "* 授权码一旦激活成功，就不可以在其他机器上使用了。";
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is true only when the control becomes visible, so hiding it triggers
            // nothing.
            if ((bool)e.NewValue && DataContext != null)
            {
                ((ClassAuthorizationViewModel)DataContext).ReInit();
            }
        }
    }
}
