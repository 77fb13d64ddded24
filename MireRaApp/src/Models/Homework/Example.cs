using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace MireRa.Models.Homework
{
    /// <summary>
    /// 习题。
    /// </summary>
    internal sealed class Example
    {
        /// <summary>
        /// 标识。
        /// <para>json key=id</para>
        /// </summary>
        [JsonProperty("id")]
        public string ID { get; private set; }

        /// <summary>
        /// 序号。
        /// <para>json key=indexNum</para>
        /// </summary>
        [JsonProperty("indexNum")]
        public int Index { get; private set; }

        /// <summary>
        /// 序号。
        /// <para>json key=orderNum</para>
        /// </summary>
        [JsonProperty("orderNum")]
        public int Order { get; private set; }

        /// <summary>
        /// 类型。
        /// <para>json key=type</para>
        /// </summary>
        [JsonProperty("type")]
        public int Type { get; private set; }

        /// <summary>
        /// 难度。
        /// <para>json key=difficulty</para>
        /// </summary>
        [JsonProperty("difficulty")]
        public int Difficulty { get; private set; }

        /// <summary>
        /// 题干。
        /// <para>json key=content</para>
        /// </summary>
        [JsonProperty("content")]
        public string Content { get; private set; }

        /// <summary>
        /// 答案。
        /// <para>json key=answer</para>
        /// </summary>
        [JsonProperty("answer")]
        public string Answer { get; private set; }

        /// <summary>
        /// 解析。
        /// <para>json key=analysis</para>
        /// </summary>
        [JsonProperty("analysis")]
        public string Analysis { get; private set; }

        /// <summary>
        /// 平均正确率。
        /// <para>json key=avgCorrectRate</para>
        /// </summary>
        [JsonProperty("avgCorrectRate")]
        public double AvgCorrectRate { get; private set; }

        /// <summary>
        /// 选项。
        /// <para>
        /// json key=optionList
        /// </para>
        /// <para>
        /// 仅<see cref="P:MireRa.Models.Homework.IQuestion.ContentType"/>为<see cref="P:MireRa.Models.Homework.IQuestion.ContentType.检测习题"/>包含数据，
        /// 否则为空。
        /// </para>
        /// </summary>
        [JsonProperty("optionList")]
        public ReadOnlyCollection<ExampleOption> Options { get; private set; }

        /// <summary>
        /// 资源。
        /// <para>
        /// json key=resList
        /// </para>
        /// <para>
        /// 仅<see cref="P:MireRa.Models.Homework.IQuestion.ContentType"/>为<see cref="P:MireRa.Models.Homework.IQuestion.ContentType.检测习题"/>包含数据，
        /// 否则为空。
        /// </para>
        /// </summary>
        [JsonProperty("resList")]
        public ReadOnlyCollection<ExampleAttachment> Attachments { get; private set; }

        /// <summary>
        /// Used by the deserializer. An instance built directly skips OnDeserialized, so Options
        /// and Attachments stay null.
        /// </summary>
        public Example()
        {
        }

        /// <summary>
        /// Runs after Newtonsoft has filled the object. A missing or null "optionList" or "resList"
        /// is replaced with an empty read-only list, so callers can enumerate without null checks.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            if (Options == null)
            {
                Options = new ReadOnlyCollection<ExampleOption>(new ExampleOption[] { });
            }

            if (Attachments == null)
            {
                Attachments = new ReadOnlyCollection<ExampleAttachment>(new ExampleAttachment[] { });
            }
        }

        /// <summary>
        /// Sets each option's Percent to its answer count divided by completedNumber. Example: 30
        /// completed and 12 answers on an option gives 0.4. The null check covers instances that
        /// never went through deserialization.
        /// </summary>
        internal void CalculateOptionsPercent(double completedNumber)
        {
            if (Options != null)
            {
                foreach (var option in Options)
                {
                    option.CalculatePercent(completedNumber);
                }
            }
        }
    }
}
