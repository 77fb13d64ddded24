using System;
namespace Quanevel.Common.Data.Interface {
    /// <summary>
    /// Contract for marking one piece of coursework: the trigger methods start work whose outcome
    /// is reported later through the two events, not by a return value.
    /// </summary>
    public interface IBrushNote {
        /// <summary>
        /// 批阅类型值
        /// </summary>
        string Type { get; set; }
        /// <summary>
        /// 已上传且关联批注过的课件ID
        /// </summary>
        string BrushFid { get; set; }
        /// <summary>
        /// index.html批阅数据文件地址
        /// </summary>
        string BrushDownUrl { get; set; }
        /// <summary>
        /// 无上传过的批阅课件名称
        /// </summary>
        string BrushFileName { get; }
        /// <summary>
        /// 是否自动显示分数批阅
        /// </summary>
        bool IsShowScore { get; set; }
        /// <summary>
        /// 触发课件批阅背景图
        /// </summary>
        /// <param name="imageUrl">批阅背景图</param>
        void BrushNoteImageChanged(string imageUrl);
        /// <summary>
        /// 触发课件批阅上传完毕
        /// </summary>
        void BrushNoteComplete(string imageUrl);
        /// <summary>
        /// 触发课件批阅清空
        /// </summary>
        void BrushNoteClear();
        /// <summary>
        /// Raised when marking upload finishes; IsOk tells success from failure, so handlers must
        /// check it before using ImageUrl.
        /// </summary>
        event EventHandler<BrushNoteEventArgs> NoteUploadCompleted;
        /// <summary>
        /// Raised when clearing the marks finishes, with the same success flag.
        /// </summary>
        event EventHandler<BrushNoteEventArgs> ClearNoteCompleted;
    }
    /// <summary>
    /// 批阅参数参数提供
    /// </summary>
    public class BrushNoteEventArgs : EventArgs {
        /// <summary>
        /// Fields are readonly, so handlers receive a fixed result they cannot alter for other
        /// subscribers.
        /// </summary>
        public readonly bool IsOk;
        public readonly string ImageUrl;
        public BrushNoteEventArgs(bool isOk, string imageUrl) { IsOk = isOk; ImageUrl = imageUrl; }
    }
}
