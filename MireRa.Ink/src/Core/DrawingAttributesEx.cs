/*
 * Extends WPF ink drawing attributes with integer settings for pen type, pen count, texture and
 * seal; changing the pen type also rewrites the static RenderParams.SegmentPointCount, so it
 * affects state beyond this object.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

namespace MireRa.Ink.Core
{
    public class DrawingAttributesEx : DrawingAttributes
    {
        public int PenType
        {
            get { return _penType; }
            set
            {
                if (_penType != value)
                {
                    _penType = value;
                    // Runs only when the value actually changes, so setting 5 twice updates
                    // RenderParams once.
                    OnAdaptRearPoint(_penType);
                }
            }
        }
        private int _penType = 0;

        public int PenCount
        {
            get { return penCount; }
            set
            {
                // Values below 1 are clamped, so 0 or -3 become 1.
                if (value < 1)
                    value = 1;
                if (penCount != value)
                {
                    penCount = value;
                }
            }
        }

        private int penCount = 1;

        public int TextureType { get; set; } = 1;

        public int SealType { get; set; } = 1;

        public DrawingAttributesEx()
        {
            
        }

        /// <summary>
        /// 复制Pen的属性
        /// </summary>
        public DrawingAttributesEx Clone()
        {
           DrawingAttributesEx clone = (DrawingAttributesEx)base.Clone();
            // Assigning through the setter updates RenderParams only if the clone's pen type
            // differs.
            clone.PenType = this.PenType;
            return clone;
        }

        /// <summary>
        /// Pen types 1, 3, 5 and 8 select 100 segment points; every other type selects 10.
        /// </summary>
        private void OnAdaptRearPoint(int type)
        {
            switch (type)
            {
                case 1:
                case 3:
                case 5:
                case 8:
                    RenderParams.SegmentPointCount = 100;
                    break;
                default:
                    RenderParams.SegmentPointCount = 10;
                    break;
            }
        }
    }
}
