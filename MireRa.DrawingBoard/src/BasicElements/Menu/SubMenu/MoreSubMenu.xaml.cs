/*
 * Code-behind for the more-options sub-menu: it creates a MoreSubModel in SubModelList and sets
 * the control itself as the data context, so bindings reach the model through SubModelList.
 */
using MireRa.DrawingBoard.Model;
using System.Windows;
using System.Windows.Controls;

namespace MireRa.DrawingBoard.BasicElements.Menu.SubMenu
{
    /// <summary>
    /// MoreSubMenu.xaml 的交互逻辑
    /// </summary>
    public partial class MoreSubMenu
    {
        /// <summary>
        /// 图层等信息数据源
        /// </summary>
        public MoreSubModel SubModelList { get; set; }

        /// <summary>
        /// 构造方法
        /// </summary>
        public MoreSubMenu()
        {
            InitializeComponent();
            SubModelList = new MoreSubModel();
            DataContext = this;
        }
    }
}
