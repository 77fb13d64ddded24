/*
 * Extension helpers that find the WPF container for a DataGrid row or cell by index. GetCell gets
 * the row through GetRow, searches that row's visual tree with GetVisualChild for the cells
 * presenter, and then asks the presenter's generator for the column's cell. When a container has
 * not been generated yet, each method scrolls the item into view and asks again, so calling them
 * can move the grid's scroll position.
 */
namespace MireRa.CommonUtils
{
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;

    /// <summary>
    /// Datagrid插件
    /// </summary>
    public static class DataGridPlus
    {
        /// <summary>
        /// 获取datagrid的单元格
        /// </summary>
        /// <param name="dataGrid"></param>
        /// <param name="rowIndex"></param>
        /// <param name="columnIndex"></param>
        /// <returns></returns>
        public static DataGridCell GetCell(this DataGrid dataGrid, int rowIndex, int columnIndex)
        {
            DataGridRow rowContainer = dataGrid.GetRow(rowIndex);
            if (rowContainer != null)
            {
                DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(rowContainer);
                if (presenter != null)
                {
                    // ContainerFromIndex returns null for a cell that has not been generated,
                    // which triggers the scroll-and-retry below.
                    DataGridCell cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);
                    if (cell == null)
                    {
                        // Scrolling to both the row and the column makes the grid generate that
                        // cell, so the second lookup can find it.
                        dataGrid.ScrollIntoView(rowContainer, dataGrid.Columns[columnIndex]);
                        cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);

                    }
                    return cell;
                }
                // Null when the row has no cells presenter in its visual tree.
                return null;
            }
            // Null when no row container could be produced even after scrolling.
            return null;
        }

        /// <summary>
        /// 获取datafrom的指定的行
        /// </summary>
        /// <param name="dataGrid"></param>
        /// <param name="rowIndex"></param>
        /// <returns></returns>
        public static DataGridRow GetRow(this DataGrid dataGrid, int rowIndex)
        {
            DataGridRow row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            if (row == null)
            {
                // The layout is updated before scrolling so the generator reflects the current
                // items; rowIndex must be a valid index into Items for the scroll step.
                dataGrid.UpdateLayout();
                dataGrid.ScrollIntoView(dataGrid.Items[rowIndex]);
                row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            }
            return row;
        }

        /// <summary>
        /// 获取指定类型的可视子元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default(T); ;
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            // Depth-first search: each child is tested itself and then through its own subtree
            // before the next sibling is tried, so the first match in that order wins; a parent
            // with no matching descendant gives null.
            for (int i = 0; i < numVisuals; i++)
            {
                var v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    // Stopping here keeps the first match instead of letting a later sibling
                    // overwrite it.
                    break;
                }
            }
            return child;
        }
    }
}
