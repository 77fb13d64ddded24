/*
 * Collects the lesson's interactive record in one process-wide instance: barrage rounds, each
 * student's class figures, collected works and HTML exercises. The lists are get-only and are
 * created with the instance, so callers add and clear items but never replace a list. Nothing here
 * locks them.
 */
using System.Collections.Generic;

namespace MireRa.Model.InteractClassData
{
    /// <summary>
    /// 本节课的互动记录：弹幕、学生被挑选等课堂数据、学生作品、互动习题
    /// </summary>
    public class InteractClassData
    {
        /// <summary>
        /// Built eagerly when the type is first used, and the private constructor keeps it the only
        /// instance.
        /// </summary>
        public static readonly InteractClassData Instance = new InteractClassData();

        private InteractClassData()
        {
        }

        /// <summary>
        /// 每次打开弹幕的记录
        /// </summary>
        public List<SingleBarrageData> SingleBarrageData { get; } = new List<SingleBarrageData>();

        /// <summary>
        /// 每个学生的课堂数据
        /// </summary>
        public List<StudentClassData> StudentClassData { get; } = new List<StudentClassData>();

        public List<StudentWritingData> StudentWritingData { get; } = new List<StudentWritingData>();

        public List<HtmlExerciseData> SingleHtmlExerciseData { get; } = new List<HtmlExerciseData>();
    }

    /// <summary>
    /// 一次弹幕：第几次、各学生发的弹幕
    /// </summary>
    public class SingleBarrageData
    {
        /// <summary>
        /// Which barrage round this is, counted by the times the barrage was opened.
        /// </summary>
        public int Order { get; set; }

        public List<StudentBarrageData> StudentBarrageData { get; set; }
    }

    public class StudentBarrageData
    {
        public string StudentId { get; set; }

        public string StudentName { get; set; }

        /// <summary>
        /// All the barrage lines this student sent in that round.
        /// </summary>
        public List<StudentBarrage> StudentBarrage { get; set; }
    }

    /// <summary>
    /// 一条弹幕：内容、是否显示姓名（"True"/"False"）、时间
    /// </summary>
    public class StudentBarrage
    {
        public string Content { get; set; }

        public string IsShowName { get; set; }

        public string Time { get; set; }
    }

    /// <summary>
    /// 学生的课堂数据，计数以字符串存
    /// </summary>
    public class StudentClassData
    {
        public string StudentId { get; set; }

        public string StudentName { get; set; }

        public string AnswerCount { get; set; }

        public string GroupScore { get; set; }

        public string PickedCount { get; set; }

        public string ShowTimes { get; set; }
    }
}
