/*
 * Hosts the classroom notification area, made of two panels named spNormal and spContent, where
 * message cards are added, deduplicated and removed. Timed notices remove themselves when their
 * cancel storyboard completes. That happens either through the card's CloseStoryboardEvent or
 * through a Completed handler attached here. Persistent notices for remote control, pen and
 * network state are keyed by a string Tag. A show call adds a card only when no card with that Tag
 * is present, and the matching lost or disconnected call removes it. The two IsExist overloads
 * search different panels: ShowMessageUserControl cards in spContent, NewMessageControl cards in
 * spNormal.
 */
using MireRa.Net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using MireRa.Framework.Events;
using MireRa.RemoteControl;
using MireRa.Windows.Media.Imaging;

namespace MireRa.Modules.ShowMessage
{
    /// <summary>
    /// ClassMessageUpdatedWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ClassMessageUpdatedWindow : UserControl
    {
        public ClassMessageUpdatedWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Builds a ShowMessageUserControl and places it by message type. Timed notices go into
        /// spNormal and leave it when their storyboard ends. The remote-control card goes into
        /// spContent at most once, and a lost-control message takes it out again.
        /// </summary>
        public void ShowMessageUpdate(ClassMessageType messageType, string message)
        {
            var control = new ShowMessageUserControl();

            control.ShowAnimationMessage(messageType, message);
            control.ToolTip = message;
            switch (messageType)
            {
                case ClassMessageType.InteractiveVote:    //开启投票、抢答、问答、举手消息时显示
                case ClassMessageType.ClassTest:
                case ClassMessageType.StudentScreenShare:
                case ClassMessageType.UniqueAnswer:
                case ClassMessageType.WritingCollect:
                case ClassMessageType.StudentHandUp:
                case ClassMessageType.StudentRespond:

                    // The handler is attached after ShowAnimationMessage has begun the storyboard,
                    // but Completed is raised only once the animation has run, so it is still
                    // caught.
                    control.CloseStoryboardEvent += () =>
                    {
                        this.spNormal.Children.Remove(control);
                    };
                    spNormal.Children.Add(control);
                    break;
                case ClassMessageType.RemoteControll:
                    // Tag is typed object, so the == checks here and in IsExist compare
                    // references. A match relies on both tags being the same interned string
                    // literal; a tag with equal text built at run time would not match.
                    control.Tag = "RemoteControll";
                    if (!IsExist(control))
                    {
                        this.spContent.Children.Add(control);
                    }
                    break;
                case ClassMessageType.LostRemoteControl://远程桌面丢失 
                    control.Tag = "RemoteControll";
                    // The new card is never shown here; it only carries the Tag used to find the
                    // card already in spContent.
                    if (IsExist(control))
                    {
                        // Walks backwards so that removing an item does not shift the indices
                        // still to be visited. Every matching card is removed, not just the first.
                        for (var i = spContent.Children.Count - 1; i >= 0; i--)
                        {
                            var item = spContent.Children[i] as ShowMessageUserControl;
                            if (item != null && item.Tag != null && item.Tag == control.Tag)
                            {
                                spContent.Children.Remove(item);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Looks only at ShowMessageUserControl children of spContent and compares Tags by
        /// reference; an empty panel gives false.
        /// </summary>
        private bool IsExist(ShowMessageUserControl control)
        {
            foreach (var item in spContent.Children)
            {
                var message = item as ShowMessageUserControl;
                if (message != null && message.Tag != null && message.Tag == control.Tag)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 签到消息栏
        /// </summary>
        public void ShowMessageUpdate(string studentInfo)
        {
            // The card removes itself from spNormal once its cancel storyboard completes, so
            // sign-in notices do not pile up.
            var control = new ShowMessageUserControl();

            control.ShowAnimationMessage(studentInfo);
            control.ToolTip = studentInfo;
            control.CloseStoryboardEvent += () =>
            {
                this.spNormal.Children.Remove(control);
            };
            spNormal.Children.Add(control);
        }

        public void ShowSendPageMessageUpdate(string studentInfo)
        {
            // Takes the same path as the sign-in overload: the card plays its storyboard and then
            // leaves spNormal.
            var control = new ShowMessageUserControl();

            control.ShowAnimationMessage(studentInfo);
            control.ToolTip = studentInfo;
            control.CloseStoryboardEvent += () =>
            {
                this.spNormal.Children.Remove(control);
            };
            spNormal.Children.Add(control);
        }

        /// <summary>
        /// With NewMessageControl cards, only the two remote-control types change spNormal. For
        /// every other type the configured card is never added.
        /// </summary>
        public void NewShowMessageUpdate(ClassMessageType messageType, string message)
        {
            var control = new NewMessageControl();

            control.ShowAnimationMessage(messageType, message);
            control.ToolTip = message;
            switch (messageType)
            {
                case ClassMessageType.InteractiveVote:
                case ClassMessageType.ClassTest:
                case ClassMessageType.StudentScreenShare:
                    break;
                case ClassMessageType.UniqueAnswer:
                case ClassMessageType.WritingCollect:
                case ClassMessageType.StudentHandUp:
                    break;
                case ClassMessageType.RemoteControll:
                    control.Tag = "RemoteControll";
                    if (!IsExist(control))
                    {
                        // Index 0 puts the remote-control card first, and it is added only when no
                        // NewMessageControl in spNormal already carries this Tag.
                        this.spNormal.Children.Insert(0, control);
                    }
                    break;
                case ClassMessageType.LostRemoteControl://远程桌面丢失 
                    control.Tag = "RemoteControll";
                    if (IsExist(control))
                    {
                        // Removes from the end so that indices stay valid, clearing every card
                        // with the remote-control Tag.
                        for (var i = spNormal.Children.Count - 1; i >= 0; i--)
                        {
                            var item = spNormal.Children[i] as NewMessageControl;
                            if (item != null && item.Tag != null && item.Tag == control.Tag)
                            {
                                spNormal.Children.Remove(item);
                            }
                        }
                    }
                    break;
                case ClassMessageType.StudentRespond:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 主界面上新增消息框消息
        /// </summary>
        public void ShowCustomMessageUpdate(UserControl control)
        {
            // WPF rejects adding an element that already has a parent, so this check turns a
            // repeated call into a no-op. New cards go to the front of the panel.
            if (!this.spNormal.Children.Contains(control))
            {
                this.spNormal.Children.Insert(0, control);
            }
        }

        public void CloseCustomMessageUpdate(UserControl control)
        {
            // A card that is not in the panel is ignored, so closing twice does nothing.
            if (this.spNormal.Children.Contains(control))
            {
                this.spNormal.Children.Remove(control);
            }
        }

        /// <summary>
        /// 显示新课堂中蓝牙笔，当前网络状态等消息
        /// </summary>
        public void ShowNewPenSendMessageUpdate(LocalWindowOperType openType, string message)
        {
            // Each case uses the fresh card either as the entry to show or only as a Tag carrier
            // for finding the entry already shown.
            var control = new NewMessageControl();

            switch (openType)
            {
                case LocalWindowOperType.BluePenConnected:
                    control.penControl.Visibility = Visibility.Visible;
                    control.Tag = "BluePenControl";
                    control.txtpen.Text = message;
                    // Pen cards are appended at the end. A second connect while a pen card is
                    // shown keeps the existing card and its old text.
                    if (!IsExist(control))
                    {
                        this.spNormal.Children.Add(control);
                    }
                    break;
                case LocalWindowOperType.BluePenDisconnected:
                    control.Tag = "BluePenControl";
                    if (IsExist(control))
                    {
                        // Stops after the first match. Adds through this class check IsExist
                        // first, so normally only one card has this Tag.
                        for (var i = spNormal.Children.Count - 1; i >= 0; i--)
                        {
                            var item = spNormal.Children[i] as NewMessageControl;
                            if (item != null && item.Tag != null && item.Tag == control.Tag)
                            {
                                spNormal.Children.Remove(item);
                                break;
                            }
                        }
                    }
                    break;
                case LocalWindowOperType.NetStatusChanged:
                    control.netStatusChangedControl.Visibility = Visibility.Visible;
                    control.txtNetStatusChanged.Text = message;
                    control.Tag = "netStatusChangedControl";
                    // Status changes and disconnects share the tag netStatusChangedControl and
                    // differ only in the icon frame: 0 here, 1 for a disconnect. A network card
                    // already shown keeps its text and frame.
                    BitmapService.SetSelectedFrame(control.Icon, 0);
                    if (!IsExist(control))
                    {
                        this.spNormal.Children.Insert(0, control);
                    }
                    break;
                case LocalWindowOperType.NetConnected:
                    control.Tag = "netStatusChangedControl";
                    BitmapService.SetSelectedFrame(control.Icon, 0);
                    // Removes the network card left by a status change or a disconnect, if one is
                    // shown.
                    if (IsExist(control))
                    {
                        for (var i = spNormal.Children.Count - 1; i >= 0; i--)
                        {
                            var item = spNormal.Children[i] as NewMessageControl;
                            if (item != null && item.Tag != null && item.Tag == control.Tag)
                            {
                                spNormal.Children.Remove(item);
                                break;
                            }
                        }
                    }
                    break;
                case LocalWindowOperType.NetDisConnected:
                    control.netStatusChangedControl.Visibility = Visibility.Visible;
                    control.txtNetStatusChanged.Text = message;
                    control.Tag = "netStatusChangedControl";
                    BitmapService.SetSelectedFrame(control.Icon, 1);
                    if (!IsExist(control))
                    {
                        this.spNormal.Children.Insert(0, control);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Unlike the other overload, this one searches spNormal and looks only at
        /// NewMessageControl children.
        /// </summary>
        private bool IsExist(NewMessageControl control)
        {
            foreach (var item in spNormal.Children)
            {
                var message = item as NewMessageControl;
                if (message != null && message.Tag != null && message.Tag == control.Tag)
                    return true;
            }
            return false;
        }

        public void ShowNewSendPageMessageUpdate(string studentInfo)
        {
            var control = new NewMessageControl();

            control.warnControl.Visibility = Visibility.Visible;

            // The removal handler is attached before Begin, and the storyboard starts before the
            // card is inserted; the card leaves spContent when CancelStoryboard completes.
            var story = (Storyboard)control.FindResource("CancelStoryboard");
            if (story != null)
            {
                story.Completed += (s, e) =>
                {
                    this.spContent.Children.Remove(control);
                    // Stop ends the storyboard's clock after the card has already left the panel.
                    story.Stop();
                };
                story.Begin();
            }

            control.txtWarn.Text = studentInfo;
            spContent.Children.Insert(0, control);
        }

        public void ShowNewSendMessageUpdate(string studentInfo)
        {
            // Works like the warning variant but shows the normal panel; the newest card goes in
            // at index 0 of spContent.
            var control = new NewMessageControl();

            control.txtNormal.Text = studentInfo;
            control.normalControl.Visibility = Visibility.Visible;

            var story = (Storyboard)control.FindResource("CancelStoryboard");
            if (story != null)
            {
                story.Completed += (s, e) =>
                {
                    this.spContent.Children.Remove(control);
                    story.Stop();
                };
                story.Begin();
            }
            spContent.Children.Insert(0, control);
        }
    }
}
