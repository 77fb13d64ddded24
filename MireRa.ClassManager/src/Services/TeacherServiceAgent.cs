/*
 * Talks to the class-management server and a local JSON cache on behalf of one teacher. Initialize
 * must run first: it stores the teacher id, cache path, session id and the two platform codes in
 * fields that the other methods read, and most public methods throw ArgumentNullException when a
 * field they need is empty. Online class lists come back as a TeacherModel whose session and
 * platform fields are overwritten from this agent's state, with classes deduplicated by Id and
 * Init run before returning. Server saves post a JSON envelope whose content field holds the
 * serialized model, and they throw ApplicationException unless the reply's result equals
 * JsonResultAgent.SucceedCode. Student lists come from realStuQueryUrl for real classes or from
 * the batch online-student endpoint otherwise.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using MireRa.ClassManager.Model;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows;
using MireRa.CommonUtils;
using MireRa.ClassManager.CommonUtils;
using MireRa.ClassManager.ViewModel;
using MireRa.Interface;
using JsonHelper = MireRa.CommonUtils.JsonHelper;
using Logger = MireRa.CommonUtils.Logger;
namespace MireRa.ClassManager.Services
{
    /// <summary>
    /// 班级服务代理
    /// </summary>
    public class TeacherServiceAgent : ITeacherServiceAgent
    {
        #region member

        /// <summary>
        /// 默认超时时间
        /// </summary>
        public const int DEFAULT_TIMEOUT = 15000;

        /// <summary>
        /// 教师ID
        /// </summary>
        string teacherId;

        /// <summary>
        /// 会话ID
        /// </summary>
        string userSessionId;

        /// <summary>
        /// 平台code
        /// </summary>
        string platformCode;

        /// <summary>
        /// 登录平台code
        /// </summary>
        string loginPlatformCode;


        /// <summary>
        /// 实体班xml文件路径，班级数据网址
        /// </summary>
        string realStuQueryUrl;

        /// <summary>
        /// Full path of the JSON cache file; SaveCacheTeacher creates its parent folder from
        /// Path.GetDirectoryName before writing.
        /// </summary>
        string cachePath;
        #endregion

        #region interface implement

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="teacherId"></param>
        /// <param name="cachePath"></param>
        /// <param name="userSessionId"></param>
        /// <param name="platformCode"></param>
        /// <param name="realStuQueryUrl"></param>
        /// <param name="loginPlatformCode"></param>
        public void Initialize(string teacherId, string cachePath, string userSessionId, string platformCode, string realStuQueryUrl, string loginPlatformCode)
        {
            // Only teacherId and cachePath are required here; the session id and platform codes
            // may be empty now, but later calls that check them will throw.
            if (string.IsNullOrEmpty(teacherId) || string.IsNullOrEmpty(cachePath))
            {
                throw new ArgumentNullException("teacherId or cachePath must not be null");
            }

            this.teacherId = teacherId;
            this.cachePath = cachePath;
            this.userSessionId = userSessionId;
            this.platformCode = platformCode;
            this.loginPlatformCode = loginPlatformCode;
            this.realStuQueryUrl = realStuQueryUrl;
        }

        /// <summary>
        /// 获取本地缓存的教师信息
        /// </summary>
        /// <returns></returns>
        public TeacherModel GetCacheTeacher()
        {
            // Every field is set by Initialize, so an empty teacherId means Initialize has not run
            // successfully.
            if (string.IsNullOrEmpty(teacherId))
            {
                throw new ArgumentNullException("teacherId must not be null");
            }
            TeacherModel teacher = null;
            if (File.Exists(cachePath))
            {
                string cache = File.ReadAllText(cachePath);
                try
                {
                    // A cache that fails to parse does not stop loading: the catch logs the raw
                    // text and falls back to an empty TeacherModel, so the caller always gets a
                    // usable object.
                    teacher = JsonHelper.DeSerialize<TeacherModel>(cache);
                }
                catch (Exception ex)
                {
                    teacher = new TeacherModel();
                    Logger.Log.Error(string.Format("加载本地班级信息失败，Json 转换失败： {0}", cache), ex);
                }
                // The session and platform codes always come from this agent rather than from the
                // file, so a cache written under an older session is stamped with the current one.
                InitEmptyTeacher(userSessionId, platformCode,loginPlatformCode, teacher);
                teacher.Init();
            }
            else
            {
                teacher = new TeacherModel();
                InitEmptyTeacher(userSessionId, platformCode, loginPlatformCode, teacher);
                teacher.Init();
                Logger.Log.Info("加载本地班级,班级信息未缓存");
            }

            return teacher;
        }

        /// <summary>
        /// 初始化班级信息
        /// </summary>
        /// <param name="userSessionId"></param>
        /// <param name="platformCode"></param>
        /// <param name="loginPlatformCode"></param>
        /// <param name="teacher"></param>
        private void InitEmptyTeacher(string userSessionId, string platformCode,string loginPlatformCode, TeacherModel teacher)
        {
            teacher.USessionId = userSessionId;
            teacher.PlatformCode = platformCode;
            teacher.LoginPlatformCode = loginPlatformCode;
        }

        /// <summary>
        /// 班级去重
        /// </summary>
        /// <param name="classes"></param>
        private void RemoteDuplicateClass(IList<ClassModel> classes)
        {
            // Keyed by Id, so when several classes share an Id the later one in the list replaces
            // the earlier one; a null Id makes the Dictionary indexer throw ArgumentNullException.
            // For example, [A1, B, A2] with A1 and A2 sharing Id A leaves one entry for A holding
            // A2, plus B.
            Dictionary<string, ClassModel> dic = new Dictionary<string, ClassModel>();
            foreach(var classItem in classes)
            {
                dic[classItem.Id] = classItem;
            }
            // The list passed in is emptied and refilled in place, so callers holding a reference
            // to teacher.Classs see the deduplicated result.
            classes.Clear();
            foreach(var classItem in dic.Values)
            {
                classes.Add(classItem);
            }
        }

        /// <summary>
        /// 学生去重
        /// </summary>
        /// <param name="students"></param>
        private void RemoteDuplicateStudent(IList<StudentModel> students)
        {
            // Same replace-by-Id rule as RemoteDuplicateClass: the last student with a given Id
            // wins and a null Id throws.
            Dictionary<string, StudentModel> dic = new Dictionary<string, StudentModel>();
            foreach (var student in students)
            {
                dic[student.Id] = student;
            }
            students.Clear();
            foreach (var student in dic.Values)
            {
                students.Add(student);
            }
        }

        /// <summary>
        /// 将班级信息保存到本地
        /// </summary>
        /// <param name="teacherId"></param>
        /// <param name="teacher"></param>
        public void SaveCacheTeacher(string teacherId,TeacherModel teacher)
        {
            if (teacher == null)
            {
                // Only a null teacher is rejected; the cache location always comes from the
                // cachePath field.
                throw new ArgumentNullException("teacherId or teacher must not be null");
            }
            try
            {
                // 确保文件夹已创建
                var dirPath = Path.GetDirectoryName(cachePath);
                // Directory.CreateDirectory builds every missing level of the path, so a fresh
                // install with no cache folder still gets its file.
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
                // The whole model, students included, is written as one JSON text that
                // GetCacheTeacher reads back; any failure in this block is dropped by the empty
                // catch and never reaches the caller.
                File.WriteAllText(cachePath, JsonHelper.Serialize(teacher));
            }
            catch
            {
                // ignore
            }
        }

        /// <summary>
        /// 将班级信息保存到服务器
        /// </summary>
        /// <param name="teacherId"></param>
        /// <param name="teacher"></param>
        private void SaveTeacher(string teacherId, TeacherModel teacher)
        {
            if (string.IsNullOrEmpty(teacherId) || teacher == null)
            {
                throw new ArgumentNullException("teacherId or teacher must not be null");
            }

            JObject content = new JObject();
            content.Add("userId", teacherId);
            content.Add("usessionId", teacher.USessionId);
            content.Add("platformCode", teacher.LoginPlatformCode);//注意登录platformCode
            content.Add("loginPlatformCode", teacher.LoginPlatformCode);
            // The model is serialized to a string and stored as a string value, so the server
            // receives JSON nested inside a JSON field.
            content.Add("content", JsonConvert.SerializeObject(teacher));

            string result = HttpHelper.HttpPost(AppConfig.StudentUpdateContentUrl, content.ToString(), DEFAULT_TIMEOUT, "application/json;charset=utf-8", false);
            // The anonymous object only supplies the shape for DeserializeAnonymousType; a reply
            // without a result field leaves result empty, which fails the success check.
            var res = new { result = "", msg = "" };
            res = JsonConvert.DeserializeAnonymousType(result, res);
            if (res == null || res.result != JsonResultAgent.SucceedCode)
            {
                throw new ApplicationException("网络错误");
            }
        }


        /// <summary>
        ///获取虚拟班级
        /// </summary>
        /// <param name="virtualClass"></param>
        /// <returns></returns>
        public TeacherModel GetOnlineClasses(string virtualClass)
        {
            TeacherModel teacher = null;
            try
            {
                // A string holding the JSON literal null deserializes to null and takes the same
                // fallback as a parse error.
                teacher = JsonConvert.DeserializeObject<TeacherModel>(virtualClass);
            }
            catch (Exception ex)
            {
                Logger.Log.Error("反序列化虚拟班级信息失败: {0}", ex.ToString());
                teacher = null;
            }
            if (teacher == null)
            {
                // 强制更新缓存
                StudentMangerViewModel.Instance.RefreshCache();
                teacher = StudentMangerViewModel.Instance.LoadForTS();
            }
            teacher.USessionId = userSessionId;
            teacher.PlatformCode = platformCode;
            teacher.LoginPlatformCode = loginPlatformCode;
            // Duplicate class Ids are removed before Init so that Init sees each class only once.
            RemoteDuplicateClass(teacher.Classs);
            teacher.Init();
            return teacher;
        }


       /// <summary>
       /// 获取虚拟班级
       /// </summary>
       /// <returns></returns>
        public TeacherModel GetOnlineClasses()
        {
            if (string.IsNullOrEmpty(teacherId))
            {
                throw new ArgumentNullException("teacherId must not be null");
            }
            if (string.IsNullOrEmpty(userSessionId))
            {
                throw new ArgumentNullException("userSessionId must not be null");
            }
            if (string.IsNullOrEmpty(loginPlatformCode))
            {
                throw new ArgumentNullException("loginPlatformCode must not be null");
            }

            // loginPlatformCode is sent under all three platform keys, while the platformCode
            // field is used only to stamp the returned model.
            JObject content = new JObject(
            new JProperty("userId", teacherId),
            new JProperty("userPlatformCode", loginPlatformCode),
            new JProperty("usessionId", userSessionId),
            new JProperty("platformCode", loginPlatformCode),//注意登录platformCode
            new JProperty("loginPlatformCode", loginPlatformCode)
            );

            var result = new { content = "", contentOrg = "", orgOnline = "" };
            // HttpPostGzip fills an object shaped like the anonymous template; only its content
            // field is read below.
            result = HttpHelperEx.HttpPostGzip(AppConfig.StudentGetClassesUrl, content.ToString(), result, DEFAULT_TIMEOUT, "application/json;charset=utf-8");
            TeacherModel teacher = null;
            try
            {
                // A null content makes DeserializeObject throw, and empty content yields null;
                // both lead to an empty teacher, so a failed request still returns a valid,
                // class-less model.
                teacher = JsonConvert.DeserializeObject<TeacherModel>(result.content);
            }
            catch
            {
                Logger.Log.Error("接口网络请求失败(虚拟班级信息):"+AppConfig.StudentGetClassesUrl+content.ToString() + "\r\n" + result.content);
                teacher = null;
            }
            if (teacher == null)
            {
                teacher = new TeacherModel();
                InitEmptyTeacher(userSessionId, platformCode, loginPlatformCode, teacher);
            }
            teacher.USessionId = userSessionId;
            teacher.PlatformCode = platformCode;
            teacher.LoginPlatformCode = loginPlatformCode;
            RemoteDuplicateClass(teacher.Classs);
            teacher.Init();
            return teacher;
        }

        /// <summary>
        /// 保存虚拟班级服务器
        /// </summary>
        /// <param name="teacher"></param>
        public void SaveOnlineClasses(TeacherModel teacher)
        {
            if (string.IsNullOrEmpty(teacherId) || teacher == null)
            {
                throw new ArgumentNullException("teacherId or teacher must not be null");
            }

            try
            {
                JObject content = new JObject();
                // Only class and group data are sent; students are saved separately through
                // SaveOnlineStudents.
                TeacherModel findTeacher = CloneClassesWithoutStudents(teacher);
                
                content.Add("userId", teacherId);
                content.Add("usessionId", findTeacher.USessionId);
                content.Add("platformCode", findTeacher.LoginPlatformCode);
                content.Add("loginPlatformCode", findTeacher.LoginPlatformCode);
                content.Add("content", JsonConvert.SerializeObject(findTeacher));

                // A failed reply raises ApplicationException inside the try, and the catch wraps
                // that and every other error once more, so callers always receive
                // ApplicationException with the cause as InnerException.
                string result = HttpHelper.HttpPost(AppConfig.StudentUpdateClassesUrl, content.ToString(), DEFAULT_TIMEOUT, "application/json;charset=utf-8", true);
                var res = new { result = "", msg = "" };
                res = JsonConvert.DeserializeAnonymousType(result, res);
                if (res == null || res.result != JsonResultAgent.SucceedCode)
                {
                    throw new ApplicationException("网络错误");
                }
            }
            catch(Exception ex)
            {
                throw new ApplicationException("网络错误", ex);
            }
        }

        /// <summary>
        /// 只保留班级信息（不带学生信息）
        /// </summary>
        /// <param name="teacher"></param>
        /// <returns></returns>
        private TeacherModel CloneClassesWithoutStudents(TeacherModel teacher)
        {
            TeacherModel newTeacher = new TeacherModel();
            // The Id comes from the agent's teacherId field rather than from the passed teacher,
            // so the saved Id always matches the userId sent alongside it.
            newTeacher.Id = teacherId;
            newTeacher.USessionId = teacher.USessionId;
            // PlatformCode is not copied; SaveOnlineClasses reads only LoginPlatformCode from this
            // clone.
            newTeacher.LoginPlatformCode = teacher.LoginPlatformCode;
            newTeacher.SchoolName = teacher.SchoolName;
            newTeacher.Name = teacher.Name;
           
            foreach (var cls in teacher.Classs)
            {
                ClassModel newClass = new ClassModel();
                newClass.Id = cls.Id;
                newClass.Name = cls.Name;
                // Source, CardNumberStart and TeacherCardNumber are carried over so the server
                // keeps each class's type and card-number settings without its student list.
                newClass.Source = cls.Source;
                newClass.CardNumberStart = cls.CardNumberStart;
                newClass.TeacherCardNumber = cls.TeacherCardNumber;
                newTeacher.Classs.Add(newClass);
                foreach (var group in cls.Groups)
                {
                    GroupModel newGroup = new GroupModel();
                    // Groups keep their Id and Name so that students saved later can still refer
                    // to them through GroupId.
                    newGroup.Id = group.Id;
                    newGroup.Name = group.Name;
                    newClass.Groups.Add(newGroup);
                }
            }

            return newTeacher;
        }

        /// <summary>
        /// 远程班级获取在线学生的，虚拟班级和真实班级的合并
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="realStuList"></param>
        /// <param name="virtualStuListJson"></param>
        /// <returns></returns>
        public IEnumerable<StudentModel> GetOnlineStudents(string Id, List<IStudent> realStuList, string virtualStuListJson)
        {
            if (string.IsNullOrEmpty(Id))
            {
                throw new ArgumentNullException("class id must not be null.");
            }

            if (string.IsNullOrEmpty(userSessionId))
            {
                throw new ArgumentNullException("userSessionId must not be null.");
            }

            if (string.IsNullOrEmpty(platformCode))
            {
                // The check reads platformCode, although the message names loginPlatformCode.
                throw new ArgumentNullException("loginPlatformCode must not be null.");
            }

            // Real students keep only UserId as Id and RealName as Name; the other IStudent data
            // is not carried over.
            List<StudentModel> realStudentData = realStuList.Select(selector => new StudentModel { Id = selector.UserId, Name = selector.RealName }).ToList();

            // A JSON null yields an empty list, so a class with no stored online students still
            // merges cleanly.
            List<StudentModel> virtualStudentData = JsonConvert.DeserializeObject<List<StudentModel>>(virtualStuListJson) ?? new List<StudentModel>();

            RemoteDuplicateStudent(virtualStudentData);
            RemoteDuplicateStudent(realStudentData);
            // The return value is the same list object passed second to ClassModel.MergeStudents,
            // so it reflects whatever that call does to the real list.
            ClassModel.MergeStudents(virtualStudentData, realStudentData);

            return realStudentData;
        }

        /// <summary>
        /// 获取实体班学生信息
        /// </summary>
        /// <param name="classId"></param>
        /// <returns></returns>
        public IEnumerable<StudentModel> GetRealStudents(string classId)
        {
            if (string.IsNullOrEmpty(classId))
            {
                throw new ArgumentNullException("class id must not be null");
            }

            if (string.IsNullOrEmpty(userSessionId))
            {
                throw new ArgumentNullException("userSessionId must not be null");
            }

            if (string.IsNullOrEmpty(platformCode))
            {
                throw new ArgumentNullException("loginPlatformCode must not be null");
            }


            List<StudentModel> realStudentData = new List<StudentModel>();
            // Requests rows 0 to 1000 in one call, and the reply is not paged further.
            var cmdParameter = new JObject(new JProperty("classid", classId), new JProperty("start", 0), new JProperty("end", 1000));
            var result = HttpHelperEx.HttpPostAgent(realStuQueryUrl, cmdParameter.ToString(), DEFAULT_TIMEOUT, "application/json;charset=utf-8");
            // Each entry of the reply's userinfo array binds to Student through its personid and
            // name fields.
            List<Student> students = result.JObject.GetValue("userinfo").ToObject<List<Student>>();
            foreach (Student student in students)
            {
                realStudentData.Add(new StudentModel()
                {
                    Id = student.personid,
                    Name = student.name,
                });
            }
            return realStudentData;
        }
        /// <summary>
        /// 批量获取在线学生信息
        /// </summary>
        /// <param name="classIds"></param>
        public JsonResultAgent GetJsonVitualStudents(List<string> classIds)
        {
            if (classIds == null || classIds.Count == 0)
            {
                throw new ArgumentNullException("classIds must not be null");
            }

            if (string.IsNullOrEmpty(userSessionId))
            {
                throw new ArgumentNullException("userSessionId must not be null");
            }

            if (string.IsNullOrEmpty(platformCode))
            {
                throw new ArgumentNullException("loginPlatformCode must not be null");
            }

            StringBuilder sb = new StringBuilder();
            // Builds the body by string concatenation, one object per class. For example, platform
            // P with ids A and B gives
            // {"list":[{"platformCode":"P","classId":"A"},{"platformCode":"P","classId":"B"}]}.
            sb.Append("{\"list\":[");
            for (int i = 0; i < classIds.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(",");
                }
                sb.Append("{\"platformCode\":\"" + platformCode + "\",");
                sb.Append("\"classId\":\"" + classIds[i] + "\"}");
            }
            sb.Append("]}");

            // Returns the raw JsonResultAgent so callers can read each class's data entry
            // themselves; GetOnlineStudents reads data[0].content.
            return HttpHelperEx.HttpPostGzipAgent(AppConfig.StudentGetStudensUrl, sb.ToString(), DEFAULT_TIMEOUT, "application/json;charset=utf-8");
            
        }

        /// <summary>
        /// 获取学生信息
        /// </summary>
        /// <returns></returns>
        public IEnumerable<StudentModel> GetOnlineStudents(string Id, StoreSource source)
        {
            if (string.IsNullOrEmpty(Id))
            {
                throw new ArgumentNullException("class id must not be null");
            }

            if (string.IsNullOrEmpty(userSessionId))
            {
                throw new ArgumentNullException("userSessionId must not be null");
            }

            if (string.IsNullOrEmpty(platformCode))
            {
                throw new ArgumentNullException("loginPlatformCode must not be null");
            }

            List<StudentModel> realStudentData = new List<StudentModel>();

            if (source == StoreSource.Real)
            {
                // Same request and mapping as GetRealStudents, kept inline here.
                var cmdParameter = new JObject(new JProperty("classid", Id), new JProperty("start", 0), new JProperty("end", 1000));
                var result = HttpHelperEx.HttpPostAgent(realStuQueryUrl, cmdParameter.ToString(), DEFAULT_TIMEOUT, "application/json;charset=utf-8");
                List<Student> students = result.JObject.GetValue("userinfo").ToObject<List<Student>>();
                foreach (Student student in students)
                {
                    realStudentData.Add(new StudentModel()
                    {
                        Id = student.personid,
                        Name = student.name,
                    });
                }
            }
            else
            {
                // A single-class batch, so only the first entry of data is relevant.
                var result = GetJsonVitualStudents(new List<string> { Id });

                JArray onlineClasses = result.JObject["data"] as JArray;
                if (onlineClasses.Count == 0)
                {
                    return new List<StudentModel>();
                }

                // The class's students arrive as a JSON string stored inside the content field.
                string onlineStr = onlineClasses[0]["content"].ToString();

                //虚拟班级json
                onlineStr = onlineStr.Replace("\\", "");
                if (string.IsNullOrEmpty(onlineStr))
                {
                    return new List<StudentModel>();
                }
                realStudentData = JsonConvert.DeserializeObject<List<StudentModel>>(onlineStr);
                if (realStudentData == null)
                {
                    realStudentData = new List<StudentModel>();
                }
            }

            return realStudentData;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="classId"></param>
        /// <param name="students"></param>
        public void SaveOnlineStudents(string classId, IEnumerable<StudentModel> students)
        {
            if (string.IsNullOrEmpty(classId) || students == null)
            {
                throw new ArgumentNullException("classId or Class must not be null");
            }

            JObject content = new JObject();
            content.Add("classId", classId);
            content.Add("platformCode", platformCode);
            // classId and both platform codes go in the envelope; the students are serialized to a
            // string and nested inside content.
            content.Add("loginPlatformCode", loginPlatformCode);//注意：此处使用loginPlatformCode
            content.Add("content", JsonConvert.SerializeObject(students));
            // No try block wraps this call, so transport errors reach the caller as thrown, and
            // only a non-success result becomes ApplicationException.
            string result = HttpHelper.HttpPost(AppConfig.StudentUpdateStudensUrl, content.ToString(), DEFAULT_TIMEOUT, "application/json;charset=utf-8", true);
            var res = new { result = "", msg = "" };
            res = JsonConvert.DeserializeAnonymousType(result, res);
            if (res == null || res.result != JsonResultAgent.SucceedCode)
            {
                throw new ApplicationException("网络错误");
            }
        }
        #endregion

        /// <summary>
        /// 班级比较器（按班级ID）
        /// </summary>
        private class EqualityComparer : IEqualityComparer<ClassModel>
        {
            public bool Equals(ClassModel x, ClassModel y)
            {
                // Compares only Id, so both arguments must be non-null.
                if (x.Id == y.Id)
                {
                    return true;
                }
                return false;
            }

            public int GetHashCode(ClassModel obj)
            {
                return obj.GetHashCode();
            }
        }

        /// <summary>
        /// 实体班学生
        /// </summary>
        [Serializable]
        public class Student
        {
            /// <summary>
            /// Binds one entry of the real-class userinfo array; only these two fields are read
            /// from it.
            /// </summary>
            [JsonProperty("personid")]
            public string personid;

            [JsonProperty("name")]
            public string name;
        }
    }
}
