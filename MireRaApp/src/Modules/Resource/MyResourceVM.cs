namespace MireRa.Modules.Resource
{
    /// <summary>
    /// View-model of the MyResource control: the teacher's coursewares of the current chapter,
    /// loaded from the first page when the control is created.
    /// </summary>
    public class MyResourceVM : MyCoursewareVM
    {
        public MyResourceVM(MyResource view)
        {
            LoadResourceByPage(PageIndex);
        }
    }
}
