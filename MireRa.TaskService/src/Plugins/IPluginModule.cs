namespace MireRa.TaskService.Plugins
{
    /// <summary>
    /// A task-service plug-in: created from its config entry and initialized once, then offered
    /// every pipe message that is not an HTTP task.
    /// </summary>
    public interface IPluginModule
    {
        void Initialize();

        /// <summary>
        /// True when the plug-in took the message; it is then offered to no other plug-in.
        /// </summary>
        bool MessageHander(string id, string content);
    }
}
