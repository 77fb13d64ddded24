namespace BelraTro.MireRa.Communication.Data.Heartbeat
{
    /// <summary>
    /// 登录方式
    /// </summary>
    public enum LoginType : byte
    {
        /// <summary>
        /// 账户登录
        /// </summary>
        Account = 0,
        /// <summary>
        /// 游客登录
        /// </summary>
        Tourist,

        Old = Account, New = Tourist
    }
}
