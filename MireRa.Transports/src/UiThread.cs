using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace MireRa.Transports
{
    /// <summary>
    /// Where completion handlers run: queued to the WPF application's dispatcher in the main
    /// program; at once on the calling thread where there is no WPF application (the task service;
    /// under Mono WPF is not even there to load, so it is only touched once it is loaded).
    /// </summary>
    internal static class UiThread
    {
        internal static void BeginInvoke(Action action)
        {
            if (AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == "PresentationFramework") && BeginInvokeOnApplication(action))
            {
                return;
            }
            action();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool BeginInvokeOnApplication(Action action)
        {
            var application = System.Windows.Application.Current;
            if (application == null)
            {
                return false;
            }
            application.Dispatcher.BeginInvoke(action);
            return true;
        }
    }
}
