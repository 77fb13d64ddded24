using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using MireRa.DrawingBoard.BasicElements.Shapes.View;
using MireRa.DrawingBoard.BasicElements.Shapes.ViewModel;
using MireRa.DrawingBoard.Core.Model;
using MireRa.DrawingBoard.Interface;
using MireRa.DrawingBoard.Model;

namespace MireRa.DrawingBoard.Core
{
    /// <summary>
    /// Selectable item of the board page.
    /// </summary>
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }

    /// <summary>
    /// Item that can belong to a group: ParentID is the ID of its group item (Guid.Empty when it is
    /// at the top of the page).
    /// </summary>
    public interface IGroupable
    {
        Guid ID { get; }

        Guid ParentID { get; set; }

        bool IsGroup { get; set; }
    }

    /// <summary>
    /// One element placed on a DesignerCanvas (file, shape, line, text, placeholder, group). Its
    /// place, size, stacking and rotation follow ItemArrangementModel; the template (Themes/
    /// Generic.xaml) gives it a move thumb over the content and eight resize thumbs shown while it
    /// is selected. Selection goes through the canvas's SelectionService.
    /// </summary>
    public class DesignerItem : ContentControl, ISelectable, IGroupable
    {
        #region Dependency properties

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(DesignerItem),
                new FrameworkPropertyMetadata(false, OnIsSelectedChanged));

        public static readonly DependencyProperty ParentIDProperty =
            DependencyProperty.Register("ParentID", typeof(Guid), typeof(DesignerItem), new PropertyMetadata(Guid.Empty));

        public static readonly DependencyProperty IsGroupProperty =
            DependencyProperty.Register("IsGroup", typeof(bool), typeof(DesignerItem), new PropertyMetadata(false));

        public static readonly DependencyProperty IsLockProperty =
            DependencyProperty.Register("IsLock", typeof(bool), typeof(DesignerItem), new PropertyMetadata(false));

        public static readonly DependencyProperty ShowDecoratorProperty =
            DependencyProperty.Register("ShowDecorator", typeof(bool), typeof(DesignerItem), new PropertyMetadata(true));

        public static readonly DependencyProperty HideDecoratorAlwaysProperty =
            DependencyProperty.Register("HideDecoratorAlways", typeof(bool), typeof(DesignerItem), new PropertyMetadata(false));

        public static readonly DependencyProperty CanShowDecoratorProperty =
            DependencyProperty.Register("CanShowDecorator", typeof(bool), typeof(DesignerItem), new PropertyMetadata(true));

        public static readonly DependencyProperty ShowDragDecoratorProperty =
            DependencyProperty.Register("ShowDragDecorator", typeof(bool), typeof(DesignerItem), new PropertyMetadata(true));

        public static readonly DependencyProperty ShowCenterResizerProperty =
            DependencyProperty.Register("ShowCenterResizer", typeof(bool), typeof(DesignerItem), new PropertyMetadata(true));

        public static readonly DependencyProperty IsEditingProperty =
            DependencyProperty.Register("IsEditing", typeof(bool), typeof(DesignerItem), new PropertyMetadata(false));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public Guid ParentID
        {
            get { return (Guid)GetValue(ParentIDProperty); }
            set { SetValue(ParentIDProperty, value); }
        }

        public bool IsGroup
        {
            get { return (bool)GetValue(IsGroupProperty); }
            set { SetValue(IsGroupProperty, value); }
        }

        /// <summary>
        /// A locked item can't be selected, moved or copied.
        /// </summary>
        public bool IsLock
        {
            get { return (bool)GetValue(IsLockProperty); }
            set { SetValue(IsLockProperty, value); }
        }

        /// <summary>
        /// Resize frame shown while selected (hidden during a move).
        /// </summary>
        public bool ShowDecorator
        {
            get { return (bool)GetValue(ShowDecoratorProperty); }
            set { SetValue(ShowDecoratorProperty, value); }
        }

        /// <summary>
        /// Never show the resize frame (lines carry their own end handles).
        /// </summary>
        public bool HideDecoratorAlways
        {
            get { return (bool)GetValue(HideDecoratorAlwaysProperty); }
            set { SetValue(HideDecoratorAlwaysProperty, value); }
        }

        /// <summary>
        /// Content may turn the resize frame off for a while (image clipping).
        /// </summary>
        public bool CanShowDecorator
        {
            get { return (bool)GetValue(CanShowDecoratorProperty); }
            set { SetValue(CanShowDecoratorProperty, value); }
        }

        /// <summary>
        /// Move thumb laid over the content; off for contents that move themselves.
        /// </summary>
        public bool ShowDragDecorator
        {
            get { return (bool)GetValue(ShowDragDecoratorProperty); }
            set { SetValue(ShowDragDecoratorProperty, value); }
        }

        /// <summary>
        /// The four edge thumbs of the resize frame (the corners are always there).
        /// </summary>
        public bool ShowCenterResizer
        {
            get { return (bool)GetValue(ShowCenterResizerProperty); }
            set { SetValue(ShowCenterResizerProperty, value); }
        }

        /// <summary>
        /// While true the move thumb is off so the content (text) takes the mouse.
        /// </summary>
        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            set { SetValue(IsEditingProperty, value); }
        }

        #endregion

        private ArrangementModel itemArrangementModel;
        private readonly RotateTransform rotateTransform = new RotateTransform();

        static DesignerItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DesignerItem), new FrameworkPropertyMetadata(typeof(DesignerItem)));
        }

        public DesignerItem() : this(Guid.NewGuid())
        {
        }

        public DesignerItem(Guid id)
        {
            ID = id;
            AllowDrop = true;
            Focusable = true;
            // Rotation about the centre; the translate slot is what the fly animations move.
            RenderTransformOrigin = new Point(0.5, 0.5);
            RenderTransform = new TransformGroup { Children = { rotateTransform, new TranslateTransform() } };
            ItemArrangementModel = new ArrangementModel();
            Loaded += DesignerItem_Loaded;
        }

        #region Plain properties

        public Guid ID { get; set; }

        /// <summary>
        /// ID of the copy made by the last copy-drag of this item.
        /// </summary>
        public Guid CopyId { get; set; }

        public DesignerItemType ChildTypeExtend { get; set; }

        /// <summary>
        /// Where a placed picture came from.
        /// </summary>
        public SourceCategory SourceCategory { get; set; }

        /// <summary>
        /// Place, size, stacking and rotation. A new model is applied at once.
        /// </summary>
        public ArrangementModel ItemArrangementModel
        {
            get { return itemArrangementModel; }
            set
            {
                if (ReferenceEquals(itemArrangementModel, value)) return;
                if (itemArrangementModel != null)
                {
                    itemArrangementModel.PropertyChanged -= ItemArrangementModel_PropertyChanged;
                }
                itemArrangementModel = value;
                if (itemArrangementModel != null)
                {
                    itemArrangementModel.PropertyChanged += ItemArrangementModel_PropertyChanged;
                    rotateTransform.Angle = itemArrangementModel.RotateAngle;
                }
            }
        }

        /// <summary>
        /// Buttons of the item's function menu, and the second (unlock) menu.
        /// </summary>
        public ObservableCollection<FuncModel> ItemFuncModel { get; } = new ObservableCollection<FuncModel>();

        public ObservableCollection<FuncModel> ItemFuncModel2 { get; } = new ObservableCollection<FuncModel>();

        /// <summary>
        /// While true, dragging the item leaves a copy behind (see TwoNodeLine, ShapeManager).
        /// </summary>
        public bool CanCopy { get; set; }

        /// <summary>
        /// Width over height kept by shapes of fixed shape.
        /// </summary>
        public double ItemSacle { get; set; } = 1;

        /// <summary>
        /// Resize keeps the aspect ratio.
        /// </summary>
        public bool IsFixScale { get; set; }

        /// <summary>
        /// Height over width to keep when IsFixScale (0: the current ratio).
        /// </summary>
        public double OriginalProportion { get; set; }

        public bool CanResizeWidth { get; set; } = true;

        public bool CanResizeHeight { get; set; } = true;

        public bool AllowedRotate { get; set; } = true;

        /// <summary>
        /// Double click reaches the content (IDoubleClickBehavior) and starts text editing.
        /// </summary>
        public bool AllowDouleClick { get; set; } = true;

        public bool AllowFadeOut { get; set; } = true;

        /// <summary>
        /// The content is being clipped (image).
        /// </summary>
        public bool IsClipping { get; set; }

        /// <summary>
        /// An entrance animation of this item is running.
        /// </summary>
        public bool IsAnimationPlaying { get; set; }

        /// <summary>
        /// Set by a drag or resize, for the host to know the item changed.
        /// </summary>
        public bool IsPropertyChanged { get; set; }

        /// <summary>
        /// Edit in progress (move, resize) as told by the thumbs.
        /// </summary>
        public ActionType actionType { get; set; }

        /// <summary>
        /// Items carrying a link are not picked by the rubber band.
        /// </summary>
        public string Link { get; set; }

        public string ItemName { get; set; }

        /// <summary>
        /// File shown by the item, and the file to upload for it (a clip writes a new one).
        /// </summary>
        public string ImagePath { get; set; }

        public string UpLoadPath { get; set; }

        /// <summary>
        /// The picture is shown in the preview window.
        /// </summary>
        public bool IsPreviewForImage { get; set; }

        /// <summary>
        /// The item is being built from a page file.
        /// </summary>
        public bool IsItemLoad { get; set; }

        /// <summary>
        /// File name of the item's file (empty for items without one).
        /// </summary>
        public string Title
        {
            get { return Path.GetFileName(ImagePath ?? string.Empty); }
        }

        /// <summary>
        /// Names of the item's show-up, stress and disappear animations ("无": none).
        /// </summary>
        public AnimationNameModel ItemAnimationNameModel { get; set; }

        /// <summary>
        /// Of a group item: each child's width, height, left and top as fractions of the group's
        /// size, so the children follow when the group is resized.
        /// </summary>
        public Dictionary<DesignerItem, List<double>> OrgGroupScaleList { get; set; }

        /// <summary>
        /// Area the item covered on the page when it was grouped.
        /// </summary>
        public Rect ItemRect { get; set; }

        /// <summary>
        /// The item as last saved or loaded (page file element), to tell whether it changed since.
        /// </summary>
        public XElement LastRecordProperty { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// Raised once the item is removed from its page by a delete.
        /// </summary>
        public event EventHandler Deleted;

        /// <summary>
        /// Asks the owner to build the function menu of an item (raised on load, so copies get
        /// their own menus).
        /// </summary>
        public event Action<DesignerItem, object> AddFunc;

        public void OnAddFunc(DesignerItem item, object content)
        {
            AddFunc?.Invoke(item, content);
        }

        internal void OnDeleted()
        {
            Deleted?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Place and size

        /// <summary>
        /// Moves the item by a drag delta measured in the dragged element (which turns with the
        /// item), so the delta is turned back by the item's angle first.
        /// </summary>
        public void SetControlLocation(DesignerItem item, DragDeltaEventArgs e)
        {
            if (item == null || item.IsLock) return;
            Point delta = new RotateTransform(item.ItemArrangementModel.RotateAngle).Transform(new Point(e.HorizontalChange, e.VerticalChange));
            item.IsPropertyChanged = true;
            item.ItemArrangementModel.LocationX += delta.X;
            item.ItemArrangementModel.LocationY += delta.Y;
        }

        /// <summary>
        /// Puts the item where its arrangement model says (place and size).
        /// </summary>
        public void RefreshPosition(DesignerItem item)
        {
            if (item == null) return;
            ArrangementModel model = item.ItemArrangementModel;
            Canvas.SetLeft(item, model.LocationX);
            Canvas.SetTop(item, model.LocationY);
            if (model.Width > 0) item.Width = model.Width;
            if (model.Height > 0) item.Height = model.Height;
        }

        private void ItemArrangementModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "LocationX":
                    Canvas.SetLeft(this, itemArrangementModel.LocationX);
                    break;
                case "LocationY":
                    Canvas.SetTop(this, itemArrangementModel.LocationY);
                    break;
                case "ZIndex":
                    Panel.SetZIndex(this, itemArrangementModel.ZIndex);
                    break;
                case "RotateAngle":
                    rotateTransform.Angle = itemArrangementModel.RotateAngle;
                    break;
            }
        }

        /// <summary>
        /// Position, size and stacking set on the item itself are written back to the model
        /// (size in whole units); the model's size reaches the item through RefreshPosition.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (itemArrangementModel == null) return;
            if (e.Property == Canvas.LeftProperty)
            {
                if (!double.IsNaN((double)e.NewValue)) itemArrangementModel.LocationX = (double)e.NewValue;
            }
            else if (e.Property == Canvas.TopProperty)
            {
                if (!double.IsNaN((double)e.NewValue)) itemArrangementModel.LocationY = (double)e.NewValue;
            }
            else if (e.Property == WidthProperty)
            {
                double width = (double)e.NewValue;
                if (!double.IsNaN(width) && width >= 0) itemArrangementModel.Width = (uint)width;
            }
            else if (e.Property == HeightProperty)
            {
                double height = (double)e.NewValue;
                if (!double.IsNaN(height) && height >= 0) itemArrangementModel.Height = (uint)height;
            }
            else if (e.Property == Panel.ZIndexProperty)
            {
                itemArrangementModel.ZIndex = (int)e.NewValue;
            }
        }

        #endregion

        #region Selection and mouse

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (DesignerItem)d;
            if (item.Content is ISelectControl selectControl)
            {
                if ((bool)e.NewValue)
                    selectControl.Selected();
                else
                    selectControl.UnSelected();
            }
            if (!(bool)e.NewValue)
            {
                item.IsEditing = false;
            }
        }

        /// <summary>
        /// A press selects the item (Ctrl or Shift adds it to, or takes it out of, the selection).
        /// The event goes on to the content.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            DesignerCanvas designer = VisualTreeHelper.GetParent(this) as DesignerCanvas;
            if (designer == null || IsLock) return;
            if ((Keyboard.Modifiers & (ModifierKeys.Shift | ModifierKeys.Control)) != ModifierKeys.None)
            {
                if (IsSelected)
                    designer.SelectionService.RemoveFromSelection(this);
                else
                    designer.SelectionService.AddToSelection(this);
            }
            else if (!IsSelected)
            {
                designer.SelectionService.SelectItem(this);
            }
            Focus();
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (!AllowDouleClick || IsLock) return;
            if (Content is IDoubleClickBehavior doubleClick)
            {
                doubleClick.OnDoubleClick();
            }
            else if (IsSelected)
            {
                IsEditing = true;
            }
        }

        private void DesignerItem_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= DesignerItem_Loaded;
            OnAddFunc(this, Content);
        }

        #endregion

        #region Copy

        /// <summary>
        /// A new item (new ID) with this item's place, size and flags and a copy of its shape or
        /// line. CopyId of this item is set to the copy's ID.
        /// </summary>
        public DesignerItem Clone()
        {
            DesignerItem copy = new DesignerItem();
            copy.ChildTypeExtend = ChildTypeExtend;
            copy.Width = Width;
            copy.Height = Height;
            copy.ItemArrangementModel = new ArrangementModel
            {
                LocationX = ItemArrangementModel.LocationX,
                LocationY = ItemArrangementModel.LocationY,
                Width = ItemArrangementModel.Width,
                Height = ItemArrangementModel.Height,
                RotateAngle = ItemArrangementModel.RotateAngle,
                ZIndex = ItemArrangementModel.ZIndex
            };
            copy.RefreshPosition(copy);
            copy.ShowDecorator = ShowDecorator;
            copy.HideDecoratorAlways = HideDecoratorAlways;
            copy.ShowDragDecorator = ShowDragDecorator;
            copy.ShowCenterResizer = ShowCenterResizer;
            copy.IsFixScale = IsFixScale;
            copy.ItemSacle = ItemSacle;
            copy.OriginalProportion = OriginalProportion;
            copy.CanResizeWidth = CanResizeWidth;
            copy.CanResizeHeight = CanResizeHeight;
            copy.AllowedRotate = AllowedRotate;
            copy.ItemName = ItemName;
            if (Content is TwoNodeLine line)
            {
                TwoNodeLine lineCopy = line.Clone();
                lineCopy.Data.Item = copy;
                copy.Content = lineCopy;
            }
            else if (Content is CommonShape shape)
            {
                CommonShape shapeCopy = shape.Clone();
                shapeCopy.Data.Item = copy;
                copy.Content = shapeCopy;
            }
            CopyId = copy.ID;
            return copy;
        }

        /// <summary>
        /// Gives a copy of this item the same animations, each as a new step after the last one.
        /// </summary>
        public void OnCopyAnimation(DesignerItem copy)
        {
            DesignerCanvas designer = (VisualTreeHelper.GetParent(this) ?? Parent) as DesignerCanvas;
            if (designer == null || copy == null) return;
            AnimationService service = designer.AnimationService;
            foreach (AnimationModel model in service.ListAnimationModel.Where(m => m.AnimationItem == this).ToList())
            {
                int index = service.ListAnimationModel.Count > 0 ? service.ListAnimationModel.Max(m => m.AnimationIndex) + 1 : 1;
                service.CreateAnimation(new AnimationModel
                {
                    AnimationItem = copy,
                    AnimationName = model.AnimationName,
                    AnimationType = model.AnimationType,
                    AnimationIndex = index,
                    ItemName = copy.ItemName
                });
            }
        }

        #endregion
    }
}
