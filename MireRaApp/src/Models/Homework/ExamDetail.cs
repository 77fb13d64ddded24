/*
 * Combines an exam with its per-student results in one object. Newtonsoft.Json builds it through
 * the constructor that receives the memberList array, and Question returns the instance itself.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;

namespace MireRa.Models.Homework
{
    /// <summary>
    /// <see cref="MireRa.Models.Homework.Exam"/>详情。
    /// </summary>
    internal sealed class ExamDetail : Exam, IQuestionDetail
    {
        [JsonIgnore]
        public IQuestion Question
        {
            get { return this; }
        }

        [JsonIgnore]
        public IEnumerable<IQuestionDetailStudent> Students
        {
            get;
            private set;
        }

        [JsonConstructor]
        public ExamDetail([JsonProperty("memberList")]ReadOnlyCollection<ExamDetailStudent> students)
        {
            // If memberList is missing, Students becomes an empty sequence, so callers can
            // enumerate it without a null check.
            Students = students ?? Enumerable.Empty<ExamDetailStudent>();
        }
    }
}
