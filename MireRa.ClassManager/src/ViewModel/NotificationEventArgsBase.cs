using System;

namespace MireRa.ClassManager.ViewModel
{
    /// <summary>
    /// A notice from a view model to its view, carrying a message; the generic forms add data and
    /// a reply.
    /// </summary>
    public class NotificationEventArgs : EventArgs
    {
        public NotificationEventArgs()
        {
        }

        public NotificationEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; protected set; }
    }
}
