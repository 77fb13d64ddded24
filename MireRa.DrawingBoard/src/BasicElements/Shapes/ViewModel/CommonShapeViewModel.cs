/*
 * Sets up the geometry, colours and text-area fractions of a drawing-board shape in a
 * `CommonShapeDataModel`, for WPF rendering. There are two ways to fill it. The first
 * `CreateNormalPath` overload builds the geometry from caller-supplied hot points (circle, ellipse
 * or closed polygon), then applies one transparent-fill default style. The second looks up a fixed
 * shape by name and assigns path markup and colours; some shapes also set a scale on the attached
 * `DesignerItem`. Both overloads record four fractions through `SetShapeTextControl`. The
 * `ShapeType` setter adjusts the border and dash pattern of whatever model `ShapeModel` currently
 * holds.
 */
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Model;
using MireRa.DrawingBoard.Model.Shape;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace MireRa.DrawingBoard.BasicElements.Shapes.ViewModel
{
    public partial class CommonShapeViewModel
    {
        /// <summary>
        /// The four coefficients start as width 1, height 1, left 0 and top 0, and keep those
        /// values until `SetShapeTextControl` overwrites them. In several presets, left + width +
        /// left equals 1 (for example 0.15 + 0.7 + 0.15).
        /// </summary>
        public double WidthCoefficient =1;
        public double HeightCoefficient =1;
        public double LeftCoefficient;
        public double TopCoefficient;

        private string shapeName = "";
        /// <summary>
        /// The initial value is "直线", so assigning "直线" to `ShapeType` on a fresh instance changes
        /// nothing in the model, because the setter skips unchanged values.
        /// </summary>
        private string shapeType = "直线";

        private CommonShapeDataModel shapeModel = new CommonShapeDataModel();

        public CommonShapeViewModel(string shapeName)
        {
        }

        public CommonShapeViewModel()
        {

        }

        public string ShapeName
        {
            get { return this.shapeName; }
            set
            {
                if (value != this.shapeName)
                {
                    this.shapeName = value;
                }
            }
        }

        /// <summary>
        /// Only a changed value is acted on, and only "直线", "虚线" and "无" touch the model. Any other
        /// string is stored without changing the border. The setter writes through `ShapeModel`, so
        /// it affects whichever model instance is assigned at that moment.
        /// </summary>
        public string ShapeType
        {
            get { return shapeType; }
            set
            {
                if (value != shapeType)
                {
                    shapeType = value;
                    if (shapeType == "直线")
                    {
                        ShapeModel.ShowBorder = true;
                        // An empty dash collection makes WPF draw a solid stroke.
                        ShapeModel.ShapeStrokeDashArray = new DoubleCollection(0);
                    }
                    if (shapeType == "虚线")
                    {
                        ShapeModel.ShowBorder = true;
                        // WPF dash entries are multiples of the stroke thickness, so with
                        // thickness 2 this gives 4-unit dashes and 2-unit gaps.
                        ShapeModel.ShapeStrokeDashArray = new DoubleCollection() { 2, 1 };
                    }
                    if (shapeType == "无")
                    {
                        // Only the border visibility changes here, so the earlier dash pattern
                        // stays in the model and comes back if the border is shown again.
                        ShapeModel.ShowBorder = false;
                    }
                }
            }
        }

        public DesignerItem Item
        {
            get;set;
        }

        /// <summary>
        /// Replacing the model redirects every later write from `ShapeType` and both
        /// `CreateNormalPath` overloads to the new instance.
        /// </summary>
        public CommonShapeDataModel ShapeModel
        {
            get {
                return shapeModel;
            }
            set {
                shapeModel = value;
            }
        }

        /// <summary>
        /// Stores the four values as given, with no range check. Callers pass values from 0 to 1,
        /// and the check and cross marks pass all zeros.
        /// </summary>
        public void SetShapeTextControl(double width, double height, double left, double top)
        {
            WidthCoefficient = width;
            HeightCoefficient = height;
            LeftCoefficient = left;
            TopCoefficient = top;
        }

        // 创建画圆方法，这个方法是根据所选择的图形，应用椭圆间接创建圆
        EllipseGeometry CreateCircle(PointCollection hotPoints, Point Center)
        {
            // The first four points are taken as opposite pairs. For example, with (0,5), (5,0),
            // (10,5) and (5,10), the pair (0,5)-(10,5) gives a horizontal radius of 5 and
            // (5,0)-(5,10) gives a vertical radius of 5. With fewer than four points the result is
            // null, and the caller stores that null as the geometry.
            if (hotPoints.Count < 4)  // 需要4个以上的点坐标  
            {
                return null;
            }
            double Radius1 = 0.0; // 半径1  
            double Radius2 = 0.0; // 半径2  
            Point point1 = hotPoints[0];
            Point point2 = hotPoints[1];
            Point point3 = hotPoints[2];
            Point point4 = hotPoints[3];
            Vector Ver1 = new Vector(point1.X, point1.Y) - new Vector(point3.X, point3.Y);
            Vector Ver2 = new Vector(point2.X, point2.Y) - new Vector(point4.X, point4.Y);

            Radius1 = Ver1.Length / 2;
            Radius2 = Ver2.Length / 2;
            return new EllipseGeometry(Center, Radius1, Radius2);
        }

        /// <summary>
        /// Builds the geometry from the hot points for "Circle", "Ellipse" or any other name (a
        /// closed polygon), then applies the same default style in every case. The colour becomes
        /// the stroke and the fill is always transparent.
        /// </summary>
        public void CreateNormalPath(string pathName, PointCollection hotPoints, Point center, Color color, double thickness)
        {
            ShapeName = pathName;
            switch (pathName)
            {
                case "Circle":
                    ShapeModel.ShapeGraph = CreateCircle(hotPoints, center);
                    break;
                case "Ellipse":
                    ShapeModel.ShapeGraph = CreateEllipse(hotPoints, center);
                    break;
                default:
                    // This local string is separate from the `shapeName` field, which already
                    // received `pathName` through `ShapeName` above. It collects path markup,
                    // where the points after "M" become implicit line segments.
                    string shapeName = "M ";
                    foreach (Point point in hotPoints)
                    {
                        // Point.ToString is given the invariant culture. Geometry.Parse expects a
                        // comma between X and Y and a dot for decimals, so these must agree.
                        shapeName += point.ToString(CultureInfo.InvariantCulture) + " ";
                    }
                    // Points (0,0), (10,0) and (5,8) produce "M 0,0 10,0 5,8 Z", a closed
                    // triangle.
                    shapeName += "Z";
                    ShapeModel.ShapeGraph = Geometry.Parse(shapeName);
                    // Only the polygon branch sets the text fractions. Circle and ellipse keep
                    // whatever coefficients the instance already had.
                    SetShapeTextControl(0.5, 0.5, 0, 0.5);
                    break;
            }

            //设置图形默认值 
            ShapeModel.ShapeFill = Brushes.Transparent;
            // These run after every branch, so they replace any fill, stroke, font or opacity set
            // earlier on the same model. A new `FontModel` is created on every call.
            ShapeModel.ShapeFont = new FontModel();
            ShapeModel.ShapeOpacity = 1;
            ShapeModel.ShapeStroke = new SolidColorBrush(color);
            ShapeModel.ShapeStrokeThickness = thickness;
        }

        /// <summary>
        /// Fills the model from a fixed table keyed by shape name and returns this instance, so the
        /// call can be chained after construction. An unknown name only updates `ShapeName`. Cases
        /// that write `Item.ItemSacle` need `Item` to be assigned first.
        /// </summary>
        public CommonShapeViewModel CreateNormalPath(string pathName)
        {
            ShapeName = pathName;
            switch (pathName)
            {
                case "空心箭头":
                    ShapeModel.ShapeGraph = Geometry.Parse("M 0,5 0,15 40,15 40,20 50,10 40,0 40,5 Z");
                    ShapeModel.ShapeFill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff1100"));
                    ShapeModel.ShapeStroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));

                    SetShapeTextControl(0.9, 0.5, 0, 0.25);

                    break;
                case "圆形":
                    // An arc cannot start and end on the same point, so it ends one unit below its
                    // start at (0,11). The large-arc flag 1 then takes it almost all the way round
                    // the circle of radius 10.
                    ShapeModel.ShapeGraph = Geometry.Parse("M 0,10 A 10,10 6.3 1 1 0,11 Z");
                    ShapeModel.ShapeFill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff1100"));
                    ShapeModel.ShapeStroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    // `Item` is dereferenced here, so for this and the other cases that set
                    // `ItemSacle`, the `DesignerItem` must already be attached.
                    Item.ItemSacle = 1.0000;
                    SetShapeTextControl(0.7, 0.7, 0.15, 0.15);

                    break;
                case "正方形":
                    ShapeModel.ShapeGraph = Geometry.Parse("M 0,0 17,0 17,17 0,17 Z");
                    ShapeModel.ShapeFill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#96da3e"));
                    ShapeModel.ShapeStroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    Item.ItemSacle = 1.0000;
                    SetShapeTextControl(1, 1, 0, 0);
                    break;
                case "正三角形":
                    ShapeModel.ShapeGraph = Geometry.Parse("M 0,5.1 3,0 6,5.1 Z");
                    ShapeModel.ShapeFill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#96da3e"));
                    ShapeModel.ShapeStroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    Item.ItemSacle = 0.8660254038;
                    SetShapeTextControl(0.5, 0.5, 0.25, 0.5);
                    break;
                case "正五边形":
                    ShapeModel.ShapeGraph = Geometry.Parse("M 9,2 17,7 14,15 4,15 1,7 Z");
                    ShapeModel.ShapeFill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    ShapeModel.ShapeStroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#787878"));
                    Item.ItemSacle = 0.9510565163;
                    SetShapeTextControl(0.6, 0.64, 0.2, 0.36);
                    break;
                case "正六边形":
                    ShapeModel.ShapeGraph = Geometry.Parse("M 3,0 8,0 10.5,4.33 8,8.66 3,8.66 0.5,4.33 Z");
                    ShapeModel.ShapeFill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#8659f7"));
                    ShapeModel.ShapeStroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    Item.ItemSacle = 0.8660254038;
                    SetShapeTextControl(0.75, 0.5, 0.125, 0.25);
                    break;
                case "等腰直角三角形":
                    ShapeModel.ShapeGraph = Geometry.Parse("M 0,0 0,5 5,5 Z");
                    ShapeModel.ShapeFill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#007aff"));
                    ShapeModel.ShapeStroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    Item.ItemSacle = 1.0000;
                    SetShapeTextControl(0.5, 0.5, 0, 0.5);
                    break;
                case "椭圆":
                    // The markup uses four cubic curves to approximate an ellipse, and omits the
                    // `ItemSacle` change that the circle case makes.
                    ShapeModel.ShapeGraph = Geometry.Parse("M12.834,12.448 C12.834,19.046698 10.07294,24.396 6.667,24.396 C3.2610599,24.396 0.5,19.046698 0.5,12.448 C0.5,5.8493018 3.2610599,0.5 6.667,0.5 C10.07294,0.5 12.834,5.8493018 12.834,12.448 z");
                    ShapeModel.ShapeFill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff8200"));
                    ShapeModel.ShapeStroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    SetShapeTextControl(0.7, 0.7, 0.15, 0.15);
                    break;
                case "圆角矩形":
                    ShapeModel.ShapeGraph = Geometry.Parse("M0.5,4.667 C0.5,2.3656294 2.3656294,0.5 4.667,0.5 L19.666,0.5 C21.967371,0.5 23.833,2.3656294 23.833,4.667 L23.833,19.666 C23.833,21.967371 21.967371,23.833 19.666,23.833 L4.667,23.833 C2.3656294,23.833 0.5,21.967371 0.5,19.666 z");
                    ShapeModel.ShapeFill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#21c0ff"));
                    ShapeModel.ShapeStroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    SetShapeTextControl(0.9, 0.9, 0.05, 0.05);
                    break;
                //图形
                case "矩形":
                    ShapeModel.ShapeGraph = Geometry.Parse("M0.5,0.5 L13.167,0.5 L13.167,23.833 L0.5,23.833 z");
                    ShapeModel.ShapeFill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffcb06"));
                    ShapeModel.ShapeStroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    SetShapeTextControl(1, 1, 0, 0);
                    break;
                case "直角三角形":
                    ShapeModel.ShapeGraph = Geometry.Parse("M 0,0 0,3 5,3 Z");
                    ShapeModel.ShapeFill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#007aff"));
                    ShapeModel.ShapeStroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    SetShapeTextControl(0.5, 0.5, 0, 0.5);
                    break;
                case "三角形":
                    ShapeModel.ShapeGraph = Geometry.Parse("M482.83333,8 L488.125,31.5 506.83339,31.5 z");
                    ShapeModel.ShapeFill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#96da3e"));
                    ShapeModel.ShapeStroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    SetShapeTextControl(0.25, 0.5, 0.25, 0.5);
                    break;
                case "半圆形":
                    // The endpoints (0,10) and (10,10) are 10 apart, which equals twice the radius
                    // of 5, so the arc is an exact half circle. "Z" closes it along the diameter.
                    ShapeModel.ShapeGraph = Geometry.Parse("M 0,10 A 5,5 3.1415 0 1 10,10 Z");
                    ShapeModel.ShapeFill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#007aff"));
                    ShapeModel.ShapeStroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    SetShapeTextControl(0.7, 0.7, 0.15, 0.3);
                    break;
                case "菱形":
                    ShapeModel.ShapeGraph = Geometry.Parse("M 5,0 10,5 5,10 0,5 Z");
                    ShapeModel.ShapeFill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#96da3e"));
                    ShapeModel.ShapeStroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    SetShapeTextControl(0.5, 0.5, 0.25, 0.25);
                    break;
                case "梯形":
                    ShapeModel.ShapeGraph = Geometry.Parse("M 11,7 14,15 4,15 7,7 Z");
                    ShapeModel.ShapeFill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#21c0ff"));
                    ShapeModel.ShapeStroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    SetShapeTextControl(0.5, 0.75, 0.25, 0.25);
                    break;
                case "平行四边形":
                    ShapeModel.ShapeGraph = Geometry.Parse("M 17,7 14,15 4,15 7,7 Z");
                    ShapeModel.ShapeFill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff8200"));
                    ShapeModel.ShapeStroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    SetShapeTextControl(0.5, 1, 0.25, 0);
                    break;
                case "五角星形":
                    // Ten points alternate between outer tips and inner corners to form the
                    // five-pointed star.
                    ShapeModel.ShapeGraph = Geometry.Parse("M 9,2 11,7 17,7 12,10 14,15 9,12 4,15 6,10 1,7 7,7 Z");
                    ShapeModel.ShapeFill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffcb06"));
                    ShapeModel.ShapeStroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    Item.ItemSacle = 0.9510565163;
                    SetShapeTextControl(0.378, 0.38, 0.311, 0.378);
                    break;
                //复选框勾号
                case "对号":
                    // The check and cross marks set only geometry and zero fractions, so fill and
                    // stroke keep whatever values the model already had.
                    ShapeModel.ShapeGraph = Geometry.Parse("M286.62504,60.042034 L293.23289,69.799349 311.04231,52.708538 308.59587,50.03056 293.5454,64.331288 289.30397,57.903002 z");
                    SetShapeTextControl(0, 0, 0, 0);
                    break;
                case "错号":
                    ShapeModel.ShapeGraph = Geometry.Parse("M330.50003,47.582679 L339.54614,56.415969 348.83379,47.539492 351.43378,50.276054 342.42594,59.499171 351.36881,68.628744 348.74894,71.415313 339.5359,62.342582 330.50003,71.498309 327.58357,68.667392 336.62489,59.561492 327.66687,50.416225 z");
                    SetShapeTextControl(0, 0, 0, 0);
                    break;
                //气泡   
                case "椭圆气泡":
                    // A circle-like outline with a tail drawn by the curve segments that pass
                    // through (9.9996667,32.345253).
                    ShapeModel.ShapeGraph = Geometry.Parse("M24.5,12.5 C24.5,18.130107 19.938064,22.796162 14.708,24.090582 14.708,24.090582 9.9996667,32.345253 9.9996667,32.345253 9.9996667,32.345253 9.5864626,24.143857 9.5864626,24.143857 4.3669666,22.842041 0.5,18.12261 0.5,12.5 0.5,5.872583 5.872583,0.5 12.5,0.5 19.127417,0.5 24.5,5.872583 24.5,12.5 z");
                    ShapeModel.ShapeFill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffcb06"));
                    ShapeModel.ShapeStroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    SetShapeTextControl(0.8, 0.42, 0.1, 0.16);
                    break;
            }

            // Returning the same instance lets a caller write the construction and the preset in
            // one expression.
            return this;
        }
    }

}
