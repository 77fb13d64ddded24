using System;
using System.Linq;

namespace MireRa.Framework.Events
{
    /// <summary>
    /// An event carrying a <typeparamref name="TPayload"/>; subscribers run on the thread their <see cref="ThreadOption"/> names.
    /// By default the subscriber is held weakly, so subscribing does not keep it alive.
    /// </summary>
    public class CompositePresentationEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return Subscribe(action, ThreadOption.PublisherThread);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return Subscribe(action, threadOption, false);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            return Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);
        }

        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            IDelegateReference actionReference = new DelegateReference(action, keepSubscriberReferenceAlive);
            // A missing filter becomes an always-true predicate held strongly. It refers to no
            // subscriber, so holding it keeps nothing alive.
            IDelegateReference filterReference = filter == null
                ? new DelegateReference(new Predicate<TPayload>(payload => true), true)
                : new DelegateReference(filter, keepSubscriberReferenceAlive);

            EventSubscription<TPayload> subscription;
            switch (threadOption)
            {
                case ThreadOption.UIThread:
                    // Without a dispatcher from the aggregator, the facade captures the
                    // subscribing thread's dispatcher. UI-thread subscribers then run on whichever
                    // thread subscribed.
                    subscription = new DispatcherEventSubscription<TPayload>(actionReference, filterReference, UIDispatcher ?? new DispatcherFacade());
                    break;
                case ThreadOption.BackgroundThread:
                    subscription = new BackgroundEventSubscription<TPayload>(actionReference, filterReference);
                    break;
                default:
                    subscription = new EventSubscription<TPayload>(actionReference, filterReference);
                    break;
            }
            return InternalSubscribe(subscription);
        }

        public virtual void Publish(TPayload payload)
        {
            InternalPublish(payload);
        }

        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (Subscriptions)
            {
                // Only the first matching subscription is removed. Subscribing the same delegate
                // twice needs two calls.
                IEventSubscription subscription = FindSubscription(subscriber);
                if (subscription != null)
                    Subscriptions.Remove(subscription);
            }
        }

        public virtual bool Contains(Action<TPayload> subscriber)
        {
            lock (Subscriptions)
            {
                return FindSubscription(subscriber) != null;
            }
        }

        private IEventSubscription FindSubscription(Action<TPayload> subscriber)
        {
            // Action rebuilds the delegate, and == compares target and method. A collected weak
            // subscriber yields null and matches no non-null subscriber.
            return Subscriptions.OfType<EventSubscription<TPayload>>().FirstOrDefault(s => s.Action == subscriber);
        }
    }
}
