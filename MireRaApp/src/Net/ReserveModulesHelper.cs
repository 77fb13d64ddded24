/*
 * Static helpers that each build one terminal command and broadcast it through UdpCommandSender.
 * Website push is always opened or closed for all targets. App management and desktop control
 * share the same targeting. When isAll is true, the command targets All with a null target list.
 * Otherwise it targets Specific, and each student id is turned into its interactive id by a
 * reverse lookup (TryGetKey) on a copy of ClassManager's map; ids with no mapping are skipped
 * without notice.
 */
using BelraTro.MireRa.Communication.Data.Command;
using MireRa.CommonUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace MireRa.Net
{
    public static class ReserveModulesHelper
    {
        /// <summary>
        /// 指定网页推送
        /// </summary>
        /// <param name="url"></param>
        public static void EnableWebsitePush(string url)
        {
            // The url is sent exactly as passed, and the command always targets every terminal.
            UdpCommandSender.Instance.Send(new WebsitePushCommand()
            {
                CommandTargetType = CommandTargetType.All,
                SwitchStatus = InteractiveSwitch.Open,
                Url = url
            });
        }

        public static void DisableWebsitePush()
        {
            UdpCommandSender.Instance.Send(new WebsitePushCommand()
            {
                CommandTargetType = CommandTargetType.All,
                SwitchStatus = InteractiveSwitch.Close
            });
        }

        /// <summary>
        /// 管理终端应用(关闭或开启)
        /// </summary>
        /// <param name="isAll">是否全部学生</param>
        /// <param name="studentIDList">学生列表</param>
        /// <param name="appManageDic">应用管理列表</param>
        public static void ManageTerminalApps(bool isAll, List<string> studentIDList, Dictionary<TerminalAppType, TerminalAppManageType> appManageDic)
        {
            var commandTargetType = isAll ? CommandTargetType.All : CommandTargetType.Specific;
            List<string> targetList = null;

            // With isAll false and a null studentIDList, the command still targets Specific but
            // carries a null list. Example: ["s1","s2"] with only s2 mapped to "c7" yields ["c7"];
            // an empty input list yields an empty target list.
            if (commandTargetType == CommandTargetType.Specific && studentIDList != null)
            {
                targetList = new List<string>();

                var chairIdAndStudentIdDict = ClassManager.Instance.StudentInteractiveIdDic.Copy();

                foreach (var studentId in studentIDList)
                {
                    string chairId = String.Empty;

                    if (chairIdAndStudentIdDict.TryGetKey(studentId, out chairId))
                    {
                        targetList.Add(chairId);
                    }
                }
            }

            var appManageUnits = new List<TerminalAppManageUnit>();
            // A null dictionary sends an empty unit list; otherwise each pair becomes one unit, so
            // no app type appears twice.
            if (appManageDic != null)
            {
                foreach (var keyValue in appManageDic)
                {
                    appManageUnits.Add(new TerminalAppManageUnit
                    {
                        AppType = keyValue.Key,
                        ManageType = keyValue.Value
                    });
                }
            }

            var command = new TerminalAppManageCommand
            {
                CommandTargetType = commandTargetType,
                CommandTargetList = targetList,
                AppManageUnits = appManageUnits,
            };

            UdpCommandSender.Instance.Send(command);
        }

        /// <summary>
        /// 控制终端桌面到最前还是沉到最后
        /// </summary>
        /// <param name="isAll"></param>
        /// <param name="studentIDList"></param>
        /// <param name="desktopControlType"></param>
        public static void ControlTerminalDesktop(bool isAll, List<string> studentIDList, DesktopControlType desktopControlType)
        {
            // Targeting follows the same rules as ManageTerminalApps.
            var commandTargetType = isAll ? CommandTargetType.All : CommandTargetType.Specific;
            List<string> targetList = null;

            if (commandTargetType == CommandTargetType.Specific && studentIDList != null)
            {
                targetList = new List<string>();

                var chairIdAndStudentIdDict = ClassManager.Instance.StudentInteractiveIdDic.Copy();

                foreach (var studentId in studentIDList)
                {
                    string chairId = String.Empty;

                    if (chairIdAndStudentIdDict.TryGetKey(studentId, out chairId))
                    {
                        targetList.Add(chairId);
                    }
                }
            }

            var command = new DesktopControlCommand
            {
                CommandTargetType = commandTargetType,
                CommandTargetList = targetList,
                DesktopControlType = desktopControlType,
            };

            UdpCommandSender.Instance.Send(command);
        }
    }
}
