/*
 * Models the homework questions the server returns, and how Newtonsoft.Json reads them. Question
 * holds the shared fields behind IQuestion. Homework adds its server id, the fixed 作业 type and the
 * answerType read through ContentTypeConverter. HomeworkDetail and GuidanceDetail add the students
 * of memberList, and each of them serves as its own IQuestion. QuestionSummary is one page of such
 * questions. Attachment mixes server fields with download and selection state kept by the client,
 * which raises change notifications for binding.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MireRa.CommonUtils;
using Newtonsoft.Json;

namespace MireRa.Models.Homework
{
    /// <summary>
    /// 问题的种类（决定详情的查询方式）
    /// </summary>
    internal enum QuestionType
    {
        /// <summary>
        /// 未知 is the default value, so a Question whose Type is never set reads as 未知.
        /// </summary>
        未知,
        导学,
        作业,
        检测
    }

    /// <summary>
    /// 问题内容的类型（服务器 answerType 的数值）
    /// </summary>
    internal enum ContentType
    {
        /// <summary>
        /// Values match the server's answerType numbers; ContentTypeConverter turns any number not
        /// listed here into 未知.
        /// </summary>
        未知 = 0,
        文本作业 = 1,
        图片作业 = 2,
        检测习题 = 3
    }

    /// <summary>
    /// 把服务器的数值（数字或数字字符串）读成 <see cref="ContentType"/>，其他值为未知。
    /// </summary>
    internal sealed class ContentTypeConverter : JsonConverter
    {
        /// <summary>
        /// Json.NET does not call WriteJson when CanWrite is false, so writing a ContentType falls
        /// back to the default enum handling.
        /// </summary>
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ContentType);
        }

        /// <summary>
        /// Accepts both 2 and "2": the token value is turned to text, parsed and checked against
        /// the defined values. For example, 3 gives 检测习题, while 7, a null token or text such as
        /// "abc" give 未知.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            int value;
            if (reader.Value != null && int.TryParse(reader.Value.ToString(), out value) && Enum.IsDefined(typeof(ContentType), value))
            {
                return (ContentType)value;
            }
            return ContentType.未知;
        }

        /// <summary>
        /// Not reached by Json.NET, because CanWrite is false.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 问题（导学、作业、检测）
    /// </summary>
    internal interface IQuestion
    {
        string ID { get; }
        string Title { get; }
        string Content { get; }
        QuestionType Type { get; }
        ContentType ContentType { get; }
        DateTime Time { get; }
        ReadOnlyCollection<ClassInfo> Classes { get; }
        ReadOnlyCollection<Attachment> Attachments { get; }
        ReadOnlyCollection<Example> Examples { get; }
    }

    /// <summary>
    /// 问题的详情：问题与各学生的作答
    /// </summary>
    internal interface IQuestionDetail
    {
        IQuestion Question { get; }
        IEnumerable<IQuestionDetailStudent> Students { get; }
    }

    internal interface IQuestionDetailStudent
    {
        string ID { get; }
        string Name { get; }
        bool IsMarked { get; }
        bool IsAnswered { get; }
        bool IsSelected { get; set; }
        IEnumerable<IAnswer> Answers { get; }
    }

    /// <summary>
    /// 学生的一个回答
    /// </summary>
    internal interface IAnswer
    {
        string ID { get; }
        string StudentID { get; }
        string StudentName { get; }
        string Content { get; }
        DateTime Time { get; }
        int IsMarked { get; }
        ReadOnlyCollection<Attachment> Attachments { get; }
    }

    /// <summary>
    /// Every member is virtual with a protected setter, so a subclass such as Homework can map a
    /// member to another JSON name or fix its value while Json.NET fills the rest through the
    /// attributes.
    /// </summary>
    internal abstract class Question : NotifyBase, IQuestion
    {
        /// <summary>
        /// Has no JSON name here; Homework overrides it to read homeworkId.
        /// </summary>
        public virtual string ID { get; protected set; }

        [JsonProperty("title")]
        public virtual string Title { get; protected set; }

        [JsonProperty("content")]
        public virtual string Content { get; protected set; }

        /// <summary>
        /// Never read from JSON; the subclass decides it, and Homework returns a constant.
        /// </summary>
        [JsonIgnore]
        public virtual QuestionType Type { get; protected set; }

        /// <summary>
        /// Unmapped here; Homework maps it to answerType through ContentTypeConverter.
        /// </summary>
        public virtual ContentType ContentType { get; protected set; }

        [JsonProperty("createTime")]
        public virtual DateTime Time { get; protected set; }

        [JsonProperty("classes")]
        public virtual ReadOnlyCollection<ClassInfo> Classes { get; protected set; }

        [JsonProperty("fileResources")]
        public virtual ReadOnlyCollection<Attachment> Attachments { get; protected set; }

        [JsonProperty("questionList")]
        public virtual ReadOnlyCollection<Example> Examples { get; protected set; }
    }

    /// <summary>
    /// 作业
    /// </summary>
    internal class Homework : Question
    {
        [JsonProperty("homeworkId")]
        public override string ID { get; protected set; }

        /// <summary>
        /// Only the getter is overridden, so whatever the base setter stores is ignored and a
        /// Homework always reports 作业.
        /// </summary>
        [JsonIgnore]
        public override QuestionType Type
        {
            get { return QuestionType.作业; }
        }

        /// <summary>
        /// With the converter, an answerType given as a number or a numeric string maps to its
        /// ContentType, and anything else maps to 未知.
        /// </summary>
        [JsonProperty("answerType")]
        [JsonConverter(typeof(ContentTypeConverter))]
        public override ContentType ContentType { get; protected set; }
    }

    /// <summary>
    /// 作业详情：学生从 memberList 读取
    /// </summary>
    internal sealed class HomeworkDetail : Homework, IQuestionDetail
    {
        /// <summary>
        /// The detail object is itself the question, so Question returns this instance with its
        /// Homework fields.
        /// </summary>
        [JsonIgnore]
        public IQuestion Question
        {
            get { return this; }
        }

        [JsonIgnore]
        public IEnumerable<IQuestionDetailStudent> Students { get; private set; }

        /// <summary>
        /// Json.NET builds the object through this constructor, passing memberList, and then sets
        /// the other properties from their JSON names.
        /// </summary>
        [JsonConstructor]
        public HomeworkDetail([JsonProperty("memberList")]ReadOnlyCollection<GuidanceDetailStudent> students)
        {
            // A missing or null memberList becomes an empty sequence, so Students is never null
            // and can be enumerated without a check.
            Students = (IEnumerable<IQuestionDetailStudent>)students ?? new IQuestionDetailStudent[0];
        }
    }

    /// <summary>
    /// 导学详情：学生从 memberList 读取
    /// </summary>
    internal sealed class GuidanceDetail : Guidance, IQuestionDetail
    {
        [JsonIgnore]
        public IQuestion Question
        {
            // As in HomeworkDetail, the detail object stands in for its own question.
            get { return this; }
        }

        [JsonIgnore]
        public IEnumerable<IQuestionDetailStudent> Students { get; private set; }

        [JsonConstructor]
        public GuidanceDetail([JsonProperty("memberList")]ReadOnlyCollection<GuidanceDetailStudent> students)
        {
            // Same rule as HomeworkDetail: a null memberList becomes an empty sequence, never
            // null.
            Students = (IEnumerable<IQuestionDetailStudent>)students ?? new IQuestionDetailStudent[0];
        }
    }

    /// <summary>
    /// 问题列表的一页
    /// </summary>
    internal sealed class QuestionSummary
    {
        /// <summary>
        /// Each entry of the page's list is read as a Homework; PageInfo holds the paging data
        /// beside it.
        /// </summary>
        [JsonProperty("list")]
        public List<Homework> Questions { get; set; }

        [JsonProperty("pageInfo")]
        public PageInfo PageInfo { get; set; }
    }

    /// <summary>
    /// 学生
    /// </summary>
    internal abstract class StudentInfo : NotifyBase
    {
        /// <summary>
        /// Lets a subclass start empty and fill ID and Name later through the protected setters.
        /// </summary>
        protected StudentInfo()
        {
        }

        protected StudentInfo(string id, string name)
        {
            ID = id;
            Name = name;
        }

        public virtual string ID { get; protected set; }

        public virtual string Name { get; protected set; }
    }

    /// <summary>
    /// 班级
    /// </summary>
    internal sealed class ClassInfo
    {
        [JsonProperty("classId")]
        public string ID { get; set; }

        [JsonProperty("className")]
        public string Name { get; set; }
    }

    /// <summary>
    /// 附件的下载/选择状态
    /// </summary>
    internal enum FileState
    {
        /// <summary>
        /// Normal is the default value, so a new Attachment starts in Normal.
        /// </summary>
        Normal,
        Downloading,
        Downloaded,
        Selected,
        Cancelled,
        Failed
    }

    /// <summary>
    /// 附件（问题或回答的文件）
    /// </summary>
    internal sealed class Attachment : NotifyBase
    {
        /// <summary>
        /// These back the state that the properties below keep for the client; Json.NET ignores all
        /// of them.
        /// </summary>
        private double percent;
        private FileState fileState;
        private bool isSelected;
        private string localFileName;

        [JsonProperty("id")]
        public string ID { get; set; }

        [JsonProperty("pid")]
        public string PID { get; set; }

        [JsonProperty("fileName")]
        public string Name { get; set; }

        [JsonProperty("fileExt")]
        public string Extension { get; set; }

        [JsonProperty("fileSize")]
        public double Size { get; set; }

        [JsonProperty("md5")]
        public string MD5 { get; set; }

        [JsonProperty("fileUrl")]
        public string FileUrl1 { get; set; }

        [JsonProperty("previewUrl")]
        public string PreviewUrl { get; set; }

        [JsonProperty("creatorUserId")]
        public string CreatorUserID { get; set; }

        /// <summary>
        /// Ignored by Json.NET, so it stays null until the program sets it.
        /// </summary>
        [JsonIgnore]
        public string StudentName { get; set; }

        /// <summary>Position of the attachment among a student's answers, for the viewer.</summary>
        [JsonIgnore]
        public int Index { get; set; }

        [JsonIgnore]
        public string LocalFileName
        {
            get { return localFileName; }
            // Every assignment raises PropertyChanged, even of the same value, so bound views
            // refresh each time.
            set { localFileName = value; RaisePropertyChanged("LocalFileName"); }
        }

        /// <summary>
        /// 下载进度 0~1
        /// </summary>
        [JsonIgnore]
        public double Percent
        {
            get { return percent; }
            set { percent = value; RaisePropertyChanged("Percent"); }
        }

        [JsonIgnore]
        public FileState FileState
        {
            get { return fileState; }
            // Setting both FileState and Percent raises two separate notifications.
            set { fileState = value; RaisePropertyChanged("FileState"); }
        }

        [JsonIgnore]
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; RaisePropertyChanged("IsSelected"); }
        }
    }
}
