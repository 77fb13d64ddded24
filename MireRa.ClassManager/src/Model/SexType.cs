namespace MireRa.ClassManager.Model
{
    /// <summary>
    /// 性别
    /// </summary>
    public enum SexType
    {
        Male,
        Female
    }
}
