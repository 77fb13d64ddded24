/*
 * Broadcasts byte messages between processes on one machine through a named memory-mapped file,
 * three named events and a shared reader counter, all keyed by the same name. Each instance runs a
 * background reader loop that registers in the counter, waits for the reader event, reads the
 * message and raises MessageReceived on a pool task. SendMessage waits for the writer event,
 * writes the message and signals the readers. The last reader to finish clears the reader event
 * and sets the release and writer events, which lets the next send proceed. The sending instance's
 * own loop is also a reader, so it receives its own messages as well.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.Threading;
using System.Threading.Tasks;

namespace MireRa.Ipc.MemoryFileImpl
{
    public class MemoryFileManager
    {
        public const int DefaultMaxFileSize = 2097152;
        public event Action<byte[]> MessageReceived;
        private readonly EventWaitHandle _readerWaitHandle;
        private readonly EventWaitHandle _writerWaitHandle;
        private readonly EventWaitHandle _releaseReaderWaitHandle;
        private readonly MemoryMappedFile _memoryMappedFile;
        private readonly ReaderCounter _readerCounter;

        public MemoryFileManager(string name) : this(name, DefaultMaxFileSize)
        {
        }

        public MemoryFileManager(string name, long maxFileSize)
        {
            // The view holds a 4-byte length at offset 0 followed by the payload, which is why 4
            // bytes are added to maxFileSize.
            _memoryMappedFile = MemoryMappedFile.CreateOrOpen("MemoryMappedFile_" + name, maxFileSize + 4);
            _readerCounter = new ReaderCounter(name);

            _readerWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, "MemoryMappedFile_ReaderWaitHandle_" + name);
            // The writer event starts signaled and resets automatically, so the first SendMessage
            // proceeds at once and each Set lets one waiting writer through.
            _writerWaitHandle = new EventWaitHandle(true, EventResetMode.AutoReset, "MemoryMappedFile_WriterWaitHandle_" + name);
            _releaseReaderWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, "MemoryMappedFile_ReleaseReaderWaitHandle_" + name);

            Task.Factory.StartNew(_ReaderLoop, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        private void _ReaderLoop()
        {
            while (true)
            {
                // Registering before waiting means the count includes every instance that is idle
                // when a send happens, so a round ends only after each of them has read the
                // message.
                _readerCounter.Increment();

                _readerWaitHandle.WaitOneNotCareAbandoned();

                var messageBytes = _ReadMemory();

                var i = _readerCounter.Decrement();

                if (MessageReceived != null && messageBytes != null)
                {
                    // The handler runs on a pool task so that a slow subscriber does not delay the
                    // steps that close the round.
                    Task.Factory.StartNew(() => { MessageReceived(messageBytes); }, CancellationToken.None, TaskCreationOptions.PreferFairness, TaskScheduler.Default);
                }

                // A count of zero means every registered reader has read this message, so this
                // reader closes the round for all processes.
                if (i == 0)
                {
                    _readerWaitHandle.Reset();
                    _releaseReaderWaitHandle.Set();
                    _writerWaitHandle.Set();
                    continue;
                }

                // Readers that are not last poll the release event every 200 ms. On each timeout,
                // ResetIfNeed zeroes the counter if it is still above zero and performs the same
                // round-closing steps as the last reader.
                while (!_releaseReaderWaitHandle.WaitOneNotCareAbandoned(200))
                {
                    _readerCounter.ResetIfNeed(() =>
                    {
                        _readerWaitHandle.Reset();
                        _releaseReaderWaitHandle.Set();
                        _writerWaitHandle.Set();
                    });
                }
            }
        }

        public void SendMessage(byte[] message)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            // The returned task is not awaited. After one second it sets the writer event unless
            // its token has been cancelled, so a send blocked on the writer event is released
            // after about a second.
            _FixPrevSendMessageInterrupt(cancellationTokenSource.Token);
            // 注意:此处存在修补任务
            _writerWaitHandle.WaitOneNotCareAbandoned();
            // Cancelling as soon as the wait returns keeps that pending task from setting the
            // writer event later and letting a second writer in during this round.
            cancellationTokenSource.Cancel();
            _WriteMemory(message);
            // The release event is reset before the readers are woken, so readers that finish this
            // message before the last one wait in their polling loop.
            _releaseReaderWaitHandle.Reset();
            _readerWaitHandle.Set();
        }

        private async Task _FixPrevSendMessageInterrupt(CancellationToken token = default(CancellationToken))
        {
            await Task.Delay(1000);
            if (!token.IsCancellationRequested)
            {
                _writerWaitHandle.Set();
                Console.WriteLine(
                    "发送消息时，出现修补情况----------------------------------------");
            }
        }

        private byte[] _ReadMemory()
        {
            try
            {
                byte[] bytes = null;
                using (var viewStream = _memoryMappedFile.CreateViewAccessor())
                {
                    // A stored length of 0 or less gives null, which the loop treats as no
                    // message; any read error also returns null.
                    var length = viewStream.ReadInt32(0);
                    if (length > 0)
                    {
                        bytes = new byte[length];
                        viewStream.ReadArray(4, bytes, 0, length);
                    }
                }
                return bytes;
            }
            catch
            {
                return null;
            }
        }

        private void _WriteMemory(byte[] message)
        {
            try
            {
                using (var viewStream = _memoryMappedFile.CreateViewAccessor())
                {
                    // A null message stores length 0, so readers wake up but raise no event. Write
                    // errors are swallowed without any report.
                    if (message == null)
                    {
                        viewStream.Write(0, 0);
                    }
                    else
                    {
                        viewStream.Write(0, message.Length);
                        viewStream.WriteArray(4, message, 0, message.Length);
                    }
                }
            }
            catch
            {
            }
        }
    }
}
