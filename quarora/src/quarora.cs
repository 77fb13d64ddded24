/*
 * Declares the callback signatures and the byte-packed start-up structure used to talk to native
 * device code. Device events such as data points, key presses, page changes, names, errors and
 * disconnects each reach managed code through one of these delegates, together with an opaque ctx
 * pointer.
 */
using System;
using System.Runtime.InteropServices;
namespace quarora
{
    /// <summary>
    /// The device MAC arrives as a raw IntPtr here, so the handler must read it through Marshal;
    /// delegates that declare string instead get it converted by the marshaler.
    /// </summary>
    public delegate void onOriginData(IntPtr ctx, IntPtr strDeviceMac, UInt16 us, System.UInt16 ux, System.UInt16 uy, System.UInt16 up);

    /// <summary>
    /// The buffer carries len bytes and must be copied, for example with Marshal.Copy, before use.
    /// </summary>
    public delegate void onOriginDataNew(IntPtr ctx, IntPtr strDeviceMac, UInt16 us, System.UInt16 ux, System.UInt16 uy, System.UInt16 up, IntPtr buffer, Int32 len);

    // 优化数据
    public delegate void onOptimizeData(IntPtr ctx, IntPtr pmac, UInt16 us, System.UInt16 ux, System.UInt16 uy, float width, float speed);

    //  按键数据
    public delegate void onDeviceKeyPress(IntPtr ctx, IntPtr strDeviceMac, int keyValue);

    public delegate void onDeviceNameResult(IntPtr ctx, string strDeviceMac, int res, string strDeviceName);

    public delegate void onDeviceAnswerResult(IntPtr ctx, IntPtr strDeviceMac, int resID, IntPtr result, int nResultSize);

    public delegate void onDeviceMac(IntPtr ctx, string strDeviceMac);

    public delegate void onAccept(IntPtr ctx, string strDeviceMac);

    public delegate void onError(IntPtr ctx, string pmac, int cmd, string msg);

    //  设备断开连接
    public delegate void onDeviceDisconnect(IntPtr ctx, IntPtr strDeviceMac);

    //  设备名称更新
    public delegate void onDeviceName(IntPtr ctx, string strDeviceMac, string strDeviceName);

    //  错误数据包
    public delegate void onErrorPacket(IntPtr ctx);



    public enum keyPressEnum 
    {
        K_A = 6,
        K_B = 7,
        K_C = 8,
        K_D = 9,
        K_E = 16,
        K_F = 17,
        K_SUCC = 18,
        K_ERROR = 19,
        K_CACLE = 20,
        K_SURE = 21
    };

    public delegate void onDeviceShowPage(IntPtr ctx, IntPtr strDeviceMac, int nNoteId, int nPageId);

    public delegate void onDeviceShowPageNew(IntPtr ctx, IntPtr strDeviceMac, int nNoteId, int nPageId, int nPageInfo);

    public delegate void onCanvasID(IntPtr ctx, string pmac, int type, int canvasID);

    /// <summary>
    /// Pack = 1 removes padding, giving 32 + 4 + 4 + 1 + 1 + 8 = 50 bytes on 64-bit and 46 on
    /// 32-bit.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Init_Param
    {
        /// <summary>
        /// The string occupies a fixed 32-byte field, so at most 31 characters survive before the
        /// terminating null.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string strIp;
        public Int32 port;
        public Int32 listenCount;
	    /// <summary>
	    /// I1 marshals the bool as one byte instead of the default four-byte BOOL.
	    /// </summary>
	    [MarshalAs(UnmanagedType.I1)]
        public bool open;	//是否优化数据
	    [MarshalAs(UnmanagedType.I1)]
        public bool optimize;	//优化功能
        public IntPtr ctx;
    }
}
