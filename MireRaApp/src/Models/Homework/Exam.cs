/*
 * Represents a test-type question. Its identifier comes from the JSON id key, and it reports the
 * fixed type 检测 and content type 检测习题, neither of which is read from or written to JSON.
 */
using Newtonsoft.Json;

namespace MireRa.Models.Homework
{
    internal class Exam : Question
    {
        /// <summary>
        /// <see cref="MireRa.Models.Homework.Question.ID"/>标识符。
        /// <para>json key=id</para>
        /// </summary>
        [JsonProperty("id")]
        public override string ID { get; protected set; }

        [JsonIgnore]
        public override QuestionType Type
        {
            get { return QuestionType.检测; }
        }

        [JsonIgnore]
        public override ContentType ContentType
        {
            get { return ContentType.检测习题; }
        }
    }
}
