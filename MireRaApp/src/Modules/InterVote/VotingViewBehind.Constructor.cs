/*
 * Back side of the voting panel. It creates its own VotingBehindViewModel as DataContext, which
 * AnsweringView casts to subscribe to OnReturnClick, and it marks manipulation boundary feedback
 * as handled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MireRa.Modules.InterVote
{
    public partial class VotingViewBehind : UserControl
    {
        VotingBehindViewModel vm;

        public VotingViewBehind()
        {
            InitializeComponent();

            vm = new VotingBehindViewModel();
            this.DataContext = vm;

            this.Loaded +=new RoutedEventHandler(VotingViewBehind_Loaded);
        }

        void VotingViewBehind_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// 这里设置为true，目的是阻止触摸行为在区域内弹跳动态效果
        /// true 以后将不会再向外冒泡，那么触摸不可能影响到外部的上下翻页
        /// </summary>
        private void Viewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }
    }
}
