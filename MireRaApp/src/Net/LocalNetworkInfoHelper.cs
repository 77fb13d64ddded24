/*
 * Returns the toolkit's per-adapter IPv4 details as this program's own LocalNetworkInfo list.
 */
using System.Collections.Generic;
using BelraTro.MireRa.Communication.Toolkit.NetUtilities;
using Newtonsoft.Json;

namespace MireRa.Net
{
    public static class LocalNetworkInfoHelper
    {
        /// <summary>
        /// 本机各网卡的 IPv4 信息（工具包的网卡信息，按同名属性转为本程序的 <see cref="LocalNetworkInfo"/>）
        /// </summary>
        public static List<LocalNetworkInfo> GetAllNetworkInfoByIpv4()
        {
            // The JSON round trip copies properties by name, and any property missing on either
            // side stays at its default.
            return JsonConvert.DeserializeObject<List<LocalNetworkInfo>>(JsonConvert.SerializeObject(LocalNetworkExtendHelper.GetAllNetworkInfoByIpv4()));
        }
    }
}
