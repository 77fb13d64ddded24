using System;
using System.Windows.Controls;

namespace MireRa.Modules.FuncMenu.InnerResultView
{
    /// <summary>
    /// Bar chart of the exercise result views. Its DataContext is a BarChartDataModel:
    /// myChartBackground1 draws the Y axis rows, myDataChart1 one selectable bar per X axis entry.
    /// Choosing a bar raises OnSelectItemNotify with that bar's XAxisText.
    /// </summary>
    public partial class BarChart : UserControl
    {
        public event Action<XAxisText> OnSelectItemNotify;

        public BarChart()
        {
            InitializeComponent();
        }

        private void myDataChart1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Action<XAxisText> handler = OnSelectItemNotify;
            if (handler != null)
            {
                handler(myDataChart1.SelectedItem as XAxisText);
            }
        }
    }
}
