using System;
using System.Configuration;
using System.Net.Http;
using System.Threading.Tasks;
using MireRa.CommonUtils.Logger;

namespace MireRa.Tir
{
    /// <summary>
    /// Client of the network drawing board (网络画板) service: gets the editor code that lets a
    /// user open a board. The service address is the host's appSettings key "NetPadService".
    /// </summary>
    public static class NetPadService
    {
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// The editor code for a user; empty when the service has no address or fails.
        /// </summary>
        public static async Task<string> GetCodeAsync(string userId, string realName)
        {
            string address = ConfigurationManager.AppSettings["NetPadService"];
            if (string.IsNullOrEmpty(address)) return string.Empty;
            try
            {
                string url = address + "?userId=" + Uri.EscapeDataString(userId ?? string.Empty) + "&realName=" + Uri.EscapeDataString(realName ?? string.Empty);
                return await client.GetStringAsync(url).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Log.Error("获取网络画板代码失败", ex);
                return string.Empty;
            }
        }
    }
}
