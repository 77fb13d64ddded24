using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace MireRa.Core
{
    /// <summary>
    /// Keeps the display and the system awake while the program runs (a lesson must not be cut by the
    /// screen saver or sleep): between Start and Stop the idle timers are reset every 30 seconds.
    /// </summary>
    public static class PreventScreenSleep
    {
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;
        private const uint ES_DISPLAY_REQUIRED = 0x00000002;
        private const uint ES_CONTINUOUS = 0x80000000;

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint esFlags);

        private static Timer timer;

        public static void Start()
        {
            if (timer != null) return;
            timer = new Timer(o =>
            {
                try
                {
                    SetThreadExecutionState(ES_SYSTEM_REQUIRED | ES_DISPLAY_REQUIRED);
                }
                catch (Exception ex)
                {
                    Logger.Log.Error(ex);
                }
            }, null, 0, 30 * 1000);
        }

        /// <summary>
        /// Lets the system sleep again; does nothing when Start was never called.
        /// </summary>
        public static void Stop()
        {
            if (timer == null) return;
            timer.Dispose();
            timer = null;
            try
            {
                SetThreadExecutionState(ES_CONTINUOUS);
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex);
            }
        }
    }
}
