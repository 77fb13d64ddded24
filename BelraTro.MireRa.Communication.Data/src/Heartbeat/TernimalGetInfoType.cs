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
        Pull = 2,

        /// <summary>学生名单随心跳立即下发</summary>
        SendImmediately = Push,

        /// <summary>终端按端口来取（压缩的详细信息）</summary>
        Compress = Pull
    }
}
