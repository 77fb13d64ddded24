/*
 * Shows a window whose data context is a collection of AssetClass items built by
 * ConstructTestData. Its button closes the window and, if tw is set, makes that window visible
 * again.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using MireRa.Controls;

namespace MireRa.Modules.ClassroomStatistics.PieChart
{
    /// <summary>
    /// CheckMoreInfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CheckMoreInfoWindow : TWindow
    {
        private ObservableCollection<AssetClass> classes;

        public MireRa.Controls.TWindow tw;

        public CheckMoreInfoWindow()
        {
            InitializeComponent();
            classes = new ObservableCollection<AssetClass>(AssetClass.ConstructTestData());
            DataContext = classes;
        }


        private void ButtonBase_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();

            // tw may be left null, and then closing restores no other window.
            if (tw != null)
                tw.Visibility = System.Windows.Visibility.Visible;
        }
    }
}
