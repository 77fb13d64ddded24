namespace BelraTro.MireRa.Communication.Data.Heartbeat
{
    /// <summary>
    ///  终端行为结果类型,检测状况,申请行为的结果,如检索pad
    /// </summary>
    public enum TerminalBehaviorResultType
    {
        /// <summary>
        ///  无效
        /// </summary>
        Invalid = -1,

        /// <summary>
        ///  未检测到
        /// </summary>
        No = 0,

        /// <summary>
        ///  检测到
        /// </summary>
        Yes = 1,

        SUCCEED = Yes, Succeed = Yes, FAILED = No
    }
}
