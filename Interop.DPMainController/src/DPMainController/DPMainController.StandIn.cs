// Stand-in for the rest of the tlbimp output of the pen-manager type library (Interop.DPMainController):
// the coclass interface, the two source (event) interfaces with their _Event interfaces, and the event
// delegates, written from the sink helpers and event providers in this folder. The type library is not
// available, so the source interfaces carry no dispatch members and DPPenManagerClass exposes no events:
// nothing in the program subscribes to them, and without the COM server no event is ever raised.
// Creating DPPenManagerClass with no COM server registered fails as COM does (COMException).
namespace DPMainController
{
    /// <summary>Coclass interface of DPPenManagerClass.</summary>
    public interface DPPenManager : IDPPenManager
    {
    }

    /// <summary>Source interface of the pen events; implemented by _IDPPenManagerEvents_SinkHelper.</summary>
    public interface _IDPPenManagerEvents
    {
    }

    /// <summary>Event interface of _IDPPenManagerEvents; its add_/remove_ methods are on _IDPPenManagerEvents_EventProvider.</summary>
    public interface _IDPPenManagerEvents_Event
    {
    }

    /// <summary>Source interface of the performance coordinate event; implemented by _IDPPenManagerPerformanceEvents_SinkHelper.</summary>
    public interface _IDPPenManagerPerformanceEvents
    {
    }

    /// <summary>Event interface of _IDPPenManagerPerformanceEvents.</summary>
    public interface _IDPPenManagerPerformanceEvents_Event
    {
    }

    // One delegate per event, with the arguments the sink helpers forward.
    public delegate void _IDPPenManagerEvents_PenConnectedEventHandler(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, string FirmwareVersion, ushort NumberOfCameras);
    public delegate void _IDPPenManagerEvents_PenDisconnectedEventHandler(string bstrJsonData, DP_PenType PenType, ulong SerialNumber);
    public delegate void _IDPPenManagerEvents_NewCoordinateEventHandler(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, string FirmwareVersion, int CoordinateX, int CoordinateY, byte ForceLevel, byte BlueTouchPrx);
    public delegate void _IDPPenManagerEvents_PenUpEventHandler(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, byte StrokeStatus, bool StrokeValid);
    public delegate void _IDPPenManagerEvents_PenInfoEventHandler(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, string FirmwareVersion, string BootManVersion, string SerialFlashId, string MacAddress, string BtDevName, string HashId, ushort MacPageSize, ushort MaxPacketSizeOfBluetooth);
    public delegate void _IDPPenManagerEvents_PenBatteryCriticalEventHandler(string bstrJsonData, DP_PenType PenType, ulong SerialNumber);
    public delegate void _IDPPenManagerEvents_PenBatteryWarningEventHandler(string bstrJsonData, DP_PenType PenType, ulong SerialNumber);
    public delegate void _IDPPenManagerEvents_PenCongestedEventHandler(string bstrJsonData, DP_PenType PenType, ulong SerialNumber);
    public delegate void _IDPPenManagerEvents_PenDecodingStatusEventHandler(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, byte CameraId, DP_DecodingStatusType DecodingRestartType);
    public delegate void _IDPPenManagerEvents_PenActionAreaEventHandler(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, byte hv, byte Threshold, ushort MaxCount);
    public delegate void _IDPPenManagerEvents_PenDownEventHandler(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, byte TipKeySwInfo, DP_PenTipType eTipType, bool bINeedleExist, byte CamThreshold, byte CamGainMotor, byte CamExpoMotor, bool PenCurrentActive);
    public delegate void _IDPPenManagerEvents_PenStartedEventHandler(string bstrJsonData, DP_PenType PenType, ulong SerialNumber);
    public delegate void _IDPPenManagerEvents_PenStartSendEventHandler(string bstrJsonData, DP_PenType PenType, ulong SerialNumber);
    public delegate void _IDPPenManagerEvents_BtDisconnectedEventHandler(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, byte BtStatus);
    public delegate void _IDPPenManagerEvents_CameraRestartedEventHandler(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, byte CameraRestartStatus);
    public delegate void _IDPPenManagerEvents_PenErrorEventHandler(DP_PenErrorCode ErrorCode);
    public delegate void _IDPPenManagerEvents_NewEraserCoordinateEventHandler(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, string FirmwareVersion, int CoordinateX, int CoordinateY, byte ForceLevel, float Inclination, float Direction);
    public delegate void _IDPPenManagerEvents_ReportBufferStatusEventHandler(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, byte Status);
    public delegate void _IDPPenManagerEvents_ReportSequenceStatusEventHandler(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, bool status, byte AddressUpperStatus, byte AddressLowerStatus, uint ReceivedPacketCount);
    public delegate void _IDPPenManagerEvents_RemainingBatteryCapacityEventHandler(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, byte capacity);
    public delegate void _IDPPenManagerEvents_MemoryFillLevelEventHandler(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, byte level);
    public delegate void _IDPPenManagerEvents_ClearStrokesStatusEventHandler(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, DP_ClearStrokesStatusType Status);
    public delegate void _IDPPenManagerEvents_HoverModeReplyEventHandler(string bstrJsonData, byte status);
    public delegate void _IDPPenManagerEvents_OperatingModeStatusEventHandler(string bstrJsonData, byte status);
    public delegate void _IDPPenManagerEvents_FactoryResetReplyEventHandler(string bstrJsonData, byte status);
    public delegate void _IDPPenManagerEvents_SoundControlReplyEventHandler(string bstrJsonData, byte mode, byte status);
    public delegate void _IDPPenManagerPerformanceEvents_NewPerformanceCoordinateEventHandler(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, string FirmwareVersion, int CoordinateX, int CoordinateY, byte FW, byte FN);
}
