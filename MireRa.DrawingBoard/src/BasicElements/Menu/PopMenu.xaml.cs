/*
 * Code-behind for a pop-up menu that exposes the shared menu function list as Menu. It sets the
 * control as its own data context, so the XAML bindings can reach that list through Menu.
 */
using PageManager = MireRa.DrawingBoard.Core.PageManager;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Core.Model;
using System.Windows;
using System.Collections.ObjectModel;
namespace MireRa.DrawingBoard.BasicElements.Menu
{
    /// <summary>
    /// PopMenu.xaml 的交互逻辑
    /// </summary>
    public partial class PopMenu
    {
        /// <summary>
        /// 菜单
        /// </summary>
        public ObservableCollection<FuncModel> Menu { get; set; } = PageManager.Course.Instance.MenuFuncModel;

        /// <summary>
        /// 构造方法
        /// </summary>
        public PopMenu()
        {
            InitializeComponent();
            
            DataContext = this;
        }
    }
}
