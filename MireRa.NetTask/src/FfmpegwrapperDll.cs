/*
 * Declares the native entry points of the wrapper library, all with the Cdecl convention, plus one
 * managed InitEncoder overload. The caller allocates every buffer. InitEncoder fills extradata and
 * reports its size, which is the same pair InitDecoder takes. Encode, Decode and CaptureEncode
 * write into caller arrays and return lengths and key-frame flags through ref or out parameters.
 */
using System.Runtime.InteropServices;

namespace MireRa.NetTask
{
    /// <summary>
    /// 本地FFmpeg封装库(ffmpegwrapper.dll)的调用声明：屏幕采集、编码与解码。返回0表示成功。
    /// </summary>
    internal static class FfmpegwrapperDll
    {
        private const string DllName = "ffmpegwrapper.dll";

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int InitEncoder(int fps, int bitrate, int width, int height, out int extradataSize, byte[] extradata, out int actualWidth, out int actualHeight);

        /// <summary>
        /// 初始化编码器（不关心实际编码尺寸）
        /// </summary>
        public static int InitEncoder(int fps, int bitrate, int width, int height, out int extradataSize, byte[] extradata)
        {
            // The actual encode size goes into locals that are dropped, so callers of this
            // overload see only the extradata.
            int actualWidth, actualHeight;
            return InitEncoder(fps, bitrate, width, height, out extradataSize, extradata, out actualWidth, out actualHeight);
        }

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int InitDecoder(int width, int height, int extradataSize, byte[] extradata);

        /// <summary>
        /// Unlike the int-returning calls, this returns bool, which is marshalled by default as a
        /// four-byte Win32 BOOL. encodedLength and keyFrame are ref, so the caller's values go in
        /// and the library's come back.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool Encode(byte[] bitmapData, int offset, int length, BppOfBitmap bpp, byte[] encodedData, ref int encodedLength, ref int keyFrame);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Decode(byte[] encodedData, int encodedLength, byte[] decodedData, ref int decodedLength);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CaptureEncode(byte[] encodedData, out int encodedLength, out int keyFrameMask);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Release();
    }
}
