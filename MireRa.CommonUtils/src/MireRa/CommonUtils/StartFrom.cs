/*
 * Three start-point values. The first member is the zero default.
 */
namespace MireRa.CommonUtils
{
    public enum StartFrom
    {
        随堂检测_习题分析,
        作业_随堂检测,
        其他
    }
}
