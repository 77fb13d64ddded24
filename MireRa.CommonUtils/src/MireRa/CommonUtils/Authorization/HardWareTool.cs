/*
 * Derives a machine code from hardware identifiers read through WMI (System.Management), the
 * network interface list and the registry. CurrentMachineCode and Hash both join GetCPUId,
 * GetDiskId and GetMacAddress as "cpu-disk-mac" and pass the result to SHA1_Hash, but only
 * CurrentMachineCode keeps the hash, in MachineCode. Most getters check a private static field
 * first and return it when it is non-empty, so their query runs again only while nothing has been
 * stored. In most getters, failures are caught and give the string "unknow" instead of an
 * exception. GetDiskId relies on GetDiskIds(), which tries Win32_DiskDrive before
 * Win32_PhysicalMedia.
 */
using MireRa.CommonUtils.Logger;
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace MireRa.CommonUtils.Authorization
{
    public class HardWareTool
    {
        #region 获取CPUID
        /// <summary>
        /// Cache for GetCPUId. Empty means the processor has not been read yet, or the last read
        /// found no id.
        /// </summary>
        private static string CPUId;
        #endregion

        #region 获取硬盘ID
        private static string DiskId;

        public static string CurrentMachineCode
        {
            get
            {
                if (string.IsNullOrEmpty(MachineCode))
                {
                    // The joined string, e.g. "CPUID-SERIAL-MAC", becomes 40 uppercase hex digits.
                    // If SHA1_Hash fails it returns "", which leaves MachineCode empty, so the
                    // next access computes it again.
                    MachineCode = SHA1_Hash(string.Format("{0}-{1}-{2}", GetCPUId(), GetDiskId(), GetMacAddress()));
                }
                return MachineCode;
            }
        }
        #endregion

        #region 获取cpuid
        public static string GetCPUId()
        {
            // A stored "unknow" from the outer catch is non-empty and sticks. An empty result from
            // a normal read is never stored, so the query repeats on the next call.
            if (!string.IsNullOrEmpty(CPUId))
            {
                return CPUId;
            }
            try
            {
                ManagementClass mc = new ManagementClass("Win32_Processor");
                ManagementObjectCollection moc = mc.GetInstances();
                // Uses the first processor instance whose ProcessorId can be read and stops there.
                // A missing property or a null Value throws, and the inner catch logs it and moves
                // on to the next instance.
                foreach (ManagementObject mo in moc)
                {
                    PropertyData data = null;
                    try
                    {
                        data = mo.Properties["ProcessorId"];
                        if (data != null)
                        {
                            CPUId = data.Value.ToString().Trim();
                            break;
                        }
                    }
                    catch (Exception e1)//Win32_Processor 无ProcessorId
                    {
                        Log.Error(e1);
                    }
                }
                // This "unknow" is only returned, not cached.
                return string.IsNullOrEmpty(CPUId) ? "unknow" : CPUId.Trim();
            }
            catch
            {
                // A failure of the WMI query itself is cached, so later calls skip the query.
                CPUId = "unknow";
                return "unknow";
            }
        }
        #endregion

        #region 获取BiosId
        private static string BiosId;

        /// <summary>
        /// 获取BIOS唯一标识
        /// </summary>
        /// <returns></returns>
        public static string GetBiosId()
        {
            // Same caching as GetCPUId. A stored "unknow" from the catch is returned as is.
            if (!string.IsNullOrEmpty(BiosId))
            {
                return BiosId;
            }
            try
            {
                using (ManagementClass cimobject1 = new ManagementClass("Win32_computersystemproduct"))
                {
                    using (ManagementObjectCollection moc1 = cimobject1.GetInstances())
                    {
                        foreach (var b in moc1)
                        {
                            // The null-conditional chain yields null when UUID or its value is
                            // missing. If no instance has a UUID, the method returns null rather
                            // than "unknow".
                            BiosId = b.Properties["UUID"]?.Value?.ToString().Trim();
                            if (!string.IsNullOrEmpty(BiosId))
                            {
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
                // Only an exception stores "unknow". An empty search leaves BiosId null or empty,
                // so the next call queries again.
                BiosId = "unknow";
            }
            return BiosId;
        }
        #endregion

        #region 返回硬盘ID 多个;分割
        private static string DiskIds;

        /// <summary>
        /// 返回硬盘ID 多个;分割
        /// </summary>
        /// <param name="type">0 win32_Diskdrive类[优先]   1 win32_physicalmedia类</param>
        /// <returns></returns>
        public static string GetDiskIds(int type)
        {
            // Not cached. The parameterless GetDiskIds() overload stores its result.
            StringBuilder strHardDiskID = new StringBuilder();
            try
            {
                //获取硬盘ID （方式1）
                ManagementClass manageClass = null;
                // 0 win32_Diskdrive类 [优先]
                if (type == 0)
                {
                    manageClass = new ManagementClass("Win32_DiskDrive");
                }
                // 1 win32_physicalmedia类
                else if (type == 1)
                {
                    manageClass = new ManagementClass("Win32_PhysicalMedia");
                }
                // Any type other than 0 or 1 returns "unknow" without querying.
                if (manageClass == null) { return "unknow"; }
                // Waits at most 3 seconds, with results fetched in blocks of 10.
                ManagementObjectCollection manageObjectCol = manageClass.GetInstances(new EnumerationOptions(null, new TimeSpan(0, 0, 3), 10, false, false, true, true, true, true, true));
                foreach (ManagementObject manageObject in manageObjectCol)
                {
                    // 1. 过滤掉USB存储设备
                    PropertyData iftypeone = null;
                    // A drive is skipped when its InterfaceType equals "USB", compared
                    // case-insensitively.
                    iftypeone = manageObject.Properties["InterfaceType"];
                    if (iftypeone != null)
                    {
                        if (string.Equals("USB", iftypeone.Value == null ? "" : iftypeone.Value.ToString(), StringComparison.OrdinalIgnoreCase))
                            continue;
                    }
                    // 2. 过滤掉USB存储设备
                    PropertyData iftypetwo = manageObject.Properties["MediaType"];
                    // A drive is also skipped when its MediaType contains "External". This check
                    // is case-sensitive.
                    if ((iftypetwo?.Value?.ToString() ?? "").Contains("External"))
                        continue;

                    try
                    {
                        PropertyData serialNumber = manageObject.Properties["SerialNumber"];
                        if (serialNumber != null)
                        {
                            object value = serialNumber.Value;
                            if (value != null)
                            {
                                // Each serial is trimmed and followed by ";". The trailing
                                // separator is removed below, so "A1;B2;" becomes "A1;B2".
                                strHardDiskID.Append(value.ToString().Trim() + ";");
                            }
                        }
                    }
                    catch (Exception e1)
                    {
                        Log.Error(e1);
                    }
                }
                manageClass = null;
                if (strHardDiskID.Length > 1)
                {
                    strHardDiskID.Remove(strHardDiskID.Length - 1, 1);
                }
            }
            catch (Exception ex)
            {
                Log.Error("GetDiskIds()方法异常：" + ex.Message);
            }
            // If no serial is collected, or the query fails, the result is "unknow".
            return !string.IsNullOrEmpty(strHardDiskID.ToString()) ? strHardDiskID.ToString() : "unknow";
        }
        #endregion

        #region 获取硬盘ID
        public static string GetDiskIds()
        {
            if (!string.IsNullOrEmpty(DiskIds))
            {
                return DiskIds;
            }
            // Win32_DiskDrive is tried first. Win32_PhysicalMedia is tried only if that gives
            // "unknow". Whatever comes back, even "unknow", is cached, so there is no retry later.
            DiskIds = GetDiskIds(0);
            if (string.IsNullOrEmpty(DiskIds) || "unknow".Equals(DiskIds))
            {
                DiskIds = GetDiskIds(1);
            }
            return DiskIds;
        }
        #endregion

        #region 区分多网卡,多网卡都去绑定认证太过苛刻,只要有一个认证通过即可

        private static string MacAddrs;

        /// <summary>
        /// 获取网卡地址
        /// </summary>
        /// <returns></returns>
        public static string GetMacAddresses()
        {
            if (!string.IsNullOrEmpty(MacAddrs))
            {
                return MacAddrs;
            }
            StringBuilder strMacAddress = new StringBuilder();
            try
            {
                // Takes every adapter configuration, with or without IP, unlike GetMacAddress.
                // Each non-null MacAddress is joined with ";" in enumeration order.
                ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    PropertyData MacData = null;
                    try
                    {
                        MacData = mo.Properties["MacAddress"];
                        if (MacData != null)
                        {
                            object value = MacData.Value;
                            if (value != null)
                            {
                                strMacAddress.Append(value.ToString().Trim() + ";");
                            }
                        }
                    }
                    catch (Exception e1)
                    {
                        Log.Error(e1);
                    }
                }
                if (strMacAddress.Length > 1)
                {
                    strMacAddress.Remove(strMacAddress.Length - 1, 1);
                }
            }
            catch (Exception ex)
            {
                Log.Error("GetMacAddress()方法异常：" + ex.Message);
            }
            // An empty result is cached as "unknow", so a failed read is never retried.
            MacAddrs = string.IsNullOrEmpty(strMacAddress.ToString()) ? "unknow" : strMacAddress.ToString();
            return MacAddrs;
        }
        #endregion

        #region 仅获取第一个硬盘ID
        public static string GetDiskId()
        {
            var str = GetDiskIds();
            // Keeps the text before the first ";", so "A1;B2" becomes "A1". The value "unknow"
            // passes through unchanged.
            if (str.Contains(';'))
            {
                var list = str.Split(';');
                return list[0];
            }
            return str;
        }
        #endregion

        #region 获取网卡硬件地址
        private static string MacAddr;
        /// <summary>
        /// 网卡硬地址（可用性不考虑）
        /// </summary>
        /// <returns></returns>
        public static string GetMacAddressByNetworkInformation()
        {
            // Registry path under HKEY_LOCAL_MACHINE. The adapter id and \Connection are appended
            // to it for each interface.
            string DeviceGUID = @"SYSTEM\CurrentControlSet\Control\Network\{4D36E972-E325-11CE-BFC1-08002BE10318}\";

            string MacAddress = String.Empty;
            try
            {
                foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
                {
                    // Only Ethernet interfaces with a non-empty physical address are checked.
                    if (n.NetworkInterfaceType == NetworkInterfaceType.Ethernet && n.GetPhysicalAddress().ToString() != "")
                    {
                        string LocalAreaConnection = DeviceGUID + n.Id + @"\Connection";
                        RegistryKey localAreaNetwork = Registry.LocalMachine.OpenSubKey(LocalAreaConnection, false);
                        if (localAreaNetwork != null)
                        {
                            string pnpInstanceID = localAreaNetwork.GetValue("PnpInstanceID", "").ToString();
                            int mediaSubType = Convert.ToInt32(localAreaNetwork.GetValue("MediaSubType", 0));
                            // Picks the first such adapter whose PnpInstanceID is longer than
                            // three characters and starts with "PCI".
                            if (pnpInstanceID.Length > 3 && pnpInstanceID.Substring(0, 3) == "PCI")
                            {
                                MacAddress = n.GetPhysicalAddress().ToString();
                                // PhysicalAddress.ToString gives 12 hex digits with no separators.
                                // Inserting a colon at 2, 5, 8, 11 and 14 turns "001122334455"
                                // into "00:11:22:33:44:55".
                                for (int i = 1; i < 6; i++)
                                {
                                    MacAddress = MacAddress.Insert(3 * i - 1, ":");
                                }
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
                // An exception, or no match below, falls back to GetMacAddress. This method stores
                // nothing itself.
                return GetMacAddress();
            }
            if (string.IsNullOrEmpty(MacAddress))
            {
                return GetMacAddress();
            }
            return MacAddress;
        }

        /// <summary>
        /// 网卡硬地址（仅获取第一有效网卡地址）
        /// </summary>
        /// <returns></returns>
        public static string GetMacAddress()
        {
            // MacAddr is shared with nothing else. GetMacAddressByNetworkInformation only reads it
            // through GetMacAddress.
            if (!string.IsNullOrEmpty(MacAddr))
            {
                return MacAddr;
            }
            try
            {
                ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    // Takes the MacAddress of the first adapter with IPEnabled true. A null
                    // IPEnabled or MacAddress throws, and the catch then caches "unknow".
                    if ((bool)mo["IPEnabled"])
                    {
                        MacAddr = mo["MacAddress"].ToString().Trim();
                        break;
                    }
                }
                // When no adapter is IP-enabled, "unknow" is returned but not stored, so the query
                // repeats next time.
                return string.IsNullOrEmpty(MacAddr) ? "unknow" : MacAddr.Trim();
            }
            catch
            {
                MacAddr = "unknow";
                return "unknow";
            }
        }

        /// <summary>
        /// 获取所有网卡地址 分号隔开
        /// </summary>
        /// <returns></returns>
        public static string GetAllMacAddress()
        {
            // Not cached and not wrapped in try, so errors from NetworkInterface reach the caller.
            // Every interface adds its digits plus ";", and the trailing ";" is kept. An interface
            // with no physical address adds an empty entry.
            StringBuilder sb = new StringBuilder();
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface ni in interfaces)
            {
                sb.Append(ni.GetPhysicalAddress().ToString() + ";");
            }
            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// Cache for CurrentMachineCode. It is filled only when SHA1_Hash returns a non-empty
        /// string.
        /// </summary>
        private static string MachineCode;

        #region 对三个硬件相应编码进行拼接Sha1加密 作为授权信息
        /// <summary>
        /// Instance property recomputed on every access. The inputs still come from the static
        /// caches.
        /// </summary>
        public string Hash => SHA1_Hash(string.Format("{0}-{1}-{2}", GetCPUId(), GetDiskId(), GetMacAddress()));
        #endregion

        #region 对应用程序进行SHA1编码
        /// <summary> 
        /// 进行SHA1加密 
        /// </summary> 
        /// <param name="str_sha1_in">要加密的字符串</param> 
        /// <returns>加密后的SHA1字符串 </returns> 
        private static string SHA1_Hash(string str_sha1_in)
        {
            try
            {
                //计算SHA1加密值
                SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
                // Encoding.Default depends on the platform's default encoding. Changing the
                // encoding here changes every machine code already issued.
                byte[] data_sha1_in = Encoding.Default.GetBytes(str_sha1_in);
                byte[] data_sha1_out = sha1.ComputeHash(data_sha1_in);
                // BitConverter gives pairs like "AB-CD-…". Removing the dashes leaves 40 uppercase
                // hex digits for the 20-byte SHA1 digest.
                return BitConverter.ToString(data_sha1_out).Replace("-", "");
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
                // Returns "" on failure, which keeps CurrentMachineCode from caching a value.
                return "";
            }
        }
        #endregion
    }
}
