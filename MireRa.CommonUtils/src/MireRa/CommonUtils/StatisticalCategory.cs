/*
 * Exercise statistic categories. TAthor is declared first, so default(StatisticalCategory) is
 * TAthor, not None.
 */
namespace MireRa.CommonUtils
{
    /// <summary>
    /// 习题统计类型 '选择题[Single]','多选题[Multil]','判断题[Judge]','分类题[Classify]','连线题 [Link]','主观题[Subjective]','作者[TAthor]',
    /// （作者[TAthor]，Default [Default]）
    /// </summary> 
    public enum StatisticalCategory
    {
        TAthor,
        None,
        Single,
        Multil,
        Judge,
        Classify,
        Link,
        Subjective
    }
}
