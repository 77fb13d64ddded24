using MireRa.ClassManager.Model;
using Xunit;

namespace MireRa.Tests
{
    /// <summary>
    /// MireRa.ClassManager's ClassModel as the main program's lesson class: the roll call by answer card.
    /// </summary>
    public class ClassModelLessonTests
    {
        [Fact]
        public void RollCall_AnswerCardMarksItsStudentOnline()
        {
            var lesson = new ClassModel(new TeacherModel("t1", "王老师", "wang"), "七年级一班", ClassType.Public, new SubjectModel { Id = "s1", FullName = "数学" });
            lesson.Students.Add(new StudentModel { Id = "a", CardNumber = 11 });
            lesson.Students.Add(new StudentModel { Id = "b", CardNumber = 12 });

            // As StudentRollcallWindow does when a card answers: find the student by card, mark it online.
            StudentModel student = lesson.StudentCollectionModel.GetStudent(12L);
            lesson.StudentCollectionModel.SetStudentActivity(student.Id, true);

            Assert.Equal("b", student.Id);
            Assert.Equal(1, lesson.OnlineCount);
        }
    }
}
