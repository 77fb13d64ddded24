/*
 * Holds the fill colour picked in the fill submenu and keeps it in step with the current board's
 * selection. When exactly one item is selected and it is a shape, the constructor reads that
 * shape's fill into the property. After that, each change to the property while a single shape is
 * selected is written to the shape's model. Any other selection only updates the stored colour and
 * raises the notification.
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
    public class FillSubMenuViewModel : ObservableObject
    {
        public SolidColorBrush CurrentFillColor
        {
            get
            {
                return _currentFillColor;
            }
            set
            {
                // The test compares brush references, not colours, so a new brush with the same
                // colour still counts as a change and is passed to the shape.
                if (_currentFillColor != value)
                {
                    _currentFillColor = value;
                    // The notification is raised whatever the selection is; only the write to the
                    // shape below depends on it.
                    OnPropertyChanged("CurrentFillColor");

                    #region 若仅选中一个图形则改变其颜色
                    if (Course.Instance.CurrentBoard != null
                        && Course.Instance.CurrentBoard.DesingerCanvas.CurrentItemList != null
                        && Course.Instance.CurrentBoard.DesingerCanvas.CurrentItemList.Count == 1)
                    {
                        var thisItem = Course.Instance.CurrentBoard.DesingerCanvas.CurrentItemList[0];
                        // Fill applies only to shapes, so a selected line or other item keeps its
                        // current fill.
                        if (thisItem.ChildTypeExtend == DesignerItemType.Shape)
                        {
                            var curShape = (thisItem.Content as CommonShape).DataContext as CommonShapeViewModel;
                            curShape.ShapeModel.ShapeFill = _currentFillColor;
                        }
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// Alpha 0 makes the default fill fully transparent, so a menu opened without a single
        /// selected shape shows no fill.
        /// </summary>
        private SolidColorBrush _currentFillColor = new SolidColorBrush(Color.FromArgb(0, 255, 255, 255));

        public FillSubMenuViewModel()
        {
            #region 若仅选中一个图形则同步填充色
            if (Course.Instance.CurrentBoard != null
                && Course.Instance.CurrentBoard.DesingerCanvas.CurrentItemList != null
                && Course.Instance.CurrentBoard.DesingerCanvas.CurrentItemList.Count == 1)
            {
                var thisItem = Course.Instance.CurrentBoard.DesingerCanvas.CurrentItemList[0];
                if (thisItem.ChildTypeExtend == DesignerItemType.Shape)
                {
                    var curShape = (thisItem.Content as CommonShape).DataContext as CommonShapeViewModel;
                    // Assigning through the property runs the setter. The shape's brush is a
                    // different object from the default, so the setter raises the notification and
                    // writes that same brush back to the shape.
                    CurrentFillColor = curShape.ShapeModel.ShapeFill as SolidColorBrush;
                }
            }
            #endregion
        }
    }
}
