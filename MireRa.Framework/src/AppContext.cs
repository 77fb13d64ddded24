/*
 * Keeps one process-wide host in a static slot and serves its event facade and type lookups
 * through static members. Current must be assigned before EventFacade or Resolve is called, or
 * those calls dereference null.
 */
using System;
using MireRa.Framework.Events;

namespace MireRa.Framework
{
    public sealed class AppContext
    {
        private static IAppHost _Current;
        public static IAppHost Current
        {
            get
            {
                return _Current;
            }
            set
            {
                // Once a non-null host is stored, any later assignment throws; assigning null
                // leaves the slot open.
                if (_Current != null)
                {
                    throw new InvalidOperationException("无法重复设置上下文");
                }
                _Current = value;
            }
        }

        /// <summary>
        /// The event and function facade of the current host.
        /// </summary>
        public static IEventFacade EventFacade
        {
            get { return _Current.EventFacade; }
        }

        public static T Resolve<T>()
        {
            return _Current.Resolve<T>();
        }
    }
}
