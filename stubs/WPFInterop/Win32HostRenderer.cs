// Stand-in for WPFInterop.Interop.Win32HostRenderer, the element that shows a WinForms control (here the Flash
// player) in a window laid over a WPF element, as the drawing board's FlashDisplayer uses it. It takes the
// control and keeps it, but opens no window and shows nothing; no mouse or key messages come from it.
using System;
using System.Windows;
using System.Windows.Controls;

namespace WPFInterop.Interop
{
    /// <summary>Hosts a WinForms control over this element's place.</summary>
    public class Win32HostRenderer : FrameworkElement, IDisposable
    {
        /// <summary>Mouse position (screen) of a move over the hosted control.</summary>
        public class MouseMovingEventArgs : EventArgs
        {
            public MouseMovingEventArgs(System.Drawing.Point mousePosition)
            {
                MousePosition = mousePosition;
            }

            public System.Drawing.Point MousePosition { get; private set; }
        }

        /// <summary>The WinForms control shown.</summary>
        public System.Windows.Forms.Control ContentControl { get; set; }

        /// <summary>The children of the panel the host's item sits in, to look for other hosts under the mouse
        /// (null: not known).</summary>
        public UIElementCollection ParentChildren { get; set; }

        /// <summary>The mouse moved over the hosted control.</summary>
        public event EventHandler<MouseMovingEventArgs> MouseMovingInEvent;

        /// <summary>A key went down in the hosted control.</summary>
        public event System.Windows.Forms.KeyEventHandler FormKeyDownEvent;

        /// <summary>Opens the host window over this element.</summary>
        public void Show()
        {
        }

        /// <summary>Closes the host window.</summary>
        public void Close()
        {
        }

        /// <summary>Lets the hosted control take input or not.</summary>
        public void SetInteropFormEnabled(bool enabled)
        {
            if (ContentControl != null)
            {
                ContentControl.Enabled = enabled;
            }
        }

        /// <summary>Closes the host and lets go of the control.</summary>
        public void Dispose()
        {
            Close();
            ContentControl = null;
        }
    }
}
