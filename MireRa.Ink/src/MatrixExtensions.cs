/*
 * Rotates or scales WPF matrices about a point given before the transform, and reads back a
 * matrix's rotation and x scale. Matrix is a struct, so each helper edits its own copy and returns
 * it.
 */
using System.Windows;
using System.Windows.Media;

namespace MireRa.Ink
{
    internal static class MatrixExtensions
    {
        public static Matrix Clone(this Matrix matrix) => new Matrix()
        {
            M11 = matrix.M11,
            M12 = matrix.M12,
            M21 = matrix.M21,
            M22 = matrix.M22,
            OffsetX = matrix.OffsetX,
            OffsetY = matrix.OffsetY
        };
        public static Matrix RotateAt(this Matrix matrix, double angle, Point centerPoint)
        {
            var p = centerPoint * matrix;
            matrix.RotateAt(angle, p.X, p.Y);
            return matrix;
        }

        public static Matrix ScaleAt(this Matrix matrix, double scaleX,double scaleY, Point centerPoint)
        {
            var p = centerPoint * matrix;
            matrix.ScaleAt(scaleX, scaleY, p.X, p.Y);
            return matrix;
        }

        public static double GetAngle(this Matrix matrix)
        {
            var initial = new Vector(1, 0);
            var transformed = Vector.Multiply(initial, matrix);
            // Degrees in (-180, 180], taken from where the x axis unit vector lands;
            // Vector.Multiply ignores the offset.
            return Vector.AngleBetween(initial, transformed);
        }

        public static double GetScale(this Matrix matrix, Point centerPoint = default)
        {
            var angle = matrix.GetAngle();
            var p = centerPoint * matrix;
            var m = matrix.Clone();
            // Undoing the rotation leaves M11 as the x scale; e.g. scale 2 rotated 90° has M11 0
            // and angle 90, and this yields 2.
            m.RotateAt(-angle, p.X, p.Y);
            return m.M11;
        }
    }
}
