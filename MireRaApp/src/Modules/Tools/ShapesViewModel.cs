/*
 * Drives line and shape drawing on the current board's designer canvas and opens the matching
 * property panel for the item that was drawn or selected. ShapeSelectedExecuted sets the manager's
 * CreateShape as the canvas draw method and hooks the canvas open and close events for the
 * property grid. It then starts creation by mouse move and registers GetShapeItem to receive each
 * item the manager posts. A new item takes the tool's current stroke, fill and thickness, while
 * selecting an existing item only loads its model into the panel. The _isDraw flag, cleared when
 * the grid closes, decides whether panels re-sync their controls through MatchStatus.
 */
using MireRa.CommonUtils;
using MireRa.Controls;
using MireRa.DrawingBoard.BasicElements.Shapes.View;
using MireRa.DrawingBoard.BasicElements.Shapes.ViewModel;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Core.Model;
using MireRa.DrawingBoard.Core.PageManager;
using System;
using System.Windows.Media;

namespace MireRa.Modules.Tools
{
    public class ShapesViewModel : ObservableObject, IDisposable
    {
        /// <summary>
        /// Type of the last handled item; it starts as Line and SetShapeDataContext overwrites it
        /// from the canvas.
        /// </summary>
        private DesignerItemType _currentType = DesignerItemType.Line;

        /// <summary>
        /// These defaults match what SetDefaultValue restores: black stroke, transparent fill and
        /// thickness 6.
        /// </summary>
        private SolidColorBrush _currentStrokeColor = new SolidColorBrush(Colors.Black);
        private SolidColorBrush _currentFillColor = new SolidColorBrush(Colors.Transparent);

        private double _currentLineThickness = 6;
        private double _currentShapeThickness = 6;

        /// <summary>
        /// Set by ShapeSelectedExecuted and cleared when the property grid closes; while it is set,
        /// InitPropertyLine and InitPropertyShape skip MatchStatus.
        /// </summary>
        private bool _isDraw;

        public event Action OnHide;

        /// <summary>
        /// Both grid events pass the panel control as sender and null as the event args.
        /// </summary>
        public event EventHandler OnOpenLinePropertyGrid;

        public event EventHandler OnOpenShapePropertyGrid;

        public event Action OnClearSelectedCtl;

        private static ShapesViewModel _instance;
        public static ShapesViewModel Instance
        {
            // Creates the shared instance on first read; after the setter stores null, the next
            // read creates a fresh one.
            get { return _instance == null ? _instance = new ShapesViewModel() : _instance; }
            set { _instance = value; }
        }

        public SolidColorBrush CurrentStrokeColor
        {
            get { return _currentStrokeColor; }
            set
            {
                // SolidColorBrush compares by reference here, so a different brush of the same
                // color still raises the notification.
                if (Equals(_currentStrokeColor, value))
                    return;
                _currentStrokeColor = value;
                OnPropertyChanged("CurrentStrokeColor");
            }
        }

        public SolidColorBrush CurrentFillColor
        {
            get { return _currentFillColor; }
            set
            {
                if (Equals(_currentFillColor, value))
                    return;
                _currentFillColor = value;
                OnPropertyChanged("CurrentFillColor");
            }
        }

        public double CurrentLineThickness
        {
            get { return _currentLineThickness; }
            set
            {
                if (_currentLineThickness == value)
                    return;
                _currentLineThickness = value;
                OnPropertyChanged("CurrentLineThickness");
            }
        }

        public double CurrentShapeThickness
        {
            get { return _currentShapeThickness; }
            set
            {
                if (_currentShapeThickness == value)
                    return;
                _currentShapeThickness = value;
                OnPropertyChanged("CurrentShapeThickness");
            }
        }

        public DesignerItemType CurrentType
        {
            get { return _currentType; }
            set
            {
                if (_currentType == value)
                    return;
                _currentType = value;
                OnPropertyChanged("CurrentType");
            }
        }

        /// <summary>
        /// Creates shapes on the canvas and hands each created item to PostShapeItem.
        /// </summary>
        ShapeManager Manager = new ShapeManager();

