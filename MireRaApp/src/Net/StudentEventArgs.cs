/*
 * Holds the student id for online and offline notices, plus two enums for network state and class
 * activity.
 */
using System;

namespace MireRa.Net
{
    /// <summary>
    /// 学生上线/下线通知参数
    /// </summary>
    public class StudentEventArgs : EventArgs
    {
        public StudentEventArgs(string studentId)
        {
            StudentId = studentId;
        }

        public string StudentId { get; private set; }
    }

    /// <summary>
    /// 本机网络状态改变类型（按数值经管道告诉蓝牙笔进程）
    /// </summary>
    public enum LocalNetworkStateChangedType
    {
        /// <summary>
        /// Passed by number, so the order fixes OnConnected 0, OnDisconnected 1 and
        /// OnNetworkChanged 2.
        /// </summary>
        OnConnected,
        OnDisconnected,
        OnNetworkChanged
    }

    /// <summary>
    /// 互动课堂活动状态
    /// </summary>
    public enum ClassActivityState
    {
        None
    }
}
