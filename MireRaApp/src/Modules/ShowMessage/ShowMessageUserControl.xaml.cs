/*
 * A notification card with a normal area and a control area. Timed notices hide the control area,
 * show their text and play the CancelStoryboard resource. When that storyboard completes, the card
 * raises CloseStoryboardEvent so that its host can remove it. The remote-control notice shows only
 * the control area and starts no storyboard.
 */
using MireRa.Net;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using MireRa.Framework.Events;

namespace MireRa.Modules.ShowMessage
{
    /// <summary>
    /// ShowMessageUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class ShowMessageUserControl : UserControl
    {
        public event Action CloseStoryboardEvent;

        public ShowMessageUserControl()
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
                    // Hides the control area so that only the normal message shows while the
                    // storyboard runs.
                    this.gridContent.Visibility = System.Windows.Visibility.Hidden;

                    var story = (Storyboard)this.FindResource("CancelStoryboard");
                    if (story != null)
                    {
                        story.Completed += (s, e) =>
                        {
                            // The null check covers a card whose host never subscribed. Stop then
                            // ends the storyboard's clock after the host has reacted.
                            if (this.CloseStoryboardEvent != null)
                            {
                                this.CloseStoryboardEvent();
                            }
                            story.Stop();
                        };
                        story.Begin();
                    }

                    this.txtNormalMessage.Text = content;
                    break;
                case ClassMessageType.RemoteControll:
                    // No storyboard starts in this case, so the card never raises
                    // CloseStoryboardEvent and stays until its host removes it.
                    gridNormal.Visibility = System.Windows.Visibility.Hidden;
                    gridContent.Visibility = System.Windows.Visibility.Visible;

                    this.txtControlMessage.Text = content;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 签到消息
        /// </summary>
        public void ShowAnimationMessage(string content)
        {
            // The sign-in variant takes the same path as the timed notices, without a message
            // type: hide the control area, play the storyboard, raise the close event when it
            // completes.
            this.gridContent.Visibility = System.Windows.Visibility.Hidden;

            var story = (Storyboard)this.FindResource("CancelStoryboard");
            if (story != null)
            {
                story.Completed += (s, e) =>
                {
                    if (this.CloseStoryboardEvent != null)
                    {
                        this.CloseStoryboardEvent();
                    }
                    story.Stop();
                };
                story.Begin();
            }

            this.txtNormalMessage.Text = content;
        }
    }
}
