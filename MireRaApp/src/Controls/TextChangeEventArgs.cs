/*
 * Declares a handler delegate and a RoutedEventArgs subclass that carries no extra data, for a
 * text-change routed event.
 */
using System.Windows;

namespace MireRa.Controls
{
    public delegate void TextChangeRoutedEventHandler(object sender, TextChangeEventArgs e);

    public class TextChangeEventArgs : RoutedEventArgs
    {
        #region Public Constructors

        public TextChangeEventArgs()
        {
        }

        /// <summary>
        /// Chains to the two-argument form with a null source; WPF fills in the source when the
        /// event is raised.
        /// </summary>
        public TextChangeEventArgs(RoutedEvent routedEvent)
            : this(routedEvent, null)
        {
        }

        public TextChangeEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }

        #endregion Public Constructors
    }
}
