using System.Collections.Generic;

namespace ELBEBEX.Device.Pen
{
    /// <summary>
    /// 手写笔配置
    /// </summary>
    public class PenConfig
    {
        /// <summary>
        /// 本本宽度
        /// </summary>
        public int BookWidth;

        /// <summary>
        /// 本本高度
        /// </summary>
        public int BookHeight;

        /// <summary>
        /// 功能区X坐标
        /// </summary>
        public int FunctionX;

        /// <summary>
        /// 功能区Y坐标
        /// </summary>
        public int FunctionY;

        /// <summary>
        /// 功能区宽度
        /// </summary>
        public int FunctionWidth;

        /// <summary>
        /// 功能区高度
        /// </summary>
        public int FunctionHeight;

        /// <summary>
        /// 有效区X坐标
        /// </summary>
        public int ValidX;
               
        /// <summary>
        /// 有效区Y坐标
        /// </summary>
        public int ValidY;

        /// <summary>
        /// 有效区宽度
        /// </summary>
        public int ValidWidth;

        /// <summary>
        /// 有效区高度
        /// </summary>
        public int ValidHeight;

        /// <summary>
        /// Note区域的Id
        /// </summary>
        public uint NoteId;

        /// <summary>
        /// 起始页码Id
        /// </summary>
        public ulong StartPageId;

        /// <summary>
        /// 结束页码Id
        /// </summary>
        public ulong EndPageId;

        /// <summary>
        /// 按键区域信息集合
        /// </summary>
        public List<ButtonAreaModel> ButtonAreaList;

        /// <summary>
        /// 额外的按键区域集合
        /// </summary>
        public List<ButtonAreaModel> ExtraButtonAreaList;
    }
}