        public string ShapeName = string.Empty;

        public ShapesViewModel()
        {
        }

        public ShapeManager GetManager()
        {
            return Manager;
        }

        public void ShapeSelectedExecuted(string para)
        {
            _isDraw = true;
            Course.Instance.CurrentBoard.DesingerCanvas.DrawShapeMethod = Manager.CreateShape;
            // Removing before adding keeps exactly one subscription each when the tool is chosen
            // repeatedly; removing a handler that was never added does nothing.
            Course.Instance.CurrentBoard.DesingerCanvas.OnOpenPropertyGrid -= DesingerCanvas_OnOpenPropertyGrid;
            Course.Instance.CurrentBoard.DesingerCanvas.OnClosePropertyGrid -= DesingerCanvas_OnClosePropertyGrid;

            Course.Instance.CurrentBoard.DesingerCanvas.OnOpenPropertyGrid += DesingerCanvas_OnOpenPropertyGrid;
            Course.Instance.CurrentBoard.DesingerCanvas.OnClosePropertyGrid += DesingerCanvas_OnClosePropertyGrid;

            Manager.CreateShapeByMouseMove(para, Course.Instance.CurrentBoard.DesingerCanvas);
            Manager.PostShapeItem = GetShapeItem;
        }

        //获取图形元素
        public void GetShapeItem(DesignerItem item)
        {
            SetShapeDataContext(Course.Instance.CurrentBoard.DesingerCanvas, item);
        }

        //根据获取得到的图形元素设置属性值
        private void SetShapeDataContext(DesignerCanvas desCanvas, DesignerItem item)
        {
            if (item == null)
                return;
            // The canvas's designerItemType, not the item itself, chooses the branch; any other
            // type only updates CurrentType.
            CurrentType = desCanvas.designerItemType;
            switch (desCanvas.designerItemType)
            {
                case DesignerItemType.Shape:
                    // The panel opens first, and then the item's own model, now bound to the
                    // panel, receives the current fill, stroke and shape thickness, so the new
                    // shape takes the tool's settings.
                    ShapePropertyCtl ctl = InitPropertyShape(item);
                    if (OnOpenShapePropertyGrid != null)
                    {
                        OnOpenShapePropertyGrid(ctl, null);
                    }
                    ((ctl.DataContext as ShapePropertyViewModel)).CommonShapeVM.ShapeFill = CurrentFillColor;
                    ((ctl.DataContext as ShapePropertyViewModel)).CommonShapeVM.ShapeStroke = CurrentStrokeColor;
                    ((ctl.DataContext as ShapePropertyViewModel)).CommonShapeVM.ShapeStrokeThickness = CurrentShapeThickness;
                    break;
                case DesignerItemType.Line:
                    // Same flow for lines, using CurrentLineThickness and no fill.
                    LinePropertyCtl ctl1 = InitPropertyLine(item);
                    if (OnOpenLinePropertyGrid != null)
                    {
                        OnOpenLinePropertyGrid(ctl1, null);
                    }
                    ((ctl1.DataContext as LinePropertyViewModel)).LineVM.LineStroke = CurrentStrokeColor;
                    ((ctl1.DataContext as LinePropertyViewModel)).LineVM.LineStrokeThickness = CurrentLineThickness;
                    break;

            }
        }

        /// <summary>
        /// Notifies subscribers, clears the canvas selection and then leaves drawing mode, so later
        /// selections re-sync their panels.
        /// </summary>
        public void DesingerCanvas_OnClosePropertyGrid()
        {
            if (OnHide != null)
            {
                OnHide();
            }

            if (OnClearSelectedCtl != null)
            {
                OnClearSelectedCtl();
            }

            Course.Instance.CurrentBoard.DesingerCanvas.SetNoneSelect();
            _isDraw = false;
        }

