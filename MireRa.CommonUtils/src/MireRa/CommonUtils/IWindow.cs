/*
 * Extends IWindowBase with a dialog result, a Closed event, bring-to-front, a dependency object
 * and the WPF Dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace MireRa.CommonUtils
{
    public interface IWindow : IWindowBase
    {
        Nullable<bool> DialogResult { get; set; }
        event EventHandler Closed;
        void BringToFront();
        DependencyObject SelfDependencyObject { get; }
        Dispatcher Dispatcher { get;}
    }
}
