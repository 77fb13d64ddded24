using System;
using CefSharp;

namespace MireRa.Core
{
    /// <summary>
    /// Starts the Chromium runtime once, before the first browser control is created (H5TestWindow,
    /// online tests, homework), and shuts it down when the program exits.
    /// </summary>
    public static class CefSharpLoader
    {
        private static bool initialized;

        public static void InitCefSharpRuntime()
        {
            if (initialized) return;
            try
            {
                initialized = Cef.Initialize(new CefSettings());
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Chromium 初始化失败", ex);
            }
        }

        /// <summary>
        /// Does nothing when the runtime was never started (OnExit also runs after an early Shutdown).
        /// </summary>
        public static void Shutdown()
        {
            if (!initialized) return;
            initialized = false;
            Cef.Shutdown();
        }
    }
}
