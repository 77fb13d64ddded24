namespace BelraTro.MireRa.Communication.Data.Command
{
    /// <summary>
    /// Correct takes the value 1 implicitly; reordering members changes the numbers exchanged.
    /// </summary>
    public enum VoteResult
    {
        /// <summary>
        /// 答案错误
        /// </summary>
        InCorrect = 0,

        /// <summary>
        /// 答案正确
        /// </summary>
        Correct
    }
}
