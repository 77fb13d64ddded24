namespace MireRa.Controls
{
    /// <summary>
    /// 网络图标显示的网络状态；两种受限状态的值即图标位图的帧序号
    /// </summary>
    public enum NetworkState
    {
        /// <summary>
        /// 无线网络已连接但无法访问服务器
        /// </summary>
        WLANLimited = 0,
        /// <summary>
        /// 有线网络已连接但无法访问服务器
        /// </summary>
        LANLimited = 1,
        Connected = 2,
        Disconnected = 3
    }
}
