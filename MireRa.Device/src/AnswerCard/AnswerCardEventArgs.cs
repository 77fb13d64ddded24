/*
 * Carries the data of the answer-card server's events. Each class only stores its constructor
 * arguments in privately set properties. Card numbers are held as long, but the server decodes
 * them from unsigned 32-bit fields, so they are never negative.
 */
using System;

namespace MireRa.Device.AnswerCard
{
    /// <summary>
    /// 投票：卡号与所按的键
    /// </summary>
    public class VoteEventArgs : EventArgs
    {
        public VoteEventArgs(long cardNumber, VoteType vote)
        {
            CardNumber = cardNumber;
            Vote = vote;
        }

        public long CardNumber { get; private set; }

        /// <summary>
        /// The raw key byte cast to VoteType; it is not checked against the defined values.
        /// </summary>
        public VoteType Vote { get; private set; }
    }

    /// <summary>
    /// 配对时收到的答题卡编号
    /// </summary>
    public class CardEventArgs : EventArgs
    {
        public CardEventArgs(long cardNumber)
        {
            CardNumber = cardNumber;
        }

        public long CardNumber { get; private set; }
    }

    /// <summary>
    /// 接收器已连接
    /// </summary>
    public class CardReceiverEventArgs : EventArgs
    {
        public CardReceiverEventArgs(DeviceType deviceType, string name)
        {
            DeviceType = deviceType;
            Name = name;
        }

        public DeviceType DeviceType { get; private set; }

        public string Name { get; private set; }
    }

    /// <summary>
    /// 答题卡请求加入（配对）
    /// </summary>
    public class DeviceEventArgs : EventArgs
    {
        public DeviceEventArgs(long cardNumber)
        {
            CardNumber = cardNumber;
        }

        public long CardNumber { get; private set; }
    }
}
