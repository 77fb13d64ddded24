/*
 * Compares two endpoints by the text form of their addresses and by their ports, treating any null
 * endpoint or null address as a mismatch.
 */
using System;
using System.Net;

namespace BelraTro.MireRa.Communication.Toolkit.Extension
{
    /// <summary>
    /// ip地址扩展
    /// </summary>
    public static class IPEndPointExtension
    {
        public static bool IsSameIpEndPoint(this IPEndPoint point1, IPEndPoint point2)
        {
            if (point1 == null || point2 == null || point1.Address == null || point2.Address == null)
            {
                return false;
            }
            // The string comparison is ordinal and case-sensitive.
            if (point1.Address.ToString().Equals(point2.Address.ToString()) && point1.Port == point2.Port)
            {
                return true;
            }
            return false;
        }
    }
}
