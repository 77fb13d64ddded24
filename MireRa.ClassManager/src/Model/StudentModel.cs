/*
 * One student of a class. It holds identity, name, answer-card and pen numbers, sex and group,
 * serialized opt-in with Json.NET. It also holds lesson state that is never written: online and
 * selected flags, terminal kinds and subjective answers. Most setters raise PropertyChanged only
 * on a real change, and Name throws on bad input when EnableDataValidate is on. Setting Group
 * copies the group's id into GroupId, which is what gets saved and what ClassModel.InitGroup reads
 * to rebuild the group lists. The IStudent members map onto these properties.
 */
using BelraTro.MireRa.Communication.Data.Heartbeat;
using MireRa.ClassManager.ViewModel;
using MireRa.CommonUtils;
using MireRa.Interface;
using Newtonsoft.Json;
using MireRa.Model.WorkShow;
using System;
using System.Collections.Generic;

namespace MireRa.ClassManager.Model
{
    [JsonObject(MemberSerialization.OptIn)]
    public class StudentModel : NotifyBase, IStudent
    {
        public const Int64 NO_MATCH_CARDNUMBER = -1;

        /// <summary>
        /// Off by default, which lets Name accept any value.
        /// </summary>
        private bool enableDataValidate;

        [JsonIgnore]
        public bool EnableDataValidate {
            get { return enableDataValidate; }
            set { enableDataValidate = value; }
        }

        private int _index;

        /// <summary>
        /// Kept equal to the student's position by StudentCollection.
        /// </summary>
        [JsonIgnore]
        public int Index {
            get { return _index; }
            set {
                if (_index != value) {
                    _index = value;

                    RaisePropertyChanged("Index");
                }
            }
        }

        /// <summary>
        /// Starts empty, which makes IsNew true until an id is assigned.
        /// </summary>
        private string _id = "";

        [JsonProperty("studentId")]
        public string Id {
            get { return _id; }
            set {
                // Accepts any value, null included, and raises no change notification.
                _id = value;
            }
        }

        private string _name = "";

        [JsonProperty("studentName")]
        public string Name {
            get { return _name; }
            set {
                if (value != _name) {
                    // With validation on, a blank name or a six-character name throws and the old
                    // name stays. Otherwise the value is stored as given.
                    if (EnableDataValidate) {

                        // 非空
                        if (string.IsNullOrWhiteSpace(value)) {
                            throw new Exception("姓名不能为空");
                        }
                        // 长度
                        if (value.Length > 5) {
                            throw new Exception("姓名名称过长，建议不要超过5个字符！");
                        }
                        _name = value;

                    }
                    else {
                        _name = value;
                    }

                    RaisePropertyChanged("Name");
                }
            }
        }

        private Int64 _cardNumber;

        [JsonProperty("cardNumber")]
        public Int64 CardNumber {
            get { return _cardNumber; }
            set {
                // No range or uniqueness check happens here. Clashes are found by
                // ClassModel.ExistCardNumber and repaired by InitGroup.
                if (!_cardNumber.Equals(value)) {
  

                    _cardNumber = value;

                    RaisePropertyChanged("CardNumber");
                }
            }
        }

        private string _pendNumber = "";

        [JsonProperty("penNumber")]
        public string PenNumber {
            get { return _pendNumber; }
            set {
                // Assigning null is accepted, and later assignments still work when the stored
                // value is null.
                if (!string.Equals(_pendNumber, value)) {
         

                    _pendNumber = value;

                    RaisePropertyChanged("PenNumber");
                }
            }
        }

        private SexType _sexType;

        [JsonProperty("sexType")]
        public SexType SexType {
            get { return _sexType; }
            set {
                if (value != _sexType) {

                    _sexType = value;

                    RaisePropertyChanged("SexType");
                }
            }
        }

        private StoreSource _source;

        [JsonProperty("source")]
        public StoreSource Source {
            get { return _source; }
            set {
                // Raises no notification. MergeStudents branches on this value, and any value
                // other than Cloud or Local makes it throw.
                _source = value;

            }
        }

