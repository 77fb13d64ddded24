/*
 * Represents one student's result for a guided-study question. Newtonsoft.Json builds it from
 * userId and the answerList array. The student name, answered flag and marked flag are all derived
 * from the answers rather than read directly. The other constructor creates a student with no
 * answers, for whom both flags stay false.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;

namespace MireRa.Models.Homework
{
    /// <summary>
    /// 文本导入详情学生。
    /// </summary>
    internal sealed class GuidanceDetailStudent : StudentInfo, IQuestionDetailStudent
    {
        /// <summary>
        /// This path sets no answers, so IsMarked and IsAnswered keep their default false.
        /// </summary>
        public GuidanceDetailStudent(string id, string name)
            : base(id, name)
        {
            Answers = Enumerable.Empty<IAnswer>();
        }

        [JsonConstructor]
        public GuidanceDetailStudent([JsonProperty("answerList")]ReadOnlyCollection<GuidanceDetailStudentAnswer> answers)
        {
            // A missing answerList leaves Name null and both flags false, while Answers is still a
            // non-null empty sequence.
            if (answers == null)
            {
                Answers = Enumerable.Empty<IAnswer>();
                return;
            }

            this.Answers = answers;

            if (answers.Count > 0)
            {
                // Name is ignored by JSON, so it is taken from the first answer's userName.
                Name = answers[0].StudentName;
                // True when any answer is marked: mark 1 for an answer with attachments, 0 for one
                // without. Having at least one answer is what sets IsAnswered.
                IsMarked = answers.Count(answer => answer.IsMarked == (answer.Attachments.Count > 0 ? 1 : 0)) > 0;
                IsAnswered = true;
            }
        }

        /// <summary>
        /// The identifier is the only student field read directly from JSON.
        /// </summary>
        [JsonProperty("userId")]
        public override string ID { get; protected set; }

        /// <summary>
        /// Name is set only by the constructors, never by the serializer.
        /// </summary>
        [JsonIgnore]
        public override string Name { get; protected set; }

        [JsonIgnore]
        public bool IsMarked { get; private set; }

        [JsonIgnore]
        public bool IsAnswered { get; private set; }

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
                // Only IsSelected raises change notification; the other state is fixed after
                // construction.
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// <see cref="MireRa.Models.Homework.GuidanceDetailStudentAnswer"/>集合。
        /// </summary>
        [JsonIgnore]
        public IEnumerable<IAnswer> Answers
        {
            get;
            private set;
        }

        private bool isSelected;
    }
}
