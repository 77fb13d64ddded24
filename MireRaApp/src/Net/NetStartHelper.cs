/*
 * Chooses the host IP from which the rest of the networking code derives its group addresses, and
 * reports whether startup may continue.
 */
using System.Net;
using MireRa.CommonUtils.Logger;
using MireRa.NetTask;
using BelraTro.MireRa.Communication.Toolkit.NetUtilities;

namespace MireRa.Net
{
    public static class NetStartHelper
    {
        public static bool Startup()
        {
            System.Collections.Generic.List<string> localIps = null;
            LocalNetworkState netState = LocalNetworkHelper.TryGetLocalIpAddressEx(out localIps);
            // Loopback is recorded rather than left blank, so group addresses are rewritten with
            // its last octet, 1, instead of being left as given.
            if (netState == LocalNetworkState.NotAccess)
            {
                GlobalNetworkParameter.HostIpInUse = IPAddress.Loopback.ToString();
                Log.Error("网络未连接,互动课堂只能进行白板操作。");
                return true;
            }

            if (netState == LocalNetworkState.DnsResolveException)
            {
                Log.Error("网络信息获取异常，请重新设置您的IP和DNS。");
                return false;
            }

            //当网络状态正常或存在多IP歧义的时候，记录使用的本机IP
            if (netState == LocalNetworkState.Normal || netState == LocalNetworkState.Ambiguity)
            {
                // With several candidate IPs the first one is taken; any other state leaves
                // HostIpInUse as it was and still returns true.
                GlobalNetworkParameter.HostIpInUse = localIps[0];
            }

            return true;
        }
    }
}
