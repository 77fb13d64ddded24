using System;

namespace MireRa.Device.AnswerCard
{
    /// <summary>
    /// 投票类型
    /// </summary>
    [Flags]
    public enum VoteType : byte
    {
        /// <summary>
        /// A
        /// </summary>
        A = 0x01,
        /// <summary>
        /// B
        /// </summary>
        B = 0x02,
        /// <summary>
        /// C
        /// </summary>
        C = 0x04,
        /// <summary>
        /// D
        /// </summary>
        D = 0x08,
        /// <summary>
        /// E
        /// </summary>
        E = 0x10,
        /// <summary>
        /// F
        /// </summary>
        F = 0x20,
        /// <summary>
        /// 错误
        /// </summary>
        Error = 0x40,
        /// <summary>
        /// 正确
        /// </summary>
        Right = 0x80
    }
}
