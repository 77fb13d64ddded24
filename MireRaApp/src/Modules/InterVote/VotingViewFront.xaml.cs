using MireRa.Common;
using MireRa.CommonUtils;
using MireRa.Framework;
using MireRa.Framework.Events;
using MireRa.Model;
using MireRa.Model.InterVote;
using System.Windows;
using System.Windows.Controls;

namespace MireRa.Modules.InterVote
{
    /// <summary>
    /// VotingViewFront.xaml 的交互逻辑
    /// </summary>
    public partial class VotingViewFront : UserControl
    {
        // Hosts arc and img1, which VotingFrontViewModel drives directly to draw the progress
        // ring. The constructor is in VotingViewFront.Constructor.cs.
    }





}
