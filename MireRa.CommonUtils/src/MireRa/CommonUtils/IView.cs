namespace MireRa.CommonUtils
{
    /// <summary>
    /// Marks a view (window or control) that a view model can be attached to.
    /// </summary>
    public interface IView
    {
    }
}
