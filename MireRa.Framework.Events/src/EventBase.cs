using System;
using System.Collections.Generic;

namespace MireRa.Framework.Events
{
    /// <summary>
    /// Base of the pub/sub events handed out by <see cref="IEventAggregator"/>; keeps the subscriptions.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<IEventSubscription> subscriptions = new List<IEventSubscription>();

        /// <summary>
        /// Runs subscribers that asked for <see cref="ThreadOption.UIThread"/>; the aggregator sets the one it captured.
        /// </summary>
        public IDispatcherFacade UIDispatcher { get; set; }

        protected ICollection<IEventSubscription> Subscriptions
        {
            get { return subscriptions; }
        }

        protected virtual SubscriptionToken InternalSubscribe(IEventSubscription eventSubscription)
        {
            // The token is set before the subscription is added, so it is never visible without
            // one.
            eventSubscription.SubscriptionToken = new SubscriptionToken();
            lock (subscriptions)
            {
                subscriptions.Add(eventSubscription);
            }
            return eventSubscription.SubscriptionToken;
        }

        protected virtual void InternalPublish(params object[] arguments)
        {
            // Strategies are collected under the lock but run outside it. A subscriber may then
            // subscribe or unsubscribe during Publish without changing the list being read.
            foreach (Action<object[]> strategy in PruneAndReturnStrategies())
            {
                strategy(arguments);
            }
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (subscriptions)
            {
                // Tokens compare by reference. An unknown or null token removes nothing.
                subscriptions.RemoveAll(s => s.SubscriptionToken == token);
            }
        }

        public virtual bool Contains(SubscriptionToken token)
        {
            lock (subscriptions)
            {
                return subscriptions.Exists(s => s.SubscriptionToken == token);
            }
        }

        /// <summary>
        /// Subscriptions whose subscriber was collected give no strategy and are dropped here.
        /// </summary>
        private List<Action<object[]>> PruneAndReturnStrategies()
        {
            List<Action<object[]>> strategies = new List<Action<object[]>>();
            lock (subscriptions)
            {
                // The loop walks backwards so RemoveAt does not shift entries still to visit. The
                // Reverse below restores subscription order.
                for (int i = subscriptions.Count - 1; i >= 0; i--)
                {
                    Action<object[]> strategy = subscriptions[i].GetExecutionStrategy();
                    if (strategy == null)
                        subscriptions.RemoveAt(i);
                    else
                        strategies.Add(strategy);
                }
            }
            strategies.Reverse();
            return strategies;
        }
    }
}
