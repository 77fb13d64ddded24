namespace BelraTro.MireRa.Communication.Toolkit.Win32Wrapper
{
    /// <summary>
    /// 监测网络互联状态
    /// </summary>
    public enum InternetConnectStatus
    {
        /// <summary>
        /// 当前网络可用
        /// </summary>
        AvailableConnect=1,

        /// <summary>
        /// 当前网络不可用
        /// </summary>
        NoAvailableConnect
    }
}
