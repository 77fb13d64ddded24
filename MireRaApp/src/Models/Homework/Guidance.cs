/*
 * Represents a guided-study question read from JSON. Its id, title, content, push date and file
 * resources map to their own keys. The content type is converted from answerType, and the question
 * type is always 导学.
 */
using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace MireRa.Models.Homework
{
    /// <summary>
    /// 导学。
    /// </summary>
    internal class Guidance : Question
    {
        [JsonProperty("guidanceId")]
        public override string ID { get; protected set; }

        [JsonProperty("title")]
        public override string Title { get; protected set; }

        [JsonProperty("content")]
        public override string Content { get; protected set; }

        [JsonIgnore]
        public override QuestionType Type
        {
            get { return QuestionType.导学; }
        }

        /// <summary>
        /// ContentTypeConverter turns the raw answerType value into a ContentType during
        /// deserialization.
        /// </summary>
        [JsonProperty("answerType")]
        [JsonConverter(typeof(ContentTypeConverter))]
        public override ContentType ContentType
        {
            get;
            protected set;
        }

        [JsonProperty("pushDate")]
        public override DateTime Time
        {
            get;
            protected set;
        }

        /// <summary>
        /// Guidance carries no class list: both reading and setting Classes throw
        /// NotSupportedException, so callers must not touch it for this type.
        /// </summary>
        [JsonIgnore]
        public override ReadOnlyCollection<ClassInfo> Classes
        {
            get { throw new NotSupportedException(); }
            protected set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Attachments comes straight from fileResources and stays null when that key is missing.
        /// </summary>
        [JsonProperty("fileResources")]
        public override ReadOnlyCollection<Attachment> Attachments
        {
            get;
            protected set;
        }
    }
}
