/*
 * Hosts the stroke player SP in a window. Init attaches the view model, binds it as DataContext
 * and loads its strokes into SP, and loading the window selects normal speed and starts playback
 * at once. The play, pause and stop buttons and SP's NotifyEvent drive the player and keep the
 * view model's IsPlay and IsStop flags matching it. Init must run before the window loads, or
 * playback starts with vm still null and the flags are never set. Closing unhooks all handlers,
 * and the close button also disposes SP first.
 */
using System;
using System.Windows;
using MireRa.Core;

namespace MireRa.Modules.WorkShow
{
    /// <summary> 笔迹播放窗口
    /// StrokesPlayerWindow.xaml 的交互逻辑
    /// </summary> 
    public partial class StrokesPlayerWindow : Window, ITopmostWindow
    {
        /// <summary>
        /// Null until Init runs; every handler checks it, so before then the buttons act on the
        /// player alone.
        /// </summary>
        private StrokesPlayerViewModel vm;

        /// <summary> 构造方法
        /// </summary>
        public StrokesPlayerWindow()
        {
            InitializeComponent();

            // Whenever SP raises NotifyEvent, CheckState stops the player and marks the model
            // stopped; this subscription is removed on Closed.
            SP.NotifyEvent += CheckState;

            Loaded += StrokesPlayerWindow_Loaded;
            Closed += StrokesPlayerWindow_Closed;
        }

        /// <summary>
        /// 笔迹播放窗口加载事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void StrokesPlayerWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Normal speed is selected before playback starts, so each opening begins at 1x.
            oneSpeed.IsChecked = true;
            if (SP != null)
            {
                SP.Play();
            }
            if (vm != null)
            {
                // Marks the model as playing: IsPlay true, IsStop false.
                vm.IsPlay = true;
                vm.IsStop = false;
            }
        }

        /// <summary>
        /// 笔迹播放窗口关闭事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void StrokesPlayerWindow_Closed(object sender, EventArgs e)
        {
            // Unhooking here keeps a later NotifyEvent from reaching the closed window's
            // CheckState.
            SP.NotifyEvent -= CheckState;

            Loaded -= StrokesPlayerWindow_Loaded;
            Closed -= StrokesPlayerWindow_Closed;
        }

        /// <summary>
        /// 检查笔迹播放窗口状态
        /// </summary>
        private void CheckState()
        {
            if (SP != null)
            {
                SP.Stop();
            }
            if (vm != null)
            {
                vm.IsPlay = false;
                vm.IsStop = true;
            }
        }

        /// <summary>
        /// 初始化笔迹播放窗口
        /// </summary>
        /// <param name="viewModel">笔迹播放窗口viewmodel</param>
        public void Init(StrokesPlayerViewModel viewModel)
        {
            vm = viewModel;
            DataContext = vm;
            // The strokes are read only here, so replacing vm.Strokes later does not reach SP;
            // viewModel must not be null, since its Strokes is read at once.
            SP.SetData(vm.Strokes);
        }

        #region 播放速度相关
        /// <summary> 半速播放
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void HalfSpeed_Checked(object sender, RoutedEventArgs e)
        {
            if (SP != null)
            {
                SP.HalfSpeed();
            }
        }

        /// <summary> 正常速度播放
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void OneSpeed_Checked(object sender, RoutedEventArgs e)
        {
            if (SP != null)
            {
                SP.OneSpeed();
            }
        }

        /// <summary> 双倍速播放
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void TwoSpeed_Checked(object sender, RoutedEventArgs e)
        {
            if (SP != null)
            {
                SP.TwoSpeed();
            }
        }
        #endregion

        #region 播放控件下方按钮相关
        /// <summary> 播放按钮开关
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void Play_Click(object sender, RoutedEventArgs e)
        {
            if (SP != null)
            {
                SP.Play();
            }
            if (vm != null)
            {
                vm.IsPlay = true;
                vm.IsStop = false;
            }
        }

        /// <summary> 暂停按钮开关
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void Pause_Click(object sender, RoutedEventArgs e)
        {
            if (SP != null)
            {
                SP.Pause();
            }
            if (vm != null)
            {
                // Pause leaves IsStop false, so IsStop is what tells a paused player apart from a
                // stopped one.
                vm.IsPlay = false;
            }
        }

        /// <summary> 终止按钮开关
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            if (SP != null)
            {
                SP.Stop();
            }
            if (vm != null)
            {
                vm.IsPlay = false;
                vm.IsStop = true;
            }
        }

        #endregion

        /// <summary> 关闭播放窗口
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            if (SP != null)
            {
                // SP is disposed only on this path; closing the window any other way runs just the
                // Closed cleanup.
                SP.Dispose();
            }
            Close();
        }
    }
}
