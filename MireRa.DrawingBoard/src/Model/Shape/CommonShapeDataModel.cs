/*
 * Observable state of one drawn shape: scale, border visibility, opacity, fill and stroke brushes,
 * stroke thickness, dash pattern and cap, outline geometry, the size and margin limits of the text
 * inside it, and its font and style objects. Each setter stores the value and notifies only when
 * it differs from the held one, so bound views refresh just on real changes. The font and style
 * objects are created lazily by their getters and never read as null.
 */
using System;
namespace MireRa.DrawingBoard.Model.Shape {
    using MireRa.DrawingBoard.Model.RichEditorBox;
    using System.Windows;
    using System.Windows.Media;

    public class CommonShapeDataModel : ObservableObject {
        /// <summary>
        /// A scale of 1.0 means unscaled.
        /// </summary>
        private double _scale = 1.0;//比例
        /// <summary>
        /// By default the border is shown, the shape is fully opaque, the fill is transparent and
        /// the stroke black, so a new shape draws as an outline only.
        /// </summary>
        private bool _showBorder = true;
        private double _shapeOpacity = 1.0;
        private Brush _shapeFill = Brushes.Transparent;
        private Brush _shapeStroke = Brushes.Black;

        private FontModel _shapeFont;

        /// <summary>
        /// All three widths start equal at 150, and each is set independently by its own property.
        /// </summary>
        private double _textMaxWidth = 150;
        private double _writingWidth = 150;
        private double _textWidth = 150;

        /// <summary>
        /// The maximum text height starts at 0.
        /// </summary>
        private double _textMaxHeight;
        /// <summary>
        /// Defaults to a margin of 5 units on every side.
        /// </summary>
        private Thickness _textMargn = new Thickness(5, 5, 5, 5);

        /// <summary>
        /// The stroke thickness defaults to 4 units, the same default used for lines in
        /// LineDataModel.
        /// </summary>
        private double _shapeStrokeThickness = 4;
        private StylesItemModel _stylesItemModel;
        private Geometry _shapeGraph;
        /// <summary>
        /// Null by default, so no dash pattern is set; the cap below defaults to PenLineCap.Flat,
        /// the enum's zero value.
        /// </summary>
        private DoubleCollection _shapeStrokeDashArray;
        private PenLineCap shapeStrokeDashCap;

        public double Scale {
            get { return _scale; }
            set {
                // This is the same early-out as the other setters, written as a positive test;
                // exact == on doubles means 1.0 and 1.0000001 are distinct scales.
                if (_scale != value) {
                    _scale = value;
                    this.OnPropertyChanged(nameof(Scale));
                }
            }
        }

        public FontModel ShapeFont {
            get {
                // Built on first read without a notification, so assigning null simply makes the
                // next read return a new FontModel.
                if (_shapeFont == null) {
                    _shapeFont = new FontModel();
                }
                return _shapeFont;
            }
            set {
                if (Equals(_shapeFont, value)) {
                    return;
                }
                _shapeFont = value;
                OnPropertyChanged("ShapeFont");
            }
        }

        /// <summary>
        ///     样式（包含字体和线条）
        /// </summary>
        public StylesItemModel StylesItemModel {
            get {
                if (_stylesItemModel == null) {
                    _stylesItemModel = new StylesItemModel();
                }
                return _stylesItemModel;
            }
            set {
                if (Equals(_stylesItemModel, value)) {
                    return;
                }
                _stylesItemModel = value;
                OnPropertyChanged("StylesItemModel");
            }
        }

        /// <summary>
        ///     是否显示边框
        /// </summary>
        public bool ShowBorder {
            get { return _showBorder; }
            set {
                if (value != _showBorder) {
                    _showBorder = value;
                    this.OnPropertyChanged(nameof(ShowBorder));
                }
            }
        }

