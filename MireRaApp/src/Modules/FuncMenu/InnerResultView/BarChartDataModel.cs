using System.Collections.Generic;

namespace MireRa.Modules.FuncMenu.InnerResultView
{
    /// <summary>
    /// Data of the result bar chart: one series of counts, the Y axis ticks (top tick first) and one
    /// X axis entry per bar. The result views fill it and set it as the BarChart's DataContext.
    /// </summary>
    public class BarChartDataModel
    {
        public string Title { get; set; }

        /// <summary>
        /// Whether the Y axis shows its unit (人) above the ticks.
        /// </summary>
        public bool isShowAxisUnit { get; set; }

        public List<Series> series { get; set; }

        public List<YAxisText> yAxis { get; set; }

        public List<XAxisText> xAxis { get; set; }
    }

    /// <summary>
    /// One data series: a value per bar and the range of those values.
    /// </summary>
    public class Series
    {
        public List<double> DataList { get; set; }

        public MarkPoint MarkPoint { get; set; }
    }

    /// <summary>
    /// Largest and smallest value of a series.
    /// </summary>
    public class MarkPoint
    {
        public double MaxValue { get; set; }

        public double MinValue { get; set; }
    }

    /// <summary>
    /// One Y axis tick: its value, its row index from the top and the height of its row.
    /// </summary>
    public class YAxisText
    {
        public double Value { get; set; }

        public int Index { get; set; }

        public double EachHeight { get; set; }
    }

    /// <summary>
    /// One bar: its label, position, value and drawn height.
    /// </summary>
    public class XAxisText
    {
        public string Label { get; set; }

        /// <summary>
        /// Position of the bar from the left; also its index in the chart's list.
        /// </summary>
        public int Index { get; set; }

        public double Value { get; set; }

        public double RectHeight { get; set; }

        /// <summary>
        /// Number of bars (options) the chart shows.
        /// </summary>
        public int OptionCount { get; set; }

        /// <summary>
        /// Score band of the bar in the score charts, whose bars run from 0-59 (F) at index 0 up to
        /// 100 (A) at index 5.
        /// </summary>
        public ScoreLevel Level
        {
            get { return ScoreLevel.F - Index; }
        }
    }
}
