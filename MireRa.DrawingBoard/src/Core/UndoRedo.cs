/*
 * Keeps a bounded undo/redo history for edits made on a DesignerCanvas. Each history entry is a
 * batch of ChangeRepresentationObject records, and a batch is always undone or redone as one unit.
 * Callers build records with the PushInUndoFor* factories and store a finished batch with
 * InsertObjectforUndoRedo. Undo and Redo pop the newest batch and apply each record to the canvas
 * held in Container. While applying, they build the opposite records and push them as a batch onto
 * the other stack, so a batch can move back and forth between the two stacks.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MireRa.CommonUtils;
using MireRa.DrawingBoard.Core.Model;
using MireRa.DrawingBoard.Interface;
using MireRa.DrawingBoard.Model;
using ActionType = MireRa.DrawingBoard.Core.Model.ActionType;

namespace MireRa.DrawingBoard.Core
{
    /// <summary>
    /// Both stacks are lists whose last element is the top. Every push in this class first trims
    /// the list to stay under REDOLISTLENGTH, so each stack holds at most one batch at any time.
    /// </summary>
    public class UndoRedo : IUndoRedo
    {
        /// <summary>
        /// Canvas that records are applied to. It is also the collection that Container.Children
        /// checks for membership. It must be assigned through Container before Undo or Redo runs,
        /// because both dereference it.
        /// </summary>
        private DesignerCanvas _designerCanvas;

        /// <summary>
        /// 保存最大的操作个数
        /// </summary>
        private const int REDOLISTLENGTH = 1;

        /// <summary>
        /// 执行Redo操作的队列，当执行redo操作的时候，将要执行的操作出栈
        /// 由于redo操作本身要支持undo，所以在执行redo的同时，要生成undo操作将该操作生成的反操作入栈
        /// </summary>
        private List<List<ChangeRepresentationObject>> redoStack = new List<List<ChangeRepresentationObject>>();
        /// <summary>
        /// 执行Undo操作的队列，当执行undo操作的时候，将要执行的操作出栈
        /// 由于undo操作本身要支持redo，所以在执行undo的同时，要生成redo操作将该操作生成的反操作入栈
        /// </summary>
        private List<List<ChangeRepresentationObject>> undoStack = new List<List<ChangeRepresentationObject>>();

        /// <summary>
        /// Starts with both histories empty.
        /// </summary>
        public UndoRedo()
        {
            undoStack.Clear();
            redoStack.Clear();
        }

        /// <summary>
        /// 清空redo操作队列
        /// </summary>
        public void clearRedo()
        {
            // With the redo stack empty, Redo returns at once until a later Undo pushes a batch
            // again.
            redoStack.Clear();
        }

        /// <summary>
        /// 清空undo操作队列
        /// </summary>
        public void clearUnRedo()
        {
            // Drops the stored undo batch, so the next Undo returns without changing the canvas.
            undoStack.Clear();
        }

        /// <summary>
        /// 获取redo队列长度
        /// </summary>
        /// <returns></returns>
        public int GetRedoStackCount()
        {
            // Given the push cap, this is 0 or 1.
            return redoStack.Count;
        }

        /// <summary>
        /// 获取undo队列长度
        /// </summary>
        /// <returns></returns>
        public int GetUndoStackCount()
        {
            // Given the push cap, this is 0 or 1.
            return undoStack.Count;
        }

        /// <summary>
        /// 当前操作入undo队列，同时清空redo队列
        /// </summary>
        /// <param name="objects"></param>
        public void InsertObjectforUndoRedo(List<ChangeRepresentationObject> objects)
        {
            // Enforces the cap by dropping the oldest batch at index 0 before adding. With
            // REDOLISTLENGTH = 1, a stack holding [A] becomes [B] when B is inserted.
            if (undoStack != null && undoStack.Count >= REDOLISTLENGTH)
            {
                undoStack.RemoveAt(0);
            }
            undoStack.Add(objects);
            // A new edit branches away from any undone state, so the stored redo batch can no
            // longer be replayed and is discarded.
            redoStack.Clear();
        }

        /// <summary>
        /// 删除操作时，写入undo操作，下同
        /// </summary>
        /// <param name="frameworkElement"></param>
        /// <returns></returns>
        public ChangeRepresentationObject PushInUndoForDelete(FrameworkElement frameworkElement)
        {
            // Like the other PushInUndoFor* methods, this only builds a record and pushes nothing.
            // The caller collects records into a list and passes it to InsertObjectforUndoRedo. A
            // Delete record means the element was removed: Undo puts it back and Redo removes it
            // again.
            return new ChangeRepresentationObject()
            { Action = ActionType.Delete, UiElement = frameworkElement };
        }

        public ChangeRepresentationObject PushInUndoForInsert(FrameworkElement frameworkElement)
        {
            // An Insert record means the element was added: Undo removes it and Redo adds it back
            // if it is not already on the canvas.
            return new ChangeRepresentationObject()
            { Action = ActionType.Insert, UiElement = frameworkElement };
        }

        public ChangeRepresentationObject PushInUndoForMove(Point margin,FrameworkElement frameworkElement)
        {
            // A move only needs the position to restore, so the size fields are set to zero. Move
            // handling reads only Margin.
            return new ChangeRepresentationObject() {Action=ActionType.Move,Margin= margin, height = 0, Width = 0, UiElement=frameworkElement };
        }

        public ChangeRepresentationObject PushInUndoForResize(Point margin, double width, double height, FrameworkElement frameworkElement)
        {
            // Margin holds the Canvas.Left/Top position and width/height hold the size. Applying
            // the record restores all four.
            return new ChangeRepresentationObject() { Action = ActionType.Resize, Margin = margin, height = height, Width = width, UiElement = frameworkElement };
        }

        public ChangeRepresentationObject PushInUndoForRotate(Point margin, double originAngle, double finalAngle, Point originPos, FrameworkElement UIelement)
        {
            // One Rotate record serves both directions. Undo applies OriginAngle at OriginPoint,
            // and Redo applies FinalAngle at Margin, so the inverse record carries the same
            // values.
            return new ChangeRepresentationObject() { Action = ActionType.Rotate, Margin = margin, OriginAngle = originAngle, OriginPoint = originPos, FinalAngle = finalAngle, UiElement = UIelement };
        }

        public ChangeRepresentationObject PushInUndoForGroup(FrameworkElement groupItem,List<FrameworkElement> childItems,DesignerCanvas groupItemParent)
        {
            // GroupItem is the container element, ChildItems are the members whose ParentID links
            // to it, and groupItemParent is the canvas the group is added to.
            return new ChangeRepresentationObject() { Action = ActionType.Group, GroupItem=groupItem, ChildItems=childItems,GroupItemParent=groupItemParent };
        }

        public ChangeRepresentationObject PushInUndoForUnGroup(FrameworkElement groupItem, List<FrameworkElement> childItems, DesignerCanvas groupItemParent)
        {
            // Mirror of a Group record. Undo of an UnGroup rebuilds the group, and Redo dissolves
            // it again.
            return new ChangeRepresentationObject() { Action = ActionType.UnGroup, GroupItem = groupItem, ChildItems = childItems, GroupItemParent = groupItemParent };
        }

        public ChangeRepresentationObject PushInUndoForPlateChange(List<FrameworkElement> oldChildItems, List<FrameworkElement> childItems, DesignerCanvas groupItemParent)
        {
            // Applying a PlateChange adds every element in oldChildItems to the canvas and removes
            // every element in childItems.
            return new ChangeRepresentationObject() { Action = ActionType.PlateChange, OldChildItems = oldChildItems, ChildItems = childItems, GroupItemParent = groupItemParent };
        }

        public ChangeRepresentationObject PushInUndoForPlateControlChange(FrameworkElement oldContent, FrameworkElement newItem, DesignerCanvas groupItemParent)
        {
            // oldContent is the content to place into newItem when the record is applied.
            return new ChangeRepresentationObject() { Action = ActionType.PlateControlChange, OldContent = oldContent, UiElement = newItem, GroupItemParent = groupItemParent };
        }

        public ChangeRepresentationObject PushInUndoForChangeStyle(FrameworkElement frameworkElement, string StyleName, string StyleValue)
        {
            // StyleName selects which style branch Undo and Redo run, and StyleValue is the color
            // string they apply.
            return new ChangeRepresentationObject
            { Action = ActionType.ChangeStyle, StyleName = StyleName, StyleValue = StyleValue, UiElement = frameworkElement };
        }

        /// <summary>
        /// 执行level次的redo操作
        /// </summary>
        /// <param name="level">redo的次数</param>
        public void Redo(int level)
        {
            // Runs up to level batches and stops early once the redo stack is empty. A level of
            // zero or less does nothing. Because each stack holds at most one batch, a level of 2
            // applies one batch and the second pass returns.
            for (int i = 1; i <= level; i++)
            {
                //redo队列为空，则直接返回
                if (redoStack.Count == 0)
                {
                    return;
                }

                //redoStack不为空，获取出要执行的操作对象
                List<ChangeRepresentationObject> hm = null;
                if (redoStack != null)
                {
                    // Takes the top (last) batch and removes it, so the same batch is never
                    // replayed twice.
                    hm = redoStack[redoStack.Count - 1];
                    redoStack.RemoveAt(redoStack.Count - 1);

                }
                //创建一个undo操作队列
                List<ChangeRepresentationObject> redoActs = new List<ChangeRepresentationObject>();
                // Records are applied in their stored order, and each branch records its inverse
                // before or after changing the element.
                foreach (ChangeRepresentationObject CRobjects in hm)
                {
                    if (CRobjects.Action == Model.ActionType.Delete)
                    {
                        // Redo of a Delete removes the element again. The same Delete record then
                        // goes onto the undo batch so Undo can restore it.
                        _designerCanvas.RemoveWrapper(CRobjects.UiElement as DesignerItem);
                        redoActs.Add(PushInUndoForDelete(CRobjects.UiElement));
                    }
                    else if (CRobjects.Action == Model.ActionType.Insert)
                    {
                        // The insert is skipped when the element is already on the canvas. In that
                        // case no record is produced, so a later Undo will not remove it.
                        if (!Container.Children.Contains(CRobjects.UiElement as UIElement))
                        {
                            _designerCanvas.AddWrapper(CRobjects.UiElement as DesignerItem);
                            redoActs.Add(PushInUndoForInsert(CRobjects.UiElement));
                        }
                    }
                    else if (CRobjects.Action == Model.ActionType.Resize)
                    {
                        // Elements no longer on the canvas are skipped, and nothing is recorded
                        // for them.
                        if (Container.Children.Contains(CRobjects.UiElement as FrameworkElement))
                        {
                            // Captures the element's current rendered offset and size before
                            // overwriting them, so the undo record can bring them back.
                            Point lastMargin = new Point((Convert.ToDouble(VisualTreeHelper.GetOffset(CRobjects.UiElement).X)),
                                (Convert.ToDouble(VisualTreeHelper.GetOffset(CRobjects.UiElement).Y)));
                            redoActs.Add(PushInUndoForResize(lastMargin, CRobjects.UiElement.Width, CRobjects.UiElement.Height, CRobjects.UiElement));
                            // Moves the element to the stored position, then applies the stored
                            // size.
                            CRobjects.UiElement.SetValue(Canvas.LeftProperty, CRobjects.Margin.X);
                            CRobjects.UiElement.SetValue(Canvas.TopProperty, CRobjects.Margin.Y);
                            CRobjects.UiElement.Width = CRobjects.Width;
                            CRobjects.UiElement.Height = CRobjects.height;
                        }
                    }
                    else if (CRobjects.Action == Model.ActionType.Move)
                    {
                        // Redo only moves elements still present on the canvas, and absent ones
                        // produce no record.
                        if (Container.Children.Contains(CRobjects.UiElement as FrameworkElement))
                        {
                            // The current offset becomes the position that Undo will restore.
                            Point lastMargin = new Point((Convert.ToDouble(VisualTreeHelper.GetOffset(CRobjects.UiElement).X)),
                                (Convert.ToDouble(VisualTreeHelper.GetOffset(CRobjects.UiElement).Y)));
                            redoActs.Add(PushInUndoForMove(lastMargin,CRobjects.UiElement));
                            CRobjects.UiElement.SetValue(Canvas.LeftProperty, CRobjects.Margin.X);
                            CRobjects.UiElement.SetValue(Canvas.TopProperty, CRobjects.Margin.Y);
                        }
                    }
                    else if (CRobjects.Action == Model.ActionType.Rotate)
                    {
                        // The record is re-pushed with unchanged angles and points, because Undo
                        // reads the origin values and Redo reads the final values.
                        ChangeRepresentationObject _undoAct = PushInUndoForRotate(CRobjects.Margin, CRobjects.OriginAngle, CRobjects.FinalAngle, CRobjects.OriginPoint, CRobjects.UiElement);
                        if (_undoAct != null)
                        {
                            redoActs.Add(_undoAct);
                        }
                        (CRobjects.UiElement as DesignerItem).ItemArrangementModel.RotateAngle = CRobjects.FinalAngle;
                        // Redo places the element at Margin, the position that goes with
                        // FinalAngle.
                        CRobjects.UiElement.SetValue(Canvas.LeftProperty, CRobjects.Margin.X);
                        CRobjects.UiElement.SetValue(Canvas.TopProperty, CRobjects.Margin.Y);
                    }
                    else if (CRobjects.Action == Model.ActionType.Group)
                    {
                        ChangeRepresentationObject _undoAct = PushInUndoForGroup(CRobjects.GroupItem, CRobjects.ChildItems, CRobjects.GroupItemParent);
                        if (_undoAct != null)
                        {
                            redoActs.Add(_undoAct);
                        }
                        // Rebuilds the group: the stored group element is flagged as a group and
                        // put back on its parent canvas.
                        DesignerItem groupItem = (DesignerItem)CRobjects.GroupItem;
                        groupItem.IsGroup = true;
                        CRobjects.GroupItemParent.Children.Add(groupItem);
                        List<FrameworkElement> childItems = new List<FrameworkElement>();
                        foreach(DesignerItem item in CRobjects.ChildItems)
                        {
                            // Relinks each member to the group through its ID, then the group
                            // becomes the selection.
                            item.ParentID = groupItem.ID;
                            childItems.Add(item);
                        }
                        CRobjects.GroupItemParent.SelectionService.SelectItem(groupItem);
                    }
                    else if (CRobjects.Action == Model.ActionType.UnGroup)
                    {
                        // The same group, members and parent are recorded so Undo can rebuild the
                        // group.
                        ChangeRepresentationObject _undoAct = PushInUndoForUnGroup(CRobjects.GroupItem, CRobjects.ChildItems, CRobjects.GroupItemParent);
                        if (_undoAct != null)
                        {
                            redoActs.Add(_undoAct);
                        }
                        foreach (DesignerItem item in CRobjects.ChildItems)
                        {
                            // Guid.Empty detaches each member from the group before the group
                            // element is removed from whichever canvas currently holds it.
                            item.ParentID = Guid.Empty;
                        }
                        (CRobjects.GroupItem.Parent as DesignerCanvas).Children.Remove(CRobjects.GroupItem);
                    }
                    else if (CRobjects.Action == Model.ActionType.PlateChange)
                    {
                        // The two lists are filled in swapped roles, so the recorded inverse
                        // reverses this step. For example, with OldChildItems=[A] and
                        // ChildItems=[B], A is added and B removed, and the record stores Old=[B],
                        // Child=[A], so applying that record adds B and removes A.
                        List<FrameworkElement> oldChilds = new List<FrameworkElement>();
                        List<FrameworkElement> childs = new List<FrameworkElement>();
                        foreach (DesignerItem item in CRobjects.OldChildItems)
                        {
                            _designerCanvas.AddWrapper(item);
                            childs.Add(item);
                        }
                        foreach (DesignerItem item in CRobjects.ChildItems)
                        {
                            _designerCanvas.RemoveWrapper(item);
                            oldChilds.Add(item);
                        }
                        ChangeRepresentationObject _undoAct = PushInUndoForPlateChange(oldChilds,childs,CRobjects.GroupItemParent);
                        if (_undoAct != null)
                        {
                            redoActs.Add(_undoAct);
                        }

                    }
                    else if (CRobjects.Action == Model.ActionType.PlateControlChange)
                    {
                        // Content swaps only work on DesignerItem elements, and anything else is
                        // skipped with no record.
                        var element = CRobjects.UiElement as DesignerItem;
                        if (element != null)
                        {
                            // Keeps the content being replaced so the inverse record can swap it
                            // back in.
                            var oldContent = element.Content as UserControl;
                            element.Content = CRobjects.OldContent;
                            // Content that implements ILoadControl is asked to load its resources
                            // after it is reattached.
                            if (element.Content is ILoadControl)
                            {
                                (element.Content as ILoadControl).LoadResource();
                            }
                            ChangeRepresentationObject _undoAct = PushInUndoForPlateControlChange(oldContent, element, CRobjects.GroupItemParent);
                            if (_undoAct != null)
                            {
                                redoActs.Add(_undoAct);
                            }
                            // Clears the canvas item list and the selection, then selects only the
                            // changed element so the selection reflects the swapped content.
                            _designerCanvas.CurrentItemList = null;
                            _designerCanvas.SelectionService.ClearSelection();
                            _designerCanvas.SelectionService.CurrentSelection.Clear();
                            _designerCanvas.SelectionService.AddToSelection(element);
                        }

                    }
                    else if (CRobjects.Action == Model.ActionType.ChangeStyle)
                    {
                        var element = CRobjects.UiElement as DesignerItem;
                        // Style changes apply only to DesignerItem elements currently on the
                        // canvas.
                        if (element != null && Container.Children.Contains(CRobjects.UiElement as FrameworkElement))
                        {
                            redoActs.Add(PushInUndoForChangeStyle(CRobjects.UiElement, CRobjects.StyleName, CRobjects.StyleValue));

                            var userControl = (CRobjects.UiElement as DesignerItem).Content as UserControl;
                            // Only "Background" changes anything: the "Foreground" case and any
                            // other name only record the style.
                            switch (CRobjects.StyleName)
                            {
                                case "Foreground":
                                    break;
                                case "Background":
                                    var styleModel =GetStylesItemModel(element, userControl);
                                    // When StyleValue is empty, the brush is set to null.
                                    // Otherwise it is set to a solid brush built from the color
                                    // string by Utils.ToColor.
                                    if (CRobjects.StyleValue == "")
                                    {
                                        styleModel.BorderBrush = null;
                                    }
                                    else
                                    {
                                        styleModel.BorderBrush = new SolidColorBrush(Utils.ToColor(CRobjects.StyleValue));
                                    }
                                    
                                    break;

                            }
                        }
                    }

                }
                // A batch whose records were all skipped produces nothing. The popped batch is
                // then gone from both stacks.
                if (redoActs.Count > 0)
                {
                    // The same cap as InsertObjectforUndoRedo applies: the oldest undo batch is
                    // dropped before the new one is added. Redo does not clear the redo stack.
                    if (undoStack != null && undoStack.Count >= REDOLISTLENGTH)
                    {
                        undoStack.RemoveAt(0);
                    }
                    undoStack.Add(redoActs);
                }
            }
        }

        /// <summary>
        /// Returns a newly constructed StylesItemModel. The switch on ChildTypeExtend changes
        /// nothing for Table or Shape, so every item gets a default model.
        /// </summary>
        private StylesItemModel GetStylesItemModel(DesignerItem designerItem,UserControl userControl)
        {
            StylesItemModel styleModel=new StylesItemModel();
            switch (designerItem.ChildTypeExtend)
            {
                case DesignerItemType.Table:
                    break;
                case DesignerItemType.Shape:
                    break;
            }
            return styleModel;
        }

        /// <summary>
        /// 删除操作时，写入redo操作，下同
        /// </summary>
        /// <param name="frameworkElement"></param>
        /// <returns></returns>
        public ChangeRepresentationObject RedoPushInUnDoForDelete(FrameworkElement frameworkElement)
        {
            // The RedoPush* factories build the same records as their PushInUndoFor* counterparts.
            // Undo uses them for the records it pushes onto the redo stack.
            return new ChangeRepresentationObject() { Action = ActionType.Delete, UiElement = frameworkElement };
        }

        public ChangeRepresentationObject RedoPushInUnDoForInsert(FrameworkElement frameworkElement)
        {
            return new ChangeRepresentationObject() { Action = ActionType.Insert, UiElement = frameworkElement };
        }

        public ChangeRepresentationObject RedoPushInUnDoForMove(Point margin, FrameworkElement frameworkElement)
        {
            return new ChangeRepresentationObject() { Action = ActionType.Move, Margin = margin, height = 0, Width = 0, UiElement = frameworkElement };
        }

        public ChangeRepresentationObject RedoPushInUnDoForResize(Point margin, double width, double height, FrameworkElement frameworkElement)
        {
            // Field order differs from PushInUndoForResize, but the record built is the same.
            return new ChangeRepresentationObject() { Margin = margin, height = height, Width = width, UiElement = frameworkElement, Action = ActionType.Resize };

        }

        public ChangeRepresentationObject RedoPushInUnDoForRotate(Point margin, double originAngle, double finalAngle, Point originPoint, FrameworkElement UIelement)
        {
            return new ChangeRepresentationObject() { Action = ActionType.Rotate, Margin = margin, OriginAngle = originAngle, OriginPoint = originPoint, FinalAngle = finalAngle, UiElement = UIelement };
        }

        public ChangeRepresentationObject RedoPushInUnDoForGroup(FrameworkElement groupItem, List<FrameworkElement> childItems, DesignerCanvas groupItemParent)
        {
            return new ChangeRepresentationObject()
            { Action = ActionType.Group, GroupItem = groupItem, GroupItemParent = groupItemParent, ChildItems = childItems };

        }

        public ChangeRepresentationObject RedoPushInUnDoForUnGroup(FrameworkElement groupItem, List<FrameworkElement> childItems, DesignerCanvas groupItemParent)
        {
            return new ChangeRepresentationObject()
            {
                Action = ActionType.UnGroup,
                GroupItem = groupItem,
                GroupItemParent = groupItemParent,
                ChildItems = childItems
            };

        }

        public ChangeRepresentationObject RedoPushUndoForPlateChange(List<FrameworkElement> oldChildItems, List<FrameworkElement> childItems, DesignerCanvas groupItemParent)
        {
            // The parameters have the same meaning as in PushInUndoForPlateChange: when the record
            // is applied, oldChildItems are added back and childItems are removed.
            return new ChangeRepresentationObject() { Action = ActionType.PlateChange, OldChildItems = oldChildItems, ChildItems = childItems, GroupItemParent = groupItemParent };
        }

        public ChangeRepresentationObject RedoUndoForPlateControlChange(FrameworkElement oldContent, FrameworkElement newItem, DesignerCanvas groupItemParent)
        {
            // Same as PushInUndoForPlateControlChange: applying the record swaps oldContent into
            // newItem.
            return new ChangeRepresentationObject() { Action = ActionType.PlateControlChange, OldContent = oldContent, UiElement = newItem,GroupItemParent = groupItemParent};
        }

        public ChangeRepresentationObject RedoUndoForChangeStyle(FrameworkElement frameworkElement, string StyleName, string StyleValue)
        {
            return new ChangeRepresentationObject
            { Action = ActionType.ChangeStyle, StyleName = StyleName, StyleValue = StyleValue, UiElement = frameworkElement };

        }

        /// <summary>
        /// 执行level次的undo操作
        /// </summary>
        /// <param name="level">undo的次数</param>
        public void Undo(int level)
        {

            // Mirror of Redo. It undoes up to level batches, stops when the undo stack is empty,
            // and moves each undone batch's inverse onto the redo stack.
            for (int i = 1; i <= level; i++)
            {
                //undo队列为空，则直接返回
                if (undoStack.Count == 0)
                {
                    return;
                }

                //undoStack不为空，获取出要执行的操作对象
                List<ChangeRepresentationObject> hm = null;
                if (redoStack != null)
                {
                    // Pops the newest undo batch, which is the last element.
                    hm = undoStack[undoStack.Count - 1];
                    undoStack.RemoveAt(undoStack.Count - 1);
                }
                //创建一个redo操作队列
                List<ChangeRepresentationObject> redoActs = new List<ChangeRepresentationObject>();
                // Each record is applied in stored order, and its redo counterpart is collected
                // into redoActs.
                foreach (ChangeRepresentationObject CRobjects in hm)
                {
                    if (CRobjects.Action == Model.ActionType.Delete)
                    {
                        // Puts a deleted element back only if it is not already on the canvas.
                        // Otherwise the record is dropped and no redo entry is made.
                        if (!Container.Children.Contains(CRobjects.UiElement as UIElement))
                        {
                            _designerCanvas.AddWrapper(CRobjects.UiElement as DesignerItem);
                            var design = CRobjects.UiElement as DesignerItem;
                            // Restored content that implements ILoadControl reloads its resources
                            // after being re-added.
                            if (design.Content is ILoadControl)
                            {
                                (design.Content as ILoadControl).LoadResource();
                            }
                            redoActs.Add(RedoPushInUnDoForDelete(CRobjects.UiElement));
                        }
                    }
                    else if (CRobjects.Action == Model.ActionType.Insert)
                    {
                        // Undo of an insert removes the element and records an Insert, so Redo can
                        // add it back.
                        _designerCanvas.RemoveWrapper(CRobjects.UiElement as DesignerItem);
                        redoActs.Add(RedoPushInUnDoForInsert(CRobjects.UiElement));
                    }
                    else if (CRobjects.Action == Model.ActionType.Resize)
                    {
                        // Only elements still on the canvas are resized back.
                        if (Container.Children.Contains(CRobjects.UiElement as FrameworkElement))
                        {
                            // Saves the current position and size for Redo before restoring the
                            // stored size and position.
                            Point lastMargin = new Point((Convert.ToDouble(VisualTreeHelper.GetOffset(CRobjects.UiElement).X)),
                                (Convert.ToDouble(VisualTreeHelper.GetOffset(CRobjects.UiElement).Y)));
                            redoActs.Add(RedoPushInUnDoForResize(lastMargin, CRobjects.UiElement.Width, CRobjects.UiElement.Height, CRobjects.UiElement));
                            // Undo sets the size first and then the position.
                            CRobjects.UiElement.Width = CRobjects.Width;
                            CRobjects.UiElement.Height = CRobjects.height;
                            CRobjects.UiElement.SetValue(Canvas.LeftProperty, CRobjects.Margin.X);
                            CRobjects.UiElement.SetValue(Canvas.TopProperty, CRobjects.Margin.Y);
                        }
                    }
                    else if (CRobjects.Action == Model.ActionType.Move)
                    {
                        // Unlike Redo, this branch does not check that the element is on the
                        // canvas before reading its offset and moving it.
                        Point lastMargin = new Point((Convert.ToDouble(VisualTreeHelper.GetOffset(CRobjects.UiElement).X)),
                                (Convert.ToDouble(VisualTreeHelper.GetOffset(CRobjects.UiElement).Y)));
                        // The offset read just before the move becomes the position that Redo will
                        // restore.
                        redoActs.Add(RedoPushInUnDoForMove(lastMargin, CRobjects.UiElement));
                        CRobjects.UiElement.SetValue(Canvas.LeftProperty, CRobjects.Margin.X);
                        CRobjects.UiElement.SetValue(Canvas.TopProperty, CRobjects.Margin.Y);
                    }
                    else if (CRobjects.Action == Model.ActionType.Rotate)
                    {
                        // The unchanged record goes onto the redo batch, so Redo can later apply
                        // FinalAngle at Margin.
                        ChangeRepresentationObject _undoAct = RedoPushInUnDoForRotate(CRobjects.Margin, CRobjects.OriginAngle, CRobjects.FinalAngle, CRobjects.OriginPoint, CRobjects.UiElement);
                        if (_undoAct != null)
                        {
                            redoActs.Add(_undoAct);
                        }
                        (CRobjects.UiElement as DesignerItem).ItemArrangementModel.RotateAngle = CRobjects.OriginAngle;
                        // Undo uses OriginPoint, the position that went with the original angle,
                        // instead of Margin.
                        CRobjects.UiElement.SetValue(Canvas.LeftProperty, CRobjects.OriginPoint.X);
                        CRobjects.UiElement.SetValue(Canvas.TopProperty, CRobjects.OriginPoint.Y);
                    }
                    else if (CRobjects.Action == Model.ActionType.Group)
                    {
                        ChangeRepresentationObject _redoAct = RedoPushInUnDoForGroup(CRobjects.GroupItem, CRobjects.ChildItems, CRobjects.GroupItemParent);
                        if (_redoAct != null)
                        {
                            redoActs.Add(_redoAct);
                        }
                        
                        
                        // Undoing a grouping detaches each member with Guid.Empty, then removes
                        // the group element from the canvas that currently holds it.
                        foreach (DesignerItem item in CRobjects.ChildItems)
                        {
                            item.ParentID = Guid.Empty;
                        }
                         (CRobjects.GroupItem.Parent as DesignerCanvas).Children.Remove(CRobjects.GroupItem);
                    }
                    else if (CRobjects.Action == Model.ActionType.UnGroup)
                    {
                        ChangeRepresentationObject _redoAct = RedoPushInUnDoForUnGroup(CRobjects.GroupItem, CRobjects.ChildItems, CRobjects.GroupItemParent);

                        if (_redoAct != null)
                        {
                            redoActs.Add(_redoAct);
                        }
                        // Undoing an ungroup rebuilds the group: it is flagged, re-added to its
                        // parent canvas, members are relinked by ID, and the group is selected.
                        DesignerItem groupItem = (DesignerItem)CRobjects.GroupItem;
                        groupItem.IsGroup = true;
                        CRobjects.GroupItemParent.Children.Add(groupItem);
                        List<FrameworkElement> childItems = new List<FrameworkElement>();
                        foreach (DesignerItem item in CRobjects.ChildItems)
                        {
                            item.ParentID = groupItem.ID;
                            childItems.Add(item);
                        }
                        CRobjects.GroupItemParent.SelectionService.SelectItem(groupItem);
                    }
                    else if (CRobjects.Action == Model.ActionType.PlateChange)
                    {
                        // Performs the same swap as Redo. OldChildItems are added and ChildItems
                        // removed, and the recorded roles are reversed so Redo undoes this step.
                        List<FrameworkElement> oldChilds = new List<FrameworkElement>();
                        List<FrameworkElement> childs = new List<FrameworkElement>();
                        foreach (DesignerItem item in CRobjects.OldChildItems)
                        {
                            _designerCanvas.AddWrapper(item);
                            childs.Add(item);
                        }
                        foreach (DesignerItem item in CRobjects.ChildItems)
                        {
                            _designerCanvas.RemoveWrapper(item);
                            oldChilds.Add(item);
                        }
                        ChangeRepresentationObject _redoAct = RedoPushUndoForPlateChange(oldChilds,childs,CRobjects.GroupItemParent);
                        if (_redoAct != null)
                        {
                            redoActs.Add(_redoAct);
                        }

                    }
                    else if (CRobjects.Action == Model.ActionType.PlateControlChange)
                    {
                        // Swaps the stored content back into the item and keeps the replaced
                        // content for Redo.
                        var element = CRobjects.UiElement as DesignerItem;
                        if (element != null)
                        {
                            var oldContent = element.Content as UserControl;
                            element.Content = CRobjects.OldContent;
                            if (element.Content is ILoadControl)
                            {
                                (element.Content as ILoadControl).LoadResource();
                            }
                            ChangeRepresentationObject _redoAct = RedoUndoForPlateControlChange(oldContent, element, CRobjects.GroupItemParent);
                            if (_redoAct != null)
                            {
                                redoActs.Add(_redoAct);
                            }
                            // Resets the canvas item list and selection so only the item whose
                            // content changed is selected.
                            _designerCanvas.CurrentItemList = null;
                            _designerCanvas.SelectionService.ClearSelection();
                            _designerCanvas.SelectionService.CurrentSelection.Clear();
                            _designerCanvas.SelectionService.AddToSelection(element);
                        }

                    }
                    else if (CRobjects.Action == Model.ActionType.ChangeStyle)
                    {
                        // Only DesignerItem elements still on the canvas are handled, and the
                        // record is re-pushed with the same name and value.
                        var element = CRobjects.UiElement as DesignerItem;
                        if (element != null && Container.Children.Contains(CRobjects.UiElement as FrameworkElement))
                        {
                            redoActs.Add(RedoUndoForChangeStyle(CRobjects.UiElement, CRobjects.StyleName, CRobjects.StyleValue));

                            var userControl = (CRobjects.UiElement as DesignerItem).Content as UserControl;
                            switch (CRobjects.StyleName)
                            {
                                case "Foreground":
                                    break;
                                case "Background":
                                    var styleModel = GetStylesItemModel(element, userControl);
                                    // When StyleValue is empty, the brush is set to null.
                                    // Otherwise it is set to a solid brush built from the color
                                    // string by Utils.ToColor.
                                    if (CRobjects.StyleValue == "")
                                    {
                                        styleModel.BorderBrush = null;
                                    }
                                    else
                                    {
                                        styleModel.BorderBrush = new SolidColorBrush(Utils.ToColor(CRobjects.StyleValue));
                                    }
                                    break;

                            }
                        }
                    }
                }
                // Only a non-empty inverse batch is stored. The cap drops the existing redo batch
                // first, so only the newest undone batch can be redone.
                if (redoActs.Count > 0)
                {
                    if (redoStack != null && redoStack.Count >= REDOLISTLENGTH)
                    {
                        redoStack.RemoveAt(0);
                    }
                    redoStack.Add(redoActs);
                }
            }
        }


        /// <summary>
        /// 用于进行undo和redo操作的画布
        /// </summary>
        public DesignerCanvas Container
        {
            // The canvas whose Children are checked and modified by Undo and Redo. It shares its
            // backing field with the canvas used for adding and removing elements.
            get { return _designerCanvas; }
            set
            {
                _designerCanvas = value;
            }
        }
    }
}
