/*
 * Fills a bindable collection with three eraser choices when it is constructed. Each Id, 0 to 2,
 * equals the entry's index in the list and the digit in its image file name, so the Id also works
 * as the list index.
 */
using System.Collections.ObjectModel;

namespace MireRa.DrawingBoard.Model.Drawing
{
    /// <summary>
    /// 涂鸦模式
    /// </summary>
    public class Erasers : ObservableCollection<Eraser>
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public Erasers()
        {
            Add(new Eraser
            {
                Id = 0,
                ImagePath = "pack://application:,,,/MireRa;Component/Images/Eraser/eraser0.png"
            });

            Add(new Eraser
            {
                Id = 1,
                ImagePath = "pack://application:,,,/MireRa;Component/Images/Eraser/eraser1.png"
            });

            Add(new Eraser
            {
                Id = 2,
                ImagePath = "pack://application:,,,/MireRa;Component/Images/Eraser/eraser2.png"
            });
        }
    }
}
