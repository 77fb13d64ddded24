namespace BelraTro.MireRa.Communication.Data.Command
{
    /// <summary>
    /// End is 0, so the default means end.
    /// </summary>
    public enum ClassTestSubCommand
    {
        End,

        Begin,

        ForceCollectPapers,

        ExamPaperNormalSendFinishedNotify
    }
}
