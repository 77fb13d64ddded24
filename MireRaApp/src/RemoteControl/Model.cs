/*
 * Holds the data shapes used by the remote-control code. BigFileInfo is the mutable state
 * BigFileReceiver passes to every BigFileInfoUpdated event: the receiver fills type, sizes and
 * Content, and subscribers write IsError and ErrorMessage back. ClassStatusInfoRecorder keeps the
 * latest classroom state in a lazily created static instance. LocalWindowOperCommandData and
 * TeacherNotifyCommandData map JSON commands through Newtonsoft.Json property names, and
 * LaterClient pairs a TcpClient with its EncryptMode.
 */
using MireRa.Model.WorkShow;

using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Sockets;

namespace MireRa.RemoteControl
{

    using MireRa.Model;

    /// <summary>
    /// 文件存储类型
    /// </summary>
    public class BigFileInfo
    {
        /// <summary>
        /// 大文件类型
        /// </summary>
        public BigFileType FileType { get; set; }
        /// <summary>
        /// 文件名：不包括路径与扩展名
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// 总字节数
        /// </summary>
        public int TotalByteCount { get; set; }
        /// <summary>
        /// 已完成的字节数
        /// </summary>
        public int FinishedByteCount { get; set; }
        /// <summary>
        /// 文件内容
        /// </summary>
        public byte[] Content { get; set; }
        /// <summary>
        ///指示是否已经被外部调用方终止或者取消
        /// </summary>
        public bool IsCancelled { get; set; }
        /// <summary>
        /// 指示存储是否发生错误
        /// </summary>
        public bool IsError { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// 课堂最新的状态信息记录器
    /// </summary>
    public class ClassStatusInfoRecorder
    {
        /// <summary>
        /// 当前学生机是否已经被锁屏
        /// </summary>
        private bool isLockStudentScreen;
        /// <summary>
        /// Like the other backing-field properties here, it stores whatever is assigned without
        /// checks.
        /// </summary>
        public bool IsLockStudentScreen
        {
            get { return isLockStudentScreen; }
            set { isLockStudentScreen = value; }
        }

        /// <summary>
        /// 作业观察记录模型
        /// </summary>
        private MireRa.Model.WorkShow.WorkObservateModel workObservateModel = new MireRa.Model.WorkShow.WorkObservateModel();
        /// <summary>
        /// 作业观察记录模型
        /// </summary>
        public MireRa.Model.WorkShow.WorkObservateModel WorkObservateModel
        {
            // Starts as a new WorkObservateModel, so reads return a non-null model unless a caller
            // assigns null.
            get { return workObservateModel; }
            set { workObservateModel = value; }
        }

        /// <summary>
        /// 课堂的测试题目总数,负数表示自动激活中,非负数表示有效值
        /// </summary>
        private int questionSum;
        public int QuestionSum
        {
            get { return questionSum; }
            set { questionSum = value; }
        }

        /// <summary>
        /// 为当前测试题目的的状态接收状态
        /// </summary>
        private bool currentQuestionReceiveStatus;
        public bool CurrentQuestionReceiveStatus
        {
            get { return currentQuestionReceiveStatus; }
            set { currentQuestionReceiveStatus = value; }
        }

        /// <summary>
        /// 课堂的当前测试题目索引
        /// </summary>
        private int currentQuestionIndex;
        public int CurrentQuestionIndex
        {
            get { return currentQuestionIndex; }
            set { currentQuestionIndex = value; }
        }

        /// <summary>
        /// 当前题目是否为互动投票题目
        /// </summary>
        public bool IsInteractiveVote { get; set; }

        /// <summary>
        /// 是否当前题目为唯一性答案
        /// </summary>
        public bool IsUniqueAnswer { get; set; }

        /// <summary>
        /// 组授分情况
        /// </summary>
        private List<int> groupAwardsList = new List<int>();
        /// <summary>
        /// The list starts empty and the setter replaces it, so code holding the previous list no
        /// longer sees the recorder's contents after a set.
        /// </summary>
        public List<int> GroupAwardsList
        {
            get { return groupAwardsList; }
            set { groupAwardsList = value; }
        }

        /// <summary>
        /// 是否被教师端强制重置
        /// </summary>
        public void Reset()
        {
            // Only the static slot is cleared, not this instance's fields: the next
            // CurrentRecorder read builds a recorder with default values, while code still holding
            // this object keeps its old state; for example IsLockStudentScreen true on the old
            // recorder reads false on the new one.
            currentRecorder = null;
        }

        /// <summary>
        /// 当前记录器
        /// </summary>
        private static ClassStatusInfoRecorder currentRecorder;
        /// <summary>
        /// Created on first read and again after each Reset, so callers that keep a reference
        /// across a Reset keep working with the old instance.
        /// </summary>
        public static ClassStatusInfoRecorder CurrentRecorder
        {
            get
            {
                if (currentRecorder == null)
                {
                    currentRecorder = new ClassStatusInfoRecorder();
                }
                return currentRecorder;
            }
        }

        /// <summary>
        /// 当前教师点击的电子教材消息[包括文件路径, 页码, 是否设置微课程]
        /// </summary>
        public string EbookMessage { get; set; }
    }

    /// <summary>
    /// 移动客户端远程播放器操命令数据结构
    /// </summary>
    public class LocalWindowOperCommandData
    {
        /// <summary>
        /// 播放器控制命令
        /// </summary>
        [JsonProperty("command")]
        public LocalWindowOperType Command { get; set; }
        /// <summary>
        /// 命令参数
        /// </summary>
        [JsonProperty("params")]
        public dynamic CommandParams { get; set; }
    }

    /// <summary>
    /// 教师端通知命令数据结构：病毒检测、IP或MAC地址冲突等后续消息通知
    /// </summary>
    public class TeacherNotifyCommandData
    {
        /// <summary>
        /// 消息通知命令
        /// </summary>
        [JsonProperty("commandHeader")]
        public TeacherNotifyOperType Command { get; set; }

        /// <summary>
        /// 命令具体内容
        /// </summary>
        [JsonProperty("commandContent")]
        public object CommandParams { get; set; }
    }

    /// <summary>
    /// 延迟接收连接的客户
    /// </summary>
    public class LaterClient
    {
        /// <summary>
        /// Tcp客户
        /// </summary>
        public TcpClient TcpClient { get; set; }

        /// <summary>
        /// 加密模式
        /// </summary>
        public EncryptMode EncryptMode { get; set; }
    }


}
