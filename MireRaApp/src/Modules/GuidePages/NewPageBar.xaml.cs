/*
 * Draws a row of round page markers and reports clicks on them. CreatePageEllipse rebuilds the row
 * and sizes the control for a page count. SelectPage enlarges and brightens one marker and dims
 * the rest. A click invokes pageClicked with the marker's 1-based page number, then highlights it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Animation;

namespace MireRa.Modules.GuidePages
{
    /// <summary>
    /// NewPageBar.xaml 的交互逻辑
    /// </summary>
    public partial class NewPageBar : UserControl
    {
        /// <summary>
        /// 页面标记的直径
        /// </summary>
        private readonly int ellipse_Diameter = 10;

        /// <summary>
        /// 页面标记的间隔
        /// </summary>
        private readonly int ellipse_Peripheral = 24;

        /// <summary>
        /// A plain delegate field rather than an event, so a host attaches with += and the bar
        /// invokes it directly.
        /// </summary>
        public Action<int> pageClicked;

        /// <summary>
        /// 标记集合
        /// </summary>
        private readonly List<Ellipse> ellipseList = new List<Ellipse>();

        /// <summary>
        /// 标记中的背景色
        /// </summary>
        private System.Windows.Media.Color backgroundColor = (Color)(ColorConverter.ConvertFromString("#05304B"));

        /// <summary>
        /// 标记中的背景色
        /// </summary>
        private System.Windows.Media.Color backgroundColorFill = (Color)(ColorConverter.ConvertFromString("#FFFFFF"));

        public NewPageBar()
        {
            InitializeComponent();


        }



        /// <summary>
        /// 创建页码标记        
        /// </summary>
        /// <param name="pagecout">页面数目</param>
        public void CreatePageEllipse(int pagecout)
        {
            dockPanel.Children.Clear();
            ellipseList.Clear();

            // Each marker takes its left gap plus its diameter, and one extra gap closes the row;
            // for 3 pages that is 24 + (10 + 24) × 3 = 126.
            dockPanel.Width = this.Width = ellipse_Peripheral + (ellipse_Diameter + ellipse_Peripheral) * pagecout;
            for (int i = 1; i <= pagecout; i++)
            {
                Ellipse ellipse1 = new Ellipse();
                ellipse1.Width = ellipse1.Height = ellipse_Diameter;
                ellipse1.StrokeThickness = 0;
                ellipse1.PreviewMouseLeftButtonDown += ellipse1_PreviewMouseLeftButtonDown;
                // Tag holds the 1-based page number, which the click handler parses back through
                // ToString.
                ellipse1.Tag = i;
                ellipse1.Fill = new SolidColorBrush(backgroundColorFill);
                ellipse1.Opacity = 0.65;
                ellipse1.Margin = new Thickness(ellipse_Peripheral, 0, 0, 0);
                dockPanel.Children.Add(ellipse1);
                ellipseList.Add(ellipse1);
            }
        }

        /// <summary>
        /// 根据页数选择页码
        /// </summary>
        /// <param name="pageselect"></param>
        public void SelectPage(int pageselect)
        {
            // Pages above the marker count are ignored. Zero or a negative number passes this
            // check, matches no marker and leaves all of them in the unselected style.
            if (ellipseList.Count >= pageselect)
            {
                for (int i = 0; i < ellipseList.Count; i++)
                {
                    if (i == pageselect - 1)
                    {
                        ellipseList[i].Fill = new SolidColorBrush(backgroundColorFill);
                        ellipseList[i].Opacity = 1;
                        // The selected marker grows from 10 to 14 and becomes fully opaque, while
                        // every marker keeps the same white fill.
                        ellipseList[i].Width = ellipseList[i].Height = 14;
                    }
                    else
                    {
                        ellipseList[i].Fill = new SolidColorBrush(backgroundColorFill);
                        ellipseList[i].Opacity = 0.65;
                        ellipseList[i].Width = ellipseList[i].Height = ellipse_Diameter;

                    }
                }
            }
        }

        private void ellipse1_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Ellipse item = sender as Ellipse;
            
            // pageClicked is raised before the bar marks the dot, so it has to be assigned before
            // any dot can be clicked.
            pageClicked(int.Parse(item.Tag.ToString()));
            this.SelectPage(int.Parse(item.Tag.ToString()));
        }
    }


}
