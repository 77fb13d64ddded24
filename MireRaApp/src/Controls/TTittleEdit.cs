/*
 * A templated title control that shows Text in a text block and, on a left click when IsCanEdit is
 * true, swaps in a text box for renaming. As the user types, characters not allowed in names are
 * stripped and a popup tip is shown, which a shared dispatcher timer closes after ten seconds.
 * Losing focus commits a changed, non-blank value and raises the bubbling TextChanged event; blank
 * input is reverted and refocused. OnApplyTemplate must have run first, because the edit paths use
 * the parts it looks up.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;

namespace MireRa.Controls
{
    [TemplatePart(Name = "PART_tbkTittle", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_tbxTittle", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_PopTbk", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_PopTips", Type = typeof(Popup))]
    public class TTittleEdit : Control
    {
        /// <summary>
        /// Shown when the text box is left blank or whitespace only.
        /// </summary>
        private const string tipsTxt1 = "名称不能为空，请重新输入一个名称。";
        /// <summary>
        /// Shown after the typing filter has removed any of these characters.
        /// </summary>
        private const string tipsTxt2 = "名称不能包含以下字符 \\ / : * \" ?  < > |";

        public static readonly DependencyProperty IsListOverProperty = DependencyProperty.Register("IsListOver", typeof(bool), typeof(TTittleEdit), new PropertyMetadata(true));
        public bool IsListOver
        {
            get { return (bool)GetValue(IsListOverProperty); }
            set { SetValue(IsListOverProperty, value); }
        }

        /// <summary>
        /// Gates click-to-edit on every click, but clears the text block's tooltip only when read
        /// in OnApplyTemplate; changing it later leaves the tooltip as it was.
        /// </summary>
        public static readonly DependencyProperty IsCanEditProperty = DependencyProperty.Register("IsCanEdit", typeof(bool), typeof(TTittleEdit), new PropertyMetadata(true));
        public bool IsCanEdit
        {
            get { return (bool)GetValue(IsCanEditProperty); }
            set { SetValue(IsCanEditProperty, value); }
        }

        public static readonly DependencyProperty MinWidthInputProperty = DependencyProperty.Register("MinWidthInput", typeof(double), typeof(TTittleEdit));
        public double MinWidthInput
        {
            get { return (double)GetValue(MinWidthInputProperty); }
            set { SetValue(MinWidthInputProperty, value); }
        }

        /// <summary>
        /// Any change, from code or binding, is copied into both template parts through
        /// SetTextValue; it never raises the control's TextChanged event.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TTittleEdit), new PropertyMetadata("", OnTextPropertyChanged));
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        private static void OnTextPropertyChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if (sender != null && sender is TTittleEdit)
            {
                TTittleEdit the = (TTittleEdit)sender;
                if (args.NewValue != null)
                {
                    the.SetTextValue(args.NewValue.ToString());
                }
            }
        }
        /// <summary>
        /// Compares the current Text, not the argument, with MaxLength. Assigning the shortened
        /// Text re-enters this method through the change callback, so with MaxLength 5 and Text
        /// "abcdefg", Text becomes "abcde", the nested call fills both parts, and this call then
        /// writes "abcde" again. Each part is skipped while the template has not supplied it.
        /// </summary>
        public void SetTextValue(string text)
        {
            if (Text.Length > MaxLength)
            {
                Text = Text.Substring(0, MaxLength);
                text = Text;
            }
            if (tbkTittle != null)
            {
                tbkTittle.Text = text;
            }
            if (tbxTittle != null)
            {
                tbxTittle.Text = text;
            }
        }

        /// <summary>
        /// Copied into the text box's own limit only in OnApplyTemplate, so a later change neither
        /// updates that limit nor trims the current Text.
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register("MaxLength", typeof(int), typeof(TTittleEdit), new PropertyMetadata(10000));
        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }
        public static readonly DependencyProperty PlacementProperty = DependencyProperty.Register("Placement", typeof(PlacementMode), typeof(TTittleEdit), new PropertyMetadata(PlacementMode.Right));
        public PlacementMode Placement
        {
            get { return (PlacementMode)GetValue(PlacementProperty); }
            set { SetValue(PlacementProperty, value); }
        }

        public static readonly RoutedEvent TextChangedEvent = EventManager.RegisterRoutedEvent("TextChanged", RoutingStrategy.Bubble, typeof(TextChangeRoutedEventHandler), typeof(TTittleEdit));
        public event TextChangeRoutedEventHandler TextChanged
        {
            add { AddHandler(TextChangedEvent, value); }
            remove { RemoveHandler(TextChangedEvent, value); }
        }
        protected virtual void OnTextChanged(TextChangeEventArgs e)
        {
            //raise the event
            RaiseEvent(e);
        }


        static TTittleEdit()
        {
            // Points the default style key at this type so the theme style for it, which must
            // supply the named parts, is applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TTittleEdit), new FrameworkPropertyMetadata(typeof(TTittleEdit)));
        }

        TextBlock tbkTittle;
        TextBox tbxTittle;
        Popup popTips;
        TextBlock popText;
        DispatcherTimer timer;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            tbkTittle = this.GetTemplateChild("PART_tbkTittle") as TextBlock;
            if (!IsCanEdit)
            {
                tbkTittle.ToolTip = null;
            }
            tbxTittle = this.GetTemplateChild("PART_tbxTittle") as TextBox;
            // Trims Text before it is shown, since the text box limit set below only restricts
            // typing, not assigned text.
            if (Text.Length > MaxLength)
            {
                Text = Text.Substring(0, MaxLength);
            }
            if (tbkTittle != null)
            {
                tbkTittle.Text = Text;
                // Each handler is removed before it is added, so applying the template again to
                // the same parts does not subscribe it twice.
                tbkTittle.MouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(tbkTittle_MouseLeftButtonDown);
                tbkTittle.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(tbkTittle_MouseLeftButtonDown);
            }
            if (tbxTittle != null)
            {
                tbxTittle.Text = Text;
                tbxTittle.LostFocus -= new RoutedEventHandler(tbxTittle_LostFocus);
                tbxTittle.LostFocus += new RoutedEventHandler(tbxTittle_LostFocus);
                tbxTittle.KeyDown -= new System.Windows.Input.KeyEventHandler(tbxTittle_KeyDown);
                tbxTittle.KeyDown += new System.Windows.Input.KeyEventHandler(tbxTittle_KeyDown);
                tbxTittle.MaxLength = MaxLength;
                tbxTittle.IsUndoEnabled = false;
                tbxTittle.TextChanged -= new TextChangedEventHandler(tbxTittle_TextChanged);
                tbxTittle.TextChanged += new TextChangedEventHandler(tbxTittle_TextChanged);
            }
            popTips = this.GetTemplateChild("PART_PopTips") as Popup;
            popText = this.GetTemplateChild("PART_PopTbk") as TextBlock;
        }

        /// <summary>
        /// Removes every forbidden character from the box's text, for example "a/b:c" becomes
        /// "abc", then writes the result back and shows the character tip if anything was removed.
        /// </summary>
        private void tbxTittle_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (timer != null)
                {
                    timer.Stop();

                    if (popTips != null)
                    {
                        popTips.IsOpen = false;
                    }
                }

                string itxt = tbxTittle.Text;
                bool istips = false;

                if (itxt.Contains('/'))
                {
                    itxt = itxt.Replace("/", "");
                    istips = true;
                }
                if (itxt.Contains('\\'))
                {
                    itxt = itxt.Replace("\\", "");
                    istips = true;
                }
                if (itxt.Contains(':'))
                {
                    itxt = itxt.Replace(":", "");
                    istips = true;
                }
                if (itxt.Contains('*'))
                {
                    itxt = itxt.Replace("*", "");
                    istips = true;
                }
                if (itxt.Contains('?'))
                {
                    itxt = itxt.Replace("?", "");
                    istips = true;
                }
                if (itxt.Contains('\"'))
                {
                    itxt = itxt.Replace("\"", "");
                    istips = true;
                }
                if (itxt.Contains('<'))
                {
                    itxt = itxt.Replace("<", "");
                    istips = true;
                }
                if (itxt.Contains('>'))
                {
                    itxt = itxt.Replace(">", "");
                    istips = true;
                }
                if (itxt.Contains('|'))
                {
                    itxt = itxt.Replace("|", "");
                    istips = true;
                }

                // Writing back raises this handler again; that pass finds nothing to remove and
                // shows no tip, and the outer pass then opens the tip after it.
                tbxTittle.Text = itxt;

                if (istips)
                {
                    PopErroTips(tipsTxt2);
                }

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Closes any open tip, sets the message and opens the popup, restarting the ten-second
        /// countdown; if the popup part is absent nothing is shown and the timer stays stopped.
        /// </summary>
        private void PopErroTips(string text)
        {
            if (timer != null)
            {
                timer.Stop();
                if (popTips != null)
                {
                    popTips.IsOpen = false;
                }
            }

            if (timer == null)
            {
                timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromSeconds(10);
                timer.Tick += new EventHandler(timer_Tick);
            }
            if (popTips != null)
            {
                popText.Text = text;
                popTips.IsOpen = true;
                timer.Start();
            }
        }

        void timer_Tick(object sender, EventArgs e)
        {
            if (popTips != null)
            {
                popTips.IsOpen = false;
            }
        }

        private void tbxTittle_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Return moves focus to this control, so the text box loses focus and the lost-focus
            // handler decides whether to commit.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                Focus();
                return;
            }
            else if (e.Key == System.Windows.Input.Key.Escape)
            {
                // Escape puts Text back into the box and hides it without committing or raising
                // TextChanged.
                tbxTittle.Text = Text;
                tbxTittle.Visibility = System.Windows.Visibility.Collapsed;
                tbkTittle.Visibility = System.Windows.Visibility.Visible;
                return;
            }
        }

        private void tbxTittle_LostFocus(object sender, RoutedEventArgs e)
        {
            if (timer != null)
            {
                timer.Stop();
                if (popTips != null)
                {
                    popTips.IsOpen = false;
                }
            }

            if (tbxTittle.Text == Text)
            {
                tbxTittle.Text = Text;
                tbxTittle.Visibility = System.Windows.Visibility.Collapsed;
                tbkTittle.Visibility = System.Windows.Visibility.Visible;
            }
            else if ((tbxTittle.Text ?? "").Trim().Length < 1)
            {
                // For blank or whitespace-only input, such as three spaces, the box stays open.
                // Restoring Text comes before the tip because the restore raises the typing
                // handler, which would otherwise close the tip just opened.
                tbxTittle.Text = Text;

                PopErroTips(tipsTxt1);

                // Deferred to Background priority so the refocus runs after the current focus move
                // has finished instead of being undone by it.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    System.Windows.Input.Keyboard.Focus(tbxTittle);
                }));

                tbxTittle.SelectAll();
                return;
            }
            else
            {
                // A changed, non-blank value is committed, the display swaps back, and then
                // TextChanged is raised with Text already updated.
                Text = tbxTittle.Text;
                Text = tbxTittle.Text;
                tbxTittle.Visibility = System.Windows.Visibility.Collapsed;
                tbkTittle.Visibility = System.Windows.Visibility.Visible;

                OnTextChanged(new TextChangeEventArgs(TextChangedEvent, this));
            }
        }

        private void tbkTittle_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (IsCanEdit)
            {
                // Marked handled so the click that starts editing does not go on to parent
                // elements.
                e.Handled = true;

                ChangeToEdit();
            }
        }
        /// <summary>
        /// Callable from code regardless of IsCanEdit; needs the template applied, since it uses
        /// both parts directly.
        /// </summary>
        public void ChangeToEdit()
        {
            // Clearing first makes the next assignment a real change whenever Text is non-empty,
            // so the typing filter runs over the value being edited.
            tbxTittle.Text = "";
            tbxTittle.Text = Text;

            // Focus is queued at Background priority because the box is still collapsed here and
            // cannot take keyboard focus until it is made visible below.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                System.Windows.Input.Keyboard.Focus(tbxTittle);
            }));

            tbxTittle.SelectAll();
            tbxTittle.Visibility = System.Windows.Visibility.Visible;
            tbkTittle.Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
