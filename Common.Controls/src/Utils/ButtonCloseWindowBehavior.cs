/*
 * Lets a Button close the window that contains it, first setting that window's DialogResult. The
 * behavior adds a Click handler when it is attached and removes it when detaching. On a click it
 * finds the ancestor Window and hands it the bound result.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Interactivity;
using MireRa.CommonUtils;

namespace Common.Controls.Utils
{
    public class ButtonCloseWindowBehavior : Behavior<Button>
    {
        public static readonly DependencyProperty DialogResultProperty = DependencyProperty.Register("DialogResult", typeof(bool?),
        typeof(ButtonCloseWindowBehavior));

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.Click += AssociatedObject_Click;
        }
        protected override void OnDetaching()
        {
            this.AssociatedObject.Click -= AssociatedObject_Click;
            base.OnDetaching();
        }

        private void AssociatedObject_Click(object sender, RoutedEventArgs e)
        {
            var window = VisualTreeHelperEx.FindParent<Window>(this.AssociatedObject);
            if (window != null)
            {
                // WPF accepts DialogResult only on a window opened with ShowDialog, so this
                // behavior is meant for modal dialogs; the value defaults to null unless bound or
                // set.
                window.DialogResult = this.DialogResult;
                window.Close();
            }
        }

        public bool? DialogResult
        {
            get { return (bool?)GetValue(DialogResultProperty); }
            set { SetValue(DialogResultProperty, value); }
        }
    }
}
