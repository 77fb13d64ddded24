using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using MireRa.CommonUtils;
using MireRa.DrawingBoard.BasicElements.FileControls;
using MireRa.DrawingBoard.Core.Model;
using MireRa.DrawingBoard.Interface;
using MireRa.DrawingBoard.Model.FileControls;
using MireRa.DrawingBoard.Model.PlateControls;

namespace MireRa.DrawingBoard.Core
{
    /// <summary>
    /// The canvas of one page. It holds the DesignerItems, their selection (SelectionService),
    /// undo store and animations, and handles the mouse on its empty area: a press clears the
    /// selection and a drag draws the rubber band; while a shape tool is armed (GetDrawPosition)
    /// press, move and release draw the shape instead.
    /// </summary>
    public class DesignerCanvas : Canvas
    {
        /// <summary>
        /// Brings the selected items above all others (target: an item or the canvas).
        /// </summary>
        public static readonly RoutedCommand BringToFront = new RoutedCommand("BringToFront", typeof(DesignerCanvas));

        private Point? rubberbandSelectionStartPoint;

        public DesignerCanvas()
        {
            SelectionService = new SelectionService(this);
            UndoRedo = new UndoRedo { Container = this };
            AnimationService = new AnimationService(this);
            PlateControlInfo = new PlateControlInfo();
            Focusable = true;
            Background = Brushes.Transparent;
            CommandBindings.Add(new CommandBinding(BringToFront, BringToFront_Executed, (s, e) => e.CanExecute = SelectionService.CurrentSelection.Count > 0));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, Delete_Executed, (s, e) => e.CanExecute = SelectionService.CurrentSelection.Count > 0));
        }

        #region Services and page state

        public SelectionService SelectionService { get; private set; }

        public UndoRedo UndoRedo { get; private set; }

        public AnimationService AnimationService { get; private set; }

        /// <summary>
        /// Top-level items of the current selection (GetCurrentDesingerItem), null when none.
        /// </summary>
        public List<DesignerItem> CurrentItemList { get; set; }

        /// <summary>
        /// Number of selected pictures.
        /// </summary>
        public int SelectedCount { get; set; }

        /// <summary>
        /// Kind given to the next item created on this canvas.
        /// </summary>
        public DesignerItemType designerItemType;

        public DisplayMode DisplayMode { get; set; } = DisplayMode.EDIT;

        /// <summary>
        /// The page changed since it was last saved.
        /// </summary>
        public bool IsChanged { get; set; }

        /// <summary>
        /// Page number, item count, background and comment at the last save.
        /// </summary>
        public int LastRecordIndex { get; set; }

        public int LastRecordCount { get; set; }

        public string LastRecordBackground { get; set; }

        public string LastRecordComment { get; set; }

        public PlateStyleType PlateStyleType { get; set; }

        /// <summary>
        /// Texts and resources of the page's theme placeholders.
        /// </summary>
        public PlateControlInfo PlateControlInfo { get; set; }

        public string FillBrushType { get; set; }

        /// <summary>
        /// Page transition played when the page is shown.
        /// </summary>
        public string AnimationName { get; set; }

        /// <summary>
        /// The page's HTML exercise was made with the authoring tool.
        /// </summary>
        public bool H5IsMakeByTAuthor { get; set; }

        #endregion

        /// <summary>
        /// How many screen units one page unit takes when a page of <paramref name="width"/> x
        /// <paramref name="height"/> fills the screen (or its work area) keeping its proportions.
        /// </summary>
        public static double GetScale(bool isWorkArea, double width, double height)
        {
            if (width <= 0 || height <= 0)
            {
                return 1;
            }
            double screenWidth = isWorkArea ? SystemParameters.WorkArea.Width : SystemParameters.PrimaryScreenWidth;
            double screenHeight = isWorkArea ? SystemParameters.WorkArea.Height : SystemParameters.PrimaryScreenHeight;
            return Math.Min(screenWidth / width, screenHeight / height);
        }

        #region Drawing hooks

        /// <summary>
        /// Armed shape tool: called with the press position.
        /// </summary>
        public Action<Point> GetDrawPosition;

        /// <summary>
        /// Called with the pointer position while the button is held after such a press.
        /// </summary>
        public Action<Point> DrawLineMethod;

        /// <summary>
        /// Called on release after such a press.
        /// </summary>
        public Action<DesignerCanvas> DrawCompleteLineMethod;

        /// <summary>
        /// Places a named shape at a position on a canvas.
        /// </summary>
        public Action<string, Point, DesignerCanvas> DrawShapeMethod;

        public void SetCursorStyle()
        {
            Cursor = Cursors.Cross;
        }

        public void SetDefaultCursorStyle()
        {
            Cursor = null;
        }

        #endregion

        #region Property grid events

        /// <summary>
        /// One item was selected (sender: that DesignerItem).
        /// </summary>
        public event EventHandler OnOpenPropertyGrid;

        /// <summary>
        /// The selection was cleared from the canvas.
        /// </summary>
        public event Action OnClosePropertyGrid;

        /// <summary>
        /// Refreshes CurrentItemList from the selection; a single selected item opens its
        /// property grid.
        /// </summary>
        public void GetCurrentDesingerItem()
        {
            CurrentItemList = SelectionService.CurrentSelection.OfType<DesignerItem>().Where(item => item.ParentID == Guid.Empty).ToList();
            if (CurrentItemList.Count == 1)
            {
                OnOpenPropertyGrid?.Invoke(CurrentItemList[0], EventArgs.Empty);
            }
        }

        public void SetNoneSelect()
        {
            SelectionService.ClearSelection();
            CurrentItemList = null;
        }

        #endregion

        #region Items

        /// <summary>
        /// Wraps an element in a new selected item of kind designerItemType, on top of the page.
        /// </summary>
        public DesignerItem CreateDesignerItem(UIElement element)
        {
            DesignerItem item = CreateDesignerItemNoSelected(element);
            SelectionService.SelectItem(item);
            return item;
        }

        /// <summary>
        /// As CreateDesignerItem, for a file: the item remembers the file and where it came from,
        /// and its control is set up as a loaded one is (parent item, FileModel with the file); a
        /// picture takes its pixel size, fitted to the view box.
        /// </summary>
        public DesignerItem CreateDesignerItem(UIElement element, string path, SourceCategory sourceCategory)
        {
            if (designerItemType == DesignerItemType.Image)
            {
                double toolWidth = GlobalConstantCU.ViewboxWidth;
                double toolHeight = GlobalConstantCU.ViewboxHeight;
                var realSourceSize = MireRa.Windows.Media.Imaging.BitmapImageUtilities.GetPixelSize(path, true);
                // 以图片原始尺寸显示
                if (realSourceSize.Width < toolWidth && realSourceSize.Height < toolHeight)
                {
                    (element as UserControl).Width = realSourceSize.Width;
                    (element as UserControl).Height = realSourceSize.Height;

                }
                // 缩小到合适尺寸
                else
                {
                    // Larger images are fitted to the view box minus a 150-unit margin on the
                    // limiting side, keeping the aspect ratio. For example, on a 1920×1080
                    // box, a 3000×1000 image (ratio 3) gets width 1770 and height 590, before
                    // Scale is applied.
                    double realRatio = (double)realSourceSize.Width / realSourceSize.Height;
                    if (realRatio > toolWidth / toolHeight)
                    {
                        (element as UserControl).Width = (toolWidth - 150) * GlobalConstantCU.Scale;
                        (element as UserControl).Height = (toolWidth - 150) / realRatio * GlobalConstantCU.Scale;
                    }
                    else
                    {
                        (element as UserControl).Width = (toolHeight - 150) * realRatio * GlobalConstantCU.Scale;
                        (element as UserControl).Height = (toolHeight - 150) * GlobalConstantCU.Scale;
                    }
                }
            }
            DesignerItem item = CreateDesignerItemNoSelected(element);
            item.ImagePath = path;
            item.UpLoadPath = path;
            item.SourceCategory = sourceCategory;
            FileControlFactory.SetFileParent(element, item, item.ChildTypeExtend);
            Control fileControl = element as Control;
            if (fileControl != null)
            {
                fileControl.DataContext = new FileModel { SourcePath = path };
            }
            SelectionService.SelectItem(item);
            return item;
        }

        /// <summary>
        /// Wraps an element in a new item of kind designerItemType and puts it on top of the page,
        /// centred when the element has a size; the insert can be undone. The element's size moves
        /// to the item so that it stretches with the item.
        /// </summary>
        public DesignerItem CreateDesignerItemNoSelected(UIElement element)
        {
            DesignerItem item = new DesignerItem();
            item.ChildTypeExtend = designerItemType;
            FrameworkElement frameworkElement = element as FrameworkElement;
            if (frameworkElement != null)
            {
                if (!double.IsNaN(frameworkElement.Width))
                {
                    item.Width = frameworkElement.Width;
                    frameworkElement.Width = double.NaN;
                }
                if (!double.IsNaN(frameworkElement.Height))
                {
                    item.Height = frameworkElement.Height;
                    frameworkElement.Height = double.NaN;
                }
            }
            // Contents with a bar of their own (players, file tiles) move themselves.
            switch (designerItemType)
            {
                case DesignerItemType.Media:
                case DesignerItemType.Video:
                case DesignerItemType.Audio:
                case DesignerItemType.Sound:
                case DesignerItemType.Flash:
                case DesignerItemType.TirResType:
                case DesignerItemType.BroswerType:
                case DesignerItemType.ResourceType:
                case DesignerItemType.Other:
                    item.ShowDragDecorator = false;
                    break;
            }
            item.Content = element;
            double left = !double.IsNaN(item.Width) && ActualWidth > 0 ? Math.Max(0, (ActualWidth - item.Width) / 2) : 0;
            double top = !double.IsNaN(item.Height) && ActualHeight > 0 ? Math.Max(0, (ActualHeight - item.Height) / 2) : 0;
            SetLeft(item, left);
            SetTop(item, top);
            Children.Add(item);
            SetItemTop(item);
            UndoRedo.InsertObjectforUndoRedo(new List<ChangeRepresentationObject> { UndoRedo.PushInUndoForInsert(item) });
            IsChanged = true;
            return item;
        }

        /// <summary>
        /// Shows a page of an embedded edux course (its canvas) on this page as one item of kind
        /// Eduelement, filling the page; the item is not selected and no undo step is recorded.
        /// </summary>
        public DesignerItem CreateEduDesignerItem(DesignerCanvas eduCanvas)
        {
            DesignerItem item = new DesignerItem();
            item.ChildTypeExtend = DesignerItemType.Eduelement;
            item.Width = GlobalConstantCU.ViewboxWidth;
            item.Height = GlobalConstantCU.ViewboxHeight;
            item.Content = eduCanvas;
            SetLeft(item, 0);
            SetTop(item, 0);
            Children.Add(item);
            return item;
        }

        /// <summary>
        /// The area an item covers on the canvas: its place and size, turned by its angle about
        /// its centre.
        /// </summary>
        public Rect GetBoundingRectangle(DesignerItem item)
        {
            Rect rect = new Rect(GetLeft(item), GetTop(item), double.IsNaN(item.Width) ? item.ActualWidth : item.Width,
                double.IsNaN(item.Height) ? item.ActualHeight : item.Height);
            return new RotateTransform(item.ItemArrangementModel.RotateAngle, rect.X + rect.Width / 2, rect.Y + rect.Height / 2).TransformBounds(rect);
        }

        /// <summary>
        /// Puts an item (back) on the page.
        /// </summary>
        public void AddWrapper(DesignerItem item)
        {
            if (item == null || Children.Contains(item)) return;
            Children.Add(item);
            IsChanged = true;
        }

        /// <summary>
        /// Takes an item off the page (out of the selection first).
        /// </summary>
        public void RemoveWrapper(DesignerItem item)
        {
            if (item == null) return;
            if (item.IsSelected)
            {
                SelectionService.RemoveFromSelection(item);
            }
            Children.Remove(item);
            IsChanged = true;
        }

        /// <summary>
        /// Deletes the selected items, all in one undo step. A player that is playing
        /// (IPlayStop.CanDelete false) stays. Each deleted item raises Deleted.
        /// </summary>
        public void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            List<DesignerItem> items = SelectionService.CurrentSelection.OfType<DesignerItem>().ToList();
            List<ChangeRepresentationObject> undoList = new List<ChangeRepresentationObject>();
            foreach (DesignerItem item in items)
            {
                IPlayStop player = item.Content as IPlayStop;
                if (player != null && !player.CanDelete)
                {
                    continue;
                }
                undoList.Add(UndoRedo.PushInUndoForDelete(item));
                RemoveWrapper(item);
                item.OnDeleted();
            }
            if (undoList.Count > 0)
            {
                UndoRedo.InsertObjectforUndoRedo(undoList);
            }
            SelectionService.ClearSelection();
            CurrentItemList = null;
        }

        /// <summary>
        /// Stacks the selected items above all other items, keeping their order among themselves.
        /// </summary>
        public void BringToFront_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            List<UIElement> selected = SelectionService.CurrentSelection.OfType<UIElement>().OrderBy(GetZIndex).ToList();
            if (selected.Count == 0) return;
            int top = MaxZIndex(selected);
            foreach (UIElement element in selected)
            {
                SetZIndex(element, ++top);
            }
            IsChanged = true;
        }

        /// <summary>
        /// Puts one item above all others.
        /// </summary>
        public void SetItemTop(DesignerItem item)
        {
            if (item == null) return;
            SetZIndex(item, MaxZIndex(new List<UIElement> { item }) + 1);
        }

        private int MaxZIndex(List<UIElement> except)
        {
            int max = 0;
            foreach (UIElement child in Children)
            {
                if (!except.Contains(child))
                {
                    max = Math.Max(max, GetZIndex(child));
                }
            }
            return max;
        }

        #endregion

        #region Mouse

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.ChangedButton != MouseButton.Left) return;
            if (GetDrawPosition != null)
            {
                GetDrawPosition(e.GetPosition(this));
                CaptureMouse();
                e.Handled = true;
                return;
            }
            if (e.Source == this)
            {
                rubberbandSelectionStartPoint = e.GetPosition(this);
                SetNoneSelect();
                OnClosePropertyGrid?.Invoke();
                Focus();
                e.Handled = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                rubberbandSelectionStartPoint = null;
                return;
            }
            if (IsMouseCaptured && DrawLineMethod != null)
            {
                DrawLineMethod(e.GetPosition(this));
                e.Handled = true;
            }
            else if (rubberbandSelectionStartPoint.HasValue)
            {
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
                if (adornerLayer != null)
                {
                    adornerLayer.Add(new RubberbandAdorner(this, rubberbandSelectionStartPoint));
                }
                rubberbandSelectionStartPoint = null;
                e.Handled = true;
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            rubberbandSelectionStartPoint = null;
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
                DrawCompleteLineMethod?.Invoke(this);
                e.Handled = true;
            }
        }

        #endregion
    }
}
