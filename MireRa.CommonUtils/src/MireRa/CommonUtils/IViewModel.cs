/*
 * Lets a view model expose its IView and have it assigned.
 */
namespace MireRa.CommonUtils
{
    public interface IViewModel
    {
        IView View { get; set; }
    }
}
