using System;
using System.Runtime.InteropServices;

namespace BelraTro.MireRa.Communication.Toolkit.Win32Wrapper
{
    /// <summary>
    /// Windows 底层压缩(ntdll LZNT1)
    /// </summary>
    internal static class CompressionWin32Wrapper
    {
        [DllImport("ntdll.dll")]
        public static extern uint RtlGetCompressionWorkSpaceSize(ushort compressionFormat, out uint compressBufferWorkSpaceSize, out uint compressFragmentWorkSpaceSize);

        [DllImport("ntdll.dll")]
        public static extern uint RtlCompressBuffer(ushort compressionFormat, byte[] uncompressedBuffer, int uncompressedBufferSize, byte[] compressedBuffer, int compressedBufferSize, int uncompressedChunkSize, out int finalCompressedSize, IntPtr workSpace);

        [DllImport("ntdll.dll")]
        public static extern uint RtlDecompressBuffer(ushort compressionFormat, byte[] uncompressedBuffer, int uncompressedBufferSize, byte[] compressedBuffer, int compressedBufferSize, out uint finalUncompressedSize);

        [DllImport("kernel32.dll")]
        public static extern IntPtr LocalAlloc(int uFlags, IntPtr uBytes);

        [DllImport("kernel32.dll")]
        public static extern IntPtr LocalFree(IntPtr hMem);
    }
}
