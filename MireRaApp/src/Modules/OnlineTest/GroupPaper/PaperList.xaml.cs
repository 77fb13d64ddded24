/*
 * Code-behind that initializes the control and sets a PaperListVM built from its listboxPaper as
 * the DataContext.
 */
using MireRa.CommonUtils;
using MireRa.Model.OnlineTest;
using MireRa.Services;
using System.Windows;
using System.Windows.Controls;

namespace MireRa.Modules.OnlineTest.GroupPaper
{
    public partial class PaperList : UserControl
    {
        public PaperList()
        {
            this.InitializeComponent();
            this.DataContext = new PaperListVM(this.listboxPaper);
        }
    }
}
