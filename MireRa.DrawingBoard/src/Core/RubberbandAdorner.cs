using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace MireRa.DrawingBoard.Core
{
    /// <summary>
    /// Rubberband for the selection
    /// </summary>
    class RubberbandAdorner : Adorner
    {
        /// <summary>
        /// Hosts both the dashed rectangle for mouse drags and the dotted path for touch lassos.
        /// </summary>
        private Canvas adornerCanvas;
        //Rubberband rectangle.
        private Rectangle rubberband;
        private DesignerCanvas designerCanvas;
        //Drag start point, used for rubberband and moving
        private Point? startPoint;
        // Rubberband's ending point
        private Point? endPoint;

        //Keep a reference to the associated AdornerLayer, so we can remove ourselves once done with rubber band dragging. 
        //Sadly, we can't use the parent property, as it is unavailable at the time we want to remove ourselves from the layer.
        //Also define here a VisualCollection as sort of necessity by WPF internals.
        private VisualCollection visuals;
        private Path path;
        private PathFigure figure;

        /// <summary>
        /// dragStartPoint must not be null; every move reads startPoint.Value.
        /// </summary>
        public RubberbandAdorner(DesignerCanvas designerCanvas, Point? dragStartPoint)
            : base(designerCanvas)
        {
            this.designerCanvas = designerCanvas;
            this.startPoint = dragStartPoint;
            this.adornerCanvas = new Canvas();
            this.adornerCanvas.Background = Brushes.Transparent;
            visuals = new VisualCollection(this);
            visuals.Add(adornerCanvas);

            this.rubberband = new Rectangle();
            this.rubberband.Stroke = Brushes.Navy;
            this.rubberband.StrokeThickness = 1;
            this.rubberband.StrokeDashArray = new DoubleCollection(new double[] { 2 });
            this.adornerCanvas.Children.Add(this.rubberband);

            // Zero-length dashes with round caps draw the lasso as round dots.
            this.path = new Path
            {
                Stroke = new SolidColorBrush(Color.FromArgb(255, 30, 177, 255)),
                StrokeThickness = 4,
                StrokeDashArray = new DoubleCollection { 0D, 1D },
                StrokeDashCap = PenLineCap.Round
            };

            this.adornerCanvas.Children.Add(path);
        }

        /// <summary>
        /// The canvas is stretched over the whole adorned area so both shapes can be drawn anywhere
        /// on it.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            adornerCanvas.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override Visual GetVisualChild(int index)
        {
            return visuals[index];
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return visuals.Count;
            }
        }


        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Capture keeps the drag updating when the pointer leaves the canvas.
                if (!this.IsMouseCaptured) this.CaptureMouse();

                endPoint = e.GetPosition(this);
                // Touch draws a freehand path starting at the first move point, and mouse draws
                // the rectangle. Both cases still select by the rectangle from startPoint to the
                // current point, not by the lasso shape.
                if (designerCanvas.AreAnyTouchesOver || this.AreAnyTouchesOver)
                {
                    if (null == this.figure)
                    {
                        PathGeometry geometry = new PathGeometry();
                        this.figure = new PathFigure();
                        this.figure.StartPoint = endPoint.Value;
                        geometry.Figures = new PathFigureCollection { this.figure };

                        this.path.Data = geometry;
                    }
                    else
                        this.figure.Segments.Add(new LineSegment(endPoint.Value, true));
                }
                else
                    UpdateRubberband();

                // The selection is rebuilt from scratch on every move, so items leave it once the
                // band no longer covers them.
                UpdateSelection();
                e.Handled = true;
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            // Release mouse capture and remove the adorner from it's layer,
            // so that it does not block mouse events anymore.
            if (this.IsMouseCaptured)
            {
                this.ReleaseMouseCapture();
            }

            // Removing itself from the layer stops the adorner from blocking later input.
            var parent = this.Parent as AdornerLayer;
            if (null != parent)
                parent.Remove(this);

            // The figure keeps its start point; only the drawn segments are dropped.
            if (null != this.figure)
                this.figure.Segments.Clear();
        }
        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            // Once the mouse capture is lost, remove the adorner so that
            // it does not block mouse events. This behavior ensures that
            // the adorner is removed even if the OnMouseLeftButtonUp event
            // does not occur; e.g. if the user presses Alt+Tab while dragging.
            var parent = this.Parent as AdornerLayer;
            if (null != parent)
                parent.Remove(this);

            if (null != this.figure)
                this.figure.Segments.Clear();
        }
        private void UpdateRubberband()
        {
            // Update rubberband rectangle: calculate top left and bottom right point
            // and convert it into a rect
            double left = Math.Min(this.startPoint.Value.X, this.endPoint.Value.X);
            double top = Math.Min(this.startPoint.Value.Y, this.endPoint.Value.Y);
            double width = Math.Abs(this.startPoint.Value.X - this.endPoint.Value.X);
            double height = Math.Abs(this.startPoint.Value.Y - this.endPoint.Value.Y);
            this.rubberband.Width = width;
            this.rubberband.Height = height;
            Canvas.SetLeft(this.rubberband, left);
            Canvas.SetTop(this.rubberband, top);
        }

        private void UpdateSelection()
        {
            designerCanvas.SelectionService.ClearSelection();
            // Rect from two points normalises the drag direction, so dragging up or left works
            // too.
            Rect rubberBand = new Rect(this.startPoint.Value, this.endPoint.Value);
            bool IsAnyItemInRect = false;
            foreach (Object item in designerCanvas.Children)
            {
                DesignerItem itemObj = item as DesignerItem;
                if (itemObj != null)
                {
                    // Items hidden from hit testing, locked items and items with a Link are never
                    // picked, and their IsSelected is left as it was.
                    if (itemObj.IsHitTestVisible == true && itemObj.IsLock == false && string.IsNullOrEmpty(itemObj.Link))
                    {
                        // Position comes from Canvas.Left and Canvas.Top via text; size from Width
                        // and Height.
                        double left = double.Parse(itemObj.GetValue(Canvas.LeftProperty).ToString());
                        double top = double.Parse(itemObj.GetValue(Canvas.TopProperty).ToString());
                        Rect itemRect = new Rect(left,
                                                 top,
                                                 itemObj.Width, itemObj.Height);
                        // An item counts once at least half of its area lies inside the band.
                        if (ContainSubRect(rubberBand, itemRect, 0.5))
                        {
                            // Only top-level items go through AddToSelection, which also pulls in
                            // their group; child items only get their flag set here.
                            if (itemObj.ParentID == Guid.Empty)
                                designerCanvas.SelectionService.AddToSelection(itemObj);
                            itemObj.IsSelected = true;
                            IsAnyItemInRect = true;
                        }
                        else
                        {
                            itemObj.IsSelected = false;
                        }
                    }
                }
            }
            // With nothing inside the band, the canvas current item list is cleared.
            if (!IsAnyItemInRect)
                designerCanvas.CurrentItemList = null;
        }

        /// <summary>
        /// Judging the percentage of the subrect exceeds the mainrect render area
        /// </summary>
        /// <param name="mainRect">main rect</param>
        /// <param name="subRect">subrect</param>
        /// <param name="areaPecent">Proportion of nesting area</param>
        /// <returns></returns>
        private bool ContainSubRect(Rect mainRect, Rect subRect, double areaPecent)
        {
            // Full containment short-circuits. Otherwise the overlap is worked out from which
            // corners of the item lie in the band. Example: band (0,0,100,100) and item
            // (50,50,100,100) overlap 50 x 50, a ratio of 0.25, so the item is not picked at 0.5.
            if (mainRect.Contains(subRect))
                return true;

            bool isRBRVertexContained = mainRect.Contains(subRect.BottomRight);
            bool isRBLVertexContained = mainRect.Contains(subRect.BottomLeft);
            bool isLTRVertexContained = mainRect.Contains(subRect.TopLeft);
            bool isLBLVertexContained = mainRect.Contains(subRect.TopRight);
            double subRectArea = subRect.Height * subRect.Width;

            double width = 0;
            double height = 0;
            // Bottom-right corner inside. If the top-right corner is inside too, the item sticks
            // out to the left. If the bottom-left corner is inside too, it sticks out at the top.
            // Otherwise only that corner overlaps.
            if (isRBRVertexContained)  //The right vertex of the line rect is in mainrect
            {
                if (isLBLVertexContained) //Left vertex
                {
                    width = subRect.BottomRight.X - mainRect.TopLeft.X;
                    height = subRect.Height;
                }
                else if (isRBLVertexContained) //Right vertex also the left vertex
                {
                    width = subRect.Width;
                    height = subRect.BottomRight.Y - mainRect.TopLeft.Y;
                }
                else //The right vertex of the line rect is in mainrect
                {
                    width = subRect.BottomRight.X - mainRect.TopLeft.X;
                    height = subRect.BottomRight.Y - mainRect.TopLeft.Y;
                }
            }
            else if (isLTRVertexContained) //The left vertex of the line rect is in mainrect
            {
                if (isRBLVertexContained) //Right vertex
                {
                    width = mainRect.BottomRight.X - subRect.TopLeft.X;
                    height = subRect.Height;
                }
                else if (isLBLVertexContained)//Left vertex
                {
                    width = subRect.Width;
                    height = mainRect.BottomRight.Y - subRect.TopLeft.Y;
                }
                else //The left vertex of the line rect is in mainrect
                {
                    width = mainRect.BottomRight.X - subRect.TopLeft.X;
                    height = mainRect.BottomRight.Y - subRect.TopLeft.Y;
                }
            }
            else if (isRBLVertexContained) //The left vertex of the rect is in mainrect
            {
                width = mainRect.BottomRight.X - subRect.BottomLeft.X;
                height = subRect.BottomLeft.Y - mainRect.TopLeft.Y;
            }
            else if (isLBLVertexContained) //The right vertex is in
            {
                width = subRect.TopRight.X - mainRect.TopLeft.X;
                height = mainRect.BottomLeft.Y - subRect.TopRight.Y;
            }
            else if (subRect.X > mainRect.X && subRect.Y < mainRect.Y //Click on the line to totally surround
                && subRect.X + subRect.Width < mainRect.X + mainRect.Width
                && subRect.Y + subRect.Height > mainRect.Y + mainRect.Height)
            {
                width = subRect.Width;
                height = mainRect.Height;
            }
            else if (subRect.X < mainRect.X && subRect.Y > mainRect.Y //Horizontal selection including
                && subRect.X + subRect.Width > mainRect.X + mainRect.Width
                && subRect.Y + subRect.Height < mainRect.Y + mainRect.Height)
            {
                width = mainRect.Width;
                height = subRect.Height;
            }
            else  //mainRect not contain subRect
            {
                return false;
            }
            if ((width * height) / subRectArea >= areaPecent)
                return true;
            else
                return false;
        }
    }
}
