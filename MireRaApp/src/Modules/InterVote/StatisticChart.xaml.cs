/*
 * Draws a striped background grid for a bar chart, labels its rows with Y-axis values, and
 * forwards chart clicks as events. On first load, Init reads the Y values from the grid's
 * DataContext, makes one row per value and one column per item in lbContent, fills every cell with
 * a rectangle and puts the value text at the left of each row. The commands built in the
 * constructor raise SelectClick, SetAnswerClick and CancelAnswerClick, and the private On...
 * methods reach those events only through the commands.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using MireRa.CommonUtils;

namespace MireRa.Modules.InterVote
{
    /// <summary>
    /// 图表填充事项
    /// 1 指定填充的数据源
    /// 2 指定Y轴数值(Grid定义)
    /// 3 指定坐标列表
    /// </summary>
    public partial class StatisticChart : UserControl
    {
        public List<int> YAxisList = new List<int>();//Y轴要显示的值列表
        /// <summary>
        /// Both counts are replaced in Init before they are used; the initial 6 only holds until
        /// then.
        /// </summary>
        private int row = 6;//需要显示的行数
        private int column = 6;//需要显示的列数
        public StatisticChart()
        {
            this.InitializeComponent();
            
            //注册点击选中项响应
            this.SelectedItemCmd = new DelegateCommand<AnswerTimeResult>((AnswerTimeResult item) =>
            {
                var handler = SelectClick;
                if (handler != null)
                {
                    handler.Invoke(item); 
                }
            });

            //指定选项为正确
            this.SetAnswerCmd = new DelegateCommand<AnswerOption>((AnswerOption option) =>
            {
                var handler = SetAnswerClick;
                if (handler != null)
                {
                    handler.Invoke(option);
                }
            });
            //取消选项为正确
            this.CancelAnswerCmd = new DelegateCommand<AnswerOption>((AnswerOption option) =>
            {
                var handler = CancelAnswerClick;
                if (handler != null)
                {
                    handler.Invoke(option);
                }
            });
            this.Loaded += StatisticChart_Loaded;
        }

        public DelegateCommand<AnswerTimeResult> SelectedItemCmd
        {
            get;
            set;
        }

        public DelegateCommand<AnswerOption> CancelAnswerCmd
        {
            get;
            private set;
        }

        public DelegateCommand<AnswerOption> SetAnswerCmd
        {
            get;
            private set;
        }

        public event Action<AnswerTimeResult> SelectClick;

        public event Action<AnswerOption> SetAnswerClick;

        public event Action<AnswerOption> CancelAnswerClick;

        /// <summary>
        /// The handler detaches itself so rows, columns and cells are built only once even if the
        /// control is loaded again; a second run would add a second set of definitions and
        /// children.
        /// </summary>
        private void StatisticChart_Loaded(object sender, RoutedEventArgs e)
        {
            //图表数据填充
            this.Loaded -= StatisticChart_Loaded;
            Init(this.StatisticGrid);
        }

        private void InitRows(int rowCount,Grid g)
        {
            // Post-decrement runs the body exactly rowCount times; zero or a negative count adds
            // nothing.
            while (rowCount-- > 0)
            {
                g.RowDefinitions.Add(new RowDefinition());
            }
        }

        private void InitColumns(int colCount,Grid g)
        {
                while (colCount-- > 0)
                    {
                         g.ColumnDefinitions.Add(new ColumnDefinition());

                    }
        }

        /// <summary>
        /// Requires the grid's DataContext to be a List&lt;int&gt; and lbContent's items to be in
        /// place when it runs; the row count comes from the list length and the column count from
        /// the item count.
        /// </summary>
        private void Init(Grid g)
        {
            //获取Y轴显示列表
            List<int> YAxisInfo = g.DataContext as List<int>;
            this.row = YAxisInfo.Count;
            this.column = this.lbContent.Items.Count;
            this.StatisticGrid.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#e9eaeb"));

            InitRows(this.row, g);
            InitColumns(this.column, g);

            for (int i = 0; i < this.row; i++)
            {
                for (int j = 0; j < this.column; j++)
                {
                    Rectangle r = new Rectangle();
                    r.Margin = new Thickness(1);
                    // Cells get a 1-pixel gap, widened to 2 on the outer left and bottom and
                    // removed on the outer right and top; in a 3x4 grid the top-left cell ends
                    // with Thickness(2,0,1,1) and the bottom-right with Thickness(1,1,0,2).
                    if (j == 0)
                    {
                        r.Margin = new Thickness(2, r.Margin.Top, r.Margin.Right, r.Margin.Bottom);
                    }
                    if (j == this.column - 1)
                    {
                        r.Margin = new Thickness(r.Margin.Left, r.Margin.Top, 0, r.Margin.Bottom);
                    }
                    if (i == 0)
                    {
                        r.Margin = new Thickness(r.Margin.Left, 0, r.Margin.Right, r.Margin.Bottom);
                    }
                    if (i == this.row - 1)
                    {
                        r.Margin = new Thickness(r.Margin.Left, r.Margin.Top, r.Margin.Right, 2);
                    }
                    // Rows alternate shades by index parity, so rows 0, 2, 4 share one fill and
                    // rows 1, 3, 5 the other.
                    if (i % 2 == 0)
                    {
                        r.Fill = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#f2f2f2"));
                    }
                    else
                    {
                        r.Fill = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#fafafa"));
                    }
                    g.Children.Add(r);
                    Grid.SetColumn(r, j);
                    Grid.SetRow(r, i);
                    
                }
                // One label per row, taken from YAxisInfo at the same index and placed in column
                // 0; the negative left and top margins shift it left of the plotted cells and up
                // toward the row's top line.
                TextBlock t = new TextBlock();
                t.FontSize = 22;
                t.Foreground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#78929c"));
                t.Margin = new Thickness(-40,-15,0,0);
                t.Text = YAxisInfo[i].ToString();
                g.Children.Add(t);
                Grid.SetColumn(t, 0);
                Grid.SetRow(t, i);
            }
        }

        /// <summary>
        /// Goes through the command rather than raising SelectClick directly, so a replaced
        /// SelectedItemCmd changes what happens.
        /// </summary>
        private void OnSelectClick(AnswerTimeResult e)
        {
            if (this.SelectedItemCmd != null)
            {
                this.SelectedItemCmd.Execute(e); 
            }
        }

        private void OnSetAnswerClick(AnswerOption option)
        {
            if (this.SetAnswerCmd != null)
            {
                this.SetAnswerCmd.Execute(option);
            }
        }

        private void OnCancelAnswerClick(AnswerOption option)
        {
            if (this.CancelAnswerCmd != null)
            {
                this.CancelAnswerCmd.Execute(option);
            }
        }
    }
}