        /// <summary>
        ///     形状不透明度
        /// </summary>
        public double ShapeOpacity {
            get { return _shapeOpacity; }
            set {
                if (_shapeOpacity == value) {
                    return;
                }
                _shapeOpacity = value;
                OnPropertyChanged("ShapeOpacity");
            }
        }

        /// <summary>
        ///     形状的背景颜色
        /// </summary>
        public Brush ShapeFill {
            get { return _shapeFill; }
            set {
                // Brushes are compared by reference, so a new brush of the same colour still
                // notifies.
                if (Equals(_shapeFill, value)) {
                    return;
                }
                _shapeFill = value;
                OnPropertyChanged("ShapeFill");
            }
        }

        /// <summary>
        ///     形状边框的颜色
        /// </summary>
        public Brush ShapeStroke {
            get { return _shapeStroke; }
            set {
                if (Equals(_shapeStroke, value)) {
                    return;
                }
                _shapeStroke = value;
                OnPropertyChanged("ShapeStroke");
            }
        }

        /// <summary>
        ///     形状样式
        /// </summary>
        public Geometry ShapeGraph {
            get { return _shapeGraph; }
            set {
                // Geometry also uses reference equality, so rebuilding an identical outline into a
                // new object still raises ShapeGraph.
                if (Equals(_shapeGraph, value)) {
                    return;
                }
                _shapeGraph = value;
                OnPropertyChanged("ShapeGraph");
            }
        }

        /// <summary>
        ///     文本框最大的宽度
        /// </summary>
        public double TextMaxWidth {
            get { return _textMaxWidth; }
            set {
                if (_textMaxWidth == value) {
                    return;
                }
                _textMaxWidth = value;
                OnPropertyChanged("TextMaxWidth");
            }
        }

        public double WritingWidth {
            get { return _writingWidth; }
            set {
                if (_writingWidth == value) {
                    return;
                }
                _writingWidth = value;
                OnPropertyChanged("WritingWidth");
            }
        }

        /// <summary>
        ///     文本框的宽度
        /// </summary>
        public double TextWidth {
            get { return _textWidth; }
            set {
                if (_textWidth == value) {
                    return;
                }
                _textWidth = value;
                OnPropertyChanged("TextWidth");
            }
        }

        /// <summary>
        ///     文本的最大高度
        /// </summary>
        public double TextMaxHeight {
            get { return _textMaxHeight; }
            set {
                if (_textMaxHeight == value) {
                    return;
                }
                _textMaxHeight = value;
                OnPropertyChanged("TextMaxHeight");
            }
        }

        /// <summary>
        ///     文本的边距
        /// </summary>
        public Thickness TextMargn {
            get { return _textMargn; }
            set {
                // Thickness equality compares all four sides, so a notification fires only when at
                // least one side actually changes.
                if (_textMargn == value) {
                    return;
                }
                _textMargn = value;
                OnPropertyChanged("TextMargn");
            }
        }

        /// <summary>
        ///     形状边框的宽度
        /// </summary>
        public double ShapeStrokeThickness {
            get { return _shapeStrokeThickness; }
            set {
                if (_shapeStrokeThickness == value) {
                    return;
                }
                _shapeStrokeThickness = value;
                OnPropertyChanged("ShapeStrokeThickness");
            }
        }

        /// <summary>
        ///     形状的边界样式
        /// </summary>
        public DoubleCollection ShapeStrokeDashArray {
            get { return _shapeStrokeDashArray; }
            set {
                if (Equals(_shapeStrokeDashArray, value)) {
                    return;
                }
                _shapeStrokeDashArray = value;
                OnPropertyChanged("ShapeStrokeDashArray");
            }
        }

        public PenLineCap ShapeStrokeDashCap {
            get { return shapeStrokeDashCap; }
            set {
                if (shapeStrokeDashCap == value) {
                    return;
                }
                shapeStrokeDashCap = value;
                OnPropertyChanged("ShapeStrokeDashCap");
            }
        }
    }
}
