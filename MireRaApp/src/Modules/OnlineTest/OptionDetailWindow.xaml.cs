/*
 * Shows a given exercise and choice through an OptionDetailWinVM bound as the DataContext; the
 * close button closes the window.
 */
using MireRa.Model.OnlineTest;
using System.Windows;
using System.Windows.Controls;

namespace MireRa.Modules.OnlineTest
{
    public partial class OptionDetailWindow : Window
    {
        private OptionDetailWinVM vm;

        
        public OptionDetailWindow(Exercise ex, ChoiceItem choice)
        {
            this.InitializeComponent();
            vm = new OptionDetailWinVM();
            vm.CurrentExercise = ex;
            vm.CurrentChoice = choice;
            this.DataContext = vm;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, System.Windows.Input.ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking the event handled stops WPF from shifting the whole window when a touch pan
            // carries the scroll viewer past its end.
            e.Handled = true;
        } 
    }
}
