using System;
using MireRa.Device.AnswerCard;

namespace MireRa.Device
{
    /// <summary>
    /// The line to an answer-card receiver plugged into this machine: one call of Write sends one report
    /// to it, and Received raises each report it sends back.
    /// </summary>
    public interface IAnswerCardReceiver : IDisposable
    {
        string Name { get; }

        event Action<byte[]> Received;

        void Write(byte[] report);
    }

    /// <summary>
    /// Stand-in for the receivers' USB discovery: no receiver hardware is found here, so Find gives null
    /// and the server starts without a device. Whoever can reach a receiver sets Find.
    /// </summary>
    public static class AnswerCardReceivers
    {
        public static Func<DeviceType, IAnswerCardReceiver> Find = type => null;
    }
}
