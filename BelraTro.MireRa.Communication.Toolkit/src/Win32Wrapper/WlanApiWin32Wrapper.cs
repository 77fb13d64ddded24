using System;
using System.Runtime.InteropServices;

namespace BelraTro.MireRa.Communication.Toolkit.Win32Wrapper
{
    /// <summary>
    /// Windows 底层无线网络(wlanapi)
    /// </summary>
    internal static class WlanApiWin32Wrapper
    {
        /// <summary>
        /// wlan_intf_opcode_current_connection
        /// </summary>
        public const int WlanIntfOpcodeCurrentConnection = 7;

        /// <summary>
        /// wlan_interface_state_connected
        /// </summary>
        public const int WlanInterfaceStateConnected = 1;

        [DllImport("wlanapi.dll")]
        public static extern int WlanOpenHandle(uint dwClientVersion, IntPtr pReserved, out uint pdwNegotiatedVersion, out IntPtr phClientHandle);

        [DllImport("wlanapi.dll")]
        public static extern int WlanCloseHandle(IntPtr hClientHandle, IntPtr pReserved);

        [DllImport("wlanapi.dll")]
        public static extern int WlanEnumInterfaces(IntPtr hClientHandle, IntPtr pReserved, out IntPtr ppInterfaceList);

        [DllImport("wlanapi.dll")]
        public static extern int WlanQueryInterface(IntPtr hClientHandle, ref Guid pInterfaceGuid, int opCode, IntPtr pReserved, out int pdwDataSize, out IntPtr ppData, IntPtr pWlanOpcodeValueType);

        [DllImport("wlanapi.dll")]
        public static extern void WlanFreeMemory(IntPtr pMemory);
    }
}
