/*
 * Bit flags: Loaded is 1, IsVisibleChanged is 2, and All is 3. The value 0 matches no member.
 */
using System;

namespace MireRa.CommonUtils.Transitions
{
    [Flags]
    public enum TransitioningContentRunHint
    {
        Loaded = 1,
        IsVisibleChanged = 2,
        All = Loaded | IsVisibleChanged
    }
}
