/*
 * A busy overlay control that carries a caption and an open flag as dependency properties, so
 * markup and parent views can bind to them, and that passes disposal on to its indicater element.
 */
using System;
using System.Windows.Controls;
using System.Windows.Threading;

namespace MireRa.Controls
{
    public partial class BusyLoadProgressRing : UserControl, IDisposable
    {
        /// <summary>
        /// Defaults to an empty string, so a caption that is never set reads as empty rather than
        /// null.
        /// </summary>
        public static readonly System.Windows.DependencyProperty TextContentProperty = System.Windows.DependencyProperty.Register("TextContent", typeof(string), typeof(BusyLoadProgressRing), new System.Windows.PropertyMetadata(string.Empty));
        public string TextContent
        {
            get { return (string)GetValue(TextContentProperty); }
            set { SetValue(TextContentProperty, value); }
        }

        public BusyLoadProgressRing()
        {
            InitializeComponent();
        }

        public static readonly System.Windows.DependencyProperty IsOpenProperty = System.Windows.DependencyProperty.Register("IsOpen", typeof(bool), typeof(BusyLoadProgressRing), new System.Windows.PropertyMetadata(false));
        /// <summary>
        /// 根据父界面的值改变，这个界面的值
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return (bool)GetValue(IsOpenProperty);
            }
            set
            {
                SetValue(IsOpenProperty, value);
            }
        }

        public void Dispose()
        {
            // Any exception from disposing indicater is caught and dropped, so this method itself
            // never throws.
            try
            {
                this.indicater.Dispose();
            }
            catch
            {
            }
        }
    }
}
