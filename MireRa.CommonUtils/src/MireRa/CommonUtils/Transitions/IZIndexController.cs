/*
 * Stack receives slides ordered from the highest z-index to the lowest.
 */
namespace MireRa.CommonUtils.Transitions
{
    public interface IZIndexController
    {
        void Stack(params TransitionerSlide[] highestToLowest);
    }
}
