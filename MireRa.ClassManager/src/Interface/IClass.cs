namespace MireRa.Interface
{
    /// <summary>
    /// 班级: a class of the roster (ClassModel here, Class of the main program); Id, Name and the
    /// students come from IGroupClass.
    /// </summary>
    public interface IClass : IGroupClass
    {
    }
}
