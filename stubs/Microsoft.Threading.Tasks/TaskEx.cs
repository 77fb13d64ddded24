// Small replacement for Microsoft.Bcl.Async's TaskEx (the .NET 4.0 spelling of Task.Run/Task.Delay), with
// the members the program calls; on .NET 4.8 they forward to Task.
namespace System.Threading.Tasks
{
    public static class TaskEx
    {
        public static Task Run(Action action)
        {
            return Task.Run(action);
        }

        public static Task Delay(int millisecondsDelay)
        {
            return Task.Delay(millisecondsDelay);
        }
    }
}
