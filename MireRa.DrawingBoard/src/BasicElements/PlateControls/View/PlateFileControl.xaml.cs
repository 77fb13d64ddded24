/*
 * Code-behind for the file-style view that LoadPlateItem hosts for Example and Exercise plates.
 */
using System.Windows.Controls;

namespace MireRa.DrawingBoard.BasicElements.PlateControls.View
{
    /// <summary>
    /// PlateFileControl.xaml 的交互逻辑
    /// </summary>
    public partial class PlateFileControl : UserControl
    {
        public PlateFileControl()
        {
            InitializeComponent();
        }
    }
}
