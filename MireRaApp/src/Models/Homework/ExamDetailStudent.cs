using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MireRa.Models.Homework
{
    /// <summary>
    /// 检测习题详情学生。
    /// </summary>
    internal sealed class ExamDetailStudent : StudentInfo, IQuestionDetailStudent
    {
        /// <summary>
        /// Overrides the base members to read ID and Name from "userId" and "userName".
        /// </summary>
        [JsonProperty("userId")]
        public override string ID { get; protected set; }

        [JsonProperty("userName")]
        public override string Name { get; protected set; }

        /// <summary>
        /// 排名。
        /// <para>json key=rank</para>
        /// </summary>
        [JsonProperty("rank")]
        public int Rank { get; private set; }

        /// <summary>
        /// 成绩。
        /// <para>json key=score</para>
        /// </summary>
        [JsonProperty("score")]
        public double Score { get; private set; }

        /// <summary>
        /// 回答正确数。
        /// <para>json key=rightNum</para>
        /// </summary>
        [JsonProperty("rightNum")]
        public int RightNumber { get; private set; }

        /// <summary>
        /// 回答错误数。
        /// <para>json key=wrongNum</para>
        /// </summary>
        [JsonProperty("wrongNum")]
        public int WrongNumber { get; private set; }

        /// <summary>
        /// 正确率。
        /// <para>json key=correctRate</para>
        /// </summary>
        [JsonProperty("correctRate")]
        public double CorrectRate { get; private set; }

        /// <summary>
        /// Always false for students of a test. The status flag for this type is IsAnswered.
        /// </summary>
        [JsonIgnore]
        public bool IsMarked
        {
            get
            {
                return false;
            }
        }
    
        /// <summary>
        /// 是否回答。
        /// <para>
        /// json key=status
        /// </para>
        /// <para>
        /// json类型=int
        /// </para>
        /// <para>
        /// true 已回答
        /// </para>
        /// <para>
        /// false 未回答
        /// </para>
        /// </summary>
        [JsonProperty("status")]
        [JsonConverter(typeof(NumberToBooleanConverter))]
        public bool IsAnswered { get; private set; }

        /// <summary>
        /// View state only, ignored by JSON. Change notification is raised only on a real change.
        /// </summary>
        [JsonIgnore]
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                if (isSelected == value)
                {
                    return;
                }

                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// 提交答案时间。
        /// <para>json key=finishTime</para>
        /// </summary>
        [JsonProperty("finishTime")]
        public DateTime FinishTime { get; private set; }

        /// <summary>
        /// <see cref="MireRa.Models.Homework.ExamDetailStudentAnswer"/>集合。
        /// </summary>
        [JsonIgnore]
        public IEnumerable<IAnswer> Answers { get; private set; }

        /// <summary>
        /// Attributed parameterless constructor. Newtonsoft fills the private setters that carry
        /// JsonProperty after construction; members marked JsonIgnore keep their defaults.
        /// </summary>
        [JsonConstructor]
        public ExamDetailStudent()
        {
        }

        private bool isSelected;
    }
}
