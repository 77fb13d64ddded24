/*
 * Build turns an element that is both a FrameworkElement and an ITransitionEffectSubject into an
 * animation Timeline.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace MireRa.CommonUtils.Transitions
{
    public interface ITransitionEffect
    {
        Timeline Build<TSubject>(TSubject effectSubject) where TSubject : FrameworkElement, ITransitionEffectSubject;
    }
}
