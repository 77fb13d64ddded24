/*
 * Wipe takes the outgoing and incoming slides, an origin point and a z-order controller.
 */
using System.Windows;

namespace MireRa.CommonUtils.Transitions
{
    public interface ITransitionWipe
    {
        void Wipe(TransitionerSlide fromSlide, TransitionerSlide toSlide, Point origin, IZIndexController zIndexController);
    }
}
