/*
 * Event arguments that carry a message and an outgoing payload. The two-parameter form adds a
 * Completed callback, which a handler calls to pass an answer back to the code that raised the
 * event. ClassDetailViewModel uses this to ask whether duplicate card numbers should be reset, and
 * it continues inside the callback.
 */
using System;
using System.Linq.Expressions;

namespace MireRa.ClassManager.ViewModel
{
    public class NotificationEventArgs<TOutgoing, TIncoming> : NotificationEventArgs<TOutgoing>
    {
        #region constructors

        public NotificationEventArgs()
            : base()
        {

        }

        public NotificationEventArgs(string message)
            : base(message)
        {

        }

        public NotificationEventArgs(string message, TOutgoing data)
            : base(message, data)
        {

        }

        public NotificationEventArgs(string message, TOutgoing data, Action<TIncoming> completed)
            : this(message, data)
        {
            Completed = completed;
        }

        #endregion

        #region properties
        /// <summary>
        /// Stays null unless the constructor that takes a callback is used, so a sender waiting for
        /// an answer needs that constructor.
        /// </summary>
        public Action<TIncoming> Completed { get; protected set; }
        #endregion
    }

    public class NotificationEventArgs<TOutgoing> : NotificationEventArgs
    {
        #region constructors

        public NotificationEventArgs()
            : base()
        {

        }

        public NotificationEventArgs(string message)
            : base(message)
        {

        }

        public NotificationEventArgs(string message, TOutgoing data)
            : this(message)
        {
            Data = data;
        }

        #endregion

        #region properties

        /// <summary>
        /// The return data.
        /// </summary>
        public TOutgoing Data { get; protected set; }

        #endregion
    }
}
