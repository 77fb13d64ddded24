using System.Windows;
using System.Windows.Controls;

namespace MireRa.Modules.WorkShow
{
    /// <summary> 笔迹播放控件逻辑类
    /// StrokesPlayerControl.xaml 的交互逻辑
    /// </summary> 
    public partial class StrokesPlayerControl : UserControl
    {
        /// <summary>
        /// Null until Init runs. Every handler checks it before touching the play flags.
        /// </summary>
        private StrokesPlayerViewModel vm;

        /// <summary> 构造方法
        /// Initializes a new instance of the <see cref="StrokesPlayerControl"/> class.
        /// </summary>
        public StrokesPlayerControl()
        {
            InitializeComponent();

            // Detached on Unloaded together with the Loaded and Unloaded handlers, so these run
            // only for the first load of this instance.
            SP.NotifyEvent += CheckState;

            Loaded += StrokesPlayerControl_Loaded;
            Unloaded += StrokesPlayerControl_Unloaded;
        }

        /// <summary>
        /// 笔迹播放控件加载
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void StrokesPlayerControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Setting IsChecked raises Checked and so calls OneSpeed. Each load therefore starts
            // at 1x, and only then stops playback.
            oneSpeed.IsChecked = true;
            Reset();
        }

        /// <summary>
        /// 笔迹播放控件卸载
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void StrokesPlayerControl_Unloaded(object sender, RoutedEventArgs e)
        {
            SP.NotifyEvent -= CheckState;

            Loaded -= StrokesPlayerControl_Loaded;
            Unloaded -= StrokesPlayerControl_Unloaded;
        }

        /// <summary>
        /// 检查笔迹播放控件状态
        /// </summary>
        private void CheckState()
        {
            // On a notification from SP this only resets the flags to stopped. It does not call
            // SP.Stop, unlike the window's CheckState.
            if (vm != null)
            {
                vm.IsPlay = false;
                vm.IsStop = true;
            }
        }

        /// <summary>
        /// 初始化笔迹播放控件
        /// </summary>
        /// <param name="viewModel">笔迹播放控件viewModel</param>
        public void Init(StrokesPlayerViewModel viewModel)
        {
            vm = viewModel;
            DataContext = vm;
            // DataContext is set before SetData, so bindings see vm. SP gets vm.Strokes as it is
            // at this moment, and a later replacement of Strokes is not passed on.
            SP.SetData(vm.Strokes);
        }

        /// <summary>
        /// 重置
        /// </summary>
        public void Reset()
        {
            // Can run before Init. In that case only SP is stopped.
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
                // Playing is IsPlay true with IsStop false.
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
                // IsStop is left false, so paused means IsPlay false and IsStop false. This is how
                // it differs from stopped.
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
    }
}
