/*
 * A notification card whose XAML holds several sub-panels: phone, pen, network status, warning and
 * normal. Callers make one of them visible and fill in its text.
 */
using MireRa.Net;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using MireRa.Framework.Events;
using System.Windows.Threading;

namespace MireRa.Modules.ShowMessage
{
    /// <summary>
    /// NewMessageControl.xaml 的交互逻辑
    /// </summary>
    public partial class NewMessageControl : UserControl
    {
        public event Action CloseStoryboardEvent;
        public NewMessageControl()
        {
            InitializeComponent();
        }

        public void ShowAnimationMessage(ClassMessageType message, string content)
        {
            switch (message)
            {
                case ClassMessageType.InteractiveVote:    //开启投票、抢答、问答、举手消息时显示
                case ClassMessageType.ClassTest:
                case ClassMessageType.StudentScreenShare:
                case ClassMessageType.UniqueAnswer:
                case ClassMessageType.WritingCollect:
                case ClassMessageType.StudentHandUp:
                case ClassMessageType.RemoteControll: 
                    // Shows the phone panel for the listed classroom types, RemoteControll
                    // included. Any other type leaves the card as the XAML defines it.
                    phoneControl.Visibility = System.Windows.Visibility.Visible;
                    txtphone.Text = (content);
                    break;
                default:
                    break;
            }
        }
    }
}
