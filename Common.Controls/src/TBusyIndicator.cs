/*
 * Subclass of the Xceed toolkit BusyIndicator that adds no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace MireRa.Controls
{
    public class TBusyIndicator : Xceed.Wpf.Toolkit.BusyIndicator
    {
        public TBusyIndicator()
        {

        }
    }
}
