/*
 * Holds process-wide static state for mapping pen positions onto the screen: a calibration matrix,
 * the last pen point in floating point, a hover start time and location, and timing and distance
 * values. Because the class is static, every caller shares one copy of these fields, and no lock
 * guards access to them. Two Calibrate overloads take the screen rectangle with either an array of
 * pen points or a pen rectangle. Pen activity arrives through DoPenDown, DoPenHover, DoPenMove and
 * DoPenUp.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using TELVIRO.Library.Internal;

namespace TELVIRO.Library
{
    public static class MouseEmulator
    {
        /// <summary>
        /// Starts false, and _tf starts null, so no matrix exists until one is assigned.
        /// </summary>
        private static bool _calibrated = false;
        private static double _thresh = 5d;
        private static PointF _pen;
        /// <summary>
        /// _hoverStart and _lastClick default to DateTime.MinValue until assigned, so any elapsed
        /// time measured from either before then is very large.
        /// </summary>
        private static DateTime _hoverStart;
        private static Point _hoverLoc;
        /// <summary>
        /// Matrix wraps an unmanaged GDI+ object and implements IDisposable, so code that replaces
        /// _tf owns disposing the previous matrix.
        /// </summary>
        private static System.Drawing.Drawing2D.Matrix _tf;
        private static bool _pendown = true;
        private static UserActivityHook _uah = null;
        private static double _normDist = 3d;
        /// <summary>
        /// DIST, N and M are ordinary mutable statics despite their upper-case names. They start at
        /// 1, 1 and 0.
        /// </summary>
        private static double DIST = 1d;
        private static double N = 1d;
        private static double M = 0d;
        /// <summary>
        /// Point.Empty is (0, 0), so _lastMove and _nl start at the origin, which is also a valid
        /// screen position.
        /// </summary>
        private static Point _lastMove = Point.Empty;
        private static DateTime _lastClick;
        private static Point _nl = Point.Empty;
        private static bool _pl;
        /// <summary>
        /// TimeSpan.FromSeconds(0.5) is 500 ms. The two static initialisers that follow start
        /// _clickCount at zero and _threshFact at 1.
        /// </summary>
        private static TimeSpan _winTime = TimeSpan.FromSeconds(0.5);
        private static double _winDist = 5d;
        private static int _clickCount = 0;
        private static double _threshFact = 1d;
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public static void Calibrate(Rectangle ScreenRect, Point[] PenCoordinates)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public static void Calibrate(Rectangle ScreenRect, Rectangle PenRect)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        private static double DistanceSquared(Point p, Point q)
        {
            return 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        private static double DistanceSquared(PointF p, PointF q)
        {
            return 0;
        }


        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public static void DoPenDown(Point PenPos)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public static void DoPenHover(Point PenPos)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public static void DoPenMove(Point PenPos)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public static void DoPenUp()
        {
        }

        /// <summary>
        /// The signature matches the Windows Forms MouseEventHandler delegate, so the method can be
        /// attached to any event of that type.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnGlobalMouseDown(object sender, MouseEventArgs e)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        private static void RefreshDistance(Point p)
        {
        }

        /// <summary>
        /// Returns PointF, so the result can keep fractional coordinates.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        private static PointF Transform(Point Pt)
        {
            return PointF.Empty;
        }

        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        private static void CheckMode()
        {
        }


        public static bool Calibrated
        {
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return true;
            }
        }

        public static bool Enabled
        {
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return true;
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        private static System.Drawing.Drawing2D.Matrix CalibrationMatrix
        {
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return null;
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        private static bool EmulationActive
        {
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return true;
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }
    }
}
