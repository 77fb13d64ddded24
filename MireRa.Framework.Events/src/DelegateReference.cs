using System;
using System.Reflection;

namespace MireRa.Framework.Events
{
    /// <summary>
    /// Holds a delegate strongly, or only weakly (its target may then be collected and Target gives null).
    /// </summary>
    public class DelegateReference : IDelegateReference
    {
        private readonly Delegate strongDelegate;
        private readonly WeakReference weakTarget;
        private readonly MethodInfo method;
        private readonly Type delegateType;

        public DelegateReference(Delegate @delegate, bool keepReferenceAlive)
        {
            if (@delegate == null)
                throw new ArgumentNullException("delegate");

            if (keepReferenceAlive)
            {
                strongDelegate = @delegate;
            }
            else
            {
                // Only the target is held weakly. The method and delegate type are kept to rebuild
                // the delegate, since holding the delegate itself would keep its target alive.
                weakTarget = new WeakReference(@delegate.Target);
                method = @delegate.Method;
                delegateType = @delegate.GetType();
            }
        }

        public Delegate Target
        {
            get
            {
                if (strongDelegate != null)
                    return strongDelegate;

                // A static method has no target, and the weak reference would give null for it. It
                // is therefore always rebuilt.
                if (method.IsStatic)
                    return Delegate.CreateDelegate(delegateType, null, method);

                object target = weakTarget.Target;
                return target == null ? null : Delegate.CreateDelegate(delegateType, target, method);
            }
        }
    }
}
