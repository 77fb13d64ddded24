/*
 * Holds student test results for display in one process-wide static list,
 * ClassStatisticsData.StudentTestDataForShow, whose entries each describe one student's results
 * within a chapter, subject, textbook and class. The list starts empty rather than null, but the
 * setter accepts any value, including null.
 */
using MireRa.Model.InteractClassData;
using System.Collections.Generic;

namespace MireRa.Model.ClassStatistics
{
    public class ClassStatisticsData
    {
        /// <summary>
        /// Shared by every caller; assigning through the setter replaces the list seen by all
        /// readers.
        /// </summary>
        private static List<StudentTestDataForShow> _StudentTestDataForShow = new List<StudentTestDataForShow>();
        /// <summary>
        /// 学生测试数据
        /// </summary>
        public static List<StudentTestDataForShow> StudentTestDataForShow
        {
            get { return ClassStatisticsData._StudentTestDataForShow; }
            set { ClassStatisticsData._StudentTestDataForShow = value; }
        }
    }

    /// <summary>
    /// Fields are public and unvalidated; AvgPercent is kept as text, not a number.
    /// </summary>
    public class StudentTestDataForShow
    {
        // 平台编码
        public string PlatformCode;
        // 章节ID
        public string ChapterId;
        // 章节名称
        public string ChapterName;
        // 学科ID
        public string SubjectId;
        // 学科名称
        public string SubjectName;
        // 教材ID
        public string TextbookId;
        // 教材名称
        public string TextbookName;
        // 学生ID
        public string UserId;
        // 学生名称
        public string UserName;
        // 班级ID
        public string ClassId;
        // 班级名称
        public string ClassName;
        /// <summary>
        /// 学生平均成绩
        /// </summary>
        public string AvgPercent;
        /// <summary>
        /// 学生测试数据
        /// </summary>
        public List<SingleStudentTestData> SingleStudentTestData;
    }

}
