/*
 * Sub-command codes for file sends: End 0, Start 1 and the finished notice 2; each alias below
 * reuses one of those numbers.
 */
using ProtoBuf;

namespace BelraTro.MireRa.Communication.Data.Command
{
    public enum FileSendSubCommand
    {
        EFileSendEnd,

        EFileSendStart,

        EFileNormalSendFinishedNotify,

        // Names the main program uses.
        Undefined = EFileSendEnd, Cancel = EFileSendEnd, STOP_RECEIVE = EFileSendEnd,
        Start = EFileSendStart, READY_RECEIVE = EFileSendStart, Filetransferring = EFileSendStart,
        FINISH_RECEIVE = EFileNormalSendFinishedNotify,
    }
}
