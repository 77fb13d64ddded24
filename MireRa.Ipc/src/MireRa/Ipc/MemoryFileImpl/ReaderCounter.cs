/*
 * Keeps one Int32 in a 4-byte named memory-mapped file that every process using the same name
 * shares. Each read-modify-write is guarded by a named mutex, so increments and decrements from
 * different processes do not race. MemoryFileManager uses it to count the readers still working on
 * the current message.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.Threading;

namespace MireRa.Ipc.MemoryFileImpl
{
    // 计数器
    public class ReaderCounter
    {
        private readonly MemoryMappedFile _memoryMappedFile;
        private readonly Mutex _readerWriterMutex;

        public ReaderCounter(string name)
        {
            _memoryMappedFile = MemoryMappedFile.CreateOrOpen("MemoryMappedFile_" + name + "_ReaderCounter", 4);
            _readerWriterMutex = new Mutex(false, "ReadWriteLock_Mutex_" + name + "_ReaderCounter");
        }

        public Int32 Increment()
        {
            var i = 0;
            _readerWriterMutex.WaitOneNotCareAbandoned();
            try
            {
                using (var viewStream = _memoryMappedFile.CreateViewAccessor())
                {
                    // Returns the new value, so the first reader to register sees 1.
                    i = viewStream.ReadInt32(0) + 1;
                    viewStream.Write(0, i);
                }
            }
            finally
            {
                _readerWriterMutex.ReleaseMutex();
            }
            return i;
        }

        public Int32 Decrement()
        {
            var i = 0;
            _readerWriterMutex.WaitOneNotCareAbandoned();
            try
            {
                using (var viewStream = _memoryMappedFile.CreateViewAccessor())
                {
                    // Returns the value after decrementing, and the caller treats 0 as all readers
                    // done. For example, when two readers have registered the count is 2; the
                    // first decrement returns 1 and the second returns 0.
                    i = viewStream.ReadInt32(0) - 1;
                    viewStream.Write(0, i);
                }
            }
            finally
            {
                _readerWriterMutex.ReleaseMutex();
            }
            return i;
        }

        public void Reset()
        {
            _readerWriterMutex.WaitOneNotCareAbandoned();
            try
            {
                using (var viewStream = _memoryMappedFile.CreateViewAccessor())
                {
                    viewStream.Write(0, 0);
                }
            }
            finally
            {
                _readerWriterMutex.ReleaseMutex();
            }
        }

        public void ResetIfNeed(Action action)
        {
            // Waits only 1 ms for the mutex and returns at once if another process holds it, so a
            // polling reader is never blocked here.
            if (!_readerWriterMutex.WaitOneNotCareAbandoned(1))
            {
                return;
            }
            // The 10 ms sleep happens while the mutex is held, so no increment or decrement can
            // run between the sleep and the check below.
            Thread.Sleep(10);
            try
            {
                using (var viewStream = _memoryMappedFile.CreateViewAccessor())
                {
                    // The count is zeroed and the action is invoked, still under the mutex, only
                    // when the count is above zero; when it is 0 nothing happens.
                    if (viewStream.ReadInt32(0) > 0)
                    {
                        viewStream.Write(0, 0);
                        action?.Invoke();
                    }
                }
            }
            finally
            {
                _readerWriterMutex.ReleaseMutex();
            }
        }
    }
}
