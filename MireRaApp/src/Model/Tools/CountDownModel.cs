/*
 * Holds the display state of a countdown: the tick text shown, and the color and size of the drawn
 * path. Each setter skips unchanged values and raises OnPropertyChanged by literal name. PathColor
 * also calls Notify, which the other properties do not.
 */
using System.Windows.Media;
using System;
using MireRa.CommonUtils;

namespace MireRa.Model.Tools
{
    /// <summary>
    /// 倒计时模型
    /// </summary>
    public class CountDownModel : ObservableObject
    {
        /// <summary>
        /// 旧颜色值
        /// </summary>
        public Color OldColor = Colors.Transparent;

        /// <summary>
        /// 刻度
        /// </summary>
        public string Tick
        {
            get { return tick; }
            set
            {
                if (string.Equals(tick, value)) return;
                tick = value;
                OnPropertyChanged("Tick");
            }
        }
        private string tick;

        /// <summary>
        /// 轨迹颜色
        /// </summary>
        public Color PathColor
        {
            get { return _pathColor; }
            set
            {
                // Colors compare by value, so assigning an equal color raises nothing.
                if (value == _pathColor) return;

                _pathColor = value;
                OnPropertyChanged("PathColor");
                // PathColor is the only property here that reports its change through both
                // OnPropertyChanged and Notify.
                Notify("PathColor");
            }
        }
        /// <summary>
        /// The path starts black; the public OldColor field starts transparent and is not linked to
        /// this property.
        /// </summary>
        private Color _pathColor = Colors.Black;

        /// <summary>
        /// 轨迹宽度
        /// </summary>
        public double PathWidth
        {
            get { return pathWidth; }
            set
            {
                // Width is compared as an exact double, so only a truly identical value counts as
                // unchanged.
                if (pathWidth == value) return;
                pathWidth = value;
                OnPropertyChanged("PathWidth");
            }
        }

        private double pathWidth;

        /// <summary>
        /// 轨迹高度
        /// </summary>
        public double PathHeight
        {
            get { return pathHeight; }
            set
            {
                if (pathHeight == value) return;
                pathHeight = value;
                OnPropertyChanged("PathHeight");
            }
        }

        private double pathHeight;
    }
}
