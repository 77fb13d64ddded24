namespace MireRa.Model.ClassStatistics
{
    /// <summary>
    /// 学生的一次测试数据（StudentTestDataForShow 的明细项）
    /// </summary>
    public class SingleStudentTestData
    {
    }
}
