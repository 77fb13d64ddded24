/*
 * Code-behind for the fill sub-menu: after the XAML loads, it creates a FillSubMenuViewModel,
 * keeps it in viewModel and makes it the data context for the view's bindings.
 */
using System.Windows;
using System.Windows.Controls;

namespace MireRa.DrawingBoard.BasicElements.Menu.SubMenu
{
    /// <summary>
    /// FillSubMenu.xaml 的交互逻辑
    /// </summary>
    public partial class FillSubMenu
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public FillSubMenu()
        {
            InitializeComponent();
            viewModel = new FillSubMenuViewModel();
            DataContext = viewModel;
        }

        /// <summary>
        /// 用户填充设置VM
        /// </summary>
        public FillSubMenuViewModel viewModel { get; set; }
    }
}
