/*
 * Holds one textbook chapter, read from and written to JSON under camelCase names; chapters nest
 * through the parent id to form the catalogue tree.
 */
using System;
using Newtonsoft.Json;

namespace MireRa.Model
{
    /// <summary>
    /// 课本目录中的一个章节
    /// </summary>
    [Serializable]
    public class Chapter
    {
        [JsonProperty("chapterId")]
        public string ChapterId { get; set; }

        [JsonProperty("chapterTitle")]
        public string ChapterTitle { get; set; }

        /// <summary>
        /// 父章节ID，"0" 表示课本下的第一级
        /// </summary>
        [JsonProperty("chapterPId")]
        public string ChapterPId { get; set; }
    }
}
