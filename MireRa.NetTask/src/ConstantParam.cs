/*
 * Shared UDP packet size; each sender subtracts its own header from it to get the payload size.
 */
namespace MireRa.NetTask
{
    public class ConstantParam
    {
        public static ushort udpMTU = 1450;
    }
}
