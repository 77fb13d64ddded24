namespace MireRa.Device.AnswerCard
{/// <summary>
    /// 投票器委托类型
    /// </summary>
    internal enum Command : byte
    {/// <summary>
        /// 投票
        /// </summary>
        Vote = 0x20,/// <summary>
        /// 请求
        /// </summary>
        Request = 0x22,/// <summary>
        /// 添加绑定按键器
        /// </summary>
        AddAccept = 0x70,/// <summary>
        /// 解绑按键器
        /// </summary>
        RemoveAccept = 0x71,/// <summary>
        /// 重置按键器绑定
        /// </summary>
        ResetAccept = 0x72,/// <summary>
        /// 打开响应
        /// </summary>
        TurnOnAccept = 0x73,/// <summary>
        /// 关闭相应
        /// </summary>
        TurnOffAccept = 0x74,/// <summary>
        /// 成功
        /// </summary>
        Success = 0xF3,
        /// <summary>
        /// 失败
        /// </summary>
        Failed = 0xF5
    }
    /// <summary>
    /// Each member selects which device family is in use: the AnswerCard namespace or the
    /// CKAnswerCard namespace. Values start at 1, so a default of 0 matches neither member.
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        /// TB and CK are used as they stand.
        /// </summary>
        TB=1,
        CK=2
    }
}
