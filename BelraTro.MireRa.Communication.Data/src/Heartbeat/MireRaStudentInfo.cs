/*
 * Keeps a class roster as groups of students and tracks which terminal each student is bound to.
 * Json.NET and protobuf-net attributes fix the wire names and field numbers for groups, students,
 * terminal command parameters and class detail data. ClassInteractiveInfo is itself the list of
 * groups. Each of its queries and updates flattens the groups into one student list through
 * AllStudents, then finds a student by ID or counts students with a terminal ID, all under one
 * private lock. Binding a terminal first clears it from other students, and Release, Reuse and
 * ReuseAllStudents undo bindings.
 */
namespace BelraTro.MireRa.Communication.Data.Heartbeat
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Newtonsoft.Json;
    using ProtoBuf;

    /// <summary>
    /// 学生关联的组的结构
    /// </summary>
    [ProtoContract]
    public class GroupInteractiveInfo
    {
        /// <summary>
        /// 组ID
        /// </summary>
        [JsonProperty("gId")]
        [ProtoMember(1)]
        public string GroupId { get; set; }

        /// <summary>
        /// 组名（这个名称用于前端显示特征区分）
        /// </summary>
        [JsonProperty("gName")]
        [ProtoMember(2)]
        public string GroupName { get; set; }

        /// <summary>
        /// 学生列表
        /// </summary>
        [JsonProperty("students")]
        [ProtoMember(3)]
        public List<StudentInteractiveInfo> Students { get; set; }
    }

    /// <summary>
    /// 班级交互信息（学生与组的关联关系）
    /// </summary>
    [ProtoContract]
    public class ClassInteractiveInfo : List<GroupInteractiveInfo>
    {
        /// <summary>
        /// 内部同步锁
        /// </summary>
        [JsonIgnore]
        [ProtoIgnore]
        private object innerSynlock = new object();

        /// <summary>
        /// 获取所有学生的信息
        /// </summary>
        [JsonIgnore]
        [ProtoIgnore]
        private List<StudentInteractiveInfo> AllStudents
        {
            // Not locked itself: only members that already hold innerSynlock read it, and each
            // read walks every group again.
            get
            {
                // A new list on every call, but it holds the same StudentInteractiveInfo objects
                // as the groups, so changing an item changes the roster while adding to or
                // removing from the list does not.
                List<StudentInteractiveInfo> students = new List<StudentInteractiveInfo>();

                foreach (GroupInteractiveInfo group in this)
                {
                    // Null groups and groups without a student list are skipped rather than
                    // failing, so a half-filled roster still yields the students it has.
                    if (group == null || group.Students == null)
                    {
                        continue;
                    }

                    // Order is group order, then student order inside each group, so the lookups
                    // below take the first student when an ID appears in two groups.
                    students.AddRange(group.Students);
                }

                return students;
            }
        }

        /// <summary>
        /// 获取所有学生的信息
        /// </summary>
        /// <returns>学生信息</returns>
        public List<StudentInteractiveInfo> GetAllStudents()
        {
            List<StudentInteractiveInfo> students = null;
            // The lock covers only building the snapshot; edits the caller later makes to the
            // returned items happen outside it.
            lock (this.innerSynlock)
            {
                students = this.AllStudents;
            }

            return students;
        }

        /// <summary>
        /// 设定学生和设备的关联关系
        /// </summary>
        /// <param name="studentId">学生ID</param>
        /// <param name="associatedTerminalId">设备的交互ID</param>
        public void SetTerminalAssociate(string studentId, string associatedTerminalId)
        {
            lock (this.innerSynlock)
            {
                // A blank terminal ID is ignored, so this method never unbinds a student;
                // ReleaseStudentQuota and Reuse do that.
                if (string.IsNullOrWhiteSpace(associatedTerminalId))
                {
                    return;
                }

                List<StudentInteractiveInfo> students = this.AllStudents;

                // Equals is called on the argument, so a null studentId throws as soon as any
                // student exists, while a student whose own ID is null is simply not matched.
                StudentInteractiveInfo student = students.FirstOrDefault(s => studentId.Equals(s.StudentId));

                // For an unknown student nothing changes, not even the clearing of this terminal
                // from other students.
                if (student == null)
                {
                    return;
                }

                #region 解决重复的端关联问题！一个端只能关联给一个学生
                // Every student already holding this terminal, the target included, is cleared.
                // Example: A holds "T1" and B holds nothing; binding B to "T1" leaves A with an
                // empty ID and B with "T1".
                List<StudentInteractiveInfo> hasAssociatedSameTerminalStudents = students.Where(s => associatedTerminalId.Equals(s.AssociatedTerminalId)).ToList();
                if (hasAssociatedSameTerminalStudents != null)
                {
                    foreach (var hasSameEntity in hasAssociatedSameTerminalStudents)
                    {
                        hasSameEntity.AssociatedTerminalId = string.Empty;
                    }
                }
                #endregion

                // Assigned after the clearing loop, so the target keeps this terminal even if it
                // already held it; any other terminal it held is replaced.
                student.AssociatedTerminalId = associatedTerminalId;
                // Binding always marks the quota Available, including after Reuse.
                student.StudentQuotaStatusType = StudentQuotaStatusType.Available;
            }
        }

        /// <summary>
        /// 释放学生
        /// </summary>
        /// <param name="studentId">学生ID</param>
        public void ReleaseStudentQuota(string studentId)
        {
            lock (this.innerSynlock)
            {
                // As in SetTerminalAssociate, a null studentId throws once any student exists.
                StudentInteractiveInfo student = this.AllStudents.FirstOrDefault(s => studentId.Equals(s.StudentId));

                if (student == null)
                {
                    return;
                }

                // Only the terminal is cleared; StudentQuotaStatusType keeps its value, unlike in
                // Reuse.
                student.AssociatedTerminalId = string.Empty;
            }
        }

        /// <summary>
        /// 学生是否关联了终端
        /// </summary>
        /// <param name="studentId">学生Id</param>
        /// <returns>true表示已经关联了终端</returns>
        public bool StudentIsAssociatedTerminal(string studentId)
        {
            lock (this.innerSynlock)
            {
                // Here Equals is called on each student's ID, so a null StudentId ahead of the
                // match throws NullReferenceException, while a null argument just finds nothing.
                StudentInteractiveInfo student = this.AllStudents.FirstOrDefault(s => s.StudentId.Equals(studentId));

                // Unknown students and students whose terminal ID is null, empty or whitespace all
                // give false.
                if (student != null && !string.IsNullOrWhiteSpace(student.AssociatedTerminalId))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 关联终端的数量
        /// </summary>
        [JsonIgnore]
        [ProtoIgnore]
        public int AssociatedTerminalCount
        {
            get
            {
                lock (this.innerSynlock)
                {
                    // Counts students whose terminal ID is not null, empty or whitespace;
                    // CountOfStudentQuotaInUse applies the same test and returns the same number.
                    return this.AllStudents.Count(s => !string.IsNullOrWhiteSpace(s.AssociatedTerminalId));
                }
            }
        }

        /// <summary>
        /// 通过学生ID，获取关联到的终端ID
        /// </summary>
        /// <param name="studentId">学生ID</param>
        /// <returns>终端ID，如果学生不存在，那么返回空字符串</returns>
        public string GetTerminalIdByStudentId(string studentId)
        {
            lock (this.innerSynlock)
            {
                StudentInteractiveInfo student = this.AllStudents.FirstOrDefault(s => s.StudentId.Equals(studentId));

                // An unknown student gives an empty string, but a known unbound student gives the
                // field as it stands, which is null if it was never set.
                return student == null ? string.Empty : student.AssociatedTerminalId;
            }
        }

        /// <summary>
        /// 判断某个学生是否存在
        /// </summary>
        /// <param name="studentId">学生Id</param>
        /// <returns>true表示已经存在，否则不存在</returns>
        public bool IsStudentExist(string studentId)
        {
            lock (this.innerSynlock)
            {
                // Same null rules as StudentIsAssociatedTerminal: a null argument gives false.
                return (this.AllStudents.FirstOrDefault(s => s.StudentId.Equals(studentId)) != null) ? true : false;
            }
        }

        /// <summary>
        /// 正在使用的课上名额数量
        /// </summary>
        [JsonIgnore]
        [ProtoIgnore]
        public int CountOfStudentQuotaInUse
        {
            get
            {
                lock (this.innerSynlock)
                {
                    // The status field is not consulted; only the terminal ID decides whether a
                    // quota counts as in use.
                    return this.AllStudents.Count(s => !string.IsNullOrWhiteSpace(s.AssociatedTerminalId));
                }
            }
        }

        /// <summary>
        /// 重新利用这个名额
        /// </summary>
        /// <param name="studentId">学生ID</param>
        public void Reuse(string studentId)
        {
            lock (this.innerSynlock)
            {
                StudentInteractiveInfo student = this.AllStudents.FirstOrDefault(s => studentId.Equals(s.StudentId));

                if (student == null)
                {
                    return;
                }

                // The terminal is cleared and the status set to Reuse under one lock, so the other
                // locked members never see only half of the change.
                student.AssociatedTerminalId = string.Empty;
                student.StudentQuotaStatusType = StudentQuotaStatusType.Reuse;
            }
        }

        /// <summary>
        /// 重新利用所有的学生名额
        /// </summary>
        public void ReuseAllStudents()
        {
            lock (this.innerSynlock)
            {
                // Applies to students in every non-null group with a student list; with no groups
                // it does nothing.
                this.AllStudents.ForEach(s =>
                {
                    s.AssociatedTerminalId = string.Empty;
                    s.StudentQuotaStatusType = StudentQuotaStatusType.Reuse;
                });
            }
        }

    }

    /// <summary>
    /// 班级中学生状态交互信息结构
    /// </summary>
    [ProtoContract]
    public class StudentInteractiveInfo
    {
        /// <summary>
        /// 学生ID
        /// </summary>
        [JsonProperty("sId")]
        [ProtoMember(1)]
        public string StudentId { get; set; }

        /// <summary>
        /// 学生名称
        /// </summary>
        [JsonProperty("sName")]
        [ProtoMember(2)]
        public string StudentName { get; set; }

        /// <summary>
        /// 关联该学生的终端的交互ID
        /// </summary>
        [JsonProperty("tId")]
        [ProtoMember(3)]
        public string AssociatedTerminalId { get; set; }

        /// <summary>
        /// 学生课上的名额状态
        /// </summary>
        [JsonProperty("sT")]
        [ProtoMember(4)]
        public StudentQuotaStatusType StudentQuotaStatusType { get; set; }
    }

    /// <summary>
    /// 设备命令的参数结构
    /// </summary>
    public class TernimalCommandParams
    {
        /// <summary>
        /// 学生ID
        /// </summary>
        [JsonProperty("studentId")]
        public string StudentId { get; set; }

        /// <summary>
        /// 学生端的类型
        /// </summary>
        [JsonProperty("studentTerminalType")]
        public StudentTerminalType StudentTerminalType { get; set; }

        /// <summary>
        /// 学生对应的终端执行的操作
        /// </summary>
        [JsonProperty("studentClassOperCommand")]
        public StudentClassOperCommand StudentClassOperCommand { get; set; }

        /// <summary>
        /// 终端ID
        /// </summary>
        [JsonProperty("terminalId")]
        public string TerminalId { get; set; }

        /// <summary>
        /// 是否举手
        /// </summary>
        [JsonProperty("isHandup")]
        public bool IsHandup { get; set; }
    }

    /// <summary>
    /// 任课选课班级详细信息的结构
    /// </summary>
    [ProtoContract]
    public class ClassDetailInfoCommandData
    {
        /// <summary>
        /// iClass2软件交互ID
        /// </summary>
        [JsonProperty("interactiveId")]
        [ProtoMember(1)]
        public string InteractiveId { get; set; }

        /// <summary>
        /// 学生信息数据集合
        /// </summary>
        [JsonProperty("studentList")]
        [ProtoMember(2)]
        public StudentJoinClassInfoList StudentList { get; set; }
    }
}
