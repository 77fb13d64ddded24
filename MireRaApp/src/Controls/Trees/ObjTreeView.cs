/*
 * Setting SelectedItem2 searches containers level by level. At each ItemsControl it forces layout
 * so containers exist, and selects the item's container if there is one. Otherwise it expands each
 * child container that has items, recurses into it, and collapses it again if the search there
 * fails. Getting returns SelectedItem when it is a T, else null.
 */
using System.Windows;
using System.Windows.Controls;

namespace MireRa.Controls.Trees
{
    /// <summary>
    /// 数据项为 T 的树；SelectedItem2 可以按数据项选中节点（沿途展开）
    /// </summary>
    public class ObjTreeView<T> : TreeView where T : class
    {
        /// <summary>
        /// 选中的数据项；设置时选中显示该数据项的节点
        /// </summary>
        public T SelectedItem2
        {
            get { return SelectedItem as T; }
            set
            {
                // A null value is ignored and the current selection stays.
                if (value != null)
                {
                    Select(this, value);
                }
            }
        }

        private static bool Select(ItemsControl parent, T item)
        {
            // Containers are generated only during layout, so this makes the children of a node
            // just expanded findable.
            parent.UpdateLayout();
            TreeViewItem container = parent.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
            if (container != null)
            {
                container.IsSelected = true;
                container.BringIntoView();
                return true;
            }
            foreach (object child in parent.Items)
            {
                TreeViewItem childContainer = parent.ItemContainerGenerator.ContainerFromItem(child) as TreeViewItem;
                if (childContainer != null && childContainer.HasItems)
                {
                    bool wasExpanded = childContainer.IsExpanded;
                    childContainer.IsExpanded = true;
                    if (Select(childContainer, item))
                    {
                        return true;
                    }
                    // Restores the earlier state, so a failed search leaves the tree's shape
                    // unchanged.
                    childContainer.IsExpanded = wasExpanded;
                }
            }
            // An item found nowhere makes the setter do nothing.
            return false;
        }
    }
}
