using System.Collections.Generic;

namespace MireRa.NetTask
{
    /// <summary>
    /// 教师屏幕广播
    /// </summary>
    public interface ITeacherScreenShower
    {
        /// <summary>
        /// 接收补发请求的端口
        /// </summary>
        IEnumerable<ushort> FixRecvPorts { get; }

        /// <summary>
        /// 开始共享屏幕
        /// </summary>
        void Start(string playIp, ushort palyPort, string fixIP, ushort fixPort, int cutscreen);

        /// <summary>
        /// 停止共享
        /// </summary>
        void Stop();
    }
}