        /// <summary>
        /// 学生所属分组id
        /// </summary>
        [JsonProperty("groupId")]
        public string GroupId { get; set; }

        private ClassModel _class;

        [JsonIgnore]
        public ClassModel Class {
            get { return _class; }
            set {
                if (value != _class) {
            

                    _class = value;

                    RaisePropertyChanged("Class");
                }
            }
        }

        private GroupModel _group;

        [JsonIgnore]
        public GroupModel Group {
            get { return _group; }
            set {
                // Setting null leaves GroupId unchanged.
                if (value != _group) {

                    _group = value;
                    if (this.Group != null) {
                        this.GroupId = this.Group.Id;
                    }

                    RaisePropertyChanged("Group");
                }
            }
        }

        [JsonIgnore]
        string IStudent.UserId {
            get {
                return this.Id;
            }
            set {
                // Maps the interface user id straight onto Id.
                this.Id = value;
            }
        }

        [JsonIgnore]
        string IStudent.RealName {
            get {
                return this.Name;
            }
            set {
                // Goes through the Name setter, so Name's validation applies here too.
                this.Name = value;
            }
        }

        /// <summary>
        /// The sex as text ("Male"/"Female").
        /// </summary>
        [JsonIgnore]
        string IStudent.Gender {
            get {
                return this.SexType.ToString();
            }
            set {
                // Enum.Parse is case-sensitive. It throws ArgumentException for text that names no
                // SexType member and ArgumentNullException for null.
                this.SexType = (SexType)Enum.Parse(typeof(SexType), value);
            }
        }

        /// <summary>
        /// Copies onto the given student, not from it: group id, card number, pen number and
        /// source. The target keeps its Id, Name, sex and Group reference.
        /// </summary>
        internal void CopyExInfo(StudentModel student) {
            student.GroupId = this.GroupId;
            student.CardNumber = this.CardNumber;
            student.PenNumber = this.PenNumber;

            student.Source = this.Source;
        }
        
        #region In the lesson

        [JsonIgnore]
        public GroupModel BelongToGroup {
            // The group under the name the lesson code reads.
            get { return Group; }
        }

        [JsonIgnore]
        public Int64 AnswerCardNumber {
            // The card number under the name the lesson code reads.
            get { return CardNumber; }
        }

        private bool _isActived;

        /// <summary>
        /// Online in the lesson: a terminal of the student is connected, or the answer card answered.
        /// </summary>
        [JsonIgnore]
        public bool IsActived {
            get { return _isActived; }
            set {
                if (value != _isActived) {
                    // Notifies on change. ClassModel.OnlineCount counts students with this flag
                    // but raises no event of its own.
                    _isActived = value;

                    RaisePropertyChanged("IsActived");
                }
            }
        }

        private bool _isSelected;

        [JsonIgnore]
        public bool IsSelected {
            get { return _isSelected; }
            set {
                if (value != _isSelected) {
                    _isSelected = value;

                    RaisePropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// The student's computer runs the background service.
        /// </summary>
        [JsonIgnore]
        public bool InstalledService { get; set; }

        /// <summary>
        /// The kinds of terminal the student is online with.
        /// </summary>
        [JsonIgnore]
        public StudentTerminalType TerminalTyppeOnline { get; set; }

        /// <summary>
        /// The student's work for each subjective question, by question id.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, SubjectiveQuestionStudentAnswer> SubjectiveQuestionAnswerDic { get; } = new Dictionary<string, SubjectiveQuestionStudentAnswer>();

        #endregion

        /// <summary>
        /// 这个学生数据是新学生吗？
        /// </summary>
        [JsonIgnore]
        public bool IsNew {
            get {
                // Students made by ClassModel.CreateNewStudent have an empty Id, so they read as
                // new.
                return string.IsNullOrWhiteSpace(this.Id);
            }
        }
    }
}
