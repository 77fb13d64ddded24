/*
 * Registers a window for device-interface notifications of the class GUID in
 * GuidDevinterfaceUSBDevice. It does this by building a DEV_BROADCAST_DEVICEINTERFACE filter in
 * unmanaged memory and passing it to RegisterDeviceNotification.
 */
using System;
using System.Runtime.InteropServices;

namespace MireRa.Modules.Tools
{
    /// <summary>
    /// 让窗口收到 USB 设备插拔的 WM_DEVICECHANGE 消息（高拍仪插拔时刷新设备）
    /// </summary>
    public static class UsbNotification
    {
        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        private const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;
        private static readonly Guid GuidDevinterfaceUSBDevice = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");

        [StructLayout(LayoutKind.Sequential)]
        private struct DevBroadcastDeviceinterface
        {
            internal int Size;
            internal int DeviceType;
            internal int Reserved;
            internal Guid ClassGuid;
            internal short Name;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr recipient, IntPtr notificationFilter, int flags);

        /// <summary>
        /// 为窗口登记 USB 设备通知
        /// </summary>
        public static void RegisterUsbDeviceNotification(IntPtr windowHandle)
        {
            var dbi = new DevBroadcastDeviceinterface
            {
                DeviceType = DBT_DEVTYP_DEVICEINTERFACE,
                ClassGuid = GuidDevinterfaceUSBDevice
            };
            // Size must be set from the marshalled layout before copying, because the API reads
            // this field to learn the structure's length.
            dbi.Size = Marshal.SizeOf(dbi);
            IntPtr buffer = Marshal.AllocHGlobal(dbi.Size);
            try
            {
                Marshal.StructureToPtr(dbi, buffer, false);
                RegisterDeviceNotification(windowHandle, buffer, DEVICE_NOTIFY_WINDOW_HANDLE);
            }
            finally
            {
                // The buffer only has to live for the duration of the call, so it is freed in
                // finally, even if registration throws.
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
