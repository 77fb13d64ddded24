using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace MireRa.Models.Homework
{
    /// <summary>
    /// <see cref="MireRa.Models.Homework.ExamDetailStudent"/>的回答。
    /// </summary>
    internal sealed class ExamDetailStudentAnswer : IAnswer
    {
        /// <summary>
        /// 标识。
        /// </summary>
        [JsonIgnore]
        public string ID { get; private set; }

        /// <summary>
        /// 学生ID。
        /// <para>json key=userId</para>
        /// </summary>
        [JsonProperty("userId")]
        public string StudentID { get; private set; }

        /// <summary>
        /// 学生名称。
        /// <para>json key=userName</para>
        /// </summary>
        [JsonProperty("userName")]
        public string StudentName { get; private set; }

        /// <summary>
        /// 内容类型。
        /// <para>json key=status</para>
        /// <para>json类型=int</para>
        /// <para>当为1时，<see cref="P:MireRa.Models.Homework.IAnswer.Content"/>是文本</para>
        /// <para>当为2时，<see cref="P:MireRa.Models.Homework.IAnswer.Content"/>是<see cref="P:MireRa.Models.Homework.IAnswer.Attachments"/>的ID加上文件类型结尾</para>
        /// </summary>
        [JsonProperty("status")]
        public int Status { get; private set; }

        /// <summary>
        /// 回答内容。
        /// <para>json key=userAnswer</para>
        /// </summary>
        [JsonProperty("userAnswer")]
        public string Content { get; private set; }

        /// <summary>
        /// 提交时间。
        /// <para>json key=submitTime</para>
        /// </summary>
        [JsonProperty("submitTime")]
        public DateTime Time { get; private set; }

        /// <summary>
        /// IsMarked and Attachments throw NotSupportedException when read, so callers must not read
        /// them for test answers. JsonIgnore keeps the serializer from calling these getters.
        /// </summary>
        [JsonIgnore]
        public int IsMarked
        {
            get { throw new NotSupportedException(); }
        }

        [JsonIgnore]
        public ReadOnlyCollection<Attachment> Attachments
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Attributed empty constructor. All data comes from the JSON keys on the private setters;
        /// ID is ignored by JSON and stays null.
        /// </summary>
        [JsonConstructor]
        public ExamDetailStudentAnswer()
        {
        }
    }
}
