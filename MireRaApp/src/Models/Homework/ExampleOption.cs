/*
 * Describes one answer option of a question. It reads its order, letter, content, a correct flag
 * converted from an int, and the list of student answers that chose it. After deserialization the
 * answer list is guaranteed non-null. CalculatePercent then turns the number of answers into the
 * share of students who completed the question.
 */
using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace MireRa.Models.Homework
{
    /// <summary>
    /// <see cref="MireRa.Models.Homework.Example"/>选项。
    /// </summary>
    internal sealed class ExampleOption
    {
        /// <summary>
        /// 序号。
        /// <para>json key=orderNum</para>
        /// </summary>
        [JsonProperty("orderNum")]
        public int Order { get; private set; }

        /// <summary>
        /// 名称。
        /// <para>json key=orderABC</para>
        /// </summary>
        [JsonProperty("orderABC")]
        public string Name { get; private set; }

        /// <summary>
        /// 内容。
        /// <para>json key=content</para>
        /// </summary>
        [JsonProperty("content")]
        public string Content { get; private set; }

        /// <summary>
        /// 是否正确。
        /// <para>json key=isRight</para>
        /// <para>json类型=int</para>
        /// <para>true 正确</para>
        /// <para>false 错误</para>
        /// </summary>
        [JsonProperty("isRight")]
        [JsonConverter(typeof(NumberToBooleanConverter))]
        public bool IsRight { get; private set; }

        /// <summary>
        /// Percent is never read from JSON; it stays 0 until CalculatePercent is called.
        /// </summary>
        [JsonIgnore]
        public double Percent { get; private set; }

        /// <summary>
        /// 学生回答情况。
        /// <para>json key=resutList</para>
        /// </summary>
        [JsonProperty("resutList")]
        public ReadOnlyCollection<ExamDetailStudentAnswer> Answers
        {
            get;
            private set;
        }

        public ExampleOption()
        {
        }

        /// <summary>
        /// Newtonsoft.Json invokes this after filling the object, so a missing resutList becomes an
        /// empty list and Answers.Count cannot fail.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            if (Answers == null)
            {
                Answers = new ReadOnlyCollection<ExamDetailStudentAnswer>(new ExamDetailStudentAnswer[] { });
            }
        }

        internal void CalculatePercent(double completedNumber)
        {
            // Int-by-double division rounded to 4 places: 3 answers of 8 completed gives 0.375,
            // and 3 of 7 gives 0.4286. A zero divisor yields 0 instead of infinity or NaN.
            this.Percent = completedNumber == 0d ? 0d : Math.Round(Answers.Count / completedNumber, 4);
        }
    }
}
