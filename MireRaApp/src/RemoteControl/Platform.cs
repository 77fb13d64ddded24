/*
 * Probes once, in the static constructor, whether Socket.IOControl accepts an IOControlCode on
 * this runtime, and exposes the answer through SupportSocketIOControlByCodeEnum.
 */
using System;
using System.Net.Sockets;

namespace MireRa.RemoteControl
{
    public static class Platform
    {
        static Platform()
        {
            try
            {
                var tmp = new Socket(System.Net.Sockets.AddressFamily.InterNetwork, SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
                tmp.IOControl(System.Net.Sockets.IOControlCode.KeepAliveValues, null, null);
                SupportSocketIOControlByCodeEnum = true;
            }
            catch (NotSupportedException)
            {
                SupportSocketIOControlByCodeEnum = false;
            }
            catch (NotImplementedException)
            {
                SupportSocketIOControlByCodeEnum = false;
            }
            catch (Exception)
            {
                // Any other exception means the call was reached and only its null arguments were
                // refused, so the code-based overload still counts as supported.
                SupportSocketIOControlByCodeEnum = true;
            }
        }

        public static bool SupportSocketIOControlByCodeEnum { get; private set; }
    }
}
