/*
 * Defines two EventArgs types for event handlers: one carries a byte array, and the other carries
 * integer X and Y coordinates with a Point view of them. Their setters are internal, so only code
 * in this assembly can fill them, while subscribers can only read.
 */
using System;

namespace TELVIRO.Library
{
    /// <summary>
    /// Deriving from EventArgs lets it serve as the argument type of a standard
    /// EventHandler&lt;T&gt; event.
    /// </summary>
    public class RawDataEventArgs : EventArgs
    {
        private byte[] rawData;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return null;
        }

        /// <summary>
        /// The getter is public and the setter internal, so subscribers outside the assembly cannot
        /// replace the array reference.
        /// </summary>
        public byte[] RawData
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return null; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal set { }
        }
    }

    public class PenEventArgs : EventArgs
    {
        private int x;
        private int y;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return null;
        }

        /// <summary>
        /// Location has no setter, so callers cannot assign a whole Point through it.
        /// </summary>
        public System.Drawing.Point Location
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return System.Drawing.Point.Empty;
            }
        }

        /// <summary>
        /// X and Y have internal setters, so handlers outside this assembly cannot change the
        /// coordinates.
        /// </summary>
        public int X
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return 0; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal set { }
        }

        public int Y
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return 0; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal set { }
        }
    }
}
