/*
 * DoEvents runs a nested dispatcher loop until the queued work above Background priority has run:
 * it queues ExitFrame at Background priority, and when that runs, it ends the pushed frame.
 */
using System.Windows;
using System.Windows.Threading;

namespace MireRa.CommonUtils
{
    public class WpfApplication : Application
    {
        private static DispatcherOperationCallback exitFrameCallback = new DispatcherOperationCallback(ExitFrame);

        public static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            DispatcherOperation exitOperation = Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, exitFrameCallback, frame);
            Dispatcher.PushFrame(frame);
            // If the frame ended before ExitFrame ran, the pending operation is aborted so it does
            // not run later.
            if (exitOperation.Status != DispatcherOperationStatus.Completed)
            {
                exitOperation.Abort();
            }
        }

        private static object ExitFrame(object state)
        {
            (state as DispatcherFrame).Continue = false;
            return null;
        }
    }
}
