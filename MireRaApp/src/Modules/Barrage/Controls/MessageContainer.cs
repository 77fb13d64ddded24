/*
 * Lists scrolling messages: every item is wrapped in a MessageItem that receives this container as
 * its owner. The IsPaused dependency property, default false, is what each item binds to so that
 * it can stop or resume its animation.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace MireRa.Modules.Barrage.Controls
{
    public class MessageContainer : ItemsControl
    {
        public static readonly DependencyProperty IsPausedProperty;

        public bool IsPaused
        {
            get
            {
                return (bool)GetValue(IsPausedProperty);
            }
            set
            {
                SetValue(IsPausedProperty, value);
            }
        }

        /// <summary>
        /// Registers IsPaused and overrides the default style key, so a theme style keyed by this
        /// type is applied.
        /// </summary>
        static MessageContainer()
        {
            MessageContainer.IsPausedProperty = DependencyProperty.Register("IsPaused",
                                                                        typeof(bool),
                                                                        typeof(MessageContainer),
                                                                        new PropertyMetadata(false));

            MessageContainer.DefaultStyleKeyProperty.OverrideMetadata(typeof(MessageContainer),
                                                                      new FrameworkPropertyMetadata(typeof(MessageContainer)));
        }

        public MessageContainer()
            : base()
        {
            this.ItemContainerGenerator.ItemsChanged += this.ItemContainerGenerator_ItemsChanged;
        }

        /// <summary>
        /// Falls back to a new, unattached instance when the template lacks the named part, so
        /// callers never receive null.
        /// </summary>
        private T GetTemplateChild<T>(string childName) where T : FrameworkElement, new()
        {
            T child = base.GetTemplateChild(childName) as T;

            if (child == null)
            {
                child = new T();
            }

            return child;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Passing this lets each item read the container's width as its start position and
            // bind to its IsPaused.
            return new MessageItem(this);
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // An item that is already a MessageItem is used directly instead of being wrapped.
            return item is MessageItem;
        }

        private void ItemContainerGenerator_ItemsChanged(object sender, ItemsChangedEventArgs e)
        {
        }
    }
}
