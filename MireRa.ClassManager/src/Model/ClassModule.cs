/*
 * Models a class roster and a lesson given to it. ClassModel holds the class data, serialized
 * opt-in with Json.NET. Its setters raise change notifications and, when EnableDataValidate is on,
 * throw on bad input. Its methods assign card numbers, rebuild group membership from each
 * student's GroupId, and merge cached or cloud data into the class. StudentCollection holds the
 * students, keeps each student's Index equal to its position, and removes a student from every
 * group of its owning class when it leaves the list. The lesson members tie a lesson to a roster
 * class through ClassID, which shares that roster's student and group collections.
 */
using MireRa.ClassManager.ViewModel;
using MireRa.CommonUtils;
using MireRa.Interface;
using MireRa.Model.Base;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
namespace MireRa.ClassManager.Model
{

    /// <summary>
    /// Only members marked JsonProperty are written. GroupCount, StudentCount, Subject and every
    /// lesson member carry no attribute, so they are not saved.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ClassModel : NotifyBase, IClass, IGroupClass
    {
        /// <summary>
        /// Limit checked by the TeacherCardNumber and CardNumberStart setters; its value is
        /// long.MaxValue.
        /// </summary>
        public const long MAX_TEACHER_CONTROLER = 0x7fffffffffffffffL;

        /// <summary>
        /// Largest StudentCount the setter accepts while validation is on.
        /// </summary>
        public const int MAX_STUDENTS_COUNT = 120;

        /// <summary>
        /// The class of the lesson under way (set when the lesson starts, cleared at logout).
        /// </summary>
        public static ClassModel CurrentClass { get; set; }

        /// <summary>
        /// Used where properties are filled in afterwards, for example by deserialization. It
        /// leaves ClassType at its default value.
        /// </summary>
        public ClassModel()
        {
        }

        /// <summary>
        /// A lesson's class: its teacher, name, kind of lesson and subject.
        /// </summary>
        public ClassModel(TeacherModel teacher, string name, ClassType classType, SubjectModel subject)
        {
            // The Teacher, Name and Subject setters ignore null. A null argument therefore leaves
            // that field null and raises no PropertyChanged.
            Teacher = teacher;
            Name = name;
            ClassType = classType;
            Subject = subject;
        }

        /// <summary>
        /// Off by default. While it is off, the Name, TeacherCardNumber, CardNumberStart,
        /// GroupCount and StudentCount setters accept any value.
        /// </summary>
        private bool enableDataValidate;
        [JsonIgnore]
        public bool EnableDataValidate
        {
            get { return enableDataValidate; }
            set { enableDataValidate = value; }
        }

        private string id;
        [JsonProperty("classId")]
        public string Id
        {
            get { return id; }
            set
            {
                // Notifies only on a real change. Id has no validation.
                if (id != value)
                {
                    id = value;

                    RaisePropertyChanged("Id");
                }
            }
        }

        private string name;

        [JsonProperty("className")]
        public string Name
        {
            get { return name; }
            set
            {
                // Null and an unchanged name are ignored outright, so neither validation nor
                // HasChanged runs for them.
                if (value != null && !value.Equals(name))
                {
                    // 数据校验
                    if (EnableDataValidate)
                    {
                        // 非空
                        if (string.IsNullOrWhiteSpace(value))
                        {
                            throw new Exception("班级名字不能为空");
                        }
                        // 长度
                        if (value.Length > 10)
                        {
                            throw new Exception("班级名称过长，建议不要超过10个字符！");
                        }
                        // 班级名称重复
                        if (StudentMangerViewModel.Instance.Teacher.Classs != null && StudentMangerViewModel.Instance.Teacher.Classs.Any(c => c.Name.Equals(value)))
                        {

                            // The duplicate test scans every class in
                            // StudentMangerViewModel.Instance.Teacher.Classs. An unchanged name of
                            // this class never reaches it, because the equality check above
                            // returns first.
                            throw new Exception("班级名称已存在，请修改！");
                        }
                    }

                    // Only a rename from one non-blank name to another marks the class changed.
                    // The first name given after construction or deserialization does not count.
                    if (!string.IsNullOrWhiteSpace(name) && !string.IsNullOrWhiteSpace(value))
                    {
                        this.HasChanged = true;
                    }

                    name = value;

                    RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Filled lazily by the Students getter, or replaced through its setter or ClassID.
        /// </summary>
        private StudentCollection _students;

        [JsonProperty("studentList")]
        public StudentCollection Students
        {
            get
            {
                // Created on first read, so callers and Json.NET always get a collection that has
                // this class as its owner.
                if (_students == null)
                {
                    _students = new StudentCollection(this);
                }
                return _students;
            }
            set
            {
                // Null and the same instance are ignored. An assigned collection keeps the owner
                // it was built with. ClassID relies on this and shares that owner's groups as
                // well.
                if (value != null && !value.Equals(_students))
                {
                    _students = value;

                    RaisePropertyChanged("Students");
                }
            }
        }


        /// <summary>
        /// Exposed without a setter. Json.NET fills this existing instance, and only ClassID
        /// replaces it by writing the field directly.
        /// </summary>
        private GroupCollection _groups = new GroupCollection();

        [JsonProperty("groupList")]
        public GroupCollection Groups
        {
            get
            {
                return _groups;
            }
        }

        private TeacherModel teacher;

        [JsonIgnore]
        public TeacherModel Teacher
        {
            // Not serialized, so a loaded class has no teacher until one is assigned.
            get { return teacher; }
            set
            {
                if (value != null && !value.Equals(teacher))
                {
                    teacher = value;

                    RaisePropertyChanged("Teacher");
                }
            }
        }

        private long teacherCardNumber;

        [JsonProperty("teacherCardNumber")]
        public long TeacherCardNumber
        {
            get { return teacherCardNumber; }
            set
            {
                if (value != teacherCardNumber)
                {
                    // With validation on, values above MAX_TEACHER_CONTROLER throw and the old
                    // number stays.
                    if (EnableDataValidate && value > MAX_TEACHER_CONTROLER)
                    {
                        throw new Exception("遥控器编号过大，请确认输入");
                    }

                    teacherCardNumber = value;

                    RaisePropertyChanged("TeacherCardNumber");
                }
            }
        }

        /// <summary>
        /// Raises no change notification. MergeStudents and CreateNewStudent branch on the
        /// students' own Source values, not on this one.
        /// </summary>
        private StoreSource _source;

        [JsonProperty("source")]
        public StoreSource Source
        {
            get { return _source; }
            set
            {
                _source = value;
            }
        }


        private long _cardNumberStart;
        /// <summary>
        /// 新增学生起始学号
        /// </summary>
        [JsonProperty("cardNumberStart")]
        public long CardNumberStart
        {
            get { return _cardNumberStart; }
            set
            {
                // Serves as the lower bound for NextCardNumber. Changing it does not renumber
                // existing students.
                if (value != _cardNumberStart)
                {
                    if (EnableDataValidate && value > MAX_TEACHER_CONTROLER)
                    {
                        throw new Exception("起始遥控器编号过大，请确认输入");
                    }

                    _cardNumberStart = value;

                    RaisePropertyChanged("CardNumberStart");
                }
            }
        }

        /// <summary>
        /// 	分组数量
        /// </summary>
        public int _groupCount;
        /// <summary>
        /// Accepts 1 to 15 while validation is on. It is not serialized, and nothing in this class
        /// ties it to Groups.Count.
        /// </summary>
        public int GroupCount
        {
            get { return _groupCount; }
            set
            {
                if (value != _groupCount)
                {
                    if (EnableDataValidate)
                    {
                        if (value <= 0)
                        {
                            throw new Exception("组数必须大于0");
                        }
                        if (value > 15)
                        {

                            throw new Exception("组数不能超过15个");
                        }
                    }


                    _groupCount = value;

                    RaisePropertyChanged("GroupCount");
                }
            }
        }

        public int _studentCount;
        /// <summary>
        /// Accepts 1 to MAX_STUDENTS_COUNT while validation is on. It is not serialized and is
        /// separate from Students.Count.
        /// </summary>
        public int StudentCount
        {
            get { return _studentCount; }
            set
            {
                if (value != _studentCount)
                {
                    if (EnableDataValidate)
                    {
                        if (value <= 0)
                        {
                            throw new Exception("学生数必须大于0");
                        }

                        if (value > MAX_STUDENTS_COUNT)
                        {
                            throw new Exception("班级学生数不能超过120个");
                        }
                    }

                    _studentCount = value;

                    RaisePropertyChanged("StudentCount");
                }
            }
        }

        private bool _cacheLoaded;

        [JsonProperty("cacheLoaded")]
        public bool CacheLoaded
        {
            get { return _cacheLoaded; }
            set
            {
                // Stored silently, with no PropertyChanged raised.
                if (!value.Equals(_cacheLoaded))
                {
                    _cacheLoaded = value;


                }
            }
        }

        private bool _cloudLoaded;

        [JsonProperty("cloudLoaded")]
        public bool CloudLoaded
        {
            get { return _cloudLoaded; }
            set
            {
                // Stored silently, like CacheLoaded.
                if (!value.Equals(_cloudLoaded))
                {
                    _cloudLoaded = value;


                }
            }
        }
        private SubjectModel _subject;

        public SubjectModel Subject
        {
            get { return _subject; }
            set
            {
                // Null is ignored, so a subject once set cannot be cleared through this setter.
                if (value != null && !value.Equals(_subject))
                {
                    _subject = value;


                    RaisePropertyChanged("Subject");
                }
            }
        }

        private bool hasChanged;

        /// <summary>
        /// 用于同步服务的，配置变化 以后会检测刚个值，如果此值为true 会引起重新设置的过程
        /// </summary>
        [JsonIgnore]
        public bool HasChanged
        {
            get { return hasChanged; }
            set { hasChanged = value; }
        }



        #region The lesson's class

        /// <summary>
        /// Set only by the four-argument constructor; otherwise it keeps the enum's default.
        /// </summary>
        public ClassType ClassType { get; private set; }

        /// <summary>
        /// One number per lesson (the statistics' course number, the board marks' Guid).
        /// </summary>
        public Guid Guid { get; } = Guid.NewGuid();

        /// <summary>
        /// The roster class the lesson is given to: the lesson takes that class's students and groups.
        /// </summary>
        public string ClassID
        {
            get { return Id; }
            // Id is set first, whether or not a roster class is found.
            set
            {
                Id = value;
                // Searched only once StudentManger has loaded. If it has not loaded, or no class
                // has this id, the lesson keeps its own collections.
                ClassModel roster = StudentManger.GetInstance().IsLoaded ? StudentManger.GetInstance().GetClasss().OfType<ClassModel>().FirstOrDefault(c => c.Id == value) : null;
                if (roster != null)
                {
                    // The lesson now holds the same StudentCollection object as the roster class.
                    // Online flags and removals made during the lesson are therefore visible in
                    // the roster, and the other way round.
                    Students = roster.Students;
                    // Written to the field because Groups has no setter. No PropertyChanged is
                    // raised for Groups.
                    _groups = roster.Groups;
                }
            }
        }

        public string ClassName
        {
            get { return Name; }
        }

        /// <summary>
        /// A class of the school platform (a real class), not one the teacher made.
        /// </summary>
        public bool IsRealClass { get; set; }

        public TeacherLoginInfo TeacherLoginInfo { get; set; }

        public MireRa.TaskService.ClassroomTask.TeachingChapter TeachingChapter { get; set; }

        public string BookId { get; set; }

        public string BookName { get; set; }

        public string ChapterId { get; set; }

        public string ChapterName { get; set; }

        /// <summary>
        /// The students with lookup by id or answer-card number and their online flags.
        /// </summary>
        public StudentCollection StudentCollectionModel
        {
            get { return Students; }
        }

        /// <summary>
        /// Students whose terminals are online.
        /// </summary>
        public int OnlineCount
        {
            // Recounted by scanning every student on each read. No change notification is raised
            // when students go online or offline.
            get { return Students.Count(s => s.IsActived); }
        }

        /// <summary>
        /// Students offline when the roll call began.
        /// </summary>
        public int OfflineCount { get; set; }

        #endregion

        IEnumerable<IStudent> IGroupClass.StudentList
        {
            // Gives the IGroupClass interface the same StudentCollection as Students.
            get { return this.Students; }
        }

        /// <summary>
        /// 下一步可添加学生的学号
        /// </summary>
        /// <returns></returns>
        public Int64 NextCardNumber()
        {
            // With no students, the start number itself is returned. Otherwise the result is one
            // above the larger of the start and the highest card. Example: start 100 with cards 3
            // and 150 gives 151. Start 100 with cards 3 and 7 gives 101.
            Int64 cardNumber = this.CardNumberStart;
            if (this.Students.Count > 0)
            {
                foreach (StudentModel student in this.Students)
                {
                    cardNumber = Math.Max(student.CardNumber, cardNumber);
                }
                cardNumber++;
            }
            return cardNumber;
        }

        /// <summary>
        /// Card 0 on either side never counts as a clash. The student whose id equals exceptId is
        /// skipped, so a student being edited does not clash with itself. Example: number 12 held
        /// only by student A, with exceptId A, gives false.
        /// </summary>
        public Boolean ExistCardNumber(Int64 number, string exceptId)
        {
            foreach (StudentModel student in this.Students)
            {
                if (student.CardNumber == number
                    && student.Id != exceptId
                    && number != 0
                    && student.CardNumber != 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// An empty pen number on either side never counts as a clash, and exceptId skips the
        /// student being edited.
        /// </summary>
        public Boolean ExistPenNumber(string number, string exceptId)
        {
            foreach (StudentModel student in this.Students)
            {
                if (student.PenNumber == number
                    && student.Id != exceptId
                    && student.PenNumber != string.Empty
                    && number != string.Empty)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 情况下属的所有学生，重新初始化分组
        /// 常用于原始几组被不正确的删除情况下，将学生加入到几组中
        /// </summary>
        public void InitGroup()
        {
            // Ensures at least one group exists, so every student has somewhere to be placed.
            if (this.Groups.Count <= 0)
            {
                this.Groups.Add(new GroupModel()
                {
                    Id = CommonUtils.Utils.GenerateId(),
                    Name = "第1组",
                    Index = 0
                });
            }


            // Fallback group for students with no GroupId or an unknown one.
            GroupModel firstGroup = this.Groups[0];

            Int64 maxCardNumber = 0;

            // Membership is rebuilt from each student's GroupId, so every group's list is emptied
            // first to avoid duplicate entries.
            foreach (GroupModel groupModel in this.Groups)
            {
                groupModel.Students.Clear();
            }

            // The maximum is taken over all students before renumbering, so new numbers start
            // above every existing card. Example: cards 5, 5, 9 become 10, 5, 9, because once the
            // first 5 is renumbered the second no longer clashes.
            foreach (StudentModel student in this.Students)
            {
                maxCardNumber = Math.Max(maxCardNumber, student.CardNumber);
            }

            foreach (StudentModel student in this.Students)
            {
                // Whichever of two students sharing a card is visited first is the one renumbered.
                var o = this.Students.FirstOrDefault(item => item != student && item.CardNumber == student.CardNumber);
                if (o != null)
                {
                    // Pre-increment makes the first new number one above the maximum.
                    student.CardNumber = ++maxCardNumber;
                }

                // Each branch sets both GroupId and Group. A student whose GroupId names no
                // existing group is moved to the first group, and its GroupId is rewritten to
                // match.
                if (string.IsNullOrEmpty(student.GroupId))
                {
                    firstGroup.Students.Add(student);
                    student.GroupId = firstGroup.Id;
                    student.Group = firstGroup;
                }
                else
                {
                    GroupModel group = this.Groups.FindById(student.GroupId);
                    if (group != null)
                    {
                        group.Students.Add(student);
                        student.GroupId = group.Id;
                        student.Group = group;
                    }
                    else
                    {
                        firstGroup.Students.Add(student);
                        student.GroupId = firstGroup.Id;
                        student.Group = firstGroup;
                    }
                }

                // Set for every student, including those brought in from another class by
                // FlushStudents or MergeStudents.
                student.Class = this;
            }
        }

        /// <summary>
        /// 读取缓存文件以后调用该方法，缓存文文件创建的时候可能学生创建的比较多，这样导致学号计算的不正确
        /// 这个方法用于更新学号
        /// </summary>
        /// <param name="students"></param>
        public void FlushStudents(IEnumerable<StudentModel> students)
        {
            // Clear goes through StudentCollection.ClearItems, which also empties every group's
            // list. InitGroup then refills the groups and repairs duplicate card numbers.
            this.Students.Clear();
            foreach (var x in students)
            {
                this.Students.Add(x);
            }

            this.InitGroup();
        }

        /// <summary>
        /// 复制基本信息
        /// </summary>
        /// <param name="cloudClass"></param>
        public void CopyExTo(ClassModel cloudClass)
        {
            // Copies through the target's setters. The target's validation therefore applies if it
            // is enabled, and change events fire on it.
            cloudClass.GroupCount = this.GroupCount;
            cloudClass.StudentCount = this.StudentCount;
            cloudClass.TeacherCardNumber = this.TeacherCardNumber;
            cloudClass.CardNumberStart = this.CardNumberStart;
        }

        /// <summary>
        /// 创建一个新的学生
        /// </summary>
        /// <returns></returns>
        public StudentModel CreateNewStudent()
        {
            // Stays null when the class has no groups, so the new student then has no group.
            GroupModel firstGroup = null;
            if (this.Groups.Count > 0)
            {
                firstGroup = this.Groups[0];
            }
            // One more than whatever CommonUtils.Utils.CalcMaxOrder returns for the existing
            // students' names.
            int order = CommonUtils.Utils.CalcMaxOrder(this.Students, item => item.Name) + 1;
            // The student is returned but not added to Students or to the group's list. Its Id
            // stays empty, so IsNew is true until an id is given. The Group setter copies the
            // group's id into GroupId.
            return new StudentModel()
            {
                Name = string.Format("学生{0}", order),
                SexType = SexType.Female,
                Class = this,
                Group = firstGroup,
                Source = StoreSource.Local,   // 学生本地创建
                CardNumber = this.NextCardNumber(),
                PenNumber = string.Empty,
            };
        }

        /// <summary>
        /// 将传进来的班级信息合并到该班级
        /// </summary>
        /// <param name="classItem"></param>
        public void MergeFrom(ClassModel classItem)
        {
            // 复制基本信息
            classItem.CopyExTo(this);
            // 合并student 修改id
            MergeStudents(classItem.Students, this.Students);
            // 合并groups修改id和名字
            this.Groups.Clear();
            // Adds the incoming class's GroupModel objects themselves, not copies, so both classes
            // hold the same group instances afterwards.
            foreach (GroupModel group in classItem.Groups)
            {
                this.Groups.Add(group);
            }
        }

        /// <summary>
        ///	 fromStudents 里边的学生旻到toStudents 里边，在这个过程中应该根据学生的原始Store的值，进行值转移
        ///  针对相同Id的学生，初始Store为Cloud的，值从fromStudents 里边的学生向toStudents 里边的学生转移 保留id，name
        /// 初始Store标记为Local的，直接复制学生到toStudents
        /// </summary>
        /// <param name="fromStudents"></param>
        /// <param name="toStudents"></param>
        /// 
        /// <remarks>用在两个地方，一个地方是本地缓存读取，第二个地方是在同步后保存数据</remarks>
        public static void MergeStudents(IList<StudentModel> fromStudents, IList<StudentModel> toStudents)
        {
            // A Cloud student only pushes its group id, card, pen number and source onto the
            // target with the same Id, and is skipped when no target matches. A Local student is
            // added only when no target has its Id. Any other Source throws NotSupportedException
            // partway through, leaving the students before it already merged.
            foreach (StudentModel localStudent in fromStudents)
            {
                switch (localStudent.Source)
                {
                    case StoreSource.Cloud:
                        StudentModel cloudStudent = toStudents.FirstOrDefault(item => item.Id == localStudent.Id);
                        if (cloudStudent != null)
                        {
                            // Values flow from the source student onto the target. The target
                            // keeps its own Id and Name.
                            localStudent.CopyExInfo(cloudStudent);
                        }
                        break;
                    case StoreSource.Local:
                        if (toStudents.FirstOrDefault(item => item.Id == localStudent.Id) == null)
                        {
                            // When the target is a StudentCollection, this goes through its
                            // InsertItem, so the students' Index values are renumbered.
                            toStudents.Add(localStudent);
                        }
                        break;
                    default:
                        throw new NotSupportedException();
                }

            }
        }

    }


    /// <summary>
    /// Students of one class. The owner is fixed at construction and is used to keep that class's
    /// groups in step when students are removed or cleared.
    /// </summary>
    public class StudentCollection : AsyncObservableCollection<StudentModel>
    {
        private ClassModel owner;

        public StudentCollection(ClassModel owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Returns the first student whose Id equals id, or null when none does.
        /// </summary>
        public StudentModel GetStudent(string id)
        {
            return this.FirstOrDefault(s =>
            {
                if (s.Id.Equals(id))
                {
                    return true;
                }
                return false;
            });
        }

        public StudentCollection StudentInfo
        {
            get { return this; }
        }

        /// <summary>
        /// When several students share a card number, for example unnumbered ones at 0, the first
        /// in list order is returned.
        /// </summary>
        public StudentModel GetStudent(long cardNumber)
        {
            return this.FirstOrDefault(s => s.CardNumber == cardNumber);
        }

        /// <summary>
        /// An unknown id is ignored.
        /// </summary>
        public void SetStudentActivity(string id, bool isActived)
        {
            StudentModel student = GetStudent(id);
            if (student != null)
            {
                student.IsActived = isActived;
            }
        }

        /// 移除对应id的学生
        public Boolean RemoveById(string id)
        {
            StudentModel findIt = null;
            foreach (StudentModel item in this)
            {
                if (string.Equals(item.Id, id))
                {
                    findIt = item;
                    break;
                }
            }
            if (findIt == null)
            {
                return false;
            }
            else
            {
                // base.Remove still ends in the overridden RemoveItem below, so the student also
                // leaves every group.
                base.Remove(findIt);

                return true;
            }
        }

        protected override void RemoveItem(int index)
        {
            // The bounds check guards only the group cleanup. base.RemoveItem still runs and
            // throws for an index out of range.
            if (index >= 0 && index < this.Count)
            {
                StudentModel student = this[index];
                // Removes the student from every group's list, not only from its own Group.
                foreach (GroupModel group in this.owner.Groups)
                {
                    group.Students.Remove(student);
                }
            }
            base.RemoveItem(index);
        }

        protected override void InsertItem(int index, StudentModel item)
        {
            base.InsertItem(index, item);
        }

        protected override void ClearItems()
        {
            // Groups are emptied before the base clear, so no group keeps students that have left
            // the class.
            foreach (GroupModel group in this.owner.Groups)
            {
                group.Students.Clear();
            }
            base.ClearItems();
        }

        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);

            // Runs after every change, while the lock taken by the mutating method is still held,
            // so Index always equals position. Example: removing the second of three students
            // gives the remaining two Index 0 and 1.
            int i = 0;
            foreach (var item in this)
            {
                item.Index = i++;
            }
        }
    }
}
