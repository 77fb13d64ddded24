/*
 * Models a teaching class deserialized from JSON keys such as "classid", "classname" and "grade".
 * ClassId, ClassName and GradeNum store into private backing fields and assign only when the
 * incoming value differs, while the other properties are auto-properties. When a key is missing,
 * the string and array properties stay null and ClassNum stays 0.
 */
using System;
using Newtonsoft.Json;

namespace MireRa.Model
{
    /// <summary>
    /// 教学班Model
    /// </summary>
    [Serializable]
    public class TeachingInfo
    {
        /// <summary>
        /// Backing store for ClassId, written only through its setter.
        /// </summary>
        private string _classId;

        private string _className;

        private string _gradeNum;

        /// <summary>
        /// 班级ID
        /// </summary>
        [JsonProperty("classid")]
        public string ClassId
        {
            get { return _classId; }
            set
            {
                // String inequality compares contents, so assigning an equal string leaves the
                // field untouched, and no other side effect follows either way.
                if (value != _classId)
                {
                    _classId = value;
                }
            }
        }
        /// <summary>
        /// 班级名称
        /// </summary>
        [JsonProperty("classname")]
        public string ClassName
        {
            get { return _className; }
            set
            {
                // Same contents comparison as ClassId, so repeated equal assignments do nothing.
                if (_className != value)
                {
                    _className = value;
                }
            }
        }
        /// <summary>
        /// 年级
        /// </summary>
        [JsonProperty("grade")]
        public string GradeNum
        {
            // GradeNum is stored as text, so any numeric meaning must be parsed by callers.
            get { return _gradeNum; }
            set
            {
                if (value != _gradeNum)
                {
                    _gradeNum = value;
                }
            }
        }
        /// <summary>
        /// 班级身份加密
        /// </summary>
        [JsonProperty("classidentity")]
        public string[] ClassIdentity { get; set; }
        /// <summary>
        /// 时间
        /// </summary>
        [JsonProperty("foundtime")]
        public string FoundTime { get; set; }
        /// <summary>
        /// 班级人数
        /// </summary>
        [JsonProperty("classNum")]
        public int ClassNum { get; set; }
        /// <summary>
        /// 某一年级教师创建的所有班级的集合类型
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }
    }
}
