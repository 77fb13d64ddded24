namespace MireRa.Net
{
    /// <summary>
    /// 课堂消息类型（消息提示窗口按类型显示）
    /// </summary>
    public enum ClassMessageType
    {
        InteractiveVote,
        ClassTest,
        StudentScreenShare,
        UniqueAnswer,
        WritingCollect,
        StudentHandUp,
        StudentRespond,
        /// <summary>
        /// 移动讲台控制
        /// </summary>
        RemoteControll,
        /// <summary>
        /// 移动讲台断开
        /// </summary>
        LostRemoteControl
    }
}
