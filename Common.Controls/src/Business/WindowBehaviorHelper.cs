using System.Windows;

namespace MireRa.CommonUtils
{
    /// <summary>
    /// Fixes what a window drawn by its own template gets wrong.
    /// </summary>
    public class WindowBehaviorHelper
    {
        private readonly Window window;

        public WindowBehaviorHelper(Window window)
        {
            this.window = window;
        }

        /// <summary>
        /// Without the system frame a maximised window would cover the taskbar, so its size is held
        /// to the work area.
        /// </summary>
        public void RepairBehavior()
        {
            window.MaxWidth = SystemParameters.WorkArea.Width;
            window.MaxHeight = SystemParameters.WorkArea.Height;
        }
    }
}
