using System.Windows;

namespace MireRa.Modules.Main
{
    /// <summary>
    /// Tells the teacher that a Bluetooth pen asked for its password and the default one was tried
    /// (shown by the start-up when the pen manager raises PasswordRequired).
    /// </summary>
    public partial class PenRemindWindow : Window
    {
        public PenRemindWindow()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
