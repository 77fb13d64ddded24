using System;
using System.Collections.Generic;
using MireRa.Framework.Events;

namespace MireRa.Framework
{
    /// <summary>
    /// The program's host for AppContext.Current: one EventFacade, and Resolve that builds the registered
    /// implementation of a type (or the type itself). Create it on the UI thread at start-up.
    /// </summary>
    public class AppHost : IAppHost
    {
        private readonly Dictionary<Type, Func<object>> factories = new Dictionary<Type, Func<object>>();

        public AppHost()
        {
            EventFacade = new EventFacade();
        }

        public IEventFacade EventFacade { get; private set; }

        public void Register<TService, TImplementation>() where TImplementation : TService, new()
        {
            factories[typeof(TService)] = () => new TImplementation();
        }

        public T Resolve<T>()
        {
            Func<object> factory;
            if (factories.TryGetValue(typeof(T), out factory))
                return (T)factory();
            return Activator.CreateInstance<T>();
        }
    }
}
