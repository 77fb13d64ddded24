using System;

namespace MireRa.Framework.Events
{
    /// <summary>
    /// Defines methods that wrap a delegate and can return the original delegate.
    /// </summary>
    public interface IDelegateReference
    {
        /// <summary>
        /// Gets the delegate that is wrapped by this reference object.
        /// </summary>
        Delegate Target { get; }
    }
}
