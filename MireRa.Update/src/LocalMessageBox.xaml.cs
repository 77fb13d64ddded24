/*
 * Code-behind of a WPF message dialog with a title, a message, an OK button and an optional No
 * button; the window can be dragged by its grid. In modal use the buttons set DialogResult, while
 * in non-modal use they only close the window.
 */
using System.Windows;
using System.Windows.Input;

namespace Update
{
    public partial class LocalMessageBox 
    {
        /// <summary>
        /// True when the window is opened with Show rather than ShowDialog; WPF throws when
        /// DialogResult is set on a window not shown as a dialog, so the handlers skip it then.
        /// </summary>
        bool IsShow = false;
        public LocalMessageBox()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 非模态对话框
        /// </summary>
        /// <param name="title"></param>
        /// <param name="msg"></param>
        /// <param name="isOkAndNo"></param>
        /// <param name="isShow"></param>
        public LocalMessageBox(string title, string msg,bool isOkAndNo = false,bool isShow=false)
        {
            InitializeComponent();
            this.Title = title;
            this.tblConfirmMessage.Text = msg;
            IsShow = isShow;
            if (isOkAndNo)
            {
                // The No button is shown only on request; its default visibility comes from the
                // XAML.
                this.NoButton.Visibility = Visibility.Visible;
            }
        }
        
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if(!IsShow)
                DialogResult = true;
            this.Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            if(!IsShow)
                DialogResult = false;
            this.Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {   
            DragMove();
        }

        /// <summary>
        /// Closes without setting DialogResult, so a modal ShowDialog returns false.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        } 
    }
}
