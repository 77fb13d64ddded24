using System;
using System.Drawing;

namespace TELVIRO.Library
{
    /// <summary>
    /// Contains full and complete Stroke data in raw format
    /// </summary>
    [Serializable]
    public class RawStroke
    {
        public RawStroke( int PointCount )
        {
            // Zero passes this check despite the message, because only negative counts are
            // rejected.
            if (PointCount < 0)
                throw new ArgumentOutOfRangeException("PointCount", "PointCount must be a positive, non-zero, integer");

        }
     
        /// <summary>
        /// Never allocated by the constructor, so it stays null until a caller assigns it.
        /// </summary>
        public Point[] Points;

        public int Width;

        public System.Drawing.Color Color;
    }
}
