/*
 * Common source of mark data for MarkControler, one source per controller mode. It supplies the
 * page-list model, pages by index, the current page and its image bytes, and the notice types used
 * to send them. It raises BoardChanged with the page left and the page entered.
 */
using System;
using System.Collections.Generic;

namespace MireRa.RemoteControl.Mark
{
    /// <summary>
    /// 标注数据来源（板书、PPT、激光笔、聚光灯），由 MarkControler 使用
    /// </summary>
    public interface IDataControler : IDisposable
    {
        /// <summary>
        /// 页面切换（离开的页，进入的页）
        /// </summary>
        event Action<BoardMarkItem, BoardMarkItem> BoardChanged;

        /// <summary>
        /// 发送页面列表时的通知命令
        /// </summary>
        TeacherNotifyOperType OperBoardMarkInfo { get; }

        /// <summary>
        /// 发送当前页时的通知命令
        /// </summary>
        TeacherNotifyOperType OperNotifyMarkInfo { get; }

        MarkControlerMode ControlerMode { get; }

        BoardMarkDataModel GetBoardMarkDataModel();

        List<BoardMarkItem> GetBoardMarkItems(List<int> indexs);

        BoardMarkItem GetCurrentBoardMark();

        byte[] GetCurrentBoardImage();

        int GetIndexByBoardId(string boardId);
    }
}
