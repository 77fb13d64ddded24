/*
 * Tests whether all bits of a mask are set in a value; an empty mask always matches.
 */
using System.Windows;

namespace MireRa.Windows.Controls.Primitives
{
    internal static class EdgeFlagsExtensions
    {
        public static bool Contains(this EdgeFlags value, EdgeFlags edgeFlags)
        {
            return (value & edgeFlags) == edgeFlags;
        }
    }
}
