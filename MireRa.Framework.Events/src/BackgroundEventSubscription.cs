using System;
using System.Collections.Concurrent;
using System.Threading;

namespace MireRa.Framework.Events
{
    /// <summary>
    /// A subscriber on a background thread: all such calls queue up and run in order on one background thread.
    /// </summary>
    public class BackgroundEventSubscription<TPayload> : EventSubscription<TPayload>
    {
        public BackgroundEventSubscription(IDelegateReference actionReference, IDelegateReference filterReference)
            : base(actionReference, filterReference)
        {
        }

        public override void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            // The action and argument are captured now and run later, in queue order, on the one
            // shared background thread.
            BackgroundQueue.Add(() => action(argument));
        }
    }

    internal static class BackgroundQueue
    {
        private static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        static BackgroundQueue()
        {
            // The static constructor starts the single consumer thread on first use. Because it is
            // a background thread, the process can exit with work still queued.
            Thread thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Name = "EventAggregator background";
            thread.Start();
        }

        public static void Add(Action work)
        {
            queue.Add(work);
        }

        private static void Run()
        {
            // This blocks while the queue is empty and never ends, since nothing here marks the
            // queue complete.
            foreach (Action work in queue.GetConsumingEnumerable())
            {
                work();
            }
        }
    }
}
