using BelraTro.MireRa.Communication.Data;

namespace MireRa.NetTask
{
    /// <summary>
    /// 声明类，提供给SynClassroomServices
    /// </summary>
    public static class NetTaskLogProxy
    {
        /// <summary>
        /// SCS程序中启动时候初始化
        /// </summary>
        /// <param name="logProxy"></param>
        public static void SetProxy(ILogProxyNetTask logProxy)
        {
            // Later calls replace the proxy; passing null silences every Log method.
            Log.SetProxy(logProxy);
        }
    }
}
