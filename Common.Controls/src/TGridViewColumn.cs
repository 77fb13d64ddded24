/*
 * A GridView column whose Width is coerced through OnCoerceWidth. A FixedWidth other than NaN
 * always wins. Otherwise Width is clamped to whichever of MinWidth and MaxWidth are not NaN.
 * FixedWidth is a dependency property whose change re-runs the coercion. MinWidth, MaxWidth and
 * StarWidth are plain fields, so changing them has no effect until Width is next coerced.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Common.Controls
{
    public class TGridViewColumn : GridViewColumn
    {
        #region Dependency Properties

        #region FixedWidth
        public static readonly DependencyProperty FixedWidthProperty =
            DependencyProperty.Register("FixedWidth", typeof(double), typeof(TGridViewColumn),
            new FrameworkPropertyMetadata(Double.NaN, new PropertyChangedCallback(OnFixedWidthChanged)));
        #endregion

        #region MinWidth
        double _MinWidth;
        #endregion

        #region MaxWidth
        double _MaxWidth;
        #endregion

        #region StarWidth
        GridLength _StarWidth;
        #endregion

        #endregion
        
        public TGridViewColumn()
        {
            // The defaults end up as MinWidth 20 and MaxWidth NaN, meaning no upper bound.
            MinWidth = MaxWidth = Double.NaN;
            MinWidth = 20;
        }

        #region Construct
        static TGridViewColumn()
        {
            // Attaches OnCoerceWidth to Width for this type only, so every Width value is passed
            // through it.
            WidthProperty.OverrideMetadata(typeof(TGridViewColumn),
                new FrameworkPropertyMetadata(null, OnCoerceWidth));
        }
        #endregion

        #region CoerceWidth
        static object OnCoerceWidth(DependencyObject o, object baseValue)
        {
            TGridViewColumn control = o as TGridViewColumn;
            // Any other type of object gets its requested width unchanged.
            if (control == null) return baseValue;
            // A fixed width ignores the min and max limits entirely.
            if (!Double.IsNaN(control.FixedWidth))
                return control.FixedWidth;
            else if (!Double.IsNaN(control.MinWidth) && !Double.IsNaN(control.MaxWidth))
            {
                // With MinWidth 20 and MaxWidth 200, a request of 10 becomes 20, 250 becomes 200,
                // and 100 stays 100.
                return (double)baseValue < control.MinWidth ? control.MinWidth
                    : (double)baseValue > control.MaxWidth ? control.MaxWidth
                    : baseValue;
            }
            else if (!Double.IsNaN(control.MinWidth))
                return (double)baseValue < control.MinWidth ?  control.MinWidth : baseValue;
            else if (!Double.IsNaN(control.MaxWidth))
                return (double)baseValue > control.MaxWidth ? control.MaxWidth : baseValue;
            else return baseValue;
        }
        #endregion


        #region FixedWidth

        /// <summary>
        /// 指定或强制固定列宽（与Width属性保持同步）
        /// </summary>
        public double FixedWidth
        {
            get { return (double)GetValue(FixedWidthProperty); }
            set { SetValue(FixedWidthProperty, value); }
        }
        #endregion
        
        #region OnChanged
        private static void OnFixedWidthChanged(DependencyObject o,
            DependencyPropertyChangedEventArgs e)
        {
            TGridViewColumn column = o as TGridViewColumn;
            // Re-coercing makes Width follow the new FixedWidth at once. Setting FixedWidth back
            // to NaN lets Width return to its base value, clamped by the limits.
            if (column != null) column.CoerceValue(WidthProperty);
        }
        #endregion

        #region MinWidth
        /// <summary>
        /// A plain field-backed property, so a new value does not re-coerce the current Width.
        /// </summary>
        public double MinWidth
        {
            get { return _MinWidth; }
            set { _MinWidth = value; }
        }
        #endregion

        #region MaxWidth
        public double MaxWidth
        {
            get { return _MaxWidth; }
            set { _MaxWidth = value; }
        }
        #endregion

        #region StarWidth
        public GridLength StarWidth
        {
            get { return (GridLength)_StarWidth; }
            set { _StarWidth = value; }
        }
        #endregion

    }
}
