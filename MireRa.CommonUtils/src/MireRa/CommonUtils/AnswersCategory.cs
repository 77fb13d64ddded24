using Newtonsoft.Json;
namespace MireRa.CommonUtils
{
    /// <summary>
    /// 答案类型分类
    /// </summary>
    public enum AnswersCategory
    {
        /// <summary>
        /// Member names double as the answer field names, so renaming one changes the field it maps
        /// to.
        /// </summary>
        none,//空
        NoSet = none,
        selected,//|选择题
        classificationList,//|分类题
        optionList,//|判断题
        sentenceList,//|排序题
        /// <summary>
        /// Blanks are keyed 1 to 4; once a blank is missing, all later ones must be empty too.
        /// </summary>
        ans,   /**|填空题(最多有4个空) 键(1-4) 值(答案内容)+++(1-4为空位编号，任一位可缺失，但缺失后续必须全空)*/
        /// <summary>
        /// Keys 0 to 6 index choices; several choices are joined with "+++".
        /// </summary>
        userAnswerList,   /**|主观题 (最多可选7种)键(0-6) 值(用户所选答案内容)+++(0-6为选项编号)(可选项根据实际情况设置，至少一项，多项用+++拼接)*/
        answerCon, //答题卡直接回答
        optionTextCon, //答题卡选项
        answerList,//连线题
        resultList,//比较题
        judgementAnsList,//判断题
        /// <summary>
        /// Keys are fixed: 0 corpus, 1 model essay, 2 marking criteria, 3 attachment share code.
        /// </summary>
        chineseEvaluationUserAns, //* |中英文作文评分   键固定值  “{"0":"语料","1":"范文","2":"评分标准","3":"附件分享码"}"
    }
}
