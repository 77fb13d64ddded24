/*
 * Converts between millimeters and pixels using the horizontal DPI from Screenshot.GetDpiX, and
 * tests doubles for NaN by bit pattern and for zero or one within a fixed tolerance.
 */
using System.Runtime.InteropServices;
using MireRa;

namespace System
{
    public static class DoubleExtensions
    {
        /// <summary>
        /// 转换为物理像素单位(使用屏幕的物理DPI计算)
        /// </summary>
        public static double ToPixels(this double millimeters)
        {
            // There are 25.4 mm per inch, so 25.4 mm at 96 DPI gives 96 pixels.
            return millimeters * Screenshot.GetDpiX() / 25.4;
        }

        /// <summary>
        /// 转换为毫米单位(使用屏幕的物理DPI计算)
        /// </summary>
        public static double ToMillimeters(this double pixels)
        {
            return pixels * 25.4 / Screenshot.GetDpiX();
        }

        /// <summary>
        /// 返回一个值，该值指示指定的数字是否不是一个数字（NaN）。
        /// </summary>
        public static bool IsNaN(this double value)
        {
            const ulong Signed = unchecked(1ul << 63);
            const ulong Exponent = unchecked(((1ul << 11) - 1) << 52);
            const ulong Fraction = unchecked((1ul << 52) - 1);

            var nan = new NanUnion {DoubleValue = value};
            // The sign bit is kept with the exponent, so the two comparisons accept an all-ones
            // exponent of either sign; infinities have a zero fraction and return false.
            var exponent = nan.UintValue & (Exponent | Signed);
            var fraction = nan.UintValue & Fraction;
            return (exponent == Exponent || exponent == (Exponent | Signed)) && fraction != 0;
        }

        /// <summary>
        /// 返回一个值，该值指示指定的实数是否可视化表示为零。
        /// </summary>
        public static bool IsZero(this double value)
        {
            // The tolerance is ten times double epsilon: 1e-16 counts as zero, 1e-14 does not.
            return Math.Abs(value) < 2.220446049250313E-15;
        }

        /// <summary>
        /// 返回一个值，该值指示指定的实数是否可视化表示为 1。
        /// </summary>
        public static bool IsOne(this double value)
        {
            return Math.Abs(value - 1.0) < 2.220446049250313E-15;
        }


        /// <summary>
        /// Both fields overlap at offset 0, so writing DoubleValue exposes its raw bits in
        /// UintValue.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        struct NanUnion
        {
            [FieldOffset(0)]
            internal double DoubleValue;
            [FieldOffset(0)]
            internal ulong UintValue;
        }
    }
}
