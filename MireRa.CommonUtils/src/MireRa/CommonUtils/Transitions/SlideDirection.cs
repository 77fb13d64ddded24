/*
 * Four slide directions. Left is the zero default.
 */
namespace MireRa.CommonUtils.Transitions
{
    public enum SlideDirection
    {
        Left,
        Right,
        Up,
        Down
    }
}
