/*
 * Builds one GroupSelectControl tile for each group of the current class, then sizes the window to
 * fit the group count. Picks start in three ways: the pick-all button (RandomALL_Click), a remote
 * command naming one group, or a remote command that reuses the pick-all path. After a pick-all
 * run, a 100 ms timer clears each started tile's iswait flag in turn. Closing the window stops
 * that timer and resets the selection flags on every group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using MireRa.Controls;
using MireRa.Core;
using MireRa.Model;
using MireRa.RemoteControl;

namespace MireRa.Modules.Tools
{
    /// <summary>
    /// GroupSelectWindow.xaml 的交互逻辑
    /// </summary>
    public partial class GroupSelectWindow: TWindow, IWindowControllable, IAlwaysOnTop
    {
        /// <summary>
        /// These are the same GroupModel objects the current class holds, so the IsGS flags set
        /// here show on the class's groups until the Closed handler clears them.
        /// </summary>
        private List<GroupModel> groupList;
        /// <summary>
        /// Stays null until the first pick-all run that starts at least one group.
        /// </summary>
        DispatcherTimer dispatcherTimer;

        public GroupSelectWindow()
        {
            InitializeComponent();

            // Preview events tunnel down from the window, so the controller hears about every
            // mouse or touch press before any child control handles it.
            this.PreviewMouseDown += (s, e) => { MobilePlatformController.Instance.OnMouseButtonStatusHooked(); };
            this.PreviewTouchDown += (s, e) => { MobilePlatformController.Instance.OnMouseButtonStatusHooked(); };

            // ToList takes a copy when the window is built, so groups added afterwards get no
            // tile.
            groupList = ClassModel.CurrentClass.Groups.ToList();
            for (int i= 0; i < groupList.Count; i++)
            {
                GroupSelectControl a = new GroupSelectControl();
                a.Margin = new Thickness(14,10, 0, 0);
                a.DataContext = groupList[i];
                WrapPanel.Children.Add(a);
            }

            // Widths step by 189 (450, 639, 828, 1017) and heights by 154 (380, 534, 688); for
            // example, 6 groups use the 3-group width with the second-row height. A count of 0 or
            // above 12 keeps the XAML sizes.
            switch (groupList.Count)
            {
                case 1:
                    this.Width = 450;
                    this.Height = 380;
                    // The main border stays 10 smaller than the window in both width and height.
                    mainborder.Width = 440;
                    mainborder.Height = 370;
                    wrapborder.Width = 200;
                    wrapborder.Height = 164;
                    break;
                case 2:
                    this.Width = 450;
                    this.Height = 380;
                    mainborder.Width = 440;
                    mainborder.Height = 370;
                    wrapborder.Width = 390;
                    wrapborder.Height = 164;
                    break;
                case 3:
                    this.Width = 639;
                    this.Height = 380;
                    mainborder.Width = 629;
                    mainborder.Height = 370;
                    wrapborder.Width = 579;
                    wrapborder.Height = 164;
                    break;
                case 4:
                    this.Width = 828;
                    this.Height = 380;
                    mainborder.Width = 818;
                    mainborder.Height = 370;
                    wrapborder.Width = 768;
                    wrapborder.Height = 164;
                    break;
                case 5:
                    this.Width = 1017;
                    this.Height = 380;
                    mainborder.Width = 1007;
                    mainborder.Height = 370;
                    wrapborder.Width = 957;
                    wrapborder.Height = 164;
                    break;
                case 6:
                    this.Width = 639;
                    this.Height = 534;
                    mainborder.Width = 629;
                    mainborder.Height = 524;
                    wrapborder.Width = 579;
                    wrapborder.Height = 318;
                    break;
                case 7:
                case 8:
                    this.Width = 828;
                    this.Height = 534;
                    mainborder.Width = 818;
                    mainborder.Height = 524;
                    wrapborder.Width = 768;
                    wrapborder.Height = 318;
                    break;
                case 9:
                case 10:
                    this.Width = 1017;
                    this.Height = 534;
                    mainborder.Width = 1007;
                    mainborder.Height = 524;
                    wrapborder.Width = 957;
                    wrapborder.Height = 318;
                    break;
                case 11:
                case 12:
                    this.Width = 828;
                    this.Height = 688;
                    mainborder.Width = 818;
                    mainborder.Height = 678;
                    wrapborder.Width = 768;
                    wrapborder.Height = 472;
                    break;
            }
        }

        private void MainWindow_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user move the window by dragging with the left button held down.
            this.DragMove();
        }

        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Sender and event args are unused, which lets the remote GroupStartAllPick command call
        /// this method with nulls.
        /// </summary>
        private void RandomALL_Click(object sender, RoutedEventArgs e)
        {
            int i = 0;
            foreach (UIElement ui in WrapPanel.Children)
            {
                if (ui is GroupSelectControl)
                {
                    GroupSelectControl gsc = ui as GroupSelectControl;
                    GroupModel gm = gsc.DataContext as GroupModel;
                    // Groups with no students get no pick and are never marked for the timer.
                    if (gm.Students.Count != 0)
                    {
                        // Marks the tile for the timer, which clears this flag one tile per tick.
                        gsc.iswait = true;
                        gm.IsGSSelected = true;
                        gsc.Start();
                        i++;
                        // Disabled only when at least one group actually started.
                        startbtn.IsEnabled = false;
                    }
                }
            }

            // With no eligible group, the timer is neither created nor started.
            if (i == 0) return;
            if (dispatcherTimer == null)
            {
                // Created once and reused, so the Tick handler is attached only one time.
                dispatcherTimer = new DispatcherTimer();
                dispatcherTimer.Tick += timer_Tick;
            }

            dispatcherTimer.Interval = TimeSpan.FromMilliseconds(100);
            dispatcherTimer.Start();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Each tick clears the first tile in panel order that still waits. With 3 started
            // tiles, ticks 1 to 3 clear them in order and tick 4 stops the timer.
            foreach (UIElement ui in WrapPanel.Children)
            {
                if (ui is GroupSelectControl)
                {
                    GroupSelectControl gsc = ui as GroupSelectControl;
                    if (gsc.iswait)
                    {
                        gsc.iswait = false;
                        // Returning early keeps the timer running for the next waiting tile.
                        return;
                    }
                }
            }

            dispatcherTimer.Stop();
        }

        #region 远程遥控

        /// <summary>
        /// 响应遥控
        /// </summary>
        /// <param name="remoteControllerCommand">远程遥控命令实例</param>
        void IWindowControllable.ResponseToControl(LocalWindowOperCommandData remoteControllerCommand)
        {
            if (remoteControllerCommand == null) return;

            switch (remoteControllerCommand.Command)
            {
                case LocalWindowOperType.GroupStartSinglePick:
                    // Without a GroupId the command is ignored.
                    if (remoteControllerCommand.CommandParams != null && remoteControllerCommand.CommandParams.GroupId != null)
                    {
                        // The id is compared to GroupModel.Id as a string.
                        string groupid = remoteControllerCommand.CommandParams.GroupId.ToString();
                        foreach (UIElement ui in WrapPanel.Children)
                        {
                            if (ui is GroupSelectControl)
                            {
                                GroupSelectControl gsc = ui as GroupSelectControl;
                                GroupModel gm = gsc.DataContext as GroupModel;
                                if (gm.Students.Count != 0)
                                {
                                    // A matching group with no students is skipped, so the command
                                    // does nothing for it.
                                    if (gm.Id == groupid)
                                    {
                                        gm.IsGSSelected = true;
                                        // iswait is not set here, so a single pick does not
                                        // involve the timer.
                                        gsc.Start();
                                        startbtn.IsEnabled = false;
                                        // Stops at the first matching group.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    break;

                case LocalWindowOperType.GroupStartAllPick:
                    RandomALL_Click(null, null);
                    break;

                case LocalWindowOperType.CloseGroupPickPerson:
                    Close();
                    break;
            }
        }

        #endregion

        private void BtnSum_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        void GroupSelectWindow_OnClosed(object sender, EventArgs e)
        {
            // The null check is needed because the timer exists only after a pick-all run.
            dispatcherTimer?.Stop();
            for(int i = 0; i<groupList.Count; i++)
            {
                // Clearing both flags on the shared models leaves the class groups unselected
                // after the window closes.
                groupList[i].IsGSSelecting = false;
                groupList[i].IsGSSelected = false;
            }
        }
    }
}
