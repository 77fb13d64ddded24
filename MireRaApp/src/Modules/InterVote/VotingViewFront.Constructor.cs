/*
 * Front side of the voting panel. It creates a VotingFrontViewModel, gives it a reference back to
 * this control, and sets it as DataContext, which AnsweringView casts in order to subscribe to its
 * events.
 */
using Microsoft.Office.Core;
using System.Windows;
using System.Windows.Controls;

namespace MireRa.Modules.InterVote
{
    public partial class VotingViewFront : UserControl
    {
        VotingFrontViewModel vm;

        public VotingViewFront()
        {
            InitializeComponent();

            vm = new VotingFrontViewModel();

            vm.VotingViewFrontCtr = this;

            this.DataContext = vm;

            this.Loaded +=new RoutedEventHandler(VotingViewFront_Loaded);
        }

        void VotingViewFront_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
    }
}
