namespace MireRa.CommonUtils
{
    /// <summary>
    /// 模块枚举
    /// </summary>
    public enum ClassroomStatisticsICModuleEnum
    {
        /// <summary>
        /// Starts at 1, so zero is not a module and default values match nothing.
        /// </summary>
        随机挑人=1,

        录课,

        发送板书,

        作品观摩,

        学生抢答,

        文件传输,

        学生演示,

        弹幕评论,

        屏幕广播,

        小组评分,

        互动试题,

        学生答题,

        随堂检测,

        // The interactive methods the lesson statistics count (ClassroomStatisticsWindowViewModel).
        // Own values: the statistics chart labels slices by member name, which an alias would make ambiguous.
        InClassExercise, SingleBoardAnswer, InteractiveMethodStatistics, GroupScoreData, InteractiveMethodStaticsRage,
        SingleBoardTeacher, DefaultView, OpenFileForStatistics, AddInsertForStatistics,
    }
}
