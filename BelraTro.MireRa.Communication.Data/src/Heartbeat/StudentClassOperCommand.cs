namespace BelraTro.MireRa.Communication.Data.Heartbeat
{
    /// <summary>
    /// 学生上下课的操作命令
    /// </summary>
    public enum StudentClassOperCommand
    {
        /// <summary>
        /// 空
        /// </summary>
        None = -1,

        /// <summary>
        ///  试图申请学生身份:用学生账号登陆时使用此类型
        /// </summary>
        TryJoinByIdentityId = 0  ,

        /// <summary>
        /// 改为上课
        /// </summary>
        InClass = 1,

        /// <summary>
        /// 改为下课
        /// </summary>
        OutOfClass = 2,

        Unknown = None, JoinClass = TryJoinByIdentityId, KeepOnline = InClass, ExitClass = OutOfClass
    }
}
