namespace MireRa.Framework.Events
{
    /// <summary>
    /// Choose the thread in which a subscriber will be invoked on.
    /// </summary>
    /// <remarks>
    /// <para>
    /// <see cref="ThreadOption.UIThread"/> will invoke the subscriber on the WPF Dispatcher thread
    /// (sometimes called GUI thread). It will either queue the execution if it's unable to execute
    /// synchronously or just direct invoke the subscriber if we're already on the Dispatcher.
    /// </para>
    /// <para>
    /// <see cref="ThreadOption.BackgroundThread"/> will invoke the subscriber on a background thread.
    /// All handlers that specify background thread will queue up and be invoked in order on a single
    /// background thread.
    /// </para>
    /// <para>
    /// <see cref="ThreadOption.PublisherThread"/> will invoke the subscriber on the publishing thread,
    /// this will be the same thread that invoked the publish method. No special attempt will be made
    /// to move to a background thread.
    /// </para>
    /// </remarks>
    public enum ThreadOption
    {
        /// <summary>
        /// Indicates that the event subscriber will be invoked on the publisher's thread.
        /// </summary>
        PublisherThread,
        /// <summary>
        /// Indicates that the event subscriber will be invoked on the WPF thread (GUI thread).
        /// </summary>
        UIThread,
        /// <summary>
        /// Indicates that the event subscriber will be invoked on a background thread.
        /// </summary>
        BackgroundThread
    }
}
