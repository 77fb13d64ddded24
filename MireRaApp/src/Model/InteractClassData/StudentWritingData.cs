using System.Collections.Generic;

namespace MireRa.Model.InteractClassData
{
    /// <summary>
    /// Lesson record of one collected work-show question: the works of the class, group by group,
    /// as file paths relative to the class data folder.
    /// </summary>
    public class StudentWritingData
    {
        public QuestionInfo QuestionInfo { get; set; }

        public List<GroupWritingInfo> GroupWritingInfo { get; set; }
    }

    public class QuestionInfo
    {
        public string Id { get; set; }

        public string Title { get; set; }
    }

    public class GroupWritingInfo
    {
        public GroupInfo GroupInfo { get; set; }

        public List<StudentWritings> StudentWritings { get; set; }
    }

    public class GroupInfo
    {
        public string GroupId { get; set; }

        public string GroupName { get; set; }
    }

    /// <summary>
    /// One student's work; WritingImageFilePath is null when nothing was handed in.
    /// </summary>
    public class StudentWritings
    {
        public string StudentId { get; set; }

        public string StudentName { get; set; }

        public string WritingImageFilePath { get; set; }
    }
}
