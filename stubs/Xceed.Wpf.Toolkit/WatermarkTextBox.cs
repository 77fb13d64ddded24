// Small replacement for Extended.Wpf.Toolkit's WatermarkTextBox. The program only derives TWatermarkTextBox
// (Common.Controls and MireRaApp) from it and sets no watermark anywhere, so it is a plain TextBox here.
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public class WatermarkTextBox : TextBox
    {
    }
}