        /// <summary>
        /// Runs when an existing item is picked: the sender is the DesignerItem, and its
        /// ChildTypeExtend chooses the line or shape panel.
        /// </summary>
        public void DesingerCanvas_OnOpenPropertyGrid(object sender, EventArgs e)
        {
            var childType = (sender as DesignerItem).ChildTypeExtend;
            if (childType == DesignerItemType.Line)
            {
                if (OnOpenLinePropertyGrid != null)
                {
                    OnOpenLinePropertyGrid(InitPropertyLine(sender as DesignerItem), null);
                }
            }

            if (childType == DesignerItemType.Shape)
            {
                if (OnOpenShapePropertyGrid != null)
                {
                    OnOpenShapePropertyGrid(InitPropertyShape(sender as DesignerItem), null);
                }
            }

            if (OnClearSelectedCtl != null)
            {
                OnClearSelectedCtl();
            }
        }

        /// <summary>
        /// Reuses the single LinePropertyCtl.Instance and points its view model at the line's
        /// LineModel, so edits in the panel change that line; returns null when the content is not
        /// a TwoNodeLine.
        /// </summary>
        public LinePropertyCtl InitPropertyLine(DesignerItem item)
        {
            var designerItem = item;
            var lineNode = LinePropertyCtl.Instance;
            if (designerItem.Content is TwoNodeLine)
            {
                ((TwoNodeLine)designerItem.Content).Focus();
                var lineVM = (((TwoNodeLine)designerItem.Content)).DataContext as NodeLineViewModel;
                (lineNode.DataContext as LinePropertyViewModel).LineVM = lineVM.LineModel;
                // For a line with this name the model gets a dash array of 2,2 with flat dash
                // caps; WPF measures dash lengths in stroke thicknesses, so at thickness 6 each
                // dash and gap is 12 units long.
                if (lineVM.LineName == "虚线")
                {
                    var dashListTemp = new DoubleCollection();
                    dashListTemp.Add(2);
                    dashListTemp.Add(2);
                    (lineNode.DataContext as LinePropertyViewModel).LineVM.LineStrokeDashCap = PenLineCap.Flat;
                    (lineNode.DataContext as LinePropertyViewModel).LineVM.LineStrokeDashArray = dashListTemp;
                }

                // Only for a selected line does the panel sync its controls from the model; while
                // drawing, the model takes the tool's values instead.
                if (!_isDraw)
                {
                    lineNode.MatchStatus(lineVM.LineModel);
                }

                return lineNode;
            }
            return null;
        }

        /// <summary>
        /// Same pattern as InitPropertyLine, using the shared ShapePropertyCtl.Instance; returns
        /// null when the content's DataContext is not a CommonShapeViewModel.
        /// </summary>
        public ShapePropertyCtl InitPropertyShape(object item)
        {
            var designerItem = (item as DesignerItem);
            var shapeNode = ShapePropertyCtl.Instance;
            var shapeVM = ((designerItem.Content as CommonShape).DataContext as CommonShapeViewModel);
            var common = designerItem.Content as CommonShape;
            if (shapeVM != null)
            {
                if (common != null)
                    common.Focus();
                (shapeNode.DataContext as ShapePropertyViewModel).CommonShapeVM = shapeVM.ShapeModel;

                // Sync only for a selected shape, not for one being drawn.
                if (!_isDraw)
                {
                    shapeNode.MatchStatus(shapeVM.ShapeModel);
                }
                return shapeNode;
            }
            return null;
        }

        /// <summary>
        /// 恢复默认值
        /// </summary>
        public void SetDefaultValue()
        {
            // New brushes never equal the current ones by reference, so both color properties
            // always raise a notification; each thickness notifies only if it was not already 6.
            CurrentStrokeColor = new SolidColorBrush(Colors.Black);
            CurrentFillColor = new SolidColorBrush(Colors.Transparent);
            CurrentLineThickness = 6;
            CurrentShapeThickness = 6;
        }

        public void Dispose()
        {
            // When no board is current the handlers stay attached to the earlier canvas.
            if (Course.Instance.CurrentBoard != null)
            {
                Course.Instance.CurrentBoard.DesingerCanvas.OnOpenPropertyGrid -= DesingerCanvas_OnOpenPropertyGrid;
                Course.Instance.CurrentBoard.DesingerCanvas.OnClosePropertyGrid -= DesingerCanvas_OnClosePropertyGrid;
            }
        }
    }
}
