using System.Windows.Controls;

namespace MireRa.Modules.FuncMenu.InnerResultView.Wpf
{
    /// <summary>
    /// The box of one bar in the result bar chart. Its Height is the bar height; templates inside
    /// find it as their ancestor to hide the value label of an empty bar.
    /// </summary>
    public class Rectangle_Wrapper : ContentControl
    {
    }
}
