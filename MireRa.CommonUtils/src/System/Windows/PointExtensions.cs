using System.Windows.Input;

namespace System.Windows
{
    /// <summary>包含 <see cref="Point"/>（指定 2-D 平面上的一个坐标对）的扩展方法。</summary>
    public static class PointExtensions
    {
        /// <summary>获取 X 与 Y 轴对调的 <see cref="System.Windows.Point"/> 结构。</summary>
        /// <param name="point">指定的 <see cref="System.Windows.Point"/>。</param>
        /// <returns>X 与 Y 轴对调的 <see cref="System.Windows.Point"/> 结构。</returns>
        public static Point Swap(this Point point)
        {
            // Example: (3, 5) becomes (5, 3).
            return new Point(point.Y, point.X);
        }

        /// <summary>根据此 <see cref="System.Windows.Point"/> 与另一个进行比较并计算得到一个角度。</summary>
        /// <param name="point">指定的 <see cref="System.Windows.Point"/>。</param>
        /// <param name="other">另一个对象。</param>
        /// <returns>计算得到的角度。</returns>
        public static double AngleBetween(this Point point, Point other)
        {
            // 57.29577951308232 is 180/π, which converts radians to degrees. The result lies in
            // -180 to 180 and is measured from other to point. Example: point (0, 1) and other (0,
            // 0) give 90.
            return Math.Atan2(point.Y - other.Y, point.X - other.X) * 57.29577951308232;
        }

        /// <summary>将指定的基类 <see cref="System.Windows.Point"/> 转换为 <see cref="StylusPoint"/>。</summary>
        /// <param name="point">指定的基类 <see cref="System.Windows.Point"/>。</param>
        /// <param name="pressureFactor">一个单精度浮点数，指定点的压力因子。 有效区间为 0 到 1。</param>
        /// <returns>包含指定的 <see cref="System.Windows.Point"/> 的 <see cref="StylusPoint"/>。</returns>
        public static StylusPoint ToStylusPoint(this Point point, float pressureFactor = 0.5f)
        {
            // The pressure factor must lie in 0 to 1. The default is 0.5.
            return new StylusPoint(point.X, point.Y, pressureFactor);
        }

        /// <summary>将指定的基类 <see cref="System.Windows.Point"/> 转换为 <see cref="StylusPoint"/>并指定是否执行 X 与 Y 轴对调。</summary>
        /// <param name="point">指定的基类 <see cref="System.Windows.Point"/>。</param>
        /// <param name="swap">指示是否进行 X 与 Y 轴对调转换。</param>
        /// <param name="pressureFactor">一个单精度浮点数，指定点的压力因子。 有效区间为 0 到 1。</param>
        /// <returns>包含指定的 <see cref="System.Windows.Point"/> 的 <see cref="StylusPoint"/>。</returns>
        public static StylusPoint ToStylusPoint(this Point point, bool swap, float pressureFactor = 0.5f)
        {
            // With swap, Y becomes the stylus X and X becomes the stylus Y.
            return swap ? new StylusPoint(point.Y, point.X, pressureFactor) : new StylusPoint(point.X, point.Y, pressureFactor);
        }
    }
}
