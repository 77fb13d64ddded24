namespace BelraTro.MireRa.Communication.Data.Heartbeat
{
    /// <summary>
    /// 学生名额状态类型
    /// </summary>
    public enum StudentQuotaStatusType:byte
    {
        /// <summary>
        /// 全部可用
        /// </summary>
        Available = 0,

        /// <summary>
        /// 可用（同 Available）
        /// </summary>
        Allowed = Available,

        /// <summary>
        /// 去重
        /// </summary>
        Reuse = 1,

        /// <summary>
        /// 禁用
        /// </summary>
        TerminalProhibition = 2
    }
}
