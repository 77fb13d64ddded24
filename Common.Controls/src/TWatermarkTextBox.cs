/*
 * Subclass of the Xceed toolkit WatermarkTextBox that adds no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;


namespace Common.Controls
{
    public class TWatermarkTextBox : Xceed.Wpf.Toolkit.WatermarkTextBox
    {
        public TWatermarkTextBox()
        {

        }
    }
}
