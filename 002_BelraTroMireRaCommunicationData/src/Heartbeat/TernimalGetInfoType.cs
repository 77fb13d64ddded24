namespace BelraTro.MireRa.Communication.Data.Heartbeat
{
    /// <summary>
    /// 终端获取信息类型
    /// </summary>
    public enum TernimalGetInfoType
    {
        /// <summary>
        /// 推送
        /// </summary>
        Push = 1,

        /// <summary>
        /// 拉取
        /// </summary>
        Pull = 2
    }
}
