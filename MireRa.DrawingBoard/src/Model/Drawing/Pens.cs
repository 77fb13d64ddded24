/*
 * Lists the pen styles offered for drawing. PenType pairs a numeric Id with an image pack URI, and
 * Pens fills an observable collection with two entries when it is constructed, Id 0 and Id 1, each
 * matching its list index and the number in its image file name.
 */
using System.Collections.ObjectModel;

namespace MireRa.DrawingBoard.Model.Drawing
{
    /// <summary>
    /// 笔的类型
    /// </summary>
    public class PenType
    {
        /// <summary>
        /// Id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 路径
        /// </summary>
        public string Path { get; set; }
    }

    /// <summary>
    /// 笔
    /// </summary>
    public class Pens : ObservableCollection<PenType>
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public Pens()
        {
            Add(new PenType
            {
                Id = 0,
                Path = "pack://application:,,,/MireRa;Component/Images/Pen/pen0.png"
            });

            Add(new PenType
            {
                Id = 1,
                Path = "pack://application:,,,/MireRa;Component/Images/Pen/pen1.png"
            });
        }
    }
}
