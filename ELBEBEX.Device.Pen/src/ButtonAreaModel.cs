namespace ELBEBEX.Device.Pen
{
    /// <summary>
    /// 按键区域配置
    /// </summary>
    public class ButtonAreaModel
    {
        /// <summary>
        /// Note区域的Id
        /// </summary>
        public uint NoteId { get; set; }

        /// <summary>
        /// 起始页码Id
        /// </summary>
        public ulong StartPageId { get; set; }

        /// <summary>
        /// 结束页码Id
        /// </summary>
        public ulong EndPageId { get; set; }

        /// <summary>
        /// 按键区域X坐标
        /// </summary>
        public int X { get; set; }

        /// <summary>
        /// 按键区域Y坐标
        /// </summary>
        public int Y { get; set; }

        /// <summary>
        /// 按键区域宽度
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// 按键区域高度
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// 区域对应的命令
        /// </summary>
        public ECommandType CommandType { get; set; }


        /// <summary>
        /// Button areas are hit-tested with strict bounds on both axes, so the usable region is (X,
        /// X+Width) by (Y, Y+Height), and the page range is inclusive at both ends.
        /// </summary>
        public ButtonAreaModel(uint noteId, ulong startPageId, ulong endPageId, int x, int y, int width, int height, ECommandType commandType)
        {
            NoteId = noteId;
            StartPageId = startPageId;
            EndPageId = endPageId;
            X = x;
            Y = y;
            Width = width;
            Height = height;
            CommandType = commandType;
        }
    }
}
