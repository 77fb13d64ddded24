/*
 * Holds the type name, stroke colour and stroke thickness picked in the stroke submenu and copies
 * them onto the current board's selection. When exactly one line or shape is selected, the
 * constructor reads its type name and stroke colour through the property setters. Thickness is not
 * read and keeps its default of 4. Each setter stores the value and raises a change notification.
 * If exactly one item is selected, the setter also writes the value to that item: a line gets it
 * on its line view model or line model, and a shape on its shape view model or shape model. Other
 * item types and multiple selections only update the stored value.
 */
using System;
using System.Windows.Media;
using MireRa.DrawingBoard.BasicElements.Shapes.View;
using MireRa.DrawingBoard.BasicElements.Shapes.ViewModel;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Core.Model;
using MireRa.DrawingBoard.Core.PageManager;

namespace MireRa.DrawingBoard.BasicElements.Menu.SubMenu
{
    /// <summary>
    /// SubMenu ---> StrokeSubMenu 的后台绑定类
    /// </summary>
    public class StrokeSubMenuViewModel : ObservableObject
    {
        #region 属性

        #region 图形类型属性
        /// <summary>
        /// 图形类别
        /// </summary>
        public string _lineType = "直线";
        /// <summary>
        /// 当前图形类型
        /// </summary>
        public string LineType
        {
            get { return _lineType; }
            set
            {
                // Strings compare by value, so setting the same name again does nothing.
                if (_lineType != value)
                {
                    _lineType = value;
                    OnPropertyChanged("LineType");
                    #region 若选择指定图形则改变其类型
                    if (Course.Instance.CurrentBoard != null
                        && Course.Instance.CurrentBoard.DesingerCanvas.CurrentItemList != null
                        && Course.Instance.CurrentBoard.DesingerCanvas.CurrentItemList.Count == 1)
                    {
                        var thisItem = Course.Instance.CurrentBoard.DesingerCanvas.CurrentItemList[0];
                        // One string serves both kinds of item: a line takes it as LineName, and a
                        // shape takes it as ShapeType.
                        if (thisItem.ChildTypeExtend == DesignerItemType.Line)
                        {
                            var curLine = (thisItem.Content as TwoNodeLine).DataContext as NodeLineViewModel;
                            curLine.LineName = _lineType;
                        }
                        else  if (thisItem.ChildTypeExtend == DesignerItemType.Shape)
                        {
                            var curShape = (thisItem.Content as CommonShape).DataContext as CommonShapeViewModel;
                            curShape.ShapeType = _lineType;
                        }
                    }
                    #endregion
                }
            }
        }
        #endregion

        #region 线条颜色属性
        /// <summary>
        /// 当前线条颜色
        /// </summary>
        private SolidColorBrush _currentStrokeColor = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
        /// <summary>
        /// 当前线条颜色
        /// </summary>
        public SolidColorBrush CurrentStrokeColor
        {
            get { return _currentStrokeColor; }
            set
            {
                // The test compares brush references, so a new brush of the same colour is still
                // treated as a change and written to the selected item.
                if (_currentStrokeColor != value)
                {
                    _currentStrokeColor = value;
                    OnPropertyChanged("CurrentStrokeColor");

                    #region 若选中线则改变其颜色
                    if (Course.Instance.CurrentBoard != null
                        && Course.Instance.CurrentBoard.DesingerCanvas.CurrentItemList != null
                        && Course.Instance.CurrentBoard.DesingerCanvas.CurrentItemList.Count == 1)
                    {
                        DesignerItem thisItem = Course.Instance.CurrentBoard.DesingerCanvas.CurrentItemList[0];
                        if (thisItem.ChildTypeExtend == DesignerItemType.Line)
                        {
                            var curLine = (thisItem.Content as TwoNodeLine).DataContext as NodeLineViewModel;
                            // A line's stroke goes on its model, reached through the line view
                            // model, in the same way that a shape's stroke goes on its shape model
                            // below.
                            curLine.LineModel.LineStroke = _currentStrokeColor;
                        }
                        else if (thisItem.ChildTypeExtend == DesignerItemType.Shape)
                        {
                            var curShape = (thisItem.Content as CommonShape).DataContext as CommonShapeViewModel;
                            curShape.ShapeModel.ShapeStroke = _currentStrokeColor;
                        }
                    }
                    #endregion
                }
            }
        }
        #endregion

        #region 线条粗细属性
        /// <summary>
        /// 线条粗细
        /// </summary>
        private double _currentThickness = 4;
        /// <summary>
        /// 线条粗细
        /// </summary>
        public double CurrentThickness
        {
            get { return _currentThickness; }
            set
            {
                // This is exact double equality: 4 and 4.0001 count as different, so the second
                // value is stored and written.
                if (_currentThickness != value)
                {
                    _currentThickness = value;
                    OnPropertyChanged("CurrentThickness");
                    #region 若选中线则改变其粗细
                    if (Course.Instance.CurrentBoard != null
                        && Course.Instance.CurrentBoard.DesingerCanvas.CurrentItemList != null
                        && Course.Instance.CurrentBoard.DesingerCanvas.CurrentItemList.Count == 1)
                    {
                        DesignerItem thisItem = Course.Instance.CurrentBoard.DesingerCanvas.CurrentItemList[0];
                        if (thisItem.ChildTypeExtend == DesignerItemType.Line)
                        {
                            var curLine = (thisItem.Content as TwoNodeLine).DataContext as NodeLineViewModel;
                            curLine.LineModel.LineStrokeThickness = _currentThickness;
                        }
                        else if (thisItem.ChildTypeExtend == DesignerItemType.Shape)
                        {
                            var curShape = (thisItem.Content as CommonShape).DataContext as CommonShapeViewModel;
                            curShape.ShapeModel.ShapeStrokeThickness = _currentThickness;
                        }
                    }
                    #endregion
                }
            }
        }
        #endregion

        #endregion

        #region 构造函数
        /// <summary>
        /// Both values are assigned through their setters, LineType first and then the colour, so
        /// each one is written back to the selected item as well as stored. If a selected line's
        /// name already equals the current _lineType, the LineType setter sees no change and skips
        /// both the notification and the write.
        /// </summary>
        public StrokeSubMenuViewModel()
        {
            #region 若仅选中一个图形则同步类型、颜色
            if (Course.Instance.CurrentBoard != null
                && Course.Instance.CurrentBoard.DesingerCanvas.CurrentItemList != null
                && Course.Instance.CurrentBoard.DesingerCanvas.CurrentItemList.Count == 1)
            {
                var thisItem = Course.Instance.CurrentBoard.DesingerCanvas.CurrentItemList[0];
                if (thisItem.ChildTypeExtend== DesignerItemType.Line)
                {
                    var curLine = (thisItem.Content as TwoNodeLine).DataContext as NodeLineViewModel;
                    // Example: for a selected line named "直线", LineType does not change and
                    // nothing is written. The line's stroke brush is a different object from the
                    // default black, so CurrentStrokeColor still changes and writes that brush
                    // back to the line.
                    LineType = curLine.LineName;
                    CurrentStrokeColor = curLine.LineModel.LineStroke as SolidColorBrush;
                }
                else if (thisItem.ChildTypeExtend == DesignerItemType.Shape)
                {
                    var curShape = (thisItem.Content as CommonShape).DataContext as CommonShapeViewModel;
                    LineType = curShape.ShapeType;
                    CurrentStrokeColor = curShape.ShapeModel.ShapeStroke as SolidColorBrush;
                }
            }
            #endregion
        }
        #endregion
    }
}
