/*
 * Describes an online test's answer sheet as it is read from JSON. AnswerSheetModel carries the
 * answer time, the question count and a list of AnswerSheetItem groups. Each group holds the
 * questions of one type as AnswerListItem entries made of text and image lists. AnswerSheetModel's
 * setters raise a change notification only when the new value differs, so bindings refresh only on
 * real changes. AnswerSheetSendModel is a separate pair of an Id and a SendTimes count.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace MireRa.Model.OnlineTest
{
    public class AnswerSheetSendModel
    {
        public string Id { get; set; }

        public int SendTimes { get; set; }
    }

    /// <summary>
    /// 测验答题卡
    /// </summary>
    public class AnswerSheetModel : PushedCheck
    {
        /// <summary>
        /// 答题时间
        /// </summary>
        [JsonProperty("answerTime")]
        public int AnswerTime
        {
            get { return answerTime; }
            set
            {
                if (answerTime == value) { return; }
                answerTime = value;
                RaisePropertyChanged("AnswerTime");
            }
        }

        int answerTime;

        /// <summary>
        /// 题目数量
        /// </summary>
        [JsonProperty("questionNum")]
        public int QuestionNum
        {
            get { return questionNum; }
            set
            {
                if (questionNum == value) { return; }
                questionNum = value;
                RaisePropertyChanged("QuestionNum");
            }
        }

        int questionNum;

        /// <summary>
        /// 题目类型
        /// </summary>
        [JsonProperty("typeList")]
        public List<AnswerSheetItem> AnswerSheetItemList
        {
            get { return answerSheetItemList; }
            set
            {
                // List<T> does not override Equals, so this is a reference check: assigning a
                // different list with the same contents still raises the notification, while
                // changing the current list in place raises nothing.
                if (Equals(answerSheetItemList, value)) { return; }
                answerSheetItemList = value;
                RaisePropertyChanged("AnswerSheetItemList");
            }
        }

        List<AnswerSheetItem> answerSheetItemList;
    }

    /// <summary>
    /// 答题卡里面的题目
    /// </summary>
    public class AnswerListItem
    {
        /// <summary>
        /// 文字类型 选择题、判断题
        /// </summary>
        [JsonProperty("text")]
        public List<string> text { get; set; }

        /// <summary>
        /// PPT形式图片
        /// </summary>
        [JsonProperty("imageList")]
        public List<string> imageList { get; set; }
    }

    /// <summary>
    /// 答题卡某种题型集合
    /// </summary>
    public class AnswerSheetItem
    {
        /// <summary>
        /// JSON keys and property names differ here and below (weight maps to Fraction, type to
        /// Type), so renaming a property leaves the wire format unchanged.
        /// </summary>
        [JsonProperty("answerList")]
        public List<AnswerListItem> AnswerList { get; set; }

        /// <summary>
        /// 分数
        /// </summary>
        [JsonProperty("weight")]
        public double Fraction { get; set; }

        /// <summary>
        /// 选项个数
        /// </summary>
        [JsonProperty("optionNum")]
        public int OptionNum { get; set; }

        /// <summary>
        /// 题型
        /// 0单选 1多选 2判断 3填空
        /// </summary>
        [JsonProperty("type")]
        public int Type { get; set; }

        /// <summary>
        /// Maps the Type code to a display label; codes 0 through 4 each have one, and any other
        /// value, such as 5 or -1, falls through to the unknown label.
        /// </summary>
        public string TypeName
        {
            get
            {
                switch (Type)
                {
                    case 0: return "单选题";
                    case 1: return "多选题";
                    case 2: return "判断题";
                    case 3: return "填空题";
                    case 4: return "主观题";
                }
                return "未知题";
            }
        }

        /// <summary>
        /// Uses the same codes as TypeName but returns identifier strings; an unmatched code
        /// returns the fallback literal exactly as written.
        /// </summary>
        public string TypeId
        {
            get
            {
                switch (Type)
                {
                    case 0: return "itemSingle";
                    case 1: return "itemMany";
                    case 2: return "itemTruefalse";
                    case 3: return "itemFill";
                    case 4: return "itemSubjective";
                }
                return "unkonw";
            }
        }

        /// <summary>
        /// 题目数量
        /// </summary>
        public int Num
        {
            // Returns 0 when AnswerList is null, so a group whose JSON has no answerList key
            // reports zero questions instead of throwing.
            get
            {
                if (AnswerList != null)
                    return AnswerList.Count();
                else
                    return 0;
            }
        }
    }
}
