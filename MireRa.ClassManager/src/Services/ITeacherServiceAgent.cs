/*
 * Initialize is given the teacher, cache path, session, platform codes and a student query URL
 * before the other calls. The other calls read and save a TeacherModel of classes, and the
 * StudentModel lists of one class.
 */
using System.Collections.Generic;
using MireRa.ClassManager.Model;
using MireRa.CommonUtils;
using MireRa.Interface;

namespace MireRa.ClassManager.Services
{
    /// <summary>
    /// 班级服务代理: the teacher's classes and students in the local cache and on the class server.
    /// </summary>
    public interface ITeacherServiceAgent
    {
        void Initialize(string teacherId, string cachePath, string userSessionId, string platformCode, string realStuQueryUrl, string loginPlatformCode);

        TeacherModel GetCacheTeacher();

        void SaveCacheTeacher(string teacherId, TeacherModel teacher);

        TeacherModel GetOnlineClasses();

        TeacherModel GetOnlineClasses(string virtualClass);

        void SaveOnlineClasses(TeacherModel teacher);

        IEnumerable<StudentModel> GetOnlineStudents(string Id, StoreSource source);

        IEnumerable<StudentModel> GetOnlineStudents(string Id, List<IStudent> realStuList, string virtualStuListJson);

        IEnumerable<StudentModel> GetRealStudents(string classId);

        /// <summary>
        /// Answers for several class ids at once as a JsonResultAgent instead of StudentModel
        /// lists.
        /// </summary>
        JsonResultAgent GetJsonVitualStudents(List<string> classIds);

        void SaveOnlineStudents(string classId, IEnumerable<StudentModel> students);
    }
}
