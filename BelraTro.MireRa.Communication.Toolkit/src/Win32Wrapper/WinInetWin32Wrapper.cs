/*
 * Asks wininet's InternetGetConnectedState whether the machine has a network connection. The
 * connection-type flags it returns are passed back to the caller as an InternetConnectModem value.
 */
using System.Runtime.InteropServices;

namespace BelraTro.MireRa.Communication.Toolkit.Win32Wrapper
{
    /// <summary>
    /// Windows 底层拨号网络状态
    /// </summary>
    internal static class WinInetWin32Wrapper
    {
        [DllImport("winInet.dll")]
        static extern bool InternetGetConnectedState(ref int dwFlag, int dwReserved);

        public static InternetConnectStatus GetNetworkConnectedStatus(ref InternetConnectModem internetConnectModem)
        {
            int reCode = 0;
            int dwReserved = 0;

            bool result = InternetGetConnectedState(ref reCode, dwReserved);

            if (result)
            {
                // The flag word from the API is cast unchanged. When the call returns false, the
                // ref argument keeps whatever value the caller passed in.
                internetConnectModem = (InternetConnectModem)reCode;
                return InternetConnectStatus.AvailableConnect;
            }

            return InternetConnectStatus.NoAvailableConnect;
        }

        public static InternetConnectStatus GetNetworkConnectedStatus()
        {
            // INTERNET_INVALID only fills the required ref argument. This overload discards the
            // connection type and returns the status alone.
            InternetConnectModem internetConnectModem = InternetConnectModem.INTERNET_INVALID;

            return GetNetworkConnectedStatus(ref internetConnectModem);
        }
    }
}
