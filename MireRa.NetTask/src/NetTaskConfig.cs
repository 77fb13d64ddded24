/*
 * Two static tuning values the host sets, read and written plainly, with no locking or range
 * checks.
 */
namespace MireRa.NetTask
{
    /// <summary>
    /// 网络模块配置（由宿主程序设置）
    /// </summary>
    public static class NetTaskConfig
    {
        /// <summary>
        /// Starts at -1, so the 50 ms default applies until it is set.
        /// </summary>
        private static int networkOptimizationParam = -1;

        /// <summary>
        /// 补发请求的采集间隔(毫秒); 小于0时各发送端使用默认的50毫秒
        /// </summary>
        public static int NetworkOptimizationParam
        {
            get { return networkOptimizationParam; }
            set { networkOptimizationParam = value; }
        }

        /// <summary>
        /// Starts at 0, so timers send resends until it is set to 1.
        /// </summary>
        private static int networkOptimizationVersion = 0;

        /// <summary>
        /// 为1时补发数据由事件驱动的线程发送, 否则由定时器发送
        /// </summary>
        public static int NetworkOptimizationVersion
        {
            get { return networkOptimizationVersion; }
            set { networkOptimizationVersion = value; }
        }
    }
}
