/*
 * Equality comparer that treats two AnimationModel objects as equal whenever their AnimationIndex
 * values match.
 */
namespace MireRa.DrawingBoard.Core;

using System.Collections.Generic;
using MireRa.DrawingBoard.Core.Model;

public class List_User_DistinctBy_AnimationIndex : IEqualityComparer<AnimationModel>
{
    public bool Equals(AnimationModel m1, AnimationModel m2)
    {
        if (m1.AnimationIndex == m2.AnimationIndex) return true;
        return false;
    }

    public int GetHashCode(AnimationModel obj)
    {
        // Every object hashes to 0, so hash-based callers fall back to Equals, and thus
        // AnimationIndex, for each comparison.
        return 0;
    }
}
