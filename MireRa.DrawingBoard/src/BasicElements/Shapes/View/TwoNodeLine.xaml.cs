/*
 * Draws and edits a line between two endpoints. The line is hosted inside a DesignerItem on a
 * DesignerCanvas, and the endpoints are kept in the view model's LineModel relative to the item's
 * top-left corner. The endpoint-thumb handlers convert the points to canvas coordinates and apply
 * the drag. They then fit the item to the new bounding box and rebase both points onto its new
 * origin. OnRenderSizeChanged stretches the points when the item is resized some other way, and
 * Save and Load round-trip the style, geometry and points through a LineProperty XML element.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml;
using System.Xml.Linq;
using MireRa.DrawingBoard.BasicElements.Shapes.ViewModel;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Interface;
using MireRa.CommonUtils.Logger;

namespace MireRa.DrawingBoard.BasicElements.Shapes.View
{
    /// <summary>
    /// TwoNodeLine.xaml 的交互逻辑
    /// 两点直线/箭头线/弧线
    /// </summary>
    public partial class TwoNodeLine : UserControl, IElementControl, ISelectControl
    {
        /// <summary>
        /// View model bound as DataContext; it owns LineModel (points, stroke, geometry) and the
        /// hosting DesignerItem in Item. The parameterless constructor leaves it null until Load
        /// assigns it.
        /// </summary>
        public NodeLineViewModel Data;
        /// <summary>
        /// Scratch copies of the endpoint coordinates, filled by GetPointInfo and written back by
        /// SetPointInfo; between those calls they may temporarily hold canvas coordinates.
        /// </summary>
        public double Point1_X;
        public double Point1_Y;
        public double Point2_X;
        public double Point2_Y;
        /// <summary>
        /// Canvas position computed for the hosting item during an endpoint drag. It is also copied
        /// into Data by SetPointInfo.
        /// </summary>
        public double Left = 0;
        public double Top = 0;
        /// <summary>
        /// True while any thumb drag is in progress, so OnRenderSizeChanged does not rewrite points
        /// that the drag handlers are already managing.
        /// </summary>
        public bool IsDraging = false;
        /// <summary>
        /// 是否在复制DesignerItem对象
        /// </summary>
        bool isCopying = false;
        /// <summary>
        /// Item location captured at the start of a body drag. A copy-drag uses it to place the
        /// clone and to return the dragged item.
        /// </summary>
        Point originalLocation = new Point(0, 0);
        public TwoNodeLine()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds a detached copy of this line's appearance and points. The nested initializers set
        /// properties on the LineModel created by the constructor rather than replacing it.
        /// Reference-type values such as the dash array, stroke and geometries are assigned by
        /// reference, so both lines share those instances. Item, Left and Top are not copied.
        /// </summary>
        public TwoNodeLine Clone()
        {
            TwoNodeLine clone = new TwoNodeLine(null, this.Data.LineName)
            {
                Data =
                 {
                    LineModel =
                     {
                         LineStrokeDashCap =this.Data.LineModel.LineStrokeDashCap,
                         LineStrokeDashArray =this.Data.LineModel.LineStrokeDashArray,
                         LineStroke = this.Data.LineModel.LineStroke,
                         LineOpacity = this.Data.LineModel.LineOpacity,
                         LineStrokeThickness = this.Data.LineModel.LineStrokeThickness,
                         LineGraph = this.Data.LineModel.LineGraph,
                         LineGraph_Arrow_1 = Data.LineModel.LineGraph_Arrow_1,
                         LineGraph_Arrow_2 = Data.LineModel.LineGraph_Arrow_2,
                         Point1_X = this.Data.LineModel.Point1_X,
                         Point1_Y = this.Data.LineModel.Point1_Y,
                         Point2_X = this.Data.LineModel.Point2_X,
                         Point2_Y = this.Data.LineModel.Point2_Y
                     }
                 }
            };
            return clone;
        }
        /// <summary>
        /// The canvas argument plays no part in construction; only the shape name reaches the view
        /// model.
        /// </summary>
        public TwoNodeLine(Canvas canvas,string shapeName)
        {
            InitializeComponent();
            Data = new NodeLineViewModel(shapeName);
            this.DataContext = Data;
        }

        /// <summary>
        /// Drag of endpoint 1. Worked example: the item is at canvas (50,40), the points are (0,0)
        /// and (100,20), and the delta is (-10,+30). Absolute P1 becomes (40,70) and P2 stays
        /// (150,60). The box is 110×10 with origin (40,60), so the rebased points are (0,10) and
        /// (110,0).
        /// </summary>
        private void Thumb_DragDelta_1(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            Left = 0;
            Top = 0;
            // Points are stored relative to the item, so adding the item's Canvas offsets converts
            // them to canvas coordinates before the delta is applied.
            GetPointInfo();
            double _left = Canvas.GetLeft(Data.Item);
            double _top = Canvas.GetTop(Data.Item);
            Point1_X = Point1_X + _left;
            Point2_X = Point2_X + _left;
            Point1_Y = Point1_Y + _top;
            Point2_Y = Point2_Y + _top;
            Point1_X += e.HorizontalChange;
            Point1_Y += e.VerticalChange;
            double horizontal = Math.Abs(Point1_X - Point2_X);
            double vertical = Math.Abs(Point1_Y - Point2_Y);
            // The new origin is the smaller coordinate on each axis, so the box stays correct when
            // the dragged endpoint crosses the other one.
            Left = Math.Min(Point1_X, Point2_X);
            Top = Math.Min(Point1_Y, Point2_Y);
            // Sizing runs before rebasing because the arc case may lower Top. Subtracting the
            // adjusted Top then shifts both points down inside the taller item.
            SetShapeSize(horizontal, vertical);
            Point1_X = Point1_X - Left;
            Point2_X = Point2_X - Left;
            Point1_Y = Point1_Y - Top;
            Point2_Y = Point2_Y - Top;
            SetPointInfo();
            // The item is moved only after the model holds the rebased points, and then the line
            // geometry is rebuilt from them.
            Data.SetPosition(Left, Top, Data.Item);
            Data.DrawLineType();
        }

        /// <summary>
        /// Same algorithm as Thumb_DragDelta_1, except that the delta moves endpoint 2.
        /// </summary>
        private void Thumb_DragDelta_2(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            Left = 0;
            Top = 0;
            GetPointInfo();
            double _left = Canvas.GetLeft(Data.Item);
            double _top = Canvas.GetTop(Data.Item);
            Point1_X = Point1_X + _left;
            Point2_X = Point2_X + _left;
            Point1_Y = Point1_Y + _top;
            Point2_Y = Point2_Y + _top;
            Point2_X += e.HorizontalChange;
            Point2_Y += e.VerticalChange;
            double horizontal = Math.Abs(Point1_X - Point2_X);
            double vertical = Math.Abs(Point1_Y - Point2_Y);
            Left = Math.Min(Point1_X, Point2_X);
            Top = Math.Min(Point1_Y, Point2_Y);
            SetShapeSize(horizontal, vertical);
            Point1_X = Point1_X - Left;
            Point2_X = Point2_X - Left;
            Point1_Y = Point1_Y - Top;
            Point2_Y = Point2_Y - Top;
            SetPointInfo();
            Data.SetPosition(Left, Top, Data.Item);
            Data.DrawLineType();
        }

        private void GetPointInfo()
        {
            Point1_X = Data.LineModel.Point1_X;
            Point1_Y = Data.LineModel.Point1_Y;
            Point2_X = Data.LineModel.Point2_X;
            Point2_Y = Data.LineModel.Point2_Y;
        }

        public void SetPointInfo()
        {
            Data.LineModel.Point1_X = Point1_X;
            Data.LineModel.Point1_Y = Point1_Y;
            Data.LineModel.Point2_X = Point2_X;
            Data.LineModel.Point2_Y = Point2_Y;
            Data.Left = Left;
            Data.Top = Top;
        }

        /// <summary>
        /// Item size is the endpoint span plus ThumbWidth, leaving room for the thumbs. Both
        /// arguments are expected to be non-negative.
        /// </summary>
        public void SetShapeSize(double Horizontal, double Vertical)
        {
            Data.Item.Width = Horizontal + Data.ThumbWidth;
            Data.Item.Height = Vertical + Data.ThumbWidth;
            // Arc lines that are wider than tall need extra height for the bulge. Because
            // Horizontal > Vertical ≥ 0, the division below never divides by zero.
            if (Data.LineName == "弧线" && Horizontal > Vertical)
            {
                // Worked example: Horizontal 100 and Vertical 20 give (400+10000)/100/2 = 52.
                double distance = (Vertical * Vertical + Horizontal * Horizontal) / Horizontal / 2;
                if (Point2_X > Point1_X)
                {
                    // Item.Height currently equals Vertical + ThumbWidth, so y is distance −
                    // Vertical, which is 32 in the example. Top moves up by that amount only when
                    // endpoint 2 is to the right of endpoint 1.
                    double y = distance - Data.Item.Height + Data.ThumbWidth;
                    Top -= y;
                }
                Data.Item.Height = distance + Data.ThumbWidth;
            }
        }

        /// <summary>
        /// Resizes the item from the stored model points alone. It adds ThumbWidth to each absolute
        /// span and has no arc correction, and it does not change Left or Top.
        /// </summary>
        public void SetShapeSize()
        {
            GetPointInfo();
            if (Point1_X > Point2_X)
            {
                Data.Item.Width = Point1_X - Point2_X + Data.ThumbWidth;
            }
            else
            {
                Data.Item.Width = Point2_X - Point1_X + Data.ThumbWidth;
            }

            if (Point1_Y > Point2_Y)
            {
                Data.Item.Height = Point1_Y - Point2_Y + Data.ThumbWidth;
            }
            else
            {
                Data.Item.Height = Point2_Y - Point1_Y + Data.ThumbWidth;
            }
        }


        /// <summary>
        /// Resize-thumb drags only toggle IsDraging, which keeps OnRenderSizeChanged from reacting
        /// mid-drag.
        /// </summary>
        private void ResizeThumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            IsDraging = true;
        }

        private void ResizeThumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            IsDraging = false;
        }
        /// <summary>
        /// Body drag start: records the item's location for a possible copy. It selects the item
        /// through the canvas's SelectionService only if the item is unselected, has no Link, is
        /// unlocked and sits directly on a DesignerCanvas.
        /// </summary>
        private void Thumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            IsDraging = true;
            if (Data.Item != null)
            {
                originalLocation = new Point(Data.Item.ItemArrangementModel.LocationX, Data.Item.ItemArrangementModel.LocationY);
                DesignerCanvas designer = VisualTreeHelper.GetParent(Data.Item) as DesignerCanvas;
                if (!Data.Item.IsSelected && string.IsNullOrEmpty(Data.Item.Link) && !Data.Item.IsLock && designer != null)
                {
                    designer.SelectionService.SelectItem(Data.Item);
                }
            }
        }

        /// <summary>
        /// Finishes a copy-drag. The clone left at the start position is moved to where the dragged
        /// item was dropped, and the dragged item returns to its original spot, so the user sees
        /// the copy land at the drop point.
        /// </summary>
        private void Thumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            IsDraging = false;
            if (Data.Item != null && isCopying && !Data.Item.IsLock)
            {
                try
                {
                    DesignerCanvas designer = VisualTreeHelper.GetParent(Data.Item) as DesignerCanvas;
                    if (designer != null)
                    {
                        // The clone is the canvas child whose ID equals the item's CopyId. Single
                        // throws if there is no match or more than one, and that failure is caught
                        // and logged below.
                        DesignerItem designerItem = designer.Children.OfType<DesignerItem>().Single(m => m.ID == Data.Item.CopyId);
                        designerItem.ItemArrangementModel.LocationX = Data.Item.ItemArrangementModel.LocationX;
                        designerItem.ItemArrangementModel.LocationY = Data.Item.ItemArrangementModel.LocationY;
                        Data.Item.ItemArrangementModel.LocationX = originalLocation.X;
                        Data.Item.ItemArrangementModel.LocationY = originalLocation.Y;
                        Data.Item.RefreshPosition(Data.Item);
                    }
                    // Re-checks the function entry with the copy title, reversing the unchecking
                    // done when the clone was created, and copying is enabled again.
                    Data.Item.ItemFuncModel.ToList().ForEach(m =>
                   {
                       if (m.Title == "复制")
                       {
                           m.IsChecked = true;
                       }
                   });
                    Data.Item.CanCopy = true;
                }
                catch (Exception)
                {
                    Log.Error("删除DesignerItem对象失败！");
                }
            }
            // Reset on every completion, whether or not the copy branch ran or failed.
            isCopying = false;
        }

        /// <summary>
        /// When the item is resized outside an endpoint drag, moves the larger-X and larger-Y
        /// endpoints to the new far edges. The smaller coordinates stay fixed, so the line
        /// stretches with the box. Zero-sized layouts are ignored.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            if (IsDraging)
            {
                return;
            }
            if (sizeInfo.NewSize.Width == 0 || sizeInfo.NewSize.Height == 0)
            {
                return;
            }
            GetPointInfo();
            // On a tie the second endpoint takes the far edge.
            if (Point1_X > Point2_X)
            {
                Point1_X = sizeInfo.NewSize.Width - Data.ThumbWidth;
            }
            else
            {
                Point2_X = sizeInfo.NewSize.Width - Data.ThumbWidth;
            }
            if (Point1_Y > Point2_Y)
            {
                Point1_Y = sizeInfo.NewSize.Height - Data.ThumbWidth;
            }
            else
            {
                Point2_Y = sizeInfo.NewSize.Height - Data.ThumbWidth;
            }
            // For a wide arc, the box height stores the bulge, so the vertical gap between the
            // endpoints is recomputed from the width and height.
            if (Data.LineName == "弧线" && Data.Item.Width > Data.Item.Height)
            {
                double x = Data.Item.Width - Data.ThumbWidth;
                double y = Data.Item.Height - Data.ThumbWidth;
                // This inverts the formula in SetShapeSize(double, double): from d = (v²+h²)/(2h)
                // it follows that v = √(h(2d−h)). Example: x = 100 and y = 52 give √(100·4) = 20.
                // Abs keeps Sqrt from receiving a negative value.
                double Distance = Math.Sqrt(Math.Abs(x * (2 * y - x)));
                // With endpoint 1 on the left, the endpoint that had the smaller Y is placed
                // Distance above the other one. Otherwise, the endpoint with the larger Y is set
                // to exactly Distance.
                if (Point1_X < Point2_X)
                {
                    if (Point1_Y > Point2_Y)
                    {
                        Point2_Y = Point1_Y - Distance;
                    }
                    else
                    {
                        Point1_Y = Point2_Y - Distance;
                    }
                }
                else
                {
                    if (Point1_Y > Point2_Y)
                    {
                        Point1_Y = Distance;
                    }
                    else
                    {
                        Point2_Y = Distance;
                    }
                }
            }
            // SetPointInfo also copies Left and Top, which here keep whatever values the last
            // endpoint drag left in them.
            SetPointInfo();
            Data.DrawLineType();
        }

        /// <summary>
        /// Body drag: the first delta of a copy-enabled, unlocked item starts a copy instead of
        /// moving. Every later delta, with isCopying now true, moves the item through
        /// SetControlLocation.
        /// </summary>
        private void Thumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            DesignerCanvas designerCanvas = VisualTreeHelper.GetParent(Data.Item) as DesignerCanvas;
            if (Data.Item != null && designerCanvas != null && Data.Item.CanCopy && !isCopying && !Data.Item.IsLock)
            {
                try
                {
                    isCopying = true;
                    // The clone is built through the dispatcher after this handler returns.
                    // Setting isCopying first stops further deltas from queueing a second clone.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        DesignerItem designerItem = Data.Item.Clone();
                        designerItem.CanCopy = false;
                        // Function additions on the clone are forwarded to the original item's
                        // OnAddFunc.
                        designerItem.AddFunc += (s, t) =>
                        {
                            Data.Item.OnAddFunc(s, t);
                        };
                        designerItem.ItemArrangementModel.LocationX = originalLocation.X;
                        designerItem.ItemArrangementModel.LocationY = originalLocation.Y;
                        designerCanvas.Children.Add(designerItem);
                        Data.Item.OnCopyAnimation(designerItem);
                        // All function entries on the original are unchecked and CanCopy is
                        // cleared until Thumb_DragCompleted restores them.
                        Data.Item.ItemFuncModel.ToList().ForEach(m => { m.IsChecked = false; });
                        Data.Item.CanCopy = false;
                    }));
                }
                catch (Exception)
                {
                    Log.Error("DesignerItem对象复制异常！");
                }
            }
            else
            {
                Data.Item.SetControlLocation(Data.Item, e);
            }
        }

        /// <summary>
        /// Writes the line's style, points and geometry as child elements of LineProperty under a
        /// Line element. Doubles written through XElement use XmlConvert formatting, which Load
        /// reads back with the invariant culture.
        /// </summary>
        public XElement Save(XElement rawitem)
        {
            XElement item = new XElement("Line");
            XElement property = new XElement("LineProperty");
            // A missing dash array is replaced on the model itself with the default (2, 0) before
            // serializing, so saving changes the live line.
            if (Data.LineModel.LineStrokeDashArray == null)
            {
                Data.LineModel.LineStrokeDashArray = new DoubleCollection();
                Data.LineModel.LineStrokeDashArray.Add(2);
                Data.LineModel.LineStrokeDashArray.Add(0);
            }
            // The dash array is stored as its XAML text, which ParseDoubleCollection reads back.
            string LineStrokeDashArray = XamlWriter.Save(Data.LineModel.LineStrokeDashArray);
            property.Add(new XElement("LineName", Data.LineName));
            property.Add(new XElement("LineStroke", Data.LineModel.LineStroke));
            property.Add(new XElement("LineGraph", Data.LineModel.LineGraph));
            property.Add(new XElement("LineOpacity", Data.LineModel.LineOpacity));
            property.Add(new XElement("Point1_X", Data.LineModel.Point1_X));
            property.Add(new XElement("Point1_Y", Data.LineModel.Point1_Y));
            property.Add(new XElement("Point2_X", Data.LineModel.Point2_X));
            property.Add(new XElement("Point2_Y", Data.LineModel.Point2_Y));
            property.Add(new XElement("LineStrokeDashCap", Data.LineModel.LineStrokeDashCap));
            property.Add(new XElement("LineStrokeDashArray", LineStrokeDashArray));
            property.Add(new XElement("LineStrokeThickness", Data.LineModel.LineStrokeThickness));
            // Arrow geometries are written only when present. The "1"/"0" flags tell Load whether
            // to look for them.
            string hasArrowOne = "0";
            string hasArrowTwo = "0";
            if (Data.LineModel.LineGraph_Arrow_1 != null)
            {
                property.Add(new XElement("LineGraph_Arrow_1", Data.LineModel.LineGraph_Arrow_1));
                hasArrowOne = "1";
            }
            if (Data.LineModel.LineGraph_Arrow_2 != null)
            {
                property.Add(new XElement("LineGraph_Arrow_2", Data.LineModel.LineGraph_Arrow_2));
                hasArrowTwo = "1";
            }
            property.Add(new XElement("HasArrowOne", hasArrowOne));
            property.Add(new XElement("HasArrowTwo", hasArrowTwo));
            item.Add(property);

            return item;
        }

        /// <summary>
        /// Rebuilds a new control from a Line element produced by Save. It uses the parameterless
        /// constructor and sets Data and DataContext by hand. Stroke text goes through
        /// BrushConverter and geometry text through Geometry.Parse, so both must be in their markup
        /// forms.
        /// </summary>
        public IElementControl Load(XElement item, bool isEdited = false)
        {
            // LineProperty is expected to be the first child node; a leading comment or text node
            // would make this null.
            XElement rawitem = item.FirstNode as XElement;
            TwoNodeLine control = new TwoNodeLine();
            string shapeName = rawitem.Element("LineName").Value;
            control.Data = new NodeLineViewModel(shapeName);
            BrushConverter brushConverter = new BrushConverter();
            control.Data.LineModel.LineStroke = (Brush)brushConverter.ConvertFromString((string)rawitem.Element("LineStroke"));
            control.Data.LineModel.LineGraph = Geometry.Parse((string)rawitem.Element("LineGraph"));
            control.Data.LineModel.LineOpacity = double.Parse((string)rawitem.Element("LineOpacity"), System.Globalization.CultureInfo.InvariantCulture);
            string hasArrowOne = (string)rawitem.Element("HasArrowOne");
            string hasArrowTwo = (string)rawitem.Element("HasArrowTwo");
            // Arrow elements are parsed only when their flag is exactly "1".
            if (hasArrowOne == "1")
            {
                control.Data.LineModel.LineGraph_Arrow_1 = Geometry.Parse((string)rawitem.Element("LineGraph_Arrow_1"));
            }
            if (hasArrowTwo == "1")
            {
                control.Data.LineModel.LineGraph_Arrow_2 = Geometry.Parse((string)rawitem.Element("LineGraph_Arrow_2"));
            }
            control.Data.LineModel.Point1_X = double.Parse((string)rawitem.Element("Point1_X"), System.Globalization.CultureInfo.InvariantCulture);
            control.Data.LineModel.Point1_Y = double.Parse((string)rawitem.Element("Point1_Y"), System.Globalization.CultureInfo.InvariantCulture);
            control.Data.LineModel.Point2_X = double.Parse((string)rawitem.Element("Point2_X"), System.Globalization.CultureInfo.InvariantCulture);
            control.Data.LineModel.Point2_Y = double.Parse((string)rawitem.Element("Point2_Y"), System.Globalization.CultureInfo.InvariantCulture);
            // Dash cap parsing is case-sensitive; when the element is absent, the cap defaults to
            // Flat.
            if (rawitem.Element("LineStrokeDashCap") != null)
            {
                control.Data.LineModel.LineStrokeDashCap =
                    (PenLineCap)Enum.Parse(typeof(PenLineCap), (string)rawitem.Element("LineStrokeDashCap"), false);
            }
            else
            {
                control.Data.LineModel.LineStrokeDashCap = PenLineCap.Flat;
            }
            control.Data.LineModel.LineStrokeDashArray = ParseDoubleCollection(rawitem.Element("LineStrokeDashArray").Value);
            control.Data.LineModel.LineStrokeThickness = double.Parse((string)rawitem.Element("LineStrokeThickness"), System.Globalization.CultureInfo.InvariantCulture);
            control.DataContext = control.Data;
            return control;
        }

        /// <summary>
        /// Reads the XAML text of a DoubleCollection back into values. Namespaces are ignored
        /// because only the local name is compared. A root with child elements is read one element
        /// per value; otherwise its text is parsed as a delimited list such as "2 0".
        /// </summary>
        private static DoubleCollection ParseDoubleCollection(string xaml)
        {
            XElement root;
            using (XmlReader reader = XmlReader.Create(new System.IO.StringReader(xaml)))
            {
                root = XElement.Load(reader);
            }
            if (root.Name.LocalName != "DoubleCollection")
            {
                throw new FormatException("LineStrokeDashArray");
            }
            if (root.HasElements)
            {
                DoubleCollection values = new DoubleCollection();
                foreach (XElement value in root.Elements())
                {
                    values.Add(double.Parse(value.Value.Trim(), System.Globalization.CultureInfo.InvariantCulture));
                }
                return values;
            }
            return DoubleCollection.Parse(root.Value.Trim());
        }

        /// <summary>
        /// Selection changes draw nothing extra on this control.
        /// </summary>
        public void Selected()
        {

        }

        public void UnSelected()
        {

        }
    }
}
