/*
 * Converts class groups into a ClassInteractiveInfo, one entry per group in input order, with
 * every student marked Allowed.
 */
using System.Collections.Generic;
using System.Linq;
using BelraTro.MireRa.Communication.Data.Heartbeat;
using MireRa.ClassManager.Model;

namespace MireRa.Net
{
    public static class ClassManagerHelper
    {
        /// <summary>
        /// 班级分组转为课堂交互信息（组与学生的关联，发给终端）
        /// </summary>
        public static ClassInteractiveInfo FromClassGroups(IEnumerable<GroupModel> groups)
        {
            var info = new ClassInteractiveInfo();
            // A null input returns an empty info rather than null, and a group whose Students is
            // null gets an empty list, so callers never receive null collections.
            if (groups == null)
                return info;
            foreach (var group in groups)
            {
                info.Add(new GroupInteractiveInfo
                {
                    GroupId = group.Id,
                    GroupName = group.Name,
                    Students = group.Students == null ? new List<StudentInteractiveInfo>() : group.Students.Select(s => new StudentInteractiveInfo
                    {
                        StudentId = s.Id,
                        StudentName = s.Name,
                        StudentQuotaStatusType = StudentQuotaStatusType.Allowed
                    }).ToList()
                });
            }
            return info;
        }
    }
}
