/*
 * Gives the names of the element's matrix, rotate, scale, skew and translate transforms plus a
 * time Offset, the subject ITransitionEffect.Build receives.
 */
using System;

namespace MireRa.CommonUtils.Transitions
{
    public interface ITransitionEffectSubject
    {
        string MatrixTransformName { get; }
        string RotateTransformName { get; }
        string ScaleTransformName { get; }
        string SkewTransformName { get; }
        string TranslateTransformName { get; }
        TimeSpan Offset { get; }
    }
}
