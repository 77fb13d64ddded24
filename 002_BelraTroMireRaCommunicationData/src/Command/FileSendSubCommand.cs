using ProtoBuf;

namespace BelraTro.MireRa.Communication.Data.Command
{
    /// <summary>
    /// EFileSendEnd is 0, so an absent sub-command reads as end.
    /// </summary>
    public enum FileSendSubCommand
    {
        EFileSendEnd,

        EFileSendStart,

        EFileNormalSendFinishedNotify,
    }
}
