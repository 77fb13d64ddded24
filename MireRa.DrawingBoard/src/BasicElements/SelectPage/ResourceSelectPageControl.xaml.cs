/*
 * A paging bar that shows page numbers as radio buttons in groups of ButtonCount, three by
 * default. Previous and next buttons move between groups, and a digit-only text box with a confirm
 * button jumps to a typed page. Pages are reported through the bubbling ButtonClick routed event,
 * whose source is the page number as a string; each report also clears the text box. CurrentIndex
 * is the 1-based group, not the page, and MaxIndex is the group count. SetButton rebuilds the
 * buttons for the current group, and InitButtons resets to group one on Loaded and whenever Total
 * changes.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MireRa.DrawingBoard.BasicElements.SelectPage
{
    public partial class ResourceSelectPageControl : UserControl
    {
        /// <summary>
        /// 总共页数
        /// </summary>
        public int Total
        {
            // Total is read through the dependency property, so values set by bindings or styles
            // are seen as well.
            get { return (int)GetValue(TotalProperty); }
            set
            {
                // Bindings call SetValue directly and rely on the change callback. A call to this
                // setter that changes the value runs InitButtons twice: once from the callback and
                // once here.
                SetValue(TotalProperty, value);
                InitButtons();
            }
        }
        /// <summary>
        /// The default of one page gives a single button. Any change to Total rebuilds the bar
        /// through the callback.
        /// </summary>
        public static readonly DependencyProperty TotalProperty =
            DependencyProperty.Register("Total", typeof(int), typeof(ResourceSelectPageControl), new PropertyMetadata(1, TotalPropertyChangedCallback));

        public static void TotalPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast check returns early for any object that is not this control type.
            if ((d as ResourceSelectPageControl) != null)
                (d as ResourceSelectPageControl).InitButtons();
        }

        /// <summary>
        /// 显示的按钮数量
        /// </summary>
        public int ButtonCount
        {
            get { return (int)GetValue(ButtonCountProperty); }
            set { SetValue(ButtonCountProperty, value); }
        }
        /// <summary>
        /// Changing ButtonCount does not rebuild the bar by itself. It must be positive, because
        /// InitButtons and the confirm handler divide by it.
        /// </summary>
        public static readonly DependencyProperty ButtonCountProperty =
            DependencyProperty.Register("ButtonCount", typeof(int), typeof(ResourceSelectPageControl), new PropertyMetadata(3));
        /// <summary>
        /// 当前页码
        /// </summary>
        public int CurrentIndex { get; set; }
        /// <summary>
        /// 最大页码
        /// </summary>
        public int MaxIndex { get; set; }

        /// <summary>
        /// 初始化按钮集合
        /// </summary>
        public void InitButtons()
        {
            // Forcing Total to 1 goes back through the setter and callback, which re-run
            // InitButtons before this call continues.
            if (Total <= 0)
            {
                Total = 1;
            }
            this.CurrentIndex = 1;
            // MaxIndex is Total divided by ButtonCount, rounded up. For example, Total 7 with
            // ButtonCount 3 gives 7/3+1 = 3 groups (1–3, 4–6, 7), while Total 6 gives 2.
            if (Total % ButtonCount == 0)
            {
                this.MaxIndex = Total / ButtonCount;

            }
            else
            {
                this.MaxIndex = Total / ButtonCount + 1;
            }

            // The arrows are hidden when every page fits in one group.
            if (Total <= ButtonCount)
            {
                pre.Visibility = Visibility.Hidden;
                next.Visibility = Visibility.Hidden;
            }
            else
            {
                pre.Visibility = Visibility.Visible;
                next.Visibility = Visibility.Visible;
            }
            SetButton();
            // Reports page 1 to listeners as the starting page after each reset.
            RaiseButtonClickEvent("1");
            SetButtonChecked(0);
        }

        /// <summary>
        /// 设置按钮单选开关小于0时不设置
        /// </summary>
        /// <param name="index"></param>
        private void SetButtonChecked(int index)
        {
            // Indexes outside 0..ButtonCount-1 are ignored. Checking a radio button fires its
            // Checked handler, so this call also reports that button's page.
            if (buttonCollection.Children == null || index < 0 || index >= ButtonCount) return;
            (buttonCollection.Children[index] as RadioButton).IsChecked = true;
        }

        public ResourceSelectPageControl()
        {
            InitializeComponent();
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The bar is rebuilt whenever the control loads, so it reflects the current Total and
            // ButtonCount.
            InitButtons();
        }
        public event RoutedEventHandler ButtonClick
        {
            add { this.AddHandler(ButtonClickEvent, value); }
            remove { this.RemoveHandler(ButtonClickEvent, value); }
        }

        /// <summary>
        /// Bubbling lets ancestors handle page selection without holding a reference to this
        /// control.
        /// </summary>
        public static readonly RoutedEvent ButtonClickEvent =
            EventManager.RegisterRoutedEvent("ButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ResourceSelectPageControl));
        /// <summary>
        /// 派发button点击事件
        /// </summary>
        private void RaiseButtonClickEvent(string str)
        {
            // The page number string is passed as the event's source, so handlers read it from the
            // args' Source.
            RoutedEventArgs args = new RoutedEventArgs(ButtonClickEvent, str);
            this.RaiseEvent(args);
            //点击切页按钮之后清空颗粒度输入框
            textBox.Clear();
        }
        /// <summary>
        /// 设置子按钮集合
        /// </summary>
        /// <param name="selectIndex">选中序号从0开始</param>
        public void SetButton(int selectIndex = 0)
        {
            // Both arrows start enabled and are then narrowed by case. If all pages fit, the count
            // is Total and the arrows are hidden. In the last group the count is what remains:
            // with Total 7, ButtonCount 3 and group 3, that is 7 − 3×2 = 1 button. In the first
            // group, previous is disabled.
            next.IsEnabled = true;
            pre.IsEnabled = true;
            int count = ButtonCount;
            if (Total <= ButtonCount)
            {
                count = Total;
                next.Visibility = Visibility.Hidden;
                pre.Visibility = Visibility.Hidden;
            }
            else if (CurrentIndex == MaxIndex)
            {
                count = Total - (ButtonCount) * (CurrentIndex - 1);
                next.IsEnabled = false;
            }
            else if (CurrentIndex == 1)
            {
                pre.IsEnabled = false;
            }
            else
            {
                next.IsEnabled = true;
                pre.IsEnabled = true;
            }
            // The buttons are rebuilt on every call, and the old buttons are dropped together with
            // their handlers.
            buttonCollection.Children.Clear();

            for (int i = 1; i <= count; i++)
            {
                RadioButton btn = new RadioButton();
                btn.Style = (Style)this.TryFindResource("RadioButtonStyle");
                // Labels continue across groups. For example, group 2 with ButtonCount 3 shows 4,
                // 5 and 6.
                btn.Content = (CurrentIndex - 1) * (ButtonCount) + i;
                btn.Margin = new Thickness(0, 0, 2, 0);
                // The handler is attached before SetButtonChecked runs, so checking a button at
                // the end reports its page.
                btn.Checked += SelectButton_Click;
                buttonCollection.Children.Add(btn);
            }
            SetButtonChecked(selectIndex);
        }
        /// <summary>
        /// 子按钮点击事件，触发预览
        /// </summary>
        private void SelectButton_Click(object sender, RoutedEventArgs e)
        {
            // Content holds the int label set in SetButton. A page is reported when its button
            // becomes checked, not on every click.
            string str = (sender as RadioButton).Content.ToString();
            if (string.IsNullOrWhiteSpace(str) == false)
            {
                RaiseButtonClickEvent(str);
            }
        }

        /// <summary>
        /// 上一页按钮
        /// </summary>
        private void Pre3PageButtonClick(object sender, RoutedEventArgs e)
        {
            // Previous stays on group 1 if already there; otherwise it steps back. SetButton then
            // checks the new group's first button.
            if (CurrentIndex <= 1)
            {
                CurrentIndex = 1;
            }
            else
            {
                CurrentIndex--;
            }
            SetButton();
            next.IsEnabled = true;
            if (CurrentIndex == 1)
            {
                pre.IsEnabled = false;
            }
            string str = null;
            if (buttonCollection.Children == null)
            {
                str = "1";
            }
            else
            {
                // The page reported is the label of the group's first button.
                str = (buttonCollection.Children[0] as RadioButton).Content.ToString();
            }
            if (string.IsNullOrWhiteSpace(str) == false)
            {
                RaiseButtonClickEvent(str);
            }
        }

        /// <summary>
        /// 下一页按钮
        /// </summary>
        private void Next3PageButtonClick(object sender, RoutedEventArgs e)
        {
            // At the last group, next is only disabled; otherwise it advances one group.
            if (CurrentIndex >= MaxIndex)
            {
                next.IsEnabled = false;
            }
            else
            {
                CurrentIndex++;
            }
            SetButton();
            pre.IsEnabled = true;
            string str = null;
            if (buttonCollection.Children == null)
            {
                str = "1";
            }
            else
            {
                str = (buttonCollection.Children[0] as RadioButton).Content.ToString();
            }
            if (string.IsNullOrWhiteSpace(str) == false)
            {
                RaiseButtonClickEvent(str);
            }
        }

        /// <summary>
        /// 按下确定按钮
        /// </summary>
        private void ConfirmButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            int pageIndex = 0;
            // TryParse leaves 0 on failure, so empty or invalid text falls into the range check
            // below and is ignored.
            int.TryParse(textBox.Text, out pageIndex);
            if (pageIndex <= 0 || pageIndex > Total)
            {
                return;
            }
            // The page is reported first; the bar then moves to its group. For example, page 5
            // with ButtonCount 3 gives group 5/3+1 = 2 and offset 5 − 3 − 1 = 1, so button "5" is
            // checked.
            RaiseButtonClickEvent(pageIndex.ToString());
            if (pageIndex % ButtonCount == 0)
            {
                CurrentIndex = pageIndex / ButtonCount;

            }
            else
            {
                CurrentIndex = pageIndex / ButtonCount + 1;
            }
            int selectIndex = pageIndex - (CurrentIndex - 1) * ButtonCount - 1;
            if (selectIndex < 0 || selectIndex >= ButtonCount)
            {
                SetButton();
            }
            else
            {
                SetButton(selectIndex);
            }
        }

        private void txtValue_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed text that is not all digits is rejected before it reaches the box.
            if (!re.IsMatch(e.Text))
            {
                e.Handled = true;
            }
        }
        Regex re = new Regex("^[0-9]*$");

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // The confirm button is visible only while the text box has focus.
            ConfirmButton.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 搜索框成为焦点时，输入按钮显示出来
        /// </summary>
        private void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            ConfirmButton.Visibility = Visibility.Visible;
        }
    }
}
