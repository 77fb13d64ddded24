namespace MireRa.CommonUtils
{
    /// <summary>
    /// A view model that is handed the window showing it (TUserControl, TWindow.WindowView).
    /// </summary>
    public interface IWindowVM
    {
        IWindow Window { get; set; }
    }
}
