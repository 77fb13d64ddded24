/*
 * Starts code on a new STA background thread that then runs its own WPF dispatcher loop. Each Run
 * overload wraps the action, and its argument when there is one, in a worker. The worker's Start
 * runs the action first and then pumps the dispatcher, so windows created in the action receive
 * messages.
 */
#nullable disable

namespace MireRa.Windows.Threading;

using System;
using System.Threading;

using WpfDispatcher = System.Windows.Threading.Dispatcher;

public static class UIDispatcher
{

    public static void Run(Action action, string name = null)
    {
        var thread = new Thread(new Worker(action).Start);
        thread.SetApartmentState(ApartmentState.STA);
        // A background thread does not keep the process alive once the foreground threads end.
        thread.IsBackground = true;
        thread.Name = name;
        thread.Start();
    }

    public static void Run<T>(Action<T> action, T e, string name = null)
    {
        var thread = new Thread(new Worker<T>(action, e).Start);
        thread.SetApartmentState(ApartmentState.STA);
        thread.IsBackground = true;
        thread.Name = name;
        thread.Start();
    }

    private sealed class Worker
    {
        private Action action;

        internal Worker(Action action)
        {
            this.action = action;
        }

        internal void Start()
        {
            this.action();
            WpfDispatcher.Run();
        }
    }

    private sealed class Worker<T>
    {
        private Action<T> action;
        private T e;

        internal Worker(Action<T> action, T e)
        {
            this.action = action;
            this.e = e;
        }

        internal void Start()
        {
            action(e);
            WpfDispatcher.Run();
        }
    }

}
