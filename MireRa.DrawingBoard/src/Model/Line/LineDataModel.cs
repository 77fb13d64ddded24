/*
 * Holds the observable state of one drawn line: its two end points, stroke brush, opacity,
 * thickness, dash pattern and cap, the geometries for the line body and its two arrow heads, and a
 * shared style object. Every setter compares the new value with the stored one and returns early
 * when they are equal, so OnPropertyChanged is called only on a real change. SetTempleteCheck
 * reads LineStroke to find and tick the matching style radio button among grouped templates.
 */
using System;
namespace MireRa.DrawingBoard.Model.Line {
    using MireRa.DrawingBoard.Model.Shape;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Media;

    public class LineDataModel : ObservableObject {
        /// <summary>
        /// Created lazily by the getter, so StylesItemModel never returns null; assigning null just
        /// makes the next read build a fresh one without any notification.
        /// </summary>
        private StylesItemModel _stylesItemModel;
        /// <summary>
        /// The line body and both arrow geometries start as null, and no code in this class derives
        /// them from the point coordinates.
        /// </summary>
        private Geometry _lineGraph;
        private Geometry _lineGraph_Arrow_1;
        private Geometry _lineGraph_Arrow_2;

        /// <summary>
        /// Defaults are full opacity, a black stroke and a thickness of 4 units.
        /// </summary>
        private double _lineOpacity = 1.0;
        private Brush _lineStroke = Brushes.Black;
        private double _lineStrokeThickness = 4;
        /// <summary>
        /// Null until assigned, so no dash pattern is set by default; the cap below defaults to
        /// PenLineCap.Flat, the enum's zero value.
        /// </summary>
        private DoubleCollection _lineStrokeDashArray;
        private PenLineCap lineStrokeDashCap;

        /// <summary>
        /// Point 1 defaults to (0,0) and point 2 to (1,1), so a fresh model describes a one-unit
        /// diagonal rather than two coincident points.
        /// </summary>
        private double _point1_X;
        private double _point1_Y;
        private double _point2_X = 1.0;
        private double _point2_Y = 1.0;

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
        ///     线条不透明度
        /// </summary>
        public double LineOpacity {
            get { return _lineOpacity; }
            set {
                if (_lineOpacity == value) {
                    return;
                }
                _lineOpacity = value;
                OnPropertyChanged("LineOpacity");
            }
        }

        /// <summary>
        ///     线条颜色
        /// </summary>
        public Brush LineStroke {
            get { return _lineStroke; }
            set {
                // Brush inherits reference equality from DependencyObject, so a new brush of the
                // same colour still counts as a change and notifies.
                if (Equals(_lineStroke, value)) {
                    return;
                }
                _lineStroke = value;
                OnPropertyChanged("LineStroke");
            }
        }

        /// <summary>
        ///     线条图
        /// </summary>
        public Geometry LineGraph {
            get { return _lineGraph; }
            set {
                if (Equals(_lineGraph, value)) {
                    return;
                }
                _lineGraph = value;
                OnPropertyChanged("LineGraph");
            }
        }

        /// <summary>
        ///     线条起点的箭头
        /// </summary>
        public Geometry LineGraph_Arrow_1 {
            get { return _lineGraph_Arrow_1; }
            set {
                if (Equals(_lineGraph_Arrow_1, value)) {
                    return;
                }
                _lineGraph_Arrow_1 = value;
                OnPropertyChanged("LineGraph_Arrow_1");
            }
        }

        /// <summary>
        ///     线条终点的箭头
        /// </summary>
        public Geometry LineGraph_Arrow_2 {
            get { return _lineGraph_Arrow_2; }
            set {
                if (Equals(_lineGraph_Arrow_2, value)) {
                    return;
                }
                _lineGraph_Arrow_2 = value;
                OnPropertyChanged("LineGraph_Arrow_2");
            }
        }

        /// <summary>
        ///     线条的宽度
        /// </summary>
        public double LineStrokeThickness {
            get { return _lineStrokeThickness; }
            set {
                // Plain == on doubles means that assigning NaN always counts as a change, because
                // NaN never equals itself.
                if (_lineStrokeThickness == value) {
                    return;
                }
                _lineStrokeThickness = value;
                OnPropertyChanged("LineStrokeThickness");
            }
        }

        /// <summary>
        ///     线条样式
        /// </summary>
        public DoubleCollection LineStrokeDashArray {
            get { return _lineStrokeDashArray; }
            set {
                if (Equals(_lineStrokeDashArray, value)) {
                    return;
                }
                _lineStrokeDashArray = value;
                OnPropertyChanged("LineStrokeDashArray");
            }
        }


        public PenLineCap LineStrokeDashCap {
            get { return lineStrokeDashCap; }
            set {
                if (lineStrokeDashCap == value) {
                    return;
                }
                lineStrokeDashCap = value;
                OnPropertyChanged("LineStrokeDashCap");
            }
        }

        /// <summary>
        ///     线条上第一个点的横坐标
        /// </summary>
        public double Point1_X {
            get { return _point1_X; }
            set {
                if (_point1_X == value) {
                    return;
                }
                _point1_X = value;
                OnPropertyChanged("Point1_X");
            }
        }

        /// <summary>
        ///     线条上第一个点的纵坐标
        /// </summary>
        public double Point1_Y {
            get { return _point1_Y; }
            set {
                if (_point1_Y == value) {
                    return;
                }
                _point1_Y = value;
                OnPropertyChanged("Point1_Y");
            }
        }

        /// <summary>
        ///     线条上第二个点的横坐标
        /// </summary>
        public double Point2_X {
            get { return _point2_X; }
            set {
                if (_point2_X == value) {
                    return;
                }
                _point2_X = value;
                OnPropertyChanged("Point2_X");
            }
        }

        /// <summary>
        ///     线条上第二个点的纵坐标
        /// </summary>
        public double Point2_Y {
            get { return _point2_Y; }
            set {
                if (_point2_Y == value) {
                    return;
                }
                _point2_Y = value;
                OnPropertyChanged("Point2_Y");
            }
        }

        /// <summary>
        /// Walks the groups in list order and takes, in each group, the first key whose
        /// ItemStylesFontModel.TextBorderBrush has the same string form as LineStroke. If that
        /// key's radio button exists, it is checked and the group index is returned; otherwise the
        /// scan moves on, and -1 means no group matched. Example: with a black LineStroke, groups 0
        /// and 1 holding only red borders and group 2 a black one, group 2's button is checked and
        /// 2 is returned. Only the first matching key in a group is tried, so a null button there
        /// skips the whole group.
        /// </summary>
        public int SetTempleteCheck(List<Dictionary<StylesItemModel, RadioButton>> retList) {
            for (var i = 0; i < retList.Count; i++) {
                var temLine = retList[i].Keys.FirstOrDefault(w => {
                    // Colours are compared by ToString, so two distinct SolidColorBrush objects of
                    // the same colour match. LineStroke is dereferenced for every key and must not
                    // be null here.
                    return w.ItemStylesFontModel.TextBorderBrush.ToString() ==
                           LineStroke.ToString();
                });
                if (temLine != null) {
                    var tempRadio = retList[i][temLine];
                    if (tempRadio != null) {
                        tempRadio.IsChecked = true;
                        return i;
                    }
                }
            }
            return -1;
        }
    }
}
