/*
 * Declares the managed side of a COM pen-manager component: a creatable coclass, the dual
 * interface it exposes, and the enums its methods take. Calling new DPPenManagerClass() makes the
 * runtime activate the COM object registered under the class GUID. Each extern method is then
 * forwarded by the runtime to the matching member of that object, and a failing HRESULT comes back
 * as an exception. Most calls address one pen by its serial string, while Start, Stop and the
 * registration methods act on the manager as a whole. Results return through out parameters, and
 * the class also lists two event source interfaces.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DPMainController
{
    /// <summary>
    /// ComImport with this Guid means construction activates the COM object instead of running
    /// managed code. TypeLibType(2) is TypeLibTypeFlags.FCanCreate, and ClassInterfaceType.None
    /// exposes no class interface of its own. ComSourceInterfaces takes one string that names two
    /// source interfaces, each ended by '\0', with a final '\0' closing the list; event
    /// subscriptions go through these.
    /// </summary>
    [ComImport]
    [Guid("20914D22-5069-4D9D-AEAC-97B2D0B4E54C")]
    [TypeLibType(2)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces("DPMainController._IDPPenManagerEvents\0DPMainController._IDPPenManagerPerformanceEvents\0\0")]
    public class DPPenManagerClass : IDPPenManager, DPPenManager, _IDPPenManagerEvents_Event, _IDPPenManagerPerformanceEvents_Event
    {
        /// <summary>
        /// InternalCall with MethodCodeType.Runtime means there is no managed body, and the
        /// runtime's COM interop supplies the call. TypeLibFunc(64) is TypeLibFuncFlags.FHidden:
        /// the method is hidden from type-library browsers but can still be called.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(2)]
        [TypeLibFunc(64)]
        public virtual extern void DisconnectBTStreamer();

        /// <summary>
        /// Fills eight outputs in one round trip. The marshaler turns each returned BSTR into a
        /// managed string, while pVid and pPid come back as 16-bit values and pFrameRate as one
        /// byte.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(3)]
        public virtual extern void GetPenInfo([In][MarshalAs(UnmanagedType.BStr)] string penSerial, [MarshalAs(UnmanagedType.BStr)] out string pProductName, [MarshalAs(UnmanagedType.BStr)] out string pReportVersion, [MarshalAs(UnmanagedType.BStr)] out string pHwVersion, [MarshalAs(UnmanagedType.BStr)] out string pSwVersion, [MarshalAs(UnmanagedType.BStr)] out string pBtAddress, out ushort pVid, out ushort pPid, out byte pFrameRate);

        /// <summary>
        /// areaType is a raw byte (0 to 255) with no enum behind it, and it is the same key that
        /// SetPenActionArea takes. The value comes back as a ushort.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(4)]
        public virtual extern void GetPenActionArea([In][MarshalAs(UnmanagedType.BStr)] string penSerial, [In] byte areaType, out ushort pAreaValue);
        /// <summary>
        /// The enum crosses as its integer value, so EN_PULSE_GREEN_ON sends 129. timeOn and
        /// timeOff are ushorts capped at 65535.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(5)]
        public virtual extern void SetPenMMI([In][MarshalAs(UnmanagedType.BStr)] string penSerial, [In][ComAliasName("DPMainController.DP_PenMMIActionType")] DP_PenMMIActionType mmiAction, [In]ushort timeOn, [In]ushort timeOff);

        /// <summary>
        /// Takes no pen serial, so it acts on the manager rather than on one pen. Stop below has
        /// the same shape.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(6)]
        public virtual extern void Start();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(7)]
        public virtual extern void Stop();
        /// <summary>
        /// timeoutType picks which of the two DP_PenTimeoutType values is read. The result is a
        /// ushort.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(8)]
        public virtual extern void GetPenTimeout([In][MarshalAs(UnmanagedType.BStr)] string penSerial, [In][ComAliasName("DPMainController.DP_PenTimeoutType")] DP_PenTimeoutType timeoutType, out ushort pTimeout);

        /// <summary>
        /// newValue is a ushort, and an unchecked cast from int wraps silently: 70000 becomes 70000
        /// − 65536 = 4464. Range-check larger values before casting.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(9)]
        public virtual extern void SetPenTimeout([In][MarshalAs(UnmanagedType.BStr)] string penSerial, [In][ComAliasName("DPMainController.DP_PenTimeoutType")] DP_PenTimeoutType timeoutType, [In]ushort newValue);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(10)]
        public virtual extern void SetPenActionArea([In][MarshalAs(UnmanagedType.BStr)] string penSerial, [In]byte areaType, [In]ushort areaValue);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(11)]
        [TypeLibFunc(64)]
        public virtual extern void ShutdownPen([In][MarshalAs(UnmanagedType.BStr)] string penSerial);
        /// <summary>
        /// Counts vertices for one pen and tip type. GetEraserVertex takes the same pen serial and
        /// tip type together with a ushort index.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(12)]
        public virtual extern void GetEraserNbrOfVertices([In][MarshalAs(UnmanagedType.BStr)] string penSerial, [In][ComAliasName("DPMainController.DP_PenTipType")] DP_PenTipType penTipType, out ushort pNbrOfVertices);
        /// <summary>
        /// Returns one vertex as a float pair for the given index. The index is a ushort, so it
        /// cannot go past 65535.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(13)]
        public virtual extern void GetEraserVertex([In][MarshalAs(UnmanagedType.BStr)] string penSerial, [In][ComAliasName("DPMainController.DP_PenTipType")] DP_PenTipType penTipType, [In]ushort index, out float pX, out float pY);
        /// <summary>
        /// In COM interface calls a bool parameter marshals by default as VARIANT_BOOL (true is
        /// -1), not as a 1-byte C bool.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(14)]
        [TypeLibFunc(64)]
        public virtual extern void SetPenHoverMode([In][MarshalAs(UnmanagedType.BStr)] string penSerial, [In]bool hoverMode);

        /// <summary>
        /// Sends a raw report id, parameter id and value with no enums behind them, so the caller
        /// owns their meaning. useControlChannel picks the channel, and the method is hidden like
        /// DisconnectBTStreamer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(15)]
        [TypeLibFunc(64)]
        public virtual extern void internalSetReport([In][MarshalAs(UnmanagedType.BStr)] string penSerial, [In]byte reportId, [In]ushort paramId, [In]ushort paramValue, [In]bool useControlChannel);
        /// <summary>
        /// Returns a single 16-bit value for the report id. The order of the attributes above it
        /// has no effect.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [TypeLibFunc(64)]
        [DispId(16)]
        public virtual extern void internalGetReport([In][MarshalAs(UnmanagedType.BStr)] string penSerial, [In]byte reportId, [In]bool useControlChannel, out ushort pReportData);

        /// <summary>
        /// Maps an unsigned physical point to a page string plus signed application coordinates.
        /// ApplicationToPhysical takes the page and the signed pair and returns an unsigned pair.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(17)]
        public virtual extern void PhysicalToApplication([In]uint physX, [In]uint physY, [MarshalAs(UnmanagedType.BStr)] out string pPage, out int appX, out int appY);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [TypeLibFunc(64)]
        [DispId(18)]
        public virtual extern void ApplicationToPhysical([In][MarshalAs(UnmanagedType.BStr)] string page, [In]int appX, [In]int appY, out uint physX, out uint physY);

        /// <summary>
        /// Returns nothing, so the battery value is not available from this call itself.
        /// RequestMemoryFillLevel below has the same shape.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(23)]
        public virtual extern void RequestRemainingBatteryCapacity([In][MarshalAs(UnmanagedType.BStr)] string penSerial);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(24)]
        public virtual extern void RequestMemoryFillLevel([In][MarshalAs(UnmanagedType.BStr)] string penSerial);
        /// <summary>
        /// Returns nothing, so the DP_ClearStrokesStatusType values are not delivered by this call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(25)]
        public virtual extern void ClearStrokes([In][MarshalAs(UnmanagedType.BStr)] string penSerial);
        /// <summary>
        /// mode is a raw byte with no enum behind it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(26)]
        public virtual extern void FactoryReset([In][MarshalAs(UnmanagedType.BStr)] string penSerial, [In]byte mode);

        /// <summary>
        /// type takes the same DP_ApplicationServiceType that SetPenMode takes, so both accept 0, 1
        /// or 2.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(27)]
        public virtual extern void RegisterApplicationService([In][MarshalAs(UnmanagedType.BStr)] string AppName, [In][ComAliasName("DPMainController.DP_ApplicationServiceType")] DP_ApplicationServiceType type);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(28)]
        public virtual extern void UnRegisterApplicationService([In][MarshalAs(UnmanagedType.BStr)] string AppName);
        /// <summary>
        /// penPID is 16 bits wide, like pPid from GetPenInfo. The address travels as a BSTR and
        /// nPort as a 32-bit unsigned value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(29)]
        public virtual extern void RegisterMultiplePenService([In][MarshalAs(UnmanagedType.BStr)] string AppName, [In]ushort penPID, [In][MarshalAs(UnmanagedType.BStr)] string ipAddress, [In]uint nPort);
        /// <summary>
        /// Takes no application name, unlike UnRegisterApplicationService.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(30)]
        public virtual extern void UnRegisterMultiplePenService();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(31)]
        public virtual extern void SetPenMode([In][MarshalAs(UnmanagedType.BStr)] string penSerial, [In][ComAliasName("DPMainController.DP_ApplicationServiceType")] DP_ApplicationServiceType mode);

        /// <summary>
        /// Both sound settings are raw bytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(32)]
        public virtual extern void SetSoundControl([In][MarshalAs(UnmanagedType.BStr)] string penSerial, [In]byte nAllSound, [In]byte nSleepSound);
    }

    /// <summary>
    /// Enums without an explicit base type are int, so these cross COM as 0, 1 and 2.
    /// </summary>
    public enum DP_ApplicationServiceType
    {
        EN_SERVICE_LOWLATENCY,
        EN_SERVICE_RELIABLE,
        EN_SERVICE_STORE
    }

    public enum DP_ClearStrokesStatusType
    {
        EN_STROKES_CLEARED_OK,
        EN_STROKES_NOT_CLEARED
    }

    /// <summary>
    /// Implicit values run from 0: EN_DECODE_FAILED is 0 and EN_FRAME_SKIPPED is 3.
    /// </summary>
    public enum DP_DecodingStatusType
    {
        EN_DECODE_FAILED,
        EN_LOCKED_SEGMENT,
        EN_NON_EVMETIX_PAPER,
        EN_FRAME_SKIPPED
    }

    /// <summary>
    /// Seven codes numbered 0 through 6, in the order they are declared.
    /// </summary>
    public enum DP_PenErrorCode
    {
        EN_ERROR_UNSUPPORTED_PID,
        EN_ERROR_UNSUPPORTED_HID_VERSION,
        EN_ERROR_TOO_MANY_PENS,
        EN_ERROR_ERASER_TOO_MANY_PAD_ACTIVATED,
        EN_ERROR_INVALID_PEN_CONFIG,
        EN_ERROR_INVALID_HOST_CONFIG,
        EN_ERROR_HOST_EVENT_QUEUE_OUT_OF_MEMORY
    }

    public enum DP_PenMMIActionType
    {
        EN_ALL_OFF,
        EN_STEADY_GREEN_ON,
        EN_STEADY_RED_ON,
        EN_SIGNAL_OK = 16,
        EN_SIGNAL_ERROR = 17,
        /// <summary>
        /// An explicit value can appear after larger ones; only the number matters, not where it is
        /// declared.
        /// </summary>
        EN_STEADY_YELLOW_ON = 3,
        /// <summary>
        /// Members that follow an explicit value keep counting from it, so EN_PULSE_RED_ON is 130
        /// and EN_PULSE_YELLOW_ON is 131. Each pulse value is its steady counterpart plus 128, for
        /// example 1 + 128 = 129 for green.
        /// </summary>
        EN_PULSE_GREEN_ON = 129,
        EN_PULSE_RED_ON,
        EN_PULSE_YELLOW_ON,
        /// <summary>
        /// 255 is the largest byte value and is set explicitly.
        /// </summary>
        EN_HOST_CONTROLLED_OFF = 255
    }

    public enum DP_PenTimeoutType
    {
        EN_HID_DATA_INACTIVITY,
        EN_AUTO_POWEROFF
    }

    /// <summary>
    /// Two names share the value 0 (see the alias below). A switch cannot use both as case labels,
    /// and ToString on 0 may return either name.
    /// </summary>
    public enum DP_PenTipType
    {
        EN_UNKNOWN,
        EN_BALLPOINT,
        EN_MARKER,
        EN_ERASER_PAD_LARGE,
        EN_ERASER_PAD_SMALL,
        DP_PEN_TIP_TYPE_UNKNOW = EN_UNKNOWN // older SDK name of EN_UNKNOWN, used by MireRa.CommonUtils.PGDevice
    }

    /// <summary>
    /// Numbering starts at 6, so the three members are 6, 7 and 8. default(DP_PenType) is 0, which
    /// has no name here.
    /// </summary>
    public enum DP_PenType
    {
        EN_ADP_601 = 6,
        EN_ADP_611,
        EN_ADP_612
    }

    /// <summary>
    /// TypeLibType(4288) is FDispatchable (4096) + FNonExtensible (128) + FDual (64). A ComImport
    /// interface with no InterfaceType attribute is treated as dual, so vtable calls follow
    /// declaration order and members must not be reordered. The DispIds give the IDispatch mapping,
    /// and the Guid is the identity used for QueryInterface.
    /// </summary>
    [ComImport]
    [Guid("F722078C-1D7B-4CAB-8081-1B3E55856A47")]
    [TypeLibType(4288)]
    public interface IDPPenManager
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [TypeLibFunc(64)]
        [DispId(2)]
        void DisconnectBTStreamer();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(3)]
        void GetPenInfo([In][MarshalAs(UnmanagedType.BStr)] string penSerial, [MarshalAs(UnmanagedType.BStr)] out string pProductName, [MarshalAs(UnmanagedType.BStr)] out string pReportVersion, [MarshalAs(UnmanagedType.BStr)] out string pHwVersion, [MarshalAs(UnmanagedType.BStr)] out string pSwVersion, [MarshalAs(UnmanagedType.BStr)] out string pBtAddress, out ushort pVid, out ushort pPid, out byte pFrameRate);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(4)]
        void GetPenActionArea([In][MarshalAs(UnmanagedType.BStr)] string penSerial, [In]byte areaType, out ushort pAreaValue);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(5)]
        void SetPenMMI([In][MarshalAs(UnmanagedType.BStr)] string penSerial, [In][ComAliasName("DPMainController.DP_PenMMIActionType")] DP_PenMMIActionType mmiAction, [In]ushort timeOn, [In]ushort timeOff);
        /// <summary>
        /// Attribute order on these members has no effect; what matters is the position in the
        /// vtable and the DispId.
        /// </summary>
        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Start();
        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Stop();
        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetPenTimeout([In][MarshalAs(UnmanagedType.BStr)] string penSerial, [In][ComAliasName("DPMainController.DP_PenTimeoutType")] DP_PenTimeoutType timeoutType, out ushort pTimeout);
        [DispId(9)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void SetPenTimeout([In][MarshalAs(UnmanagedType.BStr)] string penSerial, [In][ComAliasName("DPMainController.DP_PenTimeoutType")] DP_PenTimeoutType timeoutType, [In]ushort newValue);
        [DispId(10)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void SetPenActionArea([In][MarshalAs(UnmanagedType.BStr)] string penSerial, [In]byte areaType, [In]ushort areaValue);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(11)]
        [TypeLibFunc(64)]
        void ShutdownPen([In][MarshalAs(UnmanagedType.BStr)] string penSerial);
        /// <summary>
        /// Must stay directly before GetEraserVertex in the vtable. Swapping them would send each
        /// call to the other method's slot.
        /// </summary>
        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetEraserNbrOfVertices([In][MarshalAs(UnmanagedType.BStr)] string penSerial, [In][ComAliasName("DPMainController.DP_PenTipType")] DP_PenTipType penTipType, out ushort pNbrOfVertices);
        [DispId(13)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetEraserVertex([In][MarshalAs(UnmanagedType.BStr)] string penSerial, [In][ComAliasName("DPMainController.DP_PenTipType")] DP_PenTipType penTipType, [In]ushort index, out float pX, out float pY);
        [DispId(14)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [TypeLibFunc(64)]
        void SetPenHoverMode([In][MarshalAs(UnmanagedType.BStr)] string penSerial, [In]bool hoverMode);
        /// <summary>
        /// Hidden members still hold a vtable slot, so removing one shifts every member after it.
        /// </summary>
        [DispId(15)]
        [TypeLibFunc(64)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void internalSetReport([In][MarshalAs(UnmanagedType.BStr)] string penSerial, [In]byte reportId, [In]ushort paramId, [In] ushort paramValue, [In]bool useControlChannel);
        [DispId(16)]
        [TypeLibFunc(64)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void internalGetReport([In][MarshalAs(UnmanagedType.BStr)] string penSerial, [In]byte reportId, [In]bool useControlChannel, out ushort pReportData);
        /// <summary>
        /// Keeping the out parameters in this order matters, because the COM signature binds them
        /// by position, not by name.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(17)]
        void PhysicalToApplication([In]uint physX, [In]uint physY, [MarshalAs(UnmanagedType.BStr)] out string pPage, out int appX, out int appY);
        [DispId(18)]
        [TypeLibFunc(64)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void ApplicationToPhysical([In][MarshalAs(UnmanagedType.BStr)] string page, [In]int appX, [In]int appY, out uint physX, out uint physY);
        /// <summary>
        /// Has no out parameters, so the managed call returns once the COM method's HRESULT
        /// returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(23)]
        void RequestRemainingBatteryCapacity([In][MarshalAs(UnmanagedType.BStr)] string penSerial);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(24)]
        void RequestMemoryFillLevel([In][MarshalAs(UnmanagedType.BStr)] string penSerial);
        [DispId(25)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void ClearStrokes([In][MarshalAs(UnmanagedType.BStr)] string penSerial);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(26)]
        void FactoryReset([In][MarshalAs(UnmanagedType.BStr)] string penSerial, [In]byte mode);

        /// <summary>
        /// The enum argument crosses as an int, for example EN_SERVICE_STORE as 2.
        /// </summary>
        [DispId(27)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void RegisterApplicationService([In][MarshalAs(UnmanagedType.BStr)] string AppName, [In][ComAliasName("DPMainController.DP_ApplicationServiceType")] DP_ApplicationServiceType type);
        [DispId(28)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void UnRegisterApplicationService([In][MarshalAs(UnmanagedType.BStr)] string AppName);
        /// <summary>
        /// Must keep its exact parameter types. Widening nPort to ulong, for example, would change
        /// the stack layout the COM side expects.
        /// </summary>
        [DispId(29)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void RegisterMultiplePenService([In][MarshalAs(UnmanagedType.BStr)] string AppName, [In]ushort penPID, [In][MarshalAs(UnmanagedType.BStr)] string ipAddress, [In]uint nPort);
        [DispId(30)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void UnRegisterMultiplePenService();
        [DispId(31)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void SetPenMode([In][MarshalAs(UnmanagedType.BStr)] string penSerial, [In][ComAliasName("DPMainController.DP_ApplicationServiceType")] DP_ApplicationServiceType mode);
        /// <summary>
        /// The last member ends the vtable, so new members added below it do not shift existing
        /// slots.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(32)]
        void SetSoundControl([In][MarshalAs(UnmanagedType.BStr)] string penSerial, [In]byte nAllSound, [In]byte nSleepSound);
    }
}
