using MireRa.CommonUtils;
using MireRa.Modules.Main;

namespace MireRa.Core
{
    /// <summary>
    /// The board window (MainWindow) as the modules reach it through App.BoardWindow.
    /// </summary>
    public interface IBoardWindow : IWindow
    {
        BoardMainView BoardView { get; }

        /// <summary>
        /// Brings the board back from minimized to its full-screen state and activates it.
        /// </summary>
        void Restore();

        /// <summary>
        /// Covers the board with a busy layer showing the message until HideIndicater.
        /// </summary>
        void ShowIndicater(string message);

        void HideIndicater();
    }
}
