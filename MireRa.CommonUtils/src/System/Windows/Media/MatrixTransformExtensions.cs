namespace System.Windows.Media
{
    /// <summary>包含 <see cref="MatrixTransform"/> 的扩展方法。</summary>
    public static class MatrixTransformExtensions
    {
        // 为链试接提供方法。
        /// <summary>将此 <see cref="MatrixTransform"/> 设置为包含恒等矩阵。</summary>
        /// <param name="transform">指定的 <see cref="MatrixTransform"/>。</param>
        /// <returns>应用转换后的 <see cref="MatrixTransform"/>。</returns>
        public static MatrixTransform SetIdentity(this MatrixTransform transform)
        {
            // Assigning Matrix throws if the transform is frozen. The same applies to every method
            // below.
            transform.Matrix = Matrix.Identity;
            return transform;
        }

        /// <summary>将此 <see cref="MatrixTransform"/> 当前的变换基础上再次按顺时针方向应用旋转变换。</summary>
        /// <param name="transform">指定的 <see cref="MatrixTransform"/>。</param>
        /// <param name="angle">要旋转的角度（以度为单位）。</param>
        /// <returns>应用转换后的 <see cref="MatrixTransform"/>。</returns>
        public static MatrixTransform Rotate(this MatrixTransform transform, double angle)
        {
            // Matrix is a struct. It is copied out, changed, and written back. Only the write-back
            // updates the transform and raises its change notification.
            Matrix matrix = transform.Matrix;
            // The rotation is appended, so it applies after the existing transform. Example: a
            // translate of (10, 0) followed by 90° takes (0, 0) to (10, 0), then to (0, 10).
            matrix.Rotate(angle);
            transform.Matrix = matrix;
            return transform;
        }

        /// <summary>将此 <see cref="MatrixTransform"/> 当前的变换基础上再次以顺时针方向绕指定点应用旋转变换。</summary>
        /// <param name="transform">指定的 <see cref="MatrixTransform"/>。</param>
        /// <param name="angle">要旋转的角度（以度为单位）。</param>
        /// <param name="centerX">要围绕其旋转矩阵的点的 x 坐标。</param>
        /// <param name="centerY">要围绕其旋转矩阵的点的 y 坐标。</param>
        /// <returns>应用转换后的 <see cref="MatrixTransform"/>。</returns>
        public static MatrixTransform RotateAt(this MatrixTransform transform, double angle, double centerX, double centerY)
        {
            Matrix matrix = transform.Matrix;
            // The centre is given in the coordinates produced by the existing transform.
            matrix.RotateAt(angle, centerX, centerY);
            transform.Matrix = matrix;
            return transform;
        }

        /// <summary>将此 <see cref="MatrixTransform"/> 当前的变换基础上再次应用缩放变换。</summary>
        /// <param name="transform">指定的 <see cref="MatrixTransform"/>。</param>
        /// <param name="scale">用于同时缩放 x 与 y 坐标的缩放因子。</param>
        /// <returns>应用转换后的 <see cref="MatrixTransform"/>。</returns>
        public static MatrixTransform Scale(this MatrixTransform transform, double scale)
        {
            Matrix matrix = transform.Matrix;
            // The same factor is used on both axes, appended after the existing transform.
            matrix.Scale(scale, scale);
            transform.Matrix = matrix;
            return transform;
        }

        /// <summary>将此 <see cref="MatrixTransform"/> 当前的变换基础上再次应用缩放变换。</summary>
        /// <param name="transform">指定的 <see cref="MatrixTransform"/>。</param>
        /// <param name="scaleX">用于缩放 x 坐标的缩放因子。</param>
        /// <param name="scaleY">用于缩放 y 坐标的缩放因子。</param>
        /// <returns>应用转换后的 <see cref="MatrixTransform"/>。</returns>
        public static MatrixTransform Scale(this MatrixTransform transform, double scaleX, double scaleY)
        {
            Matrix matrix = transform.Matrix;
            // Appending also scales the existing offset. Example: offset (10, 5) scaled by 2
            // becomes (20, 10).
            matrix.Scale(scaleX, scaleY);
            transform.Matrix = matrix;
            return transform;
        }

        /// <summary>将此 <see cref="MatrixTransform"/> 当前的变换基础上再次应用按指定比例因子的缩放和按指定中心位置的移位。</summary>
        /// <param name="transform">指定的 <see cref="MatrixTransform"/>。</param>
        /// <param name="scaleX">应用于围绕指定中心位置进行转换的 x 向量的比例因子。</param>
        /// <param name="scaleY">应用于围绕指定中心位置进行转换的 y 向量的比例因子。</param>
        /// <param name="centerX">缩放的 x 中心坐标。</param>
        /// <param name="centerY">缩放的 y 中心坐标。</param>
        /// <returns>应用转换后的 <see cref="MatrixTransform"/>。</returns>
        public static MatrixTransform ScaleAt(this MatrixTransform transform, double scaleX, double scaleY, double centerX, double centerY)
        {
            Matrix matrix = transform.Matrix;
            // Example: scaling by 2 about (50, 50) takes (60, 50) to (70, 50).
            matrix.ScaleAt(scaleX, scaleY, centerX, centerY);
            transform.Matrix = matrix;
            return transform;
        }

        /// <summary>将此 <see cref="MatrixTransform"/> 当前的变换基础上再次应用倾斜变换。</summary>
        /// <param name="transform">指定的 <see cref="MatrixTransform"/>。</param>
        /// <param name="skew">以度为单位的角度，它用于偏移 1 长度的向量的 x 值与该向量的 y 值的比值。</param>
        /// <returns>应用转换后的 <see cref="MatrixTransform"/>。</returns>
        public static MatrixTransform Skew(this MatrixTransform transform, double skew)
        {
            Matrix matrix = transform.Matrix;
            // The same angle is used on both axes. At 45° both skew terms are 1, so the
            // determinant 1 − 1 = 0 and the result flattens everything onto a line.
            matrix.Skew(skew, skew);
            transform.Matrix = matrix;
            return transform;
        }

        /// <summary>将此 <see cref="MatrixTransform"/> 当前的变换基础上再次应用倾斜变换。</summary>
        /// <param name="transform">指定的 <see cref="MatrixTransform"/>。</param>
        /// <param name="skewX">以度为单位的角度，它用于偏移 1 长度的向量的 x 值与该向量的 y 值的比值。</param>
        /// <param name="skewY">以度为单位的角度，它用于偏移长度为 1 的向量的 y 值与 x 值的比值。</param>
        /// <returns>应用转换后的 <see cref="MatrixTransform"/>。</returns>
        public static MatrixTransform Skew(this MatrixTransform transform, double skewX, double skewY)
        {
            Matrix matrix = transform.Matrix;
            // The x angle sets M21 = tan(skewX), and the y angle sets M12 = tan(skewY).
            matrix.Skew(skewX, skewY);
            transform.Matrix = matrix;
            return transform;
        }

        /// <summary>将此 <see cref="MatrixTransform"/> 当前的变换基础上再次应用平移变换。</summary>
        /// <param name="transform">指定的 <see cref="MatrixTransform"/>。</param>
        /// <param name="offsetX">沿 x 轴向右平移的量。</param>
        /// <param name="offsetY">沿 y 轴向下平移的量。</param>
        /// <returns>应用转换后的 <see cref="MatrixTransform"/>。</returns>
        public static MatrixTransform Translate(this MatrixTransform transform, double offsetX, double offsetY)
        {
            Matrix matrix = transform.Matrix;
            // Appended after the existing transform, so the offset is not scaled. Example: scale 2
            // then translate (10, 0) takes (1, 0) to (2, 0), then to (12, 0).
            matrix.Translate(offsetX, offsetY);
            transform.Matrix = matrix;
            return transform;
        }
    }
}
