/*
 * Sends screen lock, unlock, restart and shutdown commands to student terminals through
 * UdpCommandSender. With isAll true a command targets every terminal and carries no list.
 * Otherwise it targets a Specific list built by mapping student ids to interactive ids. Restart
 * and shutdown can block the calling thread to give their commands time to go out.
 */
using System.Collections.Generic;
using System.Threading;
using BelraTro.MireRa.Communication.Data.Command;

namespace MireRa.Net
{
    /// <summary>
    /// 学生终端控制：锁屏、解锁、重启、关机，经 UdpCommandSender 发给全部或指定学生（学生ID转为交互号）。
    /// </summary>
    public static class RemoteController
    {
        public static void LockScreen(bool isAll, List<string> studentIDList = null, LockScreenType lockScreenType = LockScreenType.Default)
        {
            SendLockScreen(isAll, studentIDList, InteractiveSwitch.ON, lockScreenType);
        }

        /// <summary>
        /// Defaults to unlocking every terminal; MessageClient and PickStudentClient call it with
        /// those defaults.
        /// </summary>
        public static void RestoreScreen(bool isAll = true, List<string> studentIDList = null, LockScreenType lockScreenType = LockScreenType.Default)
        {
            SendLockScreen(isAll, studentIDList, InteractiveSwitch.OFF, lockScreenType);
        }

        /// <summary>
        /// 重启终端，之后等待 blockingTime 毫秒让指令发出
        /// </summary>
        public static void Restart(bool isAll, List<string> studentIDList, uint blockingTime)
        {
            // With blockingTime 0 it returns as soon as the command is handed to the sender.
            SendClassRoomOper(isAll, studentIDList, ClassRoomOper.Restart, blockingTime);
        }

        /// <summary>
        /// 关闭终端：指令重复发送 times 次，每次间隔 interval 毫秒
        /// </summary>
        public static void ShutDown(bool isAll, int times, int interval)
        {
            // With times 0 nothing is sent. The sleep follows every send, including the last, so 3
            // times at 500 ms blocks about 1.5 seconds.
            for (int i = 0; i < times; i++)
            {
                // No id list is passed, so with isAll false the command is Specific with an empty
                // target list.
                SendClassRoomOper(isAll, null, ClassRoomOper.Shutdown, 0);
                Thread.Sleep(interval);
            }
        }

        private static void SendLockScreen(bool isAll, List<string> studentIDList, InteractiveSwitch switchStatus, LockScreenType lockScreenType)
        {
            UdpCommandSender.Instance.Send(new LockScreenCommand
            {
                CommandTargetType = isAll ? CommandTargetType.All : CommandTargetType.Specific,
                CommandTargetList = isAll ? null : ToInteractiveIds(studentIDList),
                SwitchStatus = switchStatus,
                LockScreenType = lockScreenType
            });
        }

        private static void SendClassRoomOper(bool isAll, List<string> studentIDList, ClassRoomOper oper, uint blockingTime)
        {
            UdpCommandSender.Instance.Send(new MutexInteractiveCommand
            {
                CommandHeader = MutexInteractiveStatus.ClassRoomOper,
                CommandTargetType = isAll ? CommandTargetType.All : CommandTargetType.Specific,
                CommandTargetList = isAll ? null : ToInteractiveIds(studentIDList),
                CommandContent = new ClassOperCommandParams { ClassRoomOperSubCommand = oper }
            });
            if (blockingTime > 0)
                Thread.Sleep((int)blockingTime);
        }

        /// <summary>
        /// A null list yields an empty list. Student ids with no interactive id are left out, so
        /// ids A and B where only A is mapped give a single target.
        /// </summary>
        private static List<string> ToInteractiveIds(List<string> studentIDList)
        {
            var targetList = new List<string>();
            if (studentIDList == null)
                return targetList;
            var chairIdAndStudentIdDict = ClassManager.Instance.StudentInteractiveIdDic.Copy();
            foreach (var studentId in studentIDList)
            {
                string chairId;
                // Keys are interactive ids and values are student ids, hence the lookup by value.
                if (chairIdAndStudentIdDict.TryGetKey(studentId, out chairId))
                    targetList.Add(chairId);
            }
            return targetList;
        }
    }
}
