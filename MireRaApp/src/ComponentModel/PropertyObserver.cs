/*
 * Create wraps a source that raises PropertyChanged. RegisterHandler maps a property name, taken
 * from a lambda such as x => x.Name, to handlers, and several handlers for one name combine into
 * one multicast delegate. OnPropertyChanged passes the source to the handlers of the changed name,
 * or to all handlers when the name is null or empty. The constructor subscribes to the source and
 * nothing here unsubscribes, so the source's event keeps the observer alive as long as the source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace MireRa.ComponentModel
{
    /// <summary>
    /// Creates property observers.
    /// </summary>
    public static class PropertyObserver
    {
        public static PropertyObserver<T> Create<T>(T source) where T : class, INotifyPropertyChanged
        {
            return new PropertyObserver<T>(source);
        }
    }

    /// <summary>
    /// Runs a handler when a given property of an object changes (or all of its properties, when
    /// the object raises PropertyChanged with an empty name).
    /// </summary>
    public sealed class PropertyObserver<T> where T : class, INotifyPropertyChanged
    {
        private readonly T source;
        private readonly Dictionary<string, Action<T>> handlers = new Dictionary<string, Action<T>>();

        public PropertyObserver(T source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            this.source = source;
            source.PropertyChanged += OnPropertyChanged;
        }

        public PropertyObserver<T> RegisterHandler(Expression<Func<T, object>> property, Action<T> handler)
        {
            string name = GetPropertyName(property);
            Action<T> existing;
            handlers.TryGetValue(name, out existing);
            // Adding to a null existing delegate yields just the handler; otherwise both run, in
            // registration order.
            handlers[name] = existing + handler;
            return this;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName))
            {
                // Iterates over a copy, because a handler that registers another handler would
                // change the dictionary mid-enumeration and throw.
                foreach (Action<T> handler in new List<Action<T>>(handlers.Values))
                {
                    handler(source);
                }
                return;
            }
            Action<T> action;
            if (handlers.TryGetValue(e.PropertyName, out action))
            {
                action(source);
            }
        }

        private static string GetPropertyName(Expression<Func<T, object>> property)
        {
            Expression body = property.Body;
            // A value-type property such as x => x.Count is boxed to object, so the body is a
            // Convert node that must be unwrapped.
            UnaryExpression unary = body as UnaryExpression;
            if (unary != null)
            {
                body = unary.Operand;
            }
            MemberExpression member = body as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("The expression must name a property.", "property");
            }
            // Only the last member is named: x => x.A.B gives "B". A field also passes this check.
            return member.Member.Name;
        }
    }
}
