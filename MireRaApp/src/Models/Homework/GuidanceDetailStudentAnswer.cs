using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace MireRa.Models.Homework
{
    /// <summary>
    /// <see cref="MireRa.Models.Homework.GuidanceDetailStudent"/>的回答。
    /// </summary>
    internal sealed class GuidanceDetailStudentAnswer : IAnswer
    {
        /// <summary>
        /// 标识
        /// </summary>
        [JsonProperty("id")]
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
        /// 回答。
        /// <para>
        /// json key=answerContent
        /// </para>
        /// </summary>
        [JsonProperty("answerContent")]
        public string Content { get; private set; }

        /// <summary>
        /// 提交时间。
        /// <para>json key=answerTime</para>
        /// </summary>
        [JsonProperty("answerTime")]
        public DateTime Time { get; private set; }

        /// <summary>
        /// 是否已批改。
        /// <para>json key=mark</para>
        /// <para>根据<see cref="MireRa.Models.Homework.IAnswer.Attachments"/>的内容而定</para>
        /// <para>
        /// 当<see cref="MireRa.Models.Homework.IAnswer.Attachments"/>不为空时，
        /// 为1表示已批改2表示未批改
        /// </para>
        /// <para>
        /// 当<see cref="MireRa.Models.Homework.IAnswer.Attachments"/>为空时，
        /// 为0表示已批改1表示未批改
        /// </para>
        /// </summary>
        [JsonProperty("mark")]
        public int IsMarked { get; private set; }

        /// <summary>
        /// <see cref="MireRa.Models.Homework.Attachment"/>集合。
        /// </summary>
        [JsonIgnore]
        public ReadOnlyCollection<Attachment> Attachments { get; private set; }

        /// <summary>
        /// Attachments come from "fileList" through this constructor. A missing or null list
        /// becomes empty, so Attachments is never null. The "empty" case in the IsMarked
        /// description means Count is 0, and that case selects which mark values mean marked.
        /// </summary>
        [JsonConstructor]
        public GuidanceDetailStudentAnswer([JsonProperty("fileList")]ReadOnlyCollection<Attachment> attachments)
        {
            this.Attachments = attachments ?? new ReadOnlyCollection<Attachment>(new Attachment[] { });
        }
    }
}
