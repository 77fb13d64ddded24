/*
 * Pops up a window for one exercise: the constructor stores it on a new StuListPopWinVM and then
 * binds that model as the DataContext, and the close button closes the window.
 */
using System.Windows;
using MireRa.Model.OnlineTest;

namespace MireRa.Modules.OnlineTest
{
    /// <summary>
    /// StuListPopWin.xaml 的交互逻辑
    /// </summary>
    public partial class StuListPopWin : Window
    {
        StuListPopWinVM vm;

        public StuListPopWin(Exercise ex)
        {
            this.InitializeComponent();

            vm = new StuListPopWinVM();
            vm.CurrentExercise = ex;

            this.DataContext = vm;

        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, System.Windows.Input.ManipulationBoundaryFeedbackEventArgs e)
        {
            // Handling the feedback keeps the window still when touch scrolling reaches an edge.
            e.Handled = true;
        } 

    }
}
