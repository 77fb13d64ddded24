using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using BelraTro.MireRa.Communication.Toolkit.Win32Wrapper;

namespace BelraTro.MireRa.Communication.Toolkit.NetUtilities.Wlan
{
    /// <summary>
    /// 无线网卡信息
    /// </summary>
    public static class WlanClient
    {
        // WLAN_INTERFACE_INFO_LIST: 两个DWORD后接 WLAN_INTERFACE_INFO(GUID + WCHAR[256] + 状态) 数组
        private const int InterfaceListHeaderSize = 8;
        private const int InterfaceInfoSize = 16 + 512 + 4;
        // WLAN_CONNECTION_ATTRIBUTES: 状态, 连接模式, WCHAR[256] 之后为 DOT11_SSID(长度 + 32字节)
        private const int SsidOffset = 4 + 4 + 512;

        /// <summary>
        /// 获取所有已连接WiFi网卡的SSID
        /// </summary>
        /// <returns>键: 网卡Guid, 值: SSID; 无法获取(无无线服务等)时返回null</returns>
        public static Dictionary<string, string> GetAllConnectedSsidInfo()
        {
            IntPtr clientHandle = IntPtr.Zero;
            IntPtr interfaceList = IntPtr.Zero;
            try
            {
                uint negotiatedVersion;
                // The client handle is closed in finally only if it was set, so an early return
                // still releases it.
                if (WlanApiWin32Wrapper.WlanOpenHandle(2, IntPtr.Zero, out negotiatedVersion, out clientHandle) != 0)
                    return null;
                if (WlanApiWin32Wrapper.WlanEnumInterfaces(clientHandle, IntPtr.Zero, out interfaceList) != 0)
                    return null;

                var result = new Dictionary<string, string>();
                // The first header DWORD holds the number of entries.
                int count = Marshal.ReadInt32(interfaceList);
                for (int i = 0; i < count; i++)
                {
                    // Entry i starts after the 8-byte header. For example, entry 2 begins at 8 + 2
                    // * 532 = 1072.
                    IntPtr info = interfaceList + InterfaceListHeaderSize + i * InterfaceInfoSize;
                    byte[] guidBytes = new byte[16];
                    Marshal.Copy(info, guidBytes, 0, 16);
                    Guid interfaceGuid = new Guid(guidBytes);
                    // The state field follows the 16-byte GUID and the 512-byte description, at
                    // offset 528.
                    if (Marshal.ReadInt32(info, 16 + 512) != WlanApiWin32Wrapper.WlanInterfaceStateConnected)
                        continue;

                    int dataSize;
                    IntPtr connection;
                    if (WlanApiWin32Wrapper.WlanQueryInterface(clientHandle, ref interfaceGuid, WlanApiWin32Wrapper.WlanIntfOpcodeCurrentConnection, IntPtr.Zero, out dataSize, out connection, IntPtr.Zero) != 0)
                        continue;
                    try
                    {
                        // The length is capped at 32 so the copy never reads past the 32-byte SSID
                        // field.
                        int ssidLength = Math.Min(Marshal.ReadInt32(connection, SsidOffset), 32);
                        byte[] ssid = new byte[ssidLength];
                        Marshal.Copy(connection + SsidOffset + 4, ssid, 0, ssidLength);
                        // Bytes that are not valid UTF-8 are decoded with replacement characters.
                        result[interfaceGuid.ToString()] = Encoding.UTF8.GetString(ssid);
                    }
                    finally
                    {
                        // Each connection buffer is freed inside the loop, even when reading it
                        // throws.
                        WlanApiWin32Wrapper.WlanFreeMemory(connection);
                    }
                }
                return result;
            }
            catch (Exception)
            {
                // 无wlanapi.dll(或无线服务)时按无WiFi处理
                return null;
            }
            finally
            {
                // The list memory is freed before the client handle is closed.
                if (interfaceList != IntPtr.Zero)
                    WlanApiWin32Wrapper.WlanFreeMemory(interfaceList);
                if (clientHandle != IntPtr.Zero)
                    WlanApiWin32Wrapper.WlanCloseHandle(clientHandle, IntPtr.Zero);
            }
        }
    }
}
