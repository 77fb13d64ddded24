/*
 * Runs the "OnLoaded1" storyboard resource only while the control is visible: a visibility change
 * to true begins the animation, and a change to false stops it and returns, so a hidden control
 * keeps no running animation.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace MireRa.DrawingBoard.BasicElements.BasicControl
{
    /// <summary>
    /// 白色风车主题 忙碌消息控件。
    /// </summary>
    public partial class BusyLoadControlWithWhiteWindmill : UserControl
    {
        /// <summary>
        /// 默认构造方法。
        /// </summary>
        public BusyLoadControlWithWhiteWindmill()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 可见性发生改变事件，启动或停止动画。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Storyboard sb1 = this.FindResource("OnLoaded1") as Storyboard;
            // For IsVisible changes, NewValue is a boxed bool holding the new visibility.
            if ((bool)e.NewValue == false)
            {
                sb1.Stop();
                return;
            }
            // Begin starts the storyboard again from its start each time the control becomes
            // visible.
            sb1.Begin();
        }
    }
}
