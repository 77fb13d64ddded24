/*
 * Holds a process-wide list of wrong-answer exercises waiting to be uploaded, each a flat record
 * of strings plus an option list.
 */
using System.Collections.Generic;

namespace MireRa.Services
{
    /// <summary>
    /// 待上传的错题
    /// </summary>
    public static class MyErrorNote
    {
        /// <summary>
        /// Get-only with an initializer: the same list instance lives for the whole process, so
        /// callers add and clear items but never replace it.
        /// </summary>
        public static List<ErrorNoteExercise> ErrorNoteData { get; } = new List<ErrorNoteExercise>();
    }

    /// <summary>
    /// 一道错题（字段名即上传表单的键）
    /// </summary>
    public class ErrorNoteExercise
    {
        public string usercode { get; set; }
        public string ctime { get; set; }
        public string subject_code { get; set; }
        public string subject_name { get; set; }
        public string difficulty { get; set; }
        public string q_type_code { get; set; }
        public string q_type_name { get; set; }
        public string r_answer { get; set; }
        public string w_answer { get; set; }
        public string chapter_code { get; set; }
        public string chapter_name { get; set; }
        public string knowledge_code { get; set; }
        public string knowledge_name { get; set; }
        public string q_code { get; set; }
        public string q_title { get; set; }
        public string q_analysis1 { get; set; }
        public string q_analysis2 { get; set; }
        public string q_comment { get; set; }
        /// <summary>
        /// Starts empty, so a new exercise has no null option list unless one is assigned.
        /// </summary>
        public List<string> opt_list { get; set; } = new List<string>();
    }
}
