/*
 * Bridges COM connection-point events from a pen manager into .NET delegates. A caller adds a
 * handler through the event provider. On the first add, the provider looks up the connection point
 * for one event interface. It then creates a sink helper per handler and passes that sink to
 * Advise. When the COM side calls a sink method, the sink forwards the arguments to its stored
 * delegate if one is set. Removing a handler calls Unadvise with the cookie saved on that sink.
 * Removing the last one releases the connection point, so a later add starts over with a fresh
 * lookup.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;

namespace DPMainController
{
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	[ClassInterface(ClassInterfaceType.None)]
	public sealed class _IDPPenManagerPerformanceEvents_SinkHelper : _IDPPenManagerPerformanceEvents
	{
		/// <summary>
		/// Stays null until the provider assigns it after Advise; while null, incoming
		/// notifications are dropped.
		/// </summary>
		public _IDPPenManagerPerformanceEvents_NewPerformanceCoordinateEventHandler m_NewPerformanceCoordinateDelegate;

		/// <summary>
		/// Cookie returned by IConnectionPoint.Advise for this sink; Unadvise needs the same value
		/// to disconnect exactly this sink.
		/// </summary>
		public int m_dwCookie;

		/// <summary>
		/// Called by the COM source for each performance coordinate; arguments are passed through
		/// unchanged.
		/// </summary>
		public void NewPerformanceCoordinate(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, string FirmwareVersion, int CoordinateX, int CoordinateY, byte FW, byte FN)
		{
			if (m_NewPerformanceCoordinateDelegate != null)
			{
				m_NewPerformanceCoordinateDelegate(bstrJsonData, PenType, SerialNumber, FirmwareVersion, CoordinateX, CoordinateY, FW, FN);
			}
		}

		/// <summary>
		/// Internal so only code in this assembly can create sinks; it starts with no cookie and no
		/// handler.
		/// </summary>
		internal _IDPPenManagerPerformanceEvents_SinkHelper()
		{
			m_dwCookie = 0;
			m_NewPerformanceCoordinateDelegate = null;
		}
	}

	internal sealed partial class _IDPPenManagerPerformanceEvents_EventProvider : _IDPPenManagerPerformanceEvents_Event, IDisposable
	{
		/// <summary>
		/// Cast once in the constructor; an object that does not implement
		/// IConnectionPointContainer makes the constructor throw InvalidCastException.
		/// </summary>
		private IConnectionPointContainer m_ConnectionPointContainer;

		/// <summary>
		/// One sink helper per added handler; null before the first add and again after the last
		/// remove.
		/// </summary>
		private System.Collections.ArrayList m_aEventSinkHelpers;

		/// <summary>
		/// Null means not yet connected (or disconnected); add uses this to decide whether Init
		/// must run.
		/// </summary>
		private IConnectionPoint m_ConnectionPoint;

		/// <summary>
		/// Lazy setup run under the provider's lock from add; it resolves the connection point and
		/// starts an empty sink list.
		/// </summary>
		private void Init()
		{
			IConnectionPoint ppCP = null;
			// Interface ID of the outgoing event interface whose connection point is requested;
			// the bytes are passed to the Guid constructor as given.
			Guid riid = new Guid(new byte[16]
			{
				242,
				74,
				81,
				59,
				23,
				66,
				105,
				66,
				155,
				151,
				153,
				254,
				133,
				117,
				234,
				230
			});
			// FindConnectionPoint fails with a COM exception if the container does not support
			// this interface, and the add call then propagates it.
			m_ConnectionPointContainer.FindConnectionPoint(ref riid, out ppCP);
			m_ConnectionPoint = ppCP;
			// Created only here, so the list and the connection point are set and cleared
			// together.
			m_aEventSinkHelpers = new System.Collections.ArrayList();
		}

		/// <summary>
		/// Each call registers a separate COM sink, even for the same handler. Adding one handler
		/// twice leads to two Advise calls, and the handler is invoked twice per event.
		/// </summary>
		public void add_NewPerformanceCoordinate(_IDPPenManagerPerformanceEvents_NewPerformanceCoordinateEventHandler handler)
		{
			// Locks on the provider instance so that add, remove and lazy Init never interleave on
			// the shared list and connection point.
			Monitor.Enter(this);
			try
			{
				// After the last handler is removed, m_ConnectionPoint is null again, so the next
				// add looks the connection point up anew.
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				_IDPPenManagerPerformanceEvents_SinkHelper sinkHelper = new _IDPPenManagerPerformanceEvents_SinkHelper();
				int pdwCookie = 0;
				// Advise hands the sink to the COM source; if it throws, nothing is added to the
				// list and the lock is still released by finally.
				m_ConnectionPoint.Advise(sinkHelper, out pdwCookie);
				sinkHelper.m_dwCookie = pdwCookie;
				// The delegate is set after Advise, so an event raised in between reaches a null
				// delegate and is skipped by the sink's null check.
				sinkHelper.m_NewPerformanceCoordinateDelegate = handler;
				m_aEventSinkHelpers.Add(sinkHelper);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Removes at most one registration: the first sink whose delegate equals the handler. A
		/// handler that was never added leaves everything unchanged.
		/// </summary>
		public void remove_NewPerformanceCoordinate(_IDPPenManagerPerformanceEvents_NewPerformanceCoordinateEventHandler handler)
		{
			Monitor.Enter(this);
			try
			{
				// Covers remove before any add, and remove after the last handler has already been
				// released.
				if (m_aEventSinkHelpers == null)
				{
					return;
				}
				// The count is taken before any removal. When the match is found with count 1,
				// that sink was the only one left.
				int count = m_aEventSinkHelpers.Count;
				for (int i = 0; i < count; i++)
				{
					_IDPPenManagerPerformanceEvents_SinkHelper sinkHelper = (_IDPPenManagerPerformanceEvents_SinkHelper)m_aEventSinkHelpers[i];
					// Delegate equality compares target and method, so a new delegate built from
					// the same method and object still matches.
					if (sinkHelper.m_NewPerformanceCoordinateDelegate != null && sinkHelper.m_NewPerformanceCoordinateDelegate.Equals(handler))
					{
						// RemoveAt is followed immediately by break, so removing during the loop
						// never shifts an index that is still to be visited.
						m_aEventSinkHelpers.RemoveAt(i);
						m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
						// Example: with two sinks, count is 2 and the connection stays open. With
						// one sink, count is 1, so the connection point is released and the list
						// is cleared.
						if (count <= 1)
						{
							// Drops the runtime callable wrapper's reference to the COM connection
							// point; the field is nulled so it is not used after release.
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break;
					}
				}
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Only stores the container; no COM call is made until the first handler is added.
		/// </summary>
		public _IDPPenManagerPerformanceEvents_EventProvider(object ConnectionPointContainer)
		{
			m_ConnectionPointContainer = (IConnectionPointContainer)ConnectionPointContainer;
		}

		/// <summary>
		/// Dispose and finalization share one cleanup path, which is the Finalize method reached
		/// below.
		/// </summary>
		public void Dispose()
		{
			// Finalize is protected, so it is reached through reflection with NonPublic and
			// Instance binding flags and invoked with no arguments.
			GetType().GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
			// Prevents the garbage collector from running Finalize a second time after Dispose has
			// already run it.
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Same COM visibility settings as the performance sink: only the implemented event interface
	/// is exposed.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class _IDPPenManagerEvents_SinkHelper : _IDPPenManagerEvents
	{
		/// <summary>
		/// Each delegate field below backs one callback of the event interface. A sink can carry
		/// one or several handlers, and each unset field makes its callback do nothing.
		/// </summary>
		public _IDPPenManagerEvents_PenConnectedEventHandler m_PenConnectedDelegate;

		public _IDPPenManagerEvents_PenDisconnectedEventHandler m_PenDisconnectedDelegate;

		public _IDPPenManagerEvents_NewCoordinateEventHandler m_NewCoordinateDelegate;

		public _IDPPenManagerEvents_PenUpEventHandler m_PenUpDelegate;

		public _IDPPenManagerEvents_PenInfoEventHandler m_PenInfoDelegate;

		public _IDPPenManagerEvents_PenBatteryCriticalEventHandler m_PenBatteryCriticalDelegate;

		public _IDPPenManagerEvents_PenBatteryWarningEventHandler m_PenBatteryWarningDelegate;

		public _IDPPenManagerEvents_PenCongestedEventHandler m_PenCongestedDelegate;

		public _IDPPenManagerEvents_PenDecodingStatusEventHandler m_PenDecodingStatusDelegate;

		public _IDPPenManagerEvents_PenActionAreaEventHandler m_PenActionAreaDelegate;

		public _IDPPenManagerEvents_PenDownEventHandler m_PenDownDelegate;

		public _IDPPenManagerEvents_PenStartedEventHandler m_PenStartedDelegate;

		public _IDPPenManagerEvents_PenStartSendEventHandler m_PenStartSendDelegate;

		public _IDPPenManagerEvents_BtDisconnectedEventHandler m_BtDisconnectedDelegate;

		public _IDPPenManagerEvents_CameraRestartedEventHandler m_CameraRestartedDelegate;

		public _IDPPenManagerEvents_PenErrorEventHandler m_PenErrorDelegate;

		public _IDPPenManagerEvents_NewEraserCoordinateEventHandler m_NewEraserCoordinateDelegate;

		public _IDPPenManagerEvents_ReportBufferStatusEventHandler m_ReportBufferStatusDelegate;

		public _IDPPenManagerEvents_ReportSequenceStatusEventHandler m_ReportSequenceStatusDelegate;

		public _IDPPenManagerEvents_RemainingBatteryCapacityEventHandler m_RemainingBatteryCapacityDelegate;

		public _IDPPenManagerEvents_MemoryFillLevelEventHandler m_MemoryFillLevelDelegate;

		public _IDPPenManagerEvents_ClearStrokesStatusEventHandler m_ClearStrokesStatusDelegate;

		public _IDPPenManagerEvents_HoverModeReplyEventHandler m_HoverModeReplyDelegate;

		public _IDPPenManagerEvents_OperatingModeStatusEventHandler m_OperatingModeStatusDelegate;

		public _IDPPenManagerEvents_FactoryResetReplyEventHandler m_FactoryResetReplyDelegate;

		public _IDPPenManagerEvents_SoundControlReplyEventHandler m_SoundControlReplyDelegate;

		/// <summary>
		/// Advise cookie for this sink, which must be kept so it can later be passed to Unadvise.
		/// </summary>
		public int m_dwCookie;

		/// <summary>
		/// Each callback below follows the same pattern: it checks its own delegate and forwards
		/// every argument unchanged, so the handler sees exactly what the COM source sent.
		/// </summary>
		public void PenConnected(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, string FirmwareVersion, ushort NumberOfCameras)
		{
			if (m_PenConnectedDelegate != null)
			{
				m_PenConnectedDelegate(bstrJsonData, PenType, SerialNumber, FirmwareVersion, NumberOfCameras);
			}
		}

		public void PenDisconnected(string bstrJsonData, DP_PenType PenType, ulong SerialNumber)
		{
			if (m_PenDisconnectedDelegate != null)
			{
				m_PenDisconnectedDelegate(bstrJsonData, PenType, SerialNumber);
			}
		}

		public void NewCoordinate(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, string FirmwareVersion, int CoordinateX, int CoordinateY, byte ForceLevel, byte BlueTouchPrx)
		{
			if (m_NewCoordinateDelegate != null)
			{
				m_NewCoordinateDelegate(bstrJsonData, PenType, SerialNumber, FirmwareVersion, CoordinateX, CoordinateY, ForceLevel, BlueTouchPrx);
			}
		}

		public void PenUp(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, byte StrokeStatus, bool StrokeValid)
		{
			if (m_PenUpDelegate != null)
			{
				m_PenUpDelegate(bstrJsonData, PenType, SerialNumber, StrokeStatus, StrokeValid);
			}
		}

		public void PenInfo(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, string FirmwareVersion, string BootManVersion, string SerialFlashId, string MacAddress, string BtDevName, string HashId, ushort MacPageSize, ushort MaxPacketSizeOfBluetooth)
		{
			if (m_PenInfoDelegate != null)
			{
				m_PenInfoDelegate(bstrJsonData, PenType, SerialNumber, FirmwareVersion, BootManVersion, SerialFlashId, MacAddress, BtDevName, HashId, MacPageSize, MaxPacketSizeOfBluetooth);
			}
		}

		public void PenBatteryCritical(string bstrJsonData, DP_PenType PenType, ulong SerialNumber)
		{
			if (m_PenBatteryCriticalDelegate != null)
			{
				m_PenBatteryCriticalDelegate(bstrJsonData, PenType, SerialNumber);
			}
		}

		public void PenBatteryWarning(string bstrJsonData, DP_PenType PenType, ulong SerialNumber)
		{
			if (m_PenBatteryWarningDelegate != null)
			{
				m_PenBatteryWarningDelegate(bstrJsonData, PenType, SerialNumber);
			}
		}

		public void PenCongested(string bstrJsonData, DP_PenType PenType, ulong SerialNumber)
		{
			if (m_PenCongestedDelegate != null)
			{
				m_PenCongestedDelegate(bstrJsonData, PenType, SerialNumber);
			}
		}

		public void PenDecodingStatus(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, byte CameraId, DP_DecodingStatusType DecodingRestartType)
		{
			if (m_PenDecodingStatusDelegate != null)
			{
				m_PenDecodingStatusDelegate(bstrJsonData, PenType, SerialNumber, CameraId, DecodingRestartType);
			}
		}

		public void PenActionArea(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, byte hv, byte Threshold, ushort MaxCount)
		{
			if (m_PenActionAreaDelegate != null)
			{
				m_PenActionAreaDelegate(bstrJsonData, PenType, SerialNumber, hv, Threshold, MaxCount);
			}
		}

		public void PenDown(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, byte TipKeySwInfo, DP_PenTipType eTipType, bool bINeedleExist, byte CamThreshold, byte CamGainMotor, byte CamExpoMotor, bool PenCurrentActive)
		{
			if (m_PenDownDelegate != null)
			{
				m_PenDownDelegate(bstrJsonData, PenType, SerialNumber, TipKeySwInfo, eTipType, bINeedleExist, CamThreshold, CamGainMotor, CamExpoMotor, PenCurrentActive);
			}
		}

		public void PenStarted(string bstrJsonData, DP_PenType PenType, ulong SerialNumber)
		{
			if (m_PenStartedDelegate != null)
			{
				m_PenStartedDelegate(bstrJsonData, PenType, SerialNumber);
			}
		}

		public void PenStartSend(string bstrJsonData, DP_PenType PenType, ulong SerialNumber)
		{
			if (m_PenStartSendDelegate != null)
			{
				m_PenStartSendDelegate(bstrJsonData, PenType, SerialNumber);
			}
		}

		public void BtDisconnected(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, byte BtStatus)
		{
			if (m_BtDisconnectedDelegate != null)
			{
				m_BtDisconnectedDelegate(bstrJsonData, PenType, SerialNumber, BtStatus);
			}
		}

		public void CameraRestarted(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, byte CameraRestartStatus)
		{
			if (m_CameraRestartedDelegate != null)
			{
				m_CameraRestartedDelegate(bstrJsonData, PenType, SerialNumber, CameraRestartStatus);
			}
		}

		/// <summary>
		/// Unlike the other callbacks, this one carries only the error code, with no JSON payload
		/// or pen identity.
		/// </summary>
		public void PenError(DP_PenErrorCode ErrorCode)
		{
			if (m_PenErrorDelegate != null)
			{
				m_PenErrorDelegate(ErrorCode);
			}
		}

		public void NewEraserCoordinate(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, string FirmwareVersion, int CoordinateX, int CoordinateY, byte ForceLevel, float Inclination, float Direction)
		{
			if (m_NewEraserCoordinateDelegate != null)
			{
				m_NewEraserCoordinateDelegate(bstrJsonData, PenType, SerialNumber, FirmwareVersion, CoordinateX, CoordinateY, ForceLevel, Inclination, Direction);
			}
		}

		public void ReportBufferStatus(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, byte Status)
		{
			if (m_ReportBufferStatusDelegate != null)
			{
				m_ReportBufferStatusDelegate(bstrJsonData, PenType, SerialNumber, Status);
			}
		}

		public void ReportSequenceStatus(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, bool status, byte AddressUpperStatus, byte AddressLowerStatus, uint ReceivedPacketCount)
		{
			if (m_ReportSequenceStatusDelegate != null)
			{
				m_ReportSequenceStatusDelegate(bstrJsonData, PenType, SerialNumber, status, AddressUpperStatus, AddressLowerStatus, ReceivedPacketCount);
			}
		}

		public void RemainingBatteryCapacity(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, byte capacity)
		{
			if (m_RemainingBatteryCapacityDelegate != null)
			{
				m_RemainingBatteryCapacityDelegate(bstrJsonData, PenType, SerialNumber, capacity);
			}
		}

		public void MemoryFillLevel(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, byte level)
		{
			if (m_MemoryFillLevelDelegate != null)
			{
				m_MemoryFillLevelDelegate(bstrJsonData, PenType, SerialNumber, level);
			}
		}

		public void ClearStrokesStatus(string bstrJsonData, DP_PenType PenType, ulong SerialNumber, DP_ClearStrokesStatusType Status)
		{
			if (m_ClearStrokesStatusDelegate != null)
			{
				m_ClearStrokesStatusDelegate(bstrJsonData, PenType, SerialNumber, Status);
			}
		}

		/// <summary>
		/// This reply and the next three carry the JSON payload and status bytes but no pen type or
		/// serial number.
		/// </summary>
		public void HoverModeReply(string bstrJsonData, byte status)
		{
			if (m_HoverModeReplyDelegate != null)
			{
				m_HoverModeReplyDelegate(bstrJsonData, status);
			}
		}

		public void OperatingModeStatus(string bstrJsonData, byte status)
		{
			if (m_OperatingModeStatusDelegate != null)
			{
				m_OperatingModeStatusDelegate(bstrJsonData, status);
			}
		}

		public void FactoryResetReply(string bstrJsonData, byte status)
		{
			if (m_FactoryResetReplyDelegate != null)
			{
				m_FactoryResetReplyDelegate(bstrJsonData, status);
			}
		}

		public void SoundControlReply(string bstrJsonData, byte mode, byte status)
		{
			if (m_SoundControlReplyDelegate != null)
			{
				m_SoundControlReplyDelegate(bstrJsonData, mode, status);
			}
		}

		/// <summary>
		/// Clears the cookie and every delegate field, so a fresh sink ignores all events until the
		/// handlers it needs are assigned.
		/// </summary>
		internal _IDPPenManagerEvents_SinkHelper()
		{
			m_dwCookie = 0;
			m_PenConnectedDelegate = null;
			m_PenDisconnectedDelegate = null;
			m_NewCoordinateDelegate = null;
			m_PenUpDelegate = null;
			m_PenInfoDelegate = null;
			m_PenBatteryCriticalDelegate = null;
			m_PenBatteryWarningDelegate = null;
			m_PenCongestedDelegate = null;
			m_PenDecodingStatusDelegate = null;
			m_PenActionAreaDelegate = null;
			m_PenDownDelegate = null;
			m_PenStartedDelegate = null;
			m_PenStartSendDelegate = null;
			m_BtDisconnectedDelegate = null;
			m_CameraRestartedDelegate = null;
			m_PenErrorDelegate = null;
			m_NewEraserCoordinateDelegate = null;
			m_ReportBufferStatusDelegate = null;
			m_ReportSequenceStatusDelegate = null;
			m_RemainingBatteryCapacityDelegate = null;
			m_MemoryFillLevelDelegate = null;
			m_ClearStrokesStatusDelegate = null;
			m_HoverModeReplyDelegate = null;
			m_OperatingModeStatusDelegate = null;
			m_FactoryResetReplyDelegate = null;
			m_SoundControlReplyDelegate = null;
		}
	}
}
