/*
 * Holds an immutable snapshot of one transfer's progress: a rate value plus whether every online
 * client terminal has confirmed receipt; the parameterless form means zero progress, unfinished.
 */
namespace MireRa.Net
{
    using System.Runtime.CompilerServices;

    public class FileTransferProgressInfo
    {
        public FileTransferProgressInfo() : this(0.0, false)
        {
        }

        public FileTransferProgressInfo(double transferRate, bool isFinishTransfer)
        {
            this.TransferRate = transferRate;
            this.IsFinishTransfer = isFinishTransfer;
        }

        public bool IsFinishTransfer { get; private set; }

        public double TransferRate { get; private set; }
    }
}
