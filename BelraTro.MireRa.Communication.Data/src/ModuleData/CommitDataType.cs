using System;


namespace BelraTro.MireRa.Communication.Data.ModuleData
{
    /// <summary>
    /// 提交的数据类型 
    /// </summary>
    public enum CommitDataType
    {
        /// <summary>
        /// 答案
        /// </summary>
        Answer = 1,
        /// <summary>
        /// 进度
        /// </summary>
        Progress = 2,

        SurveyAnswer = Answer,
    }
}
