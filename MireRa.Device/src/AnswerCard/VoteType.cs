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
        /// 无
        /// </summary>
        None = 0x00,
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
        Right = 0x80,
        /// <summary>
        /// 数字键1–6（与 C–F、错误、正确同位）
        /// </summary>
        C1 = 0x04,
        C2 = 0x08,
        C3 = 0x10,
        C4 = 0x20,
        C5 = 0x40,
        C6 = 0x80
    }
}
