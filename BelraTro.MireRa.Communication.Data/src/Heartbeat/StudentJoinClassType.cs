namespace BelraTro.MireRa.Communication.Data.Heartbeat
{
    /// <summary>
    /// 学生加入班级方式
    /// </summary>
    public enum StudentJoinClassType
    {
        /// <summary>
        /// 自主加入
        /// </summary>
        Voluntary = 0,

        /// <summary>
        /// 自动加入
        /// </summary>
        Auto = 1
    }
}
