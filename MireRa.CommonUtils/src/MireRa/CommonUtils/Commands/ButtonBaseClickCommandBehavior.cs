using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MireRa.CommonUtils.Commands
{
    /// <summary>
    /// ButtonBase click command behavior
    /// </summary>
    [Obsolete("The ButtonBaseClickCommandBehavior is obsolete.  Silverlight supports the Command property for buttons.")]
    public class ButtonBaseClickCommandBehavior : CommandBehaviorBase<ButtonBase>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonBaseClickCommandBehavior"/> class.
        /// </summary>
        /// <param name="clickableObject">The clickable object.</param>
        public ButtonBaseClickCommandBehavior(ButtonBase clickableObject)
            : base(clickableObject)
        {
            // This check runs only after the base constructor has already received the argument,
            // so it guards the Click subscription below.
            if (clickableObject == null) throw new ArgumentNullException("clickableObject");
            // The button's Click handler holds a reference to this behavior, keeping it alive as
            // long as the button.
            clickableObject.Click += OnClick;
        }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            ExecuteCommand();
        }
    }
}
