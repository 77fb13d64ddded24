/*
 * Serves the online operations from GetCacheTeacher's model. Class reads return that model,
 * student reads pick one of its classes by id, and both online saves do nothing.
 */
using System.Collections.Generic;
using System.Linq;
using MireRa.ClassManager.Model;
using MireRa.ClassManager.ViewModel;
using MireRa.CommonUtils;
using MireRa.Interface;
using Newtonsoft.Json.Linq;

namespace MireRa.ClassManager.Services
{
    /// <summary>
    /// The rest of the mock agent: every "online" call answers from the fake (or cached) classes
    /// and nothing is sent anywhere.
    /// </summary>
    public partial class MockTeacherServiceAgent
    {
        /// <summary>
        /// Only teacherId and sessionId are kept; the cache path, platform codes and query URL are
        /// dropped.
        /// </summary>
        public void Initialize(string teacherId, string cachePath, string userSessionId, string platformCode, string realStuQueryUrl, string loginPlatformCode)
        {
            this.teacherId = teacherId;
            this.sessionId = userSessionId;
        }

        private string BuildCachePath(string teacherId)
        {
            return StudentMangerViewModel.BuildCachePath(teacherId);
        }

        public TeacherModel GetOnlineClasses()
        {
            return GetCacheTeacher();
        }

        /// <summary>
        /// The virtual class argument is ignored, so both overloads give the same model.
        /// </summary>
        public TeacherModel GetOnlineClasses(string virtualClass)
        {
            return GetCacheTeacher();
        }

        public void SaveOnlineClasses(TeacherModel teacher)
        {
        }

        public IEnumerable<StudentModel> GetOnlineStudents(string Id, StoreSource source)
        {
            return GetRealStudents(Id);
        }

        /// <summary>
        /// Both student overloads ignore their extra arguments, so a passed real list or virtual
        /// JSON has no effect.
        /// </summary>
        public IEnumerable<StudentModel> GetOnlineStudents(string Id, List<IStudent> realStuList, string virtualStuListJson)
        {
            return GetRealStudents(Id);
        }

        public IEnumerable<StudentModel> GetRealStudents(string classId)
        {
            // An id matching no class yields an empty list, not null. A found class yields a new
            // list built by ToList, so changing it leaves the class's Students as they are.
            ClassModel classItem = GetCacheTeacher().Classs.FirstOrDefault(item => item.Id == classId);
            return classItem == null ? new List<StudentModel>() : classItem.Students.ToList();
        }

        /// <summary>
        /// The batch reply of the class server: no stored students for any class.
        /// </summary>
        public JsonResultAgent GetJsonVitualStudents(List<string> classIds)
        {
            // The result field holds SucceedCode and data holds an empty JArray, so no class id in
            // classIds gets students.
            return new JsonResultAgent(new JObject(new JProperty("result", JsonResultAgent.SucceedCode), new JProperty("data", new JArray())), string.Empty, string.Empty);
        }

        public void SaveOnlineStudents(string classId, IEnumerable<StudentModel> students)
        {
        }
    }
}
