/*
 * Defines the line-width choices offered for drawing. WidthModel pairs a width value kept as text
 * with its display label, and LineInfos fills an observable collection with eight such entries
 * when it is constructed.
 */
using System.Collections.ObjectModel;

namespace MireRa.DrawingBoard.Model.Drawing
{
    /// <summary>
    /// 粗细
    /// </summary>
    public class WidthModel
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string WidthName
        {
            get;
            set;
        }

        /// <summary>
        /// 编号
        /// </summary>
        public string WidthId
        {
            // WidthId holds the number as text with a period as the decimal separator, such as
            // "1.5"; nothing here converts it, so any consumer has to parse it itself.
            get;
            set;
        }
    }

    /// <summary>
    /// 粗细
    /// </summary>
    public class LineInfos : ObservableCollection<WidthModel>
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public LineInfos()
        {
            // Entries run from 0.5 to 4 in steps of 0.5, in ascending order; each WidthName is its
            // WidthId followed by the unit 磅, for example "2.5" and "2.5磅".
            Add(new WidthModel
            {
                WidthId = "0.5",
                WidthName = "0.5磅"
            });

            Add(new WidthModel
            {
                WidthId = "1",
                WidthName = "1磅"
            });

            Add(new WidthModel
            {
                WidthId = "1.5",
                WidthName = "1.5磅"
            });

            Add(new WidthModel
            {
                WidthId = "2",
                WidthName = "2磅"
            });

            Add(new WidthModel
            {
                WidthId = "2.5",
                WidthName = "2.5磅"
            });

            Add(new WidthModel
            {
                WidthId = "3",
                WidthName = "3磅"
            });

            Add(new WidthModel
            {
                WidthId = "3.5",
                WidthName = "3.5磅"
            });

            Add(new WidthModel
            {
                WidthId = "4",
                WidthName = "4磅"
            });
        }
    }
}
