/*
 * Slide states. None is the zero default, followed by Current and Previous.
 */
namespace MireRa.CommonUtils.Transitions
{
    public enum TransitionerSlideState
    {
        None,
        Current,
        Previous
    }
}
