using System;

namespace MireRa.Framework.Events
{
    /// <summary>
    /// A subscriber on the publisher's thread: calls the action when the filter lets the payload through.
    /// </summary>
    public class EventSubscription<TPayload> : IEventSubscription
    {
        private readonly IDelegateReference actionReference;
        private readonly IDelegateReference filterReference;

        public EventSubscription(IDelegateReference actionReference, IDelegateReference filterReference)
        {
            this.actionReference = actionReference;
            this.filterReference = filterReference;
        }

        public Action<TPayload> Action
        {
            get { return (Action<TPayload>)actionReference.Target; }
        }

        public Predicate<TPayload> Filter
        {
            get { return (Predicate<TPayload>)filterReference.Target; }
        }

        public SubscriptionToken SubscriptionToken { get; set; }

        public virtual Action<object[]> GetExecutionStrategy()
        {
            // Resolving both delegates here keeps weak targets alive as long as the strategy
            // exists. Null means a target was collected, and the caller prunes the subscription.
            Action<TPayload> action = Action;
            Predicate<TPayload> filter = Filter;
            if (action == null || filter == null)
                return null;

            return arguments =>
            {
                TPayload argument = default(TPayload);
                // A missing or null argument gives default(TPayload) to the filter and the action.
                // An argument of another type throws InvalidCastException.
                if (arguments != null && arguments.Length > 0 && arguments[0] != null)
                    argument = (TPayload)arguments[0];

                // The filter always runs on the publishing thread. Only the action is moved by
                // InvokeAction.
                if (filter(argument))
                    InvokeAction(action, argument);
            };
        }

        public virtual void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            action(argument);
        }
    }
}
