/*
 * Lets the user place and size a rectangle inside the control's own area, or an ellipse when
 * IsElliptical is set. The full area is baseGeometry and the chosen area is adjustedGeometry; both
 * are grouped in Geometry, and AdjustedGeometry and Transform are exposed for binding. Dragging
 * sends the DragDelta command with the drag's DragDeltaEventArgs. A SizeGrip without edge flags
 * moves the area, edge flags resize it, and the results are held to MinSize and the control
 * bounds. Before the first drag the area tracks the control size; after it, size changes scale the
 * area, and Save and Restore snapshot and reapply its offset, shape and size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using MireRa.Windows.Controls.Primitives;


namespace MireRa.Windows.Controls
{
    public sealed class SizePicker : Control
    {
        /// <summary>
        /// This value is the MinSize default and also seeds the minSize field and
        /// MinWidth/MinHeight in the constructor, because OnMinSizeChanged runs only on a change.
        /// </summary>
        private const double DEFAULT_MIN_SIZE = 108;

        private static readonly DependencyPropertyKey AdjustedWidthPropertyKey;

        public static readonly DependencyProperty AdjustedWidthProperty;

        public double AdjustedWidth
        {
            get => (double)GetValue(AdjustedWidthProperty);
            private set => SetValue(AdjustedWidthPropertyKey, value);
        }

        private static readonly DependencyPropertyKey AdjustedHeightPropertyKey;

        public static readonly DependencyProperty AdjustedHeightProperty;

        public double AdjustedHeight
        {
            get => (double)GetValue(AdjustedHeightProperty);
            private set => SetValue(AdjustedHeightPropertyKey, value);
        }

        private static readonly DependencyPropertyKey TransformPropertyKey;

        public static readonly DependencyProperty TransformProperty;

        public Transform Transform
        {
            get => (Transform)GetValue(TransformProperty);
            private set => SetValue(TransformPropertyKey, value);
        }

        private static readonly DependencyPropertyKey GeometryPropertyKey;

        public static readonly DependencyProperty GeometryProperty;

        public Geometry Geometry
        {
            get => (Geometry)GetValue(GeometryProperty);
            private set => SetValue(GeometryPropertyKey, value);
        }

        private static readonly DependencyPropertyKey AdjustedGeometryPropertyKey;

        public static readonly DependencyProperty AdjustedGeometryProperty;

        public RectangleGeometry AdjustedGeometry
        {
            get => (RectangleGeometry)GetValue(AdjustedGeometryProperty);
            private set => SetValue(AdjustedGeometryPropertyKey, value);
        }

        public static readonly DependencyProperty IsEllipticalProperty;

        public bool IsElliptical
        {
            get => (bool)GetValue(IsEllipticalProperty);
            set => SetValue(IsEllipticalProperty, value);
        }

        public static readonly DependencyProperty MinSizeProperty;

        public double MinSize
        {
            get => (double)GetValue(MinSizeProperty);
            set => SetValue(MinSizeProperty, value);
        }

        static SizePicker()
        {
            AdjustedWidthPropertyKey = DependencyProperty.RegisterReadOnly("AdjustedWidth", typeof(double), typeof(SizePicker), new PropertyMetadata(0.0));
            AdjustedWidthProperty = AdjustedWidthPropertyKey.DependencyProperty;
            AdjustedHeightPropertyKey = DependencyProperty.RegisterReadOnly("AdjustedHeight", typeof(double), typeof(SizePicker), new PropertyMetadata(0.0));
            AdjustedHeightProperty = AdjustedHeightPropertyKey.DependencyProperty;
            TransformPropertyKey = DependencyProperty.RegisterReadOnly("Transform", typeof(Transform), typeof(SizePicker), new PropertyMetadata(null));
            TransformProperty = TransformPropertyKey.DependencyProperty;
            GeometryPropertyKey = DependencyProperty.RegisterReadOnly("Geometry", typeof(Geometry), typeof(SizePicker), new PropertyMetadata(null));
            GeometryProperty = GeometryPropertyKey.DependencyProperty;
            AdjustedGeometryPropertyKey = DependencyProperty.RegisterReadOnly("AdjustedGeometry", typeof(RectangleGeometry), typeof(SizePicker), new PropertyMetadata(null));
            AdjustedGeometryProperty = AdjustedGeometryPropertyKey.DependencyProperty;
            IsEllipticalProperty = DependencyProperty.Register("IsElliptical", typeof(bool), typeof(SizePicker),
                new PropertyMetadata(false, OnIsEllipticalChanged));
            MinSizeProperty = DependencyProperty.Register("MinSize", typeof(double), typeof(SizePicker), new PropertyMetadata(DEFAULT_MIN_SIZE, OnMinSizeChanged));

            DragDelta = new RoutedCommand("DragDelta", typeof(SizePicker));

            Restore = new RoutedCommand("Restore", typeof(SizePicker));

            Save = new RoutedCommand("Save", typeof(SizePicker));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(SizePicker), new FrameworkPropertyMetadata(typeof(SizePicker)));

            CommandManager.RegisterClassCommandBinding(typeof(SizePicker), new CommandBinding(DragDelta, OnDragDelta));
            CommandManager.RegisterClassCommandBinding(typeof(SizePicker), new CommandBinding(Restore, OnRestore, CanRestore));
            CommandManager.RegisterClassCommandBinding(typeof(SizePicker), new CommandBinding(Save, OnSave, CanSave));
        }


        /// <summary>
        /// Holds the adjusted area's offset. It is exposed as Transform, and
        /// InvalidateAdjustedGeometry(TranslateTransform) also uses it as the rect origin.
        /// </summary>
        private readonly TranslateTransform translate = new TranslateTransform();

        private readonly RectangleGeometry baseGeometry = new RectangleGeometry();

        /// <summary>
        /// Mutated in place and never replaced, so the AdjustedGeometry property and the Geometry
        /// group keep seeing the current rect.
        /// </summary>
        private readonly RectangleGeometry adjustedGeometry = new RectangleGeometry();

        /// <summary>
        /// Cached copy of MinSize read by the sizing code. It is updated only in OnMinSizeChanged.
        /// </summary>
        private double minSize = DEFAULT_MIN_SIZE;

        public SizePicker()
        {
            Transform = translate;
            MinWidth = MinHeight = minSize;
            AdjustedGeometry = adjustedGeometry;
            Geometry = new GeometryGroup
            {
                Children = { baseGeometry, adjustedGeometry }
            };
        }


        /// <summary>
        /// Example: an adjusted 200x100 area in a 400x300 control that grows to 800x300 becomes
        /// 400x100; the offset is not scaled. Both branches end in OnSave, so a size change also
        /// updates the Restore snapshot.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            Size newSize = sizeInfo.NewSize;

            if (isAdjusted)
            {
                Size prevSize = sizeInfo.PreviousSize;

                double scaleX = newSize.Width / prevSize.Width,
                    scaleY = newSize.Height / prevSize.Height;

                InvalidateAdjustedGeometry(AdjustedWidth * scaleX, AdjustedHeight * scaleY);
            }
            else InvalidateAdjustedGeometry(newSize.Width, newSize.Height);

            baseGeometry.Rect = new Rect(newSize);

            base.OnRenderSizeChanged(sizeInfo);
        }


        /// <summary>
        /// Clamps each side to at least minSize and writes AdjustedWidth, AdjustedHeight and a rect
        /// at the origin. It then refreshes the corner radii and takes a snapshot, so every
        /// size-driven update becomes the Restore point.
        /// </summary>
        private void InvalidateAdjustedGeometry(double adjustedWidth, double adjustedHeight)
        {
            InvalidateAdjustedGeometry(adjustedGeometry.Rect = new Rect(0, 0, AdjustedWidth = Math.Max(minSize, adjustedWidth),
                AdjustedHeight = Math.Max(minSize, adjustedHeight)));
            OnSave();
        }

        /// <summary>
        /// Rebuilds the rect at the current offset from AdjustedWidth and AdjustedHeight, so
        /// callers must set those first.
        /// </summary>
        private void InvalidateAdjustedGeometry(TranslateTransform translate)
            => InvalidateAdjustedGeometry(adjustedGeometry.Rect = new Rect(translate.X, translate.Y, AdjustedWidth, AdjustedHeight));

        /// <summary>
        /// The argument is ignored; the generic parameter only lets callers pass an assignment as
        /// one expression. Radii of half the width and height turn the rect into an ellipse: for
        /// example, 200x100 gives radii 100 and 50. Clearing the radii returns them to their
        /// defaults.
        /// </summary>
        private void InvalidateAdjustedGeometry<T>(T unused = default)
        {
            if (isElliptical)
            {
                adjustedGeometry.RadiusX = adjustedGeometry.Rect.Width / 2;
                adjustedGeometry.RadiusY = adjustedGeometry.Rect.Height / 2;
            }
            else
            {
                adjustedGeometry.ClearValue(RectangleGeometry.RadiusXProperty);
                adjustedGeometry.ClearValue(RectangleGeometry.RadiusYProperty);
            }
        }

        /// <summary>
        /// Negative offsets snap to 0, and larger ones are capped at the free room. Example:
        /// ActualWidth 500, AdjustedWidth 200 and offsetX 350 give X = 300. An axis whose offset
        /// did not change is left untouched.
        /// </summary>
        private void ConstrainToBounds(double offsetX, double offsetY)
        {
            if (translate.X != offsetX)
                translate.X = offsetX < 0 ? 0 : Math.Min(offsetX, ActualWidth - AdjustedWidth);

            if (translate.Y != offsetY)
                translate.Y = offsetY < 0 ? 0 : Math.Min(offsetY, ActualHeight - AdjustedHeight);
        }


        /// <summary>
        /// Set by the first drag and never cleared. It switches OnRenderSizeChanged from following
        /// the control size to scaling the area, and it enables Save and Restore.
        /// </summary>
        private bool isAdjusted = false;

        /// <summary>
        /// Cached IsElliptical, written by OnIsEllipticalChanged before the radii are refreshed.
        /// </summary>
        private bool isElliptical = false;

        /// <summary>
        /// Works on local copies and commits only through AdjustedWidth, AdjustedHeight and
        /// ConstrainToBounds. The cast requires the drag to come from a SizeGrip.
        /// </summary>
        private void OnDragDelta(DragDeltaEventArgs e)
        {
            double offsetX = translate.X, offsetY = translate.Y,
                width = AdjustedWidth, height = AdjustedHeight;

            EdgeFlags edgeFlags = ((SizeGrip)e.OriginalSource).EdgeFlags;

            isAdjusted = true;

            if (edgeFlags == EdgeFlags.None)
            {
                offsetX += e.HorizontalChange;
                offsetY += e.VerticalChange;
            }
            else
            {
                // A left or top grip moves the offset only while the shrunk size stays above
                // minSize. Example: width 150, minSize 108 and a left drag of +50 give width 100,
                // so the offset stays and the width snaps to 108.
                if (edgeFlags.Contains(EdgeFlags.Left))
                    if ((width -= e.HorizontalChange) > minSize) offsetX += e.HorizontalChange;

                if (edgeFlags.Contains(EdgeFlags.Top))
                    if ((height -= e.VerticalChange) > minSize) offsetY += e.VerticalChange;

                // Right and bottom grips only grow the size; the clamp below keeps the area inside
                // the control.
                if (edgeFlags.Contains(EdgeFlags.Right)) width += e.HorizontalChange;

                if (edgeFlags.Contains(EdgeFlags.Bottom)) height += e.VerticalChange;

                // The size is held between minSize and the room from the offset to the control's edge.
                if (width < minSize) AdjustedWidth = minSize;
                else AdjustedWidth = Math.Min(width, ActualWidth - Math.Max(0, offsetX));

                if (height < minSize) AdjustedHeight = minSize;
                else AdjustedHeight = Math.Min(height, ActualHeight - Math.Max(0, offsetY));
            }

            // Clamping runs for moves as well as resizes, so a moved area cannot leave the
            // control.
            ConstrainToBounds(offsetX, offsetY);

            InvalidateAdjustedGeometry(translate);
        }


        /// <summary>
        /// Snapshot written by OnSave. The boxed values stay null until the first save, which
        /// CanRestore checks.
        /// </summary>
        private double savedOffsetX = 0, savedOffsetY = 0;

        private object savedIsElliptical = null, savedAdjustedWidth = null, savedAdjustedHeight = null;

        private bool CanRestore()
            => isAdjusted && savedIsElliptical != null && savedAdjustedWidth != null && savedAdjustedHeight != null;

        /// <summary>
        /// Setting IsElliptical fires OnIsEllipticalChanged when the value differs, which refreshes
        /// isElliptical and the radii. The last call then rebuilds the rect from the restored
        /// offset and size.
        /// </summary>
        private void OnRestore()
        {
            translate.X = savedOffsetX;
            translate.Y = savedOffsetY;

            SetValue(IsEllipticalProperty, savedIsElliptical);
            SetValue(AdjustedWidthPropertyKey, savedAdjustedWidth);
            SetValue(AdjustedHeightPropertyKey, savedAdjustedHeight);

            InvalidateAdjustedGeometry(translate);
        }

        private bool CanSave() => isAdjusted;

        /// <summary>
        /// Stores boxed values from GetValue so that OnRestore can write them straight back with
        /// SetValue.
        /// </summary>
        private void OnSave()
        {
            savedOffsetX = translate.X;
            savedOffsetY = translate.Y;

            savedIsElliptical = GetValue(IsEllipticalProperty);
            savedAdjustedWidth = GetValue(AdjustedWidthProperty);
            savedAdjustedHeight = GetValue(AdjustedHeightProperty);
        }


        /// <summary>
        /// The class command bindings route each command to the instance methods. DragDelta's
        /// parameter must be a DragDeltaEventArgs.
        /// </summary>
        private static void OnDragDelta(object sender, ExecutedRoutedEventArgs e)
            => ((SizePicker)sender).OnDragDelta((DragDeltaEventArgs)e.Parameter);

        private static void OnRestore(object sender, ExecutedRoutedEventArgs e)
            => ((SizePicker)sender).OnRestore();

        private static void CanRestore(object sender, CanExecuteRoutedEventArgs e)
            => e.CanExecute = ((SizePicker)sender).CanRestore();

        private static void OnSave(object sender, ExecutedRoutedEventArgs e)
            => ((SizePicker)sender).OnSave();

        private static void CanSave(object sender, CanExecuteRoutedEventArgs e)
            => e.CanExecute = ((SizePicker)sender).CanSave();

        /// <summary>
        /// Keeps MinWidth, MinHeight and the cached minSize in step. The current adjusted size is
        /// not re-clamped until the next size change or drag.
        /// </summary>
        private static void OnMinSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.SetValue(MinWidthProperty, e.NewValue);
            d.SetValue(MinHeightProperty, e.NewValue);
            ((SizePicker)d).minSize = (double)e.NewValue;
        }

        /// <summary>
        /// The flag is stored first because InvalidateAdjustedGeometry reads isElliptical; the bool
        /// passed in is ignored.
        /// </summary>
        private static void OnIsEllipticalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SizePicker sizePicker = (SizePicker)d;
            sizePicker.InvalidateAdjustedGeometry(sizePicker.isElliptical = (bool)e.NewValue);
        }


        public static readonly RoutedCommand DragDelta;

        public static readonly RoutedCommand Restore;

        public static readonly RoutedCommand Save;
    }
}
