namespace MireRa.CommonUtils
{
    /// <summary>
    /// Order defines the underlying values, so new members must be added at the end.
    /// </summary>
    public enum TirCategory
    {
        /// <summary>
        /// 课堂习题
        /// </summary>
        InterQuestion,
        /// <summary>
        /// 学科工具（老师）
        /// </summary>
        SubjectTool,
        /// <summary>
        /// 课堂通用工具
        /// </summary>
        CommonTool,
        /// <summary>
        /// 其他
        /// </summary>
        Other,
        /// <summary>
        /// 学科工具（学生）
        /// </summary>
        SubjectTool2,
        /// <summary>
        /// 学科工具（学生）查阅
        /// </summary>
        SubjectTool3,

        // Names the exercise menus use: exercises get the full menu, students' packages the send-only one.
        Category1 = InterQuestion, Category2 = SubjectTool2, Category3 = SubjectTool3
    }
}
