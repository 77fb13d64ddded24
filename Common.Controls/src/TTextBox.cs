/*
 * Subclass of TextBox that adds no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace MireRa.Controls
{
    public class TTextBox : TextBox
    {
        public TTextBox()
        {

        }
    }
}
