using System.Windows.Controls;

namespace MireRa.CommonUtils.Transitions
{
    /// <summary>
    /// One slide of a transitioner: content that a wipe moves in or out.
    /// </summary>
    public class TransitionerSlide : ContentControl
    {
    }
}
