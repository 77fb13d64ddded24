/*
 * Extends the brush-note contract with scoring: an implementer holds a total score and its
 * maximum, accepts a new score through ScoreUpdate, and exposes ScoreCompleted, whose arguments
 * pair a success flag with a score.
 */
using System;
namespace Quanevel.Common.Data.Interface {
    public interface IBrushNoteAnswer : IBrushNote {
        /// <summary>
        /// 批阅总得分
        /// </summary>
        int Score { get; set; }
        /// <summary>
        /// 总分
        /// </summary>
        int MaxScore { get; set; }
        /// <summary>
        /// 触发更新课件批阅分数
        /// </summary>
        void ScoreUpdate(int score);
        event EventHandler<BrushNoteScoreEventArgs> ScoreCompleted;
    }
    /// <summary>
    /// 批阅得分参数
    /// </summary>
    public class BrushNoteScoreEventArgs : EventArgs {
        public readonly bool IsOk;
        public readonly int Score;
        public BrushNoteScoreEventArgs(bool isOk, int score) { IsOk = isOk; Score = score; }
    }
}
