/*
 * Front statistics view. It creates its own VoteStatisticFrontViewModel and asks it to rescore the
 * current board once loaded. It can also capture the chart area as a JPEG and add the image to the
 * whiteboard.
 */
using MireRa.Common;
using MireRa.CommonUtils;
using MireRa.Controls;
using MireRa.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace MireRa.Modules.InterVote
{
    /// <summary>
    /// VoteStatisticViewFront.xaml 的交互逻辑
    /// </summary>
    public partial class VoteStatisticViewFront : UserControl
    {
        private VoteStatisticFrontViewModel vm;
        public VoteStatisticViewFront()
        {
            InitializeComponent();
            vm = new VoteStatisticFrontViewModel();
            this.DataContext = vm;
            this.Loaded += VoteStatisticViewFront_Loaded;
        }

        void VoteStatisticViewFront_Loaded(object sender, RoutedEventArgs e)
        {
            // Rescoring runs on Loaded, so it uses whatever board is current when the control
            // enters the visual tree, and runs again if Loaded fires again.
            vm.ReCalculatePercent();
        }

        private void btnShot_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Renders StatisticControl1 to a new image file and adds that file as a screenshot
                // resource on the current page when a board view model exists; any exception is
                // logged and a failure message is shown.
                var nativePath = Utils.GetTickFilePath(MireRa.Core.GlobalConstant.ClassData_Pictures, MireRa.Core.GlobalConstant.Prefix_CutScreen, ".jpg");
                Utils.SaveToImage(StatisticControl1, nativePath);


                if (App.BoardViewModel != null)
                {
                    App.BoardViewModel.AddResourseImg(new MireRa.Model.DisplayImg { Path = nativePath, Name = "" }, Modules.Main.AddInWhichPage.Current, "", MireRa.DrawingBoard.Core.Model.SourceCategory.Cutscreen);
                }

                MessageNotifier.Show("投入白板成功！", NotifyType.Success);
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex);
                MessageNotifier.Show("投入白板失败！", NotifyType.Success);
            }
        }

    }
}
