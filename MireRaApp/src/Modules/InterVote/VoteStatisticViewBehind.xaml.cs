/*
 * Shows the behind-the-scenes vote statistics view and gives it a new VoteStatisticBehindViewModel
 * as its data context.
 */
using MireRa.CommonUtils;
using System.Windows;
using System.Windows.Controls;

namespace MireRa.Modules.InterVote
{
    /// <summary>
    /// 答题统计后台视图
    /// </summary>
    public partial class VoteStatisticViewBehind : UserControl
    {
        public VoteStatisticViewBehind()
        {
            InitializeComponent();
            VoteStatisticBehindViewModel vm = new VoteStatisticBehindViewModel();
            this.DataContext = vm;
        }
    }
}
