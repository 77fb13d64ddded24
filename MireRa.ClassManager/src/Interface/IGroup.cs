namespace MireRa.Interface
{
    /// <summary>
    /// 小组: a group of a class; Id, Name and the students come from IGroupClass.
    /// </summary>
    public interface IGroup : IGroupClass
    {
    }
}
