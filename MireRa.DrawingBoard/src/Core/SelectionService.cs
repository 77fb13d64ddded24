/*
 * Keeps the selected items of one DesignerCanvas in a list and keeps three other views in step
 * with it. These are each item's IsSelected flag, the canvas's SelectedCount of image items, and
 * the IsSelected flag of the FileModel behind an image item's content. Adding or removing a
 * groupable item acts on its whole group. That group is found by climbing ParentID links to the
 * root and then collecting every descendant among the canvas children. SelectItem and SelectAll
 * clear first, while AddToSelection and RemoveFromSelection change the selection in place. After
 * additions, the canvas's GetCurrentDesingerItem is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using MireRa.DrawingBoard.Core.Model;
using MireRa.DrawingBoard.Model.FileControls;

namespace MireRa.DrawingBoard.Core
{
    /// <summary>
    /// Handles all logic for selecting and their visual representation
    /// </summary>
    public class SelectionService
    {
        private DesignerCanvas designerCanvas;
        private List<ISelectable> currentSelection;
        /// <summary>
        /// Created on first access, so callers never get null.
        /// </summary>
        public List<ISelectable> CurrentSelection
        {
            get
            {
                if (null == this.currentSelection)
                    this.currentSelection = new List<ISelectable>();
                return this.currentSelection;
            }
        }

        public SelectionService(DesignerCanvas canvas)
        {
            designerCanvas = canvas;
        }

        public void SelectItem(ISelectable item)
        {
            // Items are cast to DesignerItem without a check. A locked item, or one with a running
            // animation, is ignored and leaves the existing selection untouched.
            if ((item as DesignerItem).IsLock)
                return;
            if ((item as DesignerItem).IsAnimationPlaying)
                return;
            ClearSelection();
            AddToSelection(item);
        }

        public void AddToSelection(ISelectable item)
        {
            // For a groupable item, the root and all its descendants are flagged and appended, not
            // only the item passed in; List.Add appends again if an entry is already present.
            if (item is IGroupable)
            {
                List<IGroupable> groupMembers = GetGroupMembers(item as IGroupable);
                foreach (ISelectable member in groupMembers)
                {
                    member.IsSelected = true;
                    CurrentSelection.Add(member);
                }
            }
            else
            {
                item.IsSelected = true;
                CurrentSelection.Add(item);
            }

            designerCanvas.GetCurrentDesingerItem();

            #region 选择图片才显示删除按钮

            // SelectedCount rises by one per call for an image item, regardless of how many group
            // members were added above.
            if ((item as DesignerItem).ChildTypeExtend == DesignerItemType.Image)
            {
                designerCanvas.SelectedCount += 1;

                #region 将对应文件同步选中状态
                // The file model is reached as the DataContext of the item's UserControl content.
                if ((item as DesignerItem).Content != null)
                {
                    ((((item as DesignerItem).Content as UserControl).DataContext) as FileModel).IsSelected = true;
                }
                #endregion

            }

            #endregion
        }

        public void RemoveFromSelection(ISelectable item)
        {
            // Mirrors AddToSelection, but a null item or group member is skipped rather than
            // touched.
            IGroupable group = item as IGroupable;
            if (group != null)
            {
                List<IGroupable> groupMembers = GetGroupMembers(group);
                foreach (ISelectable member in groupMembers)
                {
                    if (member != null)
                    {
                        member.IsSelected = false;
                        CurrentSelection.Remove(member);
                    }
                }
            }
            else if (item != null)
            {
                item.IsSelected = false;
                CurrentSelection.Remove(item);
            }

            // SelectedCount drops by one for an image item whether or not it was in the list. The
            // FileModel flag is cleared only when the content is a UserControl whose DataContext
            // is a FileModel.
            DesignerItem currentDesingerItem = item as DesignerItem;
            if (null != currentDesingerItem && currentDesingerItem.ChildTypeExtend == DesignerItemType.Image)
            {
                designerCanvas.SelectedCount -= 1;

                #region 将对应文件同步选中状态
                UserControl currentUserControl = currentDesingerItem.Content as UserControl;
                if (null != currentUserControl)
                {
                    FileModel currentFileModel = currentUserControl.DataContext as FileModel;
                    if (null != currentFileModel)
                    {
                        currentFileModel.IsSelected = false;
                    }
                }
                #endregion
            }
        }

        public void ClearSelection()
        {
            // Clears every listed item's flag, and for image items also its file model's flag,
            // before emptying the list and resetting the image count to 0.
            foreach (ISelectable item in CurrentSelection)
            {
                item.IsSelected = false;
                if ((item as DesignerItem).ChildTypeExtend == DesignerItemType.Image && (item as DesignerItem).Content != null)
                {
                    ((((item as DesignerItem).Content as UserControl).DataContext) as FileModel).IsSelected = false;
                }
            }
            CurrentSelection.Clear();
            designerCanvas.SelectedCount = 0;
        }

        public void SelectAll()
        {
            ClearSelection();
            // Every selectable child is added to the list, locked ones included, but only unlocked
            // ones are flagged as selected and counted.
            CurrentSelection.AddRange(designerCanvas.Children.OfType<ISelectable>());
            foreach (var item in CurrentSelection)
            {
                if (!(item as DesignerItem).IsLock)
                {
                    item.IsSelected = true;
                    if ((item as DesignerItem).ChildTypeExtend == DesignerItemType.Image)
                    {
                        designerCanvas.SelectedCount += 1;
                    }
                    if ((item as DesignerItem).ChildTypeExtend == DesignerItemType.Image && (item as DesignerItem).Content != null)
                    {
                        ((((item as DesignerItem).Content as UserControl).DataContext) as FileModel).IsSelected = true;
                    }
                }
            }

            designerCanvas.GetCurrentDesingerItem();
        }

        #region Grouping operation related methods
        /// <summary>
        /// Example: A is a root, B has ParentID A, and C has ParentID B; asking for C climbs to A
        /// and returns A, B, C.
        /// </summary>
        public List<IGroupable> GetGroupMembers(IGroupable item)
        {
            IEnumerable<IGroupable> list = designerCanvas.Children.OfType<IGroupable>();

            IGroupable root = GetRoot(list, item);
            return GetGroupMembers(list, root);
        }

        public IGroupable GetGroupRoot(IGroupable item)
        {
            IEnumerable<IGroupable> list = designerCanvas.Children.OfType<IGroupable>();
            return GetRoot(list, item);
        }

        /// <summary>
        /// Returns the node itself when it has no parent. It returns null when a ParentID names no
        /// item among the children, and then GetGroupMembers yields an empty list.
        /// </summary>
        private IGroupable GetRoot(IEnumerable<IGroupable> list, IGroupable node)
        {
            if (node == null || node.ParentID == Guid.Empty)
            {
                return node;
            }

            foreach (IGroupable item in list)
            {
                if (item.ID == node.ParentID)
                {
                    return GetRoot(list, item);
                }
            }

            return null;
        }

        /// <summary>
        /// Depth-first: the parent comes first, then each direct child's whole subtree in turn.
        /// </summary>
        private List<IGroupable> GetGroupMembers(IEnumerable<IGroupable> list, IGroupable parent)
        {
            if (parent == null)
            {
                return new List<IGroupable>();
            }

            List<IGroupable> members = new List<IGroupable>();
            members.Add(parent);

            foreach (IGroupable item in list.Where(node => node.ParentID == parent.ID))
            {
                members.AddRange(GetGroupMembers(list, item));
            }

            return members;
        }
        #endregion
    }
}
