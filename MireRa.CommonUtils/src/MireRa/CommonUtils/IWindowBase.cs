/*
 * Minimal window surface: icon, title, and calls to show, activate and close.
 */
using System.Windows.Media;

namespace MireRa.CommonUtils
{
    public interface IWindowBase
    {
        ImageSource Icon { get; set; }
        string Title { get; set; }
        void Activate();
        void Close();
        void Show();
    }
}
