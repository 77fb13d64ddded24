namespace ELBEBEX.Device.Pen
{
    /// <summary>
    /// 笔点信息
    /// </summary>
    public class PenPointModel
    {
        /// <summary>
        /// 笔Id
        /// </summary>
        string _penId;

        /// <summary>
        /// 页码Id
        /// </summary>
        ulong _pageId;

        /// <summary>
        /// 本（Note）Id
        /// </summary>
        uint _noteId;

        /// <summary>
        /// 笔按下的压力值
        /// </summary>
        double _force;

        /// <summary>
        /// X坐标
        /// </summary>
        int _x;

        /// <summary>
        /// Y坐标
        /// </summary>
        int _y;

        /// <summary>
        /// 收笔标志
        /// </summary>
        bool _isEnd;

        /// <summary>
        /// 笔按下的压力值
        /// </summary>
        public double Force
        {
            // Pressure scaled by the pen's maximum, normally 0..1; it is -1 on pen-up markers.
            get
            {
                return _force;
            }
            set
            {
                _force = value;
            }
        }

        /// <summary>
        /// X坐标
        /// </summary>
        public int X
        {
            // Pen units on the printed page; -1 on pen-up markers.
            get
            {
                return _x;
            }
            set
            {
                _x = value;
            }
        }

        /// <summary>
        /// Y坐标
        /// </summary>
        public int Y
        {
            get
            {
                return _y;
            }
            set
            {
                _y = value;
            }
        }

        /// <summary>
        /// 收笔标志
        /// </summary>
        public bool IsEnd
        {
            get
            {
                return _isEnd;
            }
            set
            {
                _isEnd = value;
            }
        }

        /// <summary>
        /// 笔Id
        /// </summary>
        public string PenId
        {
            // Null for pen-up markers, which carry no pen id.
            get { return _penId; }
            set { _penId = value; }
        }

        /// <summary>
        /// 页码Id
        /// </summary>
        public ulong PageId
        {
            // Zero for pen-up markers; page checks upstream skip end points, so a zero is never
            // taken as a real page.
            get { return _pageId; }
            set { _pageId = value; }
        }

        /// <summary>
        /// 本（Note）Id
        /// </summary>
        public uint NoteId
        {
            get { return _noteId; }
            set { _noteId = value; }
        }
    }
}
