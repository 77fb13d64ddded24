namespace BelraTro.MireRa.Communication.Toolkit.Management
{
    /// <summary>
    /// WMI 类名(成员名即查询用的WMI类名)
    /// </summary>
    public enum ManagementObjectType
    {
        /// <summary>
        /// The member name is the text, e.g. Win32_BIOS.ToString() gives "Win32_BIOS"; renaming a
        /// member changes that string.
        /// </summary>
        Win32_Processor,
        Win32_BaseBoard,
        Win32_BIOS,
        Win32_PhysicalMemory,
        Win32_DiskDrive,
        Win32_VideoController,
        Win32_NetworkAdapter,
        Win32_NetworkAdapterConfiguration,
        Win32_OperatingSystem,
        Win32_ComputerSystem
    }
}
