/*
 * Supplies teacher and class data either from a cache file or from generated sample data.
 * GetCacheTeacher reads and deserializes the file at BuildCachePath(teacherId) when it exists.
 * Otherwise it builds a teacher with two classes and fills each through InitializeClass with two
 * groups and 40 students.
 */
using MireRa.ClassManager.CommonUtils;
using MireRa.ClassManager.Model;
using MireRa.Interface;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using JsonHelper = MireRa.CommonUtils.JsonHelper;

namespace MireRa.ClassManager.Services
{
    public partial class MockTeacherServiceAgent : ITeacherServiceAgent
    {
        /// <summary>
        /// 教师ID.
        /// </summary>
        private string teacherId = string.Empty;
        
        /// <summary>
        /// 会话ID.
        /// </summary>
        private string sessionId = string.Empty;

        /// <summary>
        /// 获取教师及其班级信息.
        /// </summary>
        /// <returns></returns>
        public TeacherModel GetCacheTeacher()
        {
            // The path depends on the teacherId field, so the cached model found here is the one
            // stored under that id.
            string cachePath = BuildCachePath(teacherId);
            // 如果本地存有缓存的班级信息，则ID，Name从本地读取
            if (File.Exists(cachePath))
            {
                string cache = File.ReadAllText(cachePath);
                var teacherRet = JsonHelper.DeSerialize<TeacherModel>(cache);
                // Init runs only on the deserialized model; the generated teacher below is
                // returned without it.
                teacherRet.Init();

                return teacherRet; 
            }

            TeacherModel teacher = new TeacherModel();
            // The generated teacher takes its Id from sessionId, not from teacherId.
            teacher.Id = sessionId;
            // Each class holds a back-reference to the teacher that owns it, and InitializeClass
            // relies on the class already existing to link its students.
            ClassModel class1 = new ClassModel { Id = Utils.GenerateId(), Name = "七年级一班", Teacher = teacher };
            InitializeClass(class1);
            teacher.Classs.Add(class1);

            ClassModel class2 = new ClassModel { Id = Utils.GenerateId(), Name = "七年级二班", Teacher = teacher };
            InitializeClass(class2);
            teacher.Classs.Add(class2);

            return teacher;
        }

        /// <summary>
        /// 除了班级ID，其余都是伪数据.
        /// </summary>
        /// <param name="classItem"></param>
        private void InitializeClass(ClassModel classItem)
        {
            GroupModel group1 = new GroupModel { Id = Utils.GenerateId(), Name = "第一组" };
            GroupModel group2 = new GroupModel { Id = Utils.GenerateId(), Name = "第二组" };
            classItem.Groups.Add(group1);
            classItem.Groups.Add(group2);
            // Students alternate by index parity: even indexes go to the first group as Male, odd
            // ones to the second group as Female, so each group gets 20. For example, index 3
            // gives the second group, Female, CardNumber 4 and name "张三3".
            for (int index = 0; index < 40; index++)
            {
                var group = index % 2 == 0 ? group1 : group2;
                var student = new StudentModel { Id = Utils.GenerateId(), Class = classItem, SexType = index % 2 == 0 ? SexType.Male : SexType.Female, CardNumber = index + 1, Name = "张三" + index, Group = group, GroupId = group.Id };
                classItem.Students.Add(student);
            }
        }

        /// <summary>
        /// 保存班级.
        /// </summary>
        /// <param name="teacherId"></param>
        /// <param name="teacher"></param>
        public void SaveCacheTeacher(string teacherId,TeacherModel teacher)
        {
        }
    }
}
