/*
 * Holds a class roster and tracks which terminal each student is bound to through
 * AssociatedTerminalId; a null, empty or whitespace ID means unbound. Binding, release, lookups
 * and both counts all read or write that one field. Lookups take the first entry with a matching
 * StudentId, so later duplicates are never touched. The counts are recomputed on every read and
 * excluded from both serializers.
 */
namespace BelraTro.MireRa.Communication.Data.Heartbeat
{
    using Newtonsoft.Json;
    using ProtoBuf;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// 班级心跳指令数据中关联的学生列表（一个班级最多1002人）
    /// </summary>
    [ProtoContract]
    public class StudentJoinClassInfoList : List<StudentJoinClassInfo>     //班级心跳命令数据中的学生列表
    {

        #region Association by TerminalID（订阅学生终端，不与手写板交互）

        /// <summary>
        /// 设置学生与终端关联列表
        /// </summary>
        /// <param name="studentId">学生ID</param>
        /// <param name="associatedTerminalId">终端ID</param>
        public void SetTerminalAssociate(string studentId , string associatedTerminalId) 
        {
            // studentId must be non-null because Equals is called on it. An unknown student
            // returns before any existing binding changes.
            StudentJoinClassInfo studentQuota = this.FirstOrDefault(s => studentId.Equals(s.StudentId));
            if(studentQuota == null) 
            {
                return;
            }
            //订阅时， 已关联的与终端ID相同的终端取消关联
            var quotaArray = this.Where(s => associatedTerminalId.Equals(s.AssociatedTerminalId)).ToList();
            if(quotaArray != null) {
                // Every entry already bound to this terminal is unbound first, so the terminal
                // ends up bound to one student. Example: A holds T1; calling with (B, T1) clears
                // A, then binds B. Clearing runs before the assignment, or B would match T1 and be
                // cleared too.
                foreach(var item in quotaArray) 
                {
                    item.AssociatedTerminalId = string.Empty;
                }
            }
            studentQuota.AssociatedTerminalId = associatedTerminalId;
        }

        /// <summary>
        /// 强行将已关联的学生与终端关系取消
        /// </summary>
        /// <param name="studentId">学生ID</param>
        public void ReleaseStudentQuota(string studentId) 
        {
            StudentJoinClassInfo studentQuota = this.FirstOrDefault(s => studentId.Equals(s.StudentId));
            if(studentQuota == null) 
            {
                return;
            }
            // Unbinds by writing an empty string. An unknown ID leaves the list unchanged.
            studentQuota.AssociatedTerminalId = string.Empty;
        }

        /// <summary>
        /// 判断学生是否已被其它终端订阅
        /// </summary>
        /// <param name="studentId"></param>
        /// <returns></returns>
        public bool StudentIsAssociatedTerminal(string studentId) 
        {
            StudentJoinClassInfo studentQuota = this.FirstOrDefault(s => s.StudentId.Equals(studentId));
            // Whitespace-only terminal IDs count as unbound, and a missing student yields false.
            if(studentQuota != null && !string.IsNullOrWhiteSpace(studentQuota.AssociatedTerminalId)) 
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 当前已关联的终端数量
        /// </summary>
        [JsonIgnore]
        [ProtoIgnore]
        public int AssociatedTerminalCount 
        {
            get{
                // Null entries are skipped; each other entry with a non-blank terminal ID adds
                // one.
                int count = this.Count(item => item != null && !string.IsNullOrWhiteSpace(item.AssociatedTerminalId));
                return count;
            }
        }

        /// <summary>
        /// 通过学生ID查找终端ID
        /// </summary>
        /// <param name="studentId"></param>
        /// <returns></returns>
        public string GetTerminalIdByStudentId(string studentId) 
        {
            StudentJoinClassInfo studentQuota = this.FirstOrDefault(s => s.StudentId.Equals(studentId));
            if(studentQuota != null) 
            {
                // Returns null for a student never bound and empty for a released one. An unknown
                // student also gives empty, so these cases look alike to callers.
                return studentQuota.AssociatedTerminalId;
            }
            return string.Empty;
        }

        /// <summary>
        /// 判断学生ID是否存在
        /// </summary>
        /// <param name="studentId"></param>
        /// <returns></returns>
        public bool IsStudentExist(string studentId) 
        {
            StudentJoinClassInfo studentItem = this.FirstOrDefault(s => s.StudentId.Equals(studentId));
            if(studentItem != null) 
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 当前已被关联的终端数量
        /// </summary>
        [JsonIgnore]
        [ProtoIgnore]
        public uint CountOfStudentQuotaInUse
        {
            get 
            {
                // Counts entries with a non-blank terminal ID, returned as uint.
                uint countOfStudentQuotaInUse = (uint)this.Count(s => !string.IsNullOrWhiteSpace(s.AssociatedTerminalId));
                return countOfStudentQuotaInUse;
            }
        }

        #endregion

    }
}
