/*
 * One bar of the statistics chart, exposing its label, bar height, value text, fill brush and
 * correct-answer flag as dependency properties so XAML can bind them. Interaction goes out through
 * bindable commands: pressing the border executes ViewDetailCmd and toggling the check box
 * executes CheckedCmd or UnCheckedCmd, each with the item's DataContext as parameter and each
 * skipped when no command is bound.
 */
using MireRa.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MireRa.Modules.InterVote
{
    /// <summary>
    /// StatisticControlItem.xaml 的交互逻辑
    /// </summary>
    public partial class StatisticControlItem : TUserControl
    {
        public StatisticControlItem()
        {
            InitializeComponent();
        }

        public string AxisXLabel
        {
            get { return (string)GetValue(AxisXLabelProperty); }
            set { SetValue(AxisXLabelProperty, value); }
        }
        public static readonly DependencyProperty AxisXLabelProperty =
            DependencyProperty.Register("AxisXLabel", typeof(string), typeof(StatisticControlItem));

        /// <summary>
        /// Registered without metadata, so it reads 0.0 until a binding or caller sets it.
        /// </summary>
        public double ValueHeight
        {
            get { return (double)GetValue(ValueHeightProperty); }
            set { SetValue(ValueHeightProperty, value); }
        }
        public static readonly DependencyProperty ValueHeightProperty =
            DependencyProperty.Register("ValueHeight", typeof(double), typeof(StatisticControlItem));

        /// <summary>
        /// The value text is a string, so any number formatting has to happen before it reaches
        /// this property.
        /// </summary>
        public string ValueY
        {
            get { return (string)GetValue(ValueYProperty); }
            set { SetValue(ValueYProperty, value); }
        }
        public static readonly DependencyProperty ValueYProperty =
            DependencyProperty.Register("ValueY", typeof(string), typeof(StatisticControlItem));

        /// <summary>
        /// Typed as LinearGradientBrush, so a SolidColorBrush cannot be assigned; an unset value is
        /// null.
        /// </summary>
        public LinearGradientBrush ColumnBackground
        {
            get { return (LinearGradientBrush)GetValue(ColumnBackgroundProperty); }
            set { SetValue(ColumnBackgroundProperty, value); }
        }
        public static readonly DependencyProperty ColumnBackgroundProperty =
            DependencyProperty.Register("ColumnBackground", typeof(LinearGradientBrush), typeof(StatisticControlItem));

        ///<summary>
        /// 查看答题详情
        ///</summary>
        public ICommand ViewDetailCmd
        {
            get { return (ICommand)GetValue(ViewDetailCmdProperty); }
            set { SetValue(ViewDetailCmdProperty, value); }
        }
        public static readonly DependencyProperty ViewDetailCmdProperty =
            DependencyProperty.Register("ViewDetailCmd", typeof(ICommand), typeof(StatisticControlItem));

        /// <summary>
        /// Runs on mouse down rather than release, and passes the whole DataContext, not a single
        /// field, as the command parameter.
        /// </summary>
        private void Border_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
         
            if (this.ViewDetailCmd != null)
                {
                    this.ViewDetailCmd.Execute(this.DataContext);
                }
        }

        public ICommand CheckedCmd
        {
            get { return (ICommand)GetValue(CheckedCmdProperty); }
            set { SetValue(CheckedCmdProperty, value); }
        }
        public static readonly DependencyProperty CheckedCmdProperty =
            DependencyProperty.Register("CheckedCmd", typeof(ICommand), typeof(StatisticControlItem));

        public ICommand UnCheckedCmd
        {
            get { return (ICommand)GetValue(UnCheckedCmdProperty); }
            set { SetValue(UnCheckedCmdProperty, value); }
        }
        public static readonly DependencyProperty UnCheckedCmdProperty =
            DependencyProperty.Register("UnCheckedCmd", typeof(ICommand), typeof(StatisticControlItem));

        /// <summary>
        /// Commands are called with Execute only and CanExecute is not consulted, so a bound
        /// command has to cope with being run in any state.
        /// </summary>
        private void ckb_Checked_1(object sender, RoutedEventArgs e)
        {
            if (this.CheckedCmd != null)
            {
                this.CheckedCmd.Execute(this.DataContext);
            }
        }

        private void ckb_Unchecked_1(object sender, RoutedEventArgs e)
        {
            if (this.UnCheckedCmd != null)
            {
                this.UnCheckedCmd.Execute(this.DataContext);
            }
        }

        public bool IsRightAnswer
        {
            get { return (bool)GetValue(IsRightAnswerProperty); }
            set { SetValue(IsRightAnswerProperty, value); }
        }
        /// <summary>
        /// The metadata carries no change callback and no explicit default, so the flag starts
        /// false and changing it runs no code in this class.
        /// </summary>
        public static readonly DependencyProperty IsRightAnswerProperty =
            DependencyProperty.Register(
                "IsRightAnswer",
                typeof(bool),
                typeof(StatisticControlItem),
            new PropertyMetadata((PropertyChangedCallback)null));
    }
}
