/*
 * Describes an online-test paper, its exercises with per-option class shares and right rate, their
 * explanation resources, and the answer with its analysis text, all mapped to the server's JSON
 * names. Exercise and PushedCheck derive from NotifyBase, but the properties shown are plain
 * auto-properties and raise no notifications themselves.
 */
using System.Collections.Generic;
using MireRa.CommonUtils;
using Newtonsoft.Json;

namespace MireRa.Model.OnlineTest
{
    /// <summary>
    /// 一道习题（及全班的作答统计）
    /// </summary>
    public class Exercise : NotifyBase
    {
        [JsonProperty("questionId")]
        public string QuestionId { get; set; }

        /// <summary>
        /// 在试卷中的序号
        /// </summary>
        [JsonProperty("indexNum")]
        public int ExerciseIndex { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// 题型：0单选 1多选 2判断 3填空 4问答
        /// </summary>
        [JsonProperty("quesType")]
        public int QuestionType { get; set; }

        /// <summary>
        /// 难度
        /// </summary>
        [JsonProperty("difficulty")]
        public int Level { get; set; }

        /// <summary>
        /// 答案，多个以 "@@" 分隔
        /// </summary>
        [JsonProperty("answer")]
        public string Answer { get; set; }

        [JsonProperty("analysis")]
        public string Analysis { get; set; }

        /// <summary>
        /// "2"：收藏的题目
        /// </summary>
        [JsonProperty("favorite")]
        public string Favorite { get; set; }

        /// <summary>
        /// 正确率 0~1
        /// </summary>
        [JsonProperty("rightRate")]
        public double SingleRightPercent { get; set; }

        [JsonProperty("options")]
        public List<ChoiceItem> Options { get; set; } = new List<ChoiceItem>();

        /// <summary>
        /// Derived from Options and left out of JSON, so it is never sent or read.
        /// </summary>
        [JsonIgnore]
        public bool HasOptions
        {
            get { return Options != null && Options.Count > 0; }
        }

        /// <summary>
        /// 讲解用的视频、音频等资源
        /// </summary>
        [JsonProperty("resList")]
        public List<ExerciseRes> ResList { get; set; } = new List<ExerciseRes>();
    }

    /// <summary>
    /// 习题的一个资源文件
    /// </summary>
    public class ExerciseRes
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("fileName")]
        public string FileName { get; set; }

        [JsonProperty("fileExt")]
        public string Extension { get; set; }

        [JsonProperty("downloadUrl")]
        public string DownloadUrl { get; set; }

        [JsonProperty("md5")]
        public string MD5 { get; set; }
    }

    /// <summary>
    /// 下发过（或待下发）的试卷
    /// </summary>
    public class PushedCheck : NotifyBase
    {
        [JsonProperty("paperId")]
        public string PaperId { get; set; }

        [JsonProperty("paperName")]
        public string PaperName { get; set; }

        /// <summary>
        /// No string converter is applied, so the enum travels as its number: 0 for GroupPaper, 1
        /// for AnswerCard.
        /// </summary>
        [JsonProperty("paperType")]
        public PaperTypeFrom PaperTypeFrom { get; set; }

        /// <summary>
        /// typeNumN counts the exercises whose QuestionType is N, in the 0 to 4 coding used by
        /// Exercise.
        /// </summary>
        [JsonProperty("questionCount")]
        public int ExerciseCount { get; set; }

        /// <summary>单选题数</summary>
        [JsonProperty("typeNum0")]
        public int TypeNum0 { get; set; }

        /// <summary>多选题数</summary>
        [JsonProperty("typeNum1")]
        public int TypeNum1 { get; set; }

        /// <summary>判断题数</summary>
        [JsonProperty("typeNum2")]
        public int TypeNum2 { get; set; }

        /// <summary>填空题数</summary>
        [JsonProperty("typeNum3")]
        public int TypeNum3 { get; set; }

        /// <summary>主观题数</summary>
        [JsonProperty("typeNum4")]
        public int TypeNum4 { get; set; }

        /// <summary>
        /// 各题的完成情况
        /// </summary>
        [JsonProperty("questionList")]
        public List<Exercise> ExerciseAnalysis { get; set; }
    }

    /// <summary>
    /// 题目解析
    /// </summary>
    public class Analysis
    {
        [JsonProperty("answer")]
        public string QuesAnswer { get; set; }

        [JsonProperty("analysis")]
        public string Content { get; set; }
    }
}
