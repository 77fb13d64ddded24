/*
 * Transition effect kinds. None is zero, so an unset value reads as None.
 */
namespace MireRa.CommonUtils.Transitions
{
	public enum TransitionEffectKind
	{
		None,
		ExpandIn,
		FadeIn,
		SlideInFromLeft,
		SlideInFromTop,
		SlideInFromRight,
		SlideInFromBottom
	}
}
