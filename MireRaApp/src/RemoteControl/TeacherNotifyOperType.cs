/*
 * Lists the notification commands the teacher side sends to the mobile podium.
 */
namespace MireRa.RemoteControl
{
    /// <summary>
    /// 教师端发给移动讲台（手机）的通知命令
    /// </summary>
    public enum TeacherNotifyOperType
    {
        None = 0,
        /// <summary>
        /// Members after None take consecutive values from 1 in declaration order, ending with
        /// NotifyStudentAnswerState at 25, so inserting a member mid-list renumbers every member
        /// after it.
        /// </summary>
        BoardMarkInfo,
        ExitRemoteControl,
        KickOutRemoteControl,
        LockStudentScreen,
        NotifyAddBoardFinished,
        NotifyBoardAdditionlContent,
        NotifyBoardImporting,
        NotifyInitialInfo,
        NotifyMarkErrorInfo,
        NotifyMarkInfo,
        NotifyPPTInfo,
        NotifyPPTInfoNew,
        NotifyPickedPerson,
        NotifyRemoteControlFail,
        NotifyShareScreenListenPort,
        NotifyStopShareScreen,
        NotifyStopTiming,
        PushDetailedClassInfo,
        PushGroupAwardsInfo,
        PushStudentWritingStatus,
        PushStudentWritingSubscribe,
        StartLocalControl,
        UnlockStudentScreen,
        UpdateBoard,
        NotifyStudentAnswerState
    }
}
