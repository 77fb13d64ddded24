namespace MireRa.DrawingBoard.BasicElements.Menu.SubMenu
{
    /// <summary>
    /// Sub menu for the stroke colour and width of the selected shape or line.
    /// </summary>
    public partial class StrokeSubMenu
    {
        public StrokeSubMenu()
        {
            InitializeComponent();
            viewModel = new StrokeSubMenuViewModel();
            DataContext = viewModel;
        }

        /// <summary>
        /// 用户边框设置VM
        /// </summary>
        public StrokeSubMenuViewModel viewModel { get; set; }
    }
}
