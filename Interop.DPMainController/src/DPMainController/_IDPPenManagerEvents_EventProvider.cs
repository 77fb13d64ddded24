/*
 * Connects a COM object's outgoing event interface to .NET delegates. Each add_ method asks the
 * object's connection point to call back a fresh sink helper, stores the cookie that Advise
 * returns, and keeps the helper in a list. Each remove_ method finds the first helper holding an
 * equal delegate for its event, drops it from the list and unadvises its cookie. The connection
 * point is fetched by Init on the first add and released when the last helper of any event is
 * removed; the next add then fetches it again. Every add and remove shares that one connection
 * point and list and runs under a lock on the provider.
 */
using System;
using System.Collections;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.TCEAdapterGen;

namespace DPMainController
{
	//====================================================================================================
	// _IDPPenManagerEvents_EventProvider
	//
	// This class implements the strongly typed interface for connection point for 
    // event interface: _IDPPenManagerEvents
	//====================================================================================================
	internal sealed partial class _IDPPenManagerEvents_EventProvider : _IDPPenManagerEvents_Event, IDisposable
	{
		//------------------------------------------------------------------------------------------------
		// Local variables
		//------------------------------------------------------------------------------------------------

		// Connection point container
		private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

		// Collection to hold delegates
		private ArrayList m_aEventSinkHelpers = null;

		// Holds a reference to the connection point
		private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint = null;

		//------------------------------------------------------------------------------------------------
		// Constructor. Sets the ConnectionPointContainer
		//------------------------------------------------------------------------------------------------
		public _IDPPenManagerEvents_EventProvider( Object ConnectionPointContainer )
		{
			// The cast queries the passed object for IConnectionPointContainer and throws
			// InvalidCastException if the object does not expose it. No other call reaches the
			// object until the first add runs Init.
			m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer) ConnectionPointContainer;
		}

		//------------------------------------------------------------------------------------------------
		// Gets the connection point for the event interface and creates and ArrayList to store delegates.
		//------------------------------------------------------------------------------------------------
		void Init()
		{
			// Init is called only from the add_ methods, while their lock is held and
			// m_ConnectionPoint is null. It therefore runs once for each cycle of connect and
			// release.
			System.Runtime.InteropServices.ComTypes.IConnectionPoint castConnectionPoint = null;
			// The identifier of the event interface whose connection point is requested, built
			// from its 16 raw bytes in the byte-array order that Guid expects.
			System.Guid eventGuid = new System.Guid( new byte[]{ 0x1C, 0xB3, 0x83, 0x58, 0xE9, 0xF6, 0x20, 0x45, 0xBC, 0xAB, 0xDD, 0xBE, 0x4B, 0x15, 0xAF, 0xAE } );
			// If this call throws, the next two assignments never run. m_ConnectionPoint stays
			// null, the calling add registers nothing, and a later add tries Init again.
			m_ConnectionPointContainer.FindConnectionPoint( ref eventGuid, out castConnectionPoint );
			m_ConnectionPoint = castConnectionPoint;
			// A new empty list is created on each Init so that it matches the fresh connection
			// point. The remove_ methods set both fields back to null together, and each add
			// relies on both being set.
			m_aEventSinkHelpers = new ArrayList();
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and attach a delegate
		//------------------------------------------------------------------------------------------------
		public void add_PenConnected( _IDPPenManagerEvents_PenConnectedEventHandler handler )
		{
			// The lock covers Init, Advise and the list add together. Another thread using any
			// add_ or remove_ method therefore cannot release the connection point or null the
			// list between the null check and the Add call.
			lock( this )
			{
				// Null means either that no handler has been added since construction or that the
				// last helper was removed and the connection point released. Both cases run Init
				// again.
				if( null == m_ConnectionPoint )
					Init();

				// Each registration gets its own helper and its own Advise, so the source holds
				// one connection per handler. Adding the same handler twice gives two helpers with
				// two different cookies.
				_IDPPenManagerEvents_SinkHelper helper = new _IDPPenManagerEvents_SinkHelper();

				int cookie;
				// Advise gives the helper to the COM object as the event sink and returns the
				// cookie that Unadvise needs later. If Advise throws, the helper is never stored
				// in the list.
				m_ConnectionPoint.Advise( helper, out cookie );
				// The cookie is kept on the helper itself, so the remove path can unadvise exactly
				// this sink without a separate lookup table.
				helper.m_dwCookie = cookie;
				// This method assigns only the PenConnected delegate on this helper. That field is
				// how remove_PenConnected tells its own helpers apart from the helpers of other
				// events in the shared list.
				helper.m_PenConnectedDelegate = handler;
				m_aEventSinkHelpers.Add( helper );
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and remove a delegate
		//------------------------------------------------------------------------------------------------
		public void remove_PenConnected( _IDPPenManagerEvents_PenConnectedEventHandler handler )
		{
			// The lock is taken on the same object as every add, so neither the list nor the
			// connection point can change during the scan.
			lock( this )
			{
				// The list is null if nothing has been added since construction or since the last
				// release; removing then does nothing.
				if( null != m_aEventSinkHelpers )
				{
					// The count is read once, before any removal. After a match it is compared
					// with 1, and at that point it still holds the number of helpers for all
					// events before this removal.
					int aEventSinkHelperCount = m_aEventSinkHelpers.Count;

					for( int i = 0; i < aEventSinkHelperCount; i++ )
					{
						_IDPPenManagerEvents_SinkHelper helper = (_IDPPenManagerEvents_SinkHelper) m_aEventSinkHelpers[ i ];
						// Helpers registered for other events have this field unset and are
						// skipped. Delegate equality compares target and method, so a handler that
						// was never added, or a null handler, matches nothing and leaves the state
						// unchanged.
						if( null != helper.m_PenConnectedDelegate && helper.m_PenConnectedDelegate.Equals( handler ) )
						{
							// Only the first matching helper is removed. A handler that was added
							// twice has to be removed twice.
							m_aEventSinkHelpers.RemoveAt( i );
							// The cookie stored when Advise ran tells the source which sink to
							// drop.
							m_ConnectionPoint.Unadvise( helper.m_dwCookie );
							// A count of 1 means the matched helper was the only one left for any
							// event. Example: with one PenConnected and one PenUp handler the
							// count is 2, so removing PenConnected keeps the connection point;
							// removing PenUp afterwards sees a count of 1 and releases it.
							if( aEventSinkHelperCount == 1 )
							{
								// No more sinks , release all
								Marshal.ReleaseComObject( m_ConnectionPoint );
								// Clearing both fields returns the provider to its state before
								// Init, so the next add of any event runs Init and gets a new
								// connection point.
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							// The loop bound was taken before RemoveAt. Without this break the
							// loop would read one index past the shortened list, or read the list
							// after it was set to null.
							break;
						}
					}
				}
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and attach a delegate
		//------------------------------------------------------------------------------------------------
		public void add_PenDisconnected( _IDPPenManagerEvents_PenDisconnectedEventHandler handler )
		{
			// Uses the same lock as every other add and remove, so this registration is serialized
			// with them.
			lock( this )
			{
				// A null connection point means none is held yet, or it was released when the last
				// helper was removed; Init fetches one in either case.
				if( null == m_ConnectionPoint )
					Init();

				// The new helper is advised on its own, so this registration gets its own cookie.
				_IDPPenManagerEvents_SinkHelper helper = new _IDPPenManagerEvents_SinkHelper();

				int cookie;
				// If Advise throws, no cookie or delegate is recorded and the list is unchanged.
				m_ConnectionPoint.Advise( helper, out cookie );
				helper.m_dwCookie = cookie;
				// Only the PenDisconnected slot of this helper is filled, which lets
				// remove_PenDisconnected find it among helpers for other events.
				helper.m_PenDisconnectedDelegate = handler;
				m_aEventSinkHelpers.Add( helper );
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and remove a delegate
		//------------------------------------------------------------------------------------------------
		public void remove_PenDisconnected( _IDPPenManagerEvents_PenDisconnectedEventHandler handler )
		{
			// The lock is shared with every add, so the count and index below stay valid during
			// the scan.
			lock( this )
			{
				// Nothing to remove if no handler has been added since construction or since the
				// last release.
				if( null != m_aEventSinkHelpers )
				{
					int aEventSinkHelperCount = m_aEventSinkHelpers.Count;

					for( int i = 0; i < aEventSinkHelperCount; i++ )
					{
						_IDPPenManagerEvents_SinkHelper helper = (_IDPPenManagerEvents_SinkHelper) m_aEventSinkHelpers[ i ];
						// The null test skips helpers that carry another event's delegate; Equals
						// then matches a delegate with the same target and method.
						if( null != helper.m_PenDisconnectedDelegate && helper.m_PenDisconnectedDelegate.Equals( handler ) )
						{
							m_aEventSinkHelpers.RemoveAt( i );
							m_ConnectionPoint.Unadvise( helper.m_dwCookie );
							// This is the total helper count before removal, across all events, so
							// the connection point is released only when the removed helper was
							// the last registration of any kind.
							if( aEventSinkHelperCount == 1 )
							{
								// No more sinks , release all
								Marshal.ReleaseComObject( m_ConnectionPoint );
								// Both fields are reset together so the next add re-runs Init.
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							// Ends the scan after the first match; duplicates of the same handler
							// stay registered.
							break;
						}
					}
				}
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and attach a delegate
		//------------------------------------------------------------------------------------------------
		public void add_NewCoordinate( _IDPPenManagerEvents_NewCoordinateEventHandler handler )
		{
			// The lock is held for the whole registration, so a concurrent remove cannot release
			// the connection point between the Init check and Advise.
			lock( this )
			{
				// This check is the only route to Init from this method; an earlier release lands
				// here as well.
				if( null == m_ConnectionPoint )
					Init();

				// One helper per handler; the helper's other event slots are left unassigned by
				// this method.
				_IDPPenManagerEvents_SinkHelper helper = new _IDPPenManagerEvents_SinkHelper();

				int cookie;
				// The cookie returned here is the only handle the remove path has for this sink.
				m_ConnectionPoint.Advise( helper, out cookie );
				helper.m_dwCookie = cookie;
				// Storing the handler in the NewCoordinate slot is what remove_NewCoordinate
				// matches on later.
				helper.m_NewCoordinateDelegate = handler;
				m_aEventSinkHelpers.Add( helper );
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and remove a delegate
		//------------------------------------------------------------------------------------------------
		public void remove_NewCoordinate( _IDPPenManagerEvents_NewCoordinateEventHandler handler )
		{
			// Serialized with all adds and removes through the lock on the provider.
			lock( this )
			{
				// A null list means there are no registrations to remove.
				if( null != m_aEventSinkHelpers )
				{
					int aEventSinkHelperCount = m_aEventSinkHelpers.Count;

					for( int i = 0; i < aEventSinkHelperCount; i++ )
					{
						_IDPPenManagerEvents_SinkHelper helper = (_IDPPenManagerEvents_SinkHelper) m_aEventSinkHelpers[ i ];
						// Matches only helpers whose NewCoordinate slot holds a delegate equal to
						// the handler; a handler passed to a different add_ method is not found
						// here.
						if( null != helper.m_NewCoordinateDelegate && helper.m_NewCoordinateDelegate.Equals( handler ) )
						{
							m_aEventSinkHelpers.RemoveAt( i );
							m_ConnectionPoint.Unadvise( helper.m_dwCookie );
							// Example: three helpers (PenUp, NewCoordinate, PenDown) give a count
							// of 3, so removing NewCoordinate leaves the connection point in place
							// for the other two.
							if( aEventSinkHelperCount == 1 )
							{
								// No more sinks , release all
								Marshal.ReleaseComObject( m_ConnectionPoint );
								// After the release the next add of any event fetches a fresh
								// connection point through Init.
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							// The break is required because the list was shortened, and may have
							// been nulled, inside this iteration.
							break;
						}
					}
				}
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and attach a delegate
		//------------------------------------------------------------------------------------------------
		public void add_PenUp( _IDPPenManagerEvents_PenUpEventHandler handler )
		{
			// Same locking as the other add_ methods; registrations of different events are
			// serialized against each other too.
			lock( this )
			{
				// Init also creates the shared list, so this check must run before the Add below.
				if( null == m_ConnectionPoint )
					Init();

				// Adding the same PenUp handler twice creates two helpers here, so the source will
				// invoke it twice per event.
				_IDPPenManagerEvents_SinkHelper helper = new _IDPPenManagerEvents_SinkHelper();

				int cookie;
				// Advise must succeed before anything is recorded; if it throws, the list stays as
				// it was.
				m_ConnectionPoint.Advise( helper, out cookie );
				helper.m_dwCookie = cookie;
				// Only the PenUp slot is set, which keys the later removal.
				helper.m_PenUpDelegate = handler;
				m_aEventSinkHelpers.Add( helper );
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and remove a delegate
		//------------------------------------------------------------------------------------------------
		public void remove_PenUp( _IDPPenManagerEvents_PenUpEventHandler handler )
		{
			// Holds the provider lock while scanning and changing the shared list.
			lock( this )
			{
				// With no list, nothing has been registered since the last release and the call
				// does nothing.
				if( null != m_aEventSinkHelpers )
				{
					int aEventSinkHelperCount = m_aEventSinkHelpers.Count;

					for( int i = 0; i < aEventSinkHelperCount; i++ )
					{
						_IDPPenManagerEvents_SinkHelper helper = (_IDPPenManagerEvents_SinkHelper) m_aEventSinkHelpers[ i ];
						// Skips helpers for other events, whose PenUp slot is unset, then compares
						// by delegate equality.
						if( null != helper.m_PenUpDelegate && helper.m_PenUpDelegate.Equals( handler ) )
						{
							m_aEventSinkHelpers.RemoveAt( i );
							m_ConnectionPoint.Unadvise( helper.m_dwCookie );
							// Releases only when this removal empties the list of all events, not
							// merely of PenUp handlers.
							if( aEventSinkHelperCount == 1 )
							{
								// No more sinks , release all
								Marshal.ReleaseComObject( m_ConnectionPoint );
								// Resetting to null is what makes the next add call Init again.
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							// Only one registration is removed per call.
							break;
						}
					}
				}
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and attach a delegate
		//------------------------------------------------------------------------------------------------
		public void add_PenInfo( _IDPPenManagerEvents_PenInfoEventHandler handler )
		{
			// Serialized with every other add and remove on this provider.
			lock( this )
			{
				// Lazily obtains the connection point and list when none is held.
				if( null == m_ConnectionPoint )
					Init();

				// A fresh sink per handler keeps each cookie tied to exactly one delegate.
				_IDPPenManagerEvents_SinkHelper helper = new _IDPPenManagerEvents_SinkHelper();

				int cookie;
				// The source now holds the helper as a sink until Unadvise is called with this
				// cookie.
				m_ConnectionPoint.Advise( helper, out cookie );
				helper.m_dwCookie = cookie;
				// The PenInfo slot is the only field this method sets, which is what
				// remove_PenInfo compares.
				helper.m_PenInfoDelegate = handler;
				m_aEventSinkHelpers.Add( helper );
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and remove a delegate
		//------------------------------------------------------------------------------------------------
		public void remove_PenInfo( _IDPPenManagerEvents_PenInfoEventHandler handler )
		{
			// The lock keeps the index loop and RemoveAt consistent with concurrent adds.
			lock( this )
			{
				// Does nothing when no list exists.
				if( null != m_aEventSinkHelpers )
				{
					int aEventSinkHelperCount = m_aEventSinkHelpers.Count;

					for( int i = 0; i < aEventSinkHelperCount; i++ )
					{
						_IDPPenManagerEvents_SinkHelper helper = (_IDPPenManagerEvents_SinkHelper) m_aEventSinkHelpers[ i ];
						// A handler registered through another add_ method has a different slot
						// filled and is skipped.
						if( null != helper.m_PenInfoDelegate && helper.m_PenInfoDelegate.Equals( handler ) )
						{
							m_aEventSinkHelpers.RemoveAt( i );
							m_ConnectionPoint.Unadvise( helper.m_dwCookie );
							// Example: a single PenInfo handler gives a count of 1, so removing it
							// unadvises the sink and releases the connection point.
							if( aEventSinkHelperCount == 1 )
							{
								// No more sinks , release all
								Marshal.ReleaseComObject( m_ConnectionPoint );
								// Fields return to their state before Init.
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							// Stops after the first match.
							break;
						}
					}
				}
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and attach a delegate
		//------------------------------------------------------------------------------------------------
		public void add_PenBatteryCritical( _IDPPenManagerEvents_PenBatteryCriticalEventHandler handler )
		{
			// Same lock as the other registrations, so Init runs at most once until the next
			// release.
			lock( this )
			{
				// Covers both the first registration and a registration after all helpers were
				// removed.
				if( null == m_ConnectionPoint )
					Init();

				// Separate helper and cookie for this handler.
				_IDPPenManagerEvents_SinkHelper helper = new _IDPPenManagerEvents_SinkHelper();

				int cookie;
				// Registers the helper as a sink on the shared connection point.
				m_ConnectionPoint.Advise( helper, out cookie );
				helper.m_dwCookie = cookie;
				// The PenBatteryCritical slot identifies this helper for
				// remove_PenBatteryCritical.
				helper.m_PenBatteryCriticalDelegate = handler;
				m_aEventSinkHelpers.Add( helper );
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and remove a delegate
		//------------------------------------------------------------------------------------------------
		public void remove_PenBatteryCritical( _IDPPenManagerEvents_PenBatteryCriticalEventHandler handler )
		{
			// Holds the provider lock for the scan and any release.
			lock( this )
			{
				// No registrations exist when the list is null.
				if( null != m_aEventSinkHelpers )
				{
					int aEventSinkHelperCount = m_aEventSinkHelpers.Count;

					for( int i = 0; i < aEventSinkHelperCount; i++ )
					{
						_IDPPenManagerEvents_SinkHelper helper = (_IDPPenManagerEvents_SinkHelper) m_aEventSinkHelpers[ i ];
						// Only helpers whose PenBatteryCritical slot equals the handler match.
						if( null != helper.m_PenBatteryCriticalDelegate && helper.m_PenBatteryCriticalDelegate.Equals( handler ) )
						{
							m_aEventSinkHelpers.RemoveAt( i );
							m_ConnectionPoint.Unadvise( helper.m_dwCookie );
							// Compares against the count taken before removal, so 1 means the list
							// is now empty.
							if( aEventSinkHelperCount == 1 )
							{
								// No more sinks , release all
								Marshal.ReleaseComObject( m_ConnectionPoint );
								// The next add will call Init again.
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							// Leaves any further duplicate registrations in place.
							break;
						}
					}
				}
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and attach a delegate
		//------------------------------------------------------------------------------------------------
		public void add_PenBatteryWarning( _IDPPenManagerEvents_PenBatteryWarningEventHandler handler )
		{
			// Serialized with all other add_ and remove_ calls.
			lock( this )
			{
				// Fetches the connection point only when none is held.
				if( null == m_ConnectionPoint )
					Init();

				// One helper per registration, even for an identical handler.
				_IDPPenManagerEvents_SinkHelper helper = new _IDPPenManagerEvents_SinkHelper();

				int cookie;
				// The returned cookie is stored so this exact sink can be unadvised.
				m_ConnectionPoint.Advise( helper, out cookie );
				helper.m_dwCookie = cookie;
				// Sets only the PenBatteryWarning slot.
				helper.m_PenBatteryWarningDelegate = handler;
				m_aEventSinkHelpers.Add( helper );
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and remove a delegate
		//------------------------------------------------------------------------------------------------
		public void remove_PenBatteryWarning( _IDPPenManagerEvents_PenBatteryWarningEventHandler handler )
		{
			// Lock shared with every other member that touches the list or connection point.
			lock( this )
			{
				// Nothing to do when nothing is registered.
				if( null != m_aEventSinkHelpers )
				{
					int aEventSinkHelperCount = m_aEventSinkHelpers.Count;

					for( int i = 0; i < aEventSinkHelperCount; i++ )
					{
						_IDPPenManagerEvents_SinkHelper helper = (_IDPPenManagerEvents_SinkHelper) m_aEventSinkHelpers[ i ];
						// Checks the PenBatteryWarning slot, so helpers for other events are
						// ignored.
						if( null != helper.m_PenBatteryWarningDelegate && helper.m_PenBatteryWarningDelegate.Equals( handler ) )
						{
							m_aEventSinkHelpers.RemoveAt( i );
							m_ConnectionPoint.Unadvise( helper.m_dwCookie );
							// Release happens only when no helper of any event remains.
							if( aEventSinkHelperCount == 1 )
							{
								// No more sinks , release all
								Marshal.ReleaseComObject( m_ConnectionPoint );
								// Next add re-runs Init.
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							// One removal per call.
							break;
						}
					}
				}
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and attach a delegate
		//------------------------------------------------------------------------------------------------
		public void add_PenCongested( _IDPPenManagerEvents_PenCongestedEventHandler handler )
		{
			// Held across Init, Advise and Add so the three stay consistent.
			lock( this )
			{
				// Initializes lazily on first use or after a release.
				if( null == m_ConnectionPoint )
					Init();

				// New sink for this handler alone.
				_IDPPenManagerEvents_SinkHelper helper = new _IDPPenManagerEvents_SinkHelper();

				int cookie;
				// Advise must complete before the helper is recorded.
				m_ConnectionPoint.Advise( helper, out cookie );
				helper.m_dwCookie = cookie;
				// The PenCongested slot is what the matching remove compares.
				helper.m_PenCongestedDelegate = handler;
				m_aEventSinkHelpers.Add( helper );
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and remove a delegate
		//------------------------------------------------------------------------------------------------
		public void remove_PenCongested( _IDPPenManagerEvents_PenCongestedEventHandler handler )
		{
			// Same provider-wide lock as the adds.
			lock( this )
			{
				// A null list means there is nothing to remove.
				if( null != m_aEventSinkHelpers )
				{
					int aEventSinkHelperCount = m_aEventSinkHelpers.Count;

					for( int i = 0; i < aEventSinkHelperCount; i++ )
					{
						_IDPPenManagerEvents_SinkHelper helper = (_IDPPenManagerEvents_SinkHelper) m_aEventSinkHelpers[ i ];
						// Matches a PenCongested delegate equal to the handler; an unmatched
						// handler changes nothing.
						if( null != helper.m_PenCongestedDelegate && helper.m_PenCongestedDelegate.Equals( handler ) )
						{
							m_aEventSinkHelpers.RemoveAt( i );
							m_ConnectionPoint.Unadvise( helper.m_dwCookie );
							// The count spans all events, so other events' handlers keep the
							// connection point alive.
							if( aEventSinkHelperCount == 1 )
							{
								// No more sinks , release all
								Marshal.ReleaseComObject( m_ConnectionPoint );
								// Prepares for Init on the next add.
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							// Required because the list changed during this iteration.
							break;
						}
					}
				}
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and attach a delegate
		//------------------------------------------------------------------------------------------------
		public void add_PenDecodingStatus( _IDPPenManagerEvents_PenDecodingStatusEventHandler handler )
		{
			// Serialized with the other registrations through the lock on this provider.
			lock( this )
			{
				// Connection point and list are created together by Init.
				if( null == m_ConnectionPoint )
					Init();

				// Each handler gets its own helper and cookie.
				_IDPPenManagerEvents_SinkHelper helper = new _IDPPenManagerEvents_SinkHelper();

				int cookie;
				// The source will call this helper until its cookie is unadvised.
				m_ConnectionPoint.Advise( helper, out cookie );
				helper.m_dwCookie = cookie;
				// Only the PenDecodingStatus slot is set.
				helper.m_PenDecodingStatusDelegate = handler;
				m_aEventSinkHelpers.Add( helper );
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and remove a delegate
		//------------------------------------------------------------------------------------------------
		public void remove_PenDecodingStatus( _IDPPenManagerEvents_PenDecodingStatusEventHandler handler )
		{
			// The lock keeps the scan consistent with concurrent changes.
			lock( this )
			{
				// Nothing is registered if the list is null.
				if( null != m_aEventSinkHelpers )
				{
					int aEventSinkHelperCount = m_aEventSinkHelpers.Count;

					for( int i = 0; i < aEventSinkHelperCount; i++ )
					{
						_IDPPenManagerEvents_SinkHelper helper = (_IDPPenManagerEvents_SinkHelper) m_aEventSinkHelpers[ i ];
						// Skips helpers whose PenDecodingStatus slot is unset.
						if( null != helper.m_PenDecodingStatusDelegate && helper.m_PenDecodingStatusDelegate.Equals( handler ) )
						{
							m_aEventSinkHelpers.RemoveAt( i );
							m_ConnectionPoint.Unadvise( helper.m_dwCookie );
							// 1 means the removed helper was the last registration of any event.
							if( aEventSinkHelperCount == 1 )
							{
								// No more sinks , release all
								Marshal.ReleaseComObject( m_ConnectionPoint );
								// Returns to the state before Init.
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							// Stops after the first match.
							break;
						}
					}
				}
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and attach a delegate
		//------------------------------------------------------------------------------------------------
		public void add_PenActionArea( _IDPPenManagerEvents_PenActionAreaEventHandler handler )
		{
			// Same lock as all other registrations.
			lock( this )
			{
				// Init runs only when no connection point is held.
				if( null == m_ConnectionPoint )
					Init();

				// A distinct helper, so duplicates are tracked separately.
				_IDPPenManagerEvents_SinkHelper helper = new _IDPPenManagerEvents_SinkHelper();

				int cookie;
				// Registers the sink and obtains its cookie.
				m_ConnectionPoint.Advise( helper, out cookie );
				helper.m_dwCookie = cookie;
				// The PenActionArea slot keys the later removal.
				helper.m_PenActionAreaDelegate = handler;
				m_aEventSinkHelpers.Add( helper );
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and remove a delegate
		//------------------------------------------------------------------------------------------------
		public void remove_PenActionArea( _IDPPenManagerEvents_PenActionAreaEventHandler handler )
		{
			// Held for the scan and any release.
			lock( this )
			{
				// Does nothing if there are no registrations.
				if( null != m_aEventSinkHelpers )
				{
					int aEventSinkHelperCount = m_aEventSinkHelpers.Count;

					for( int i = 0; i < aEventSinkHelperCount; i++ )
					{
						_IDPPenManagerEvents_SinkHelper helper = (_IDPPenManagerEvents_SinkHelper) m_aEventSinkHelpers[ i ];
						// Only PenActionArea delegates equal to the handler match.
						if( null != helper.m_PenActionAreaDelegate && helper.m_PenActionAreaDelegate.Equals( handler ) )
						{
							m_aEventSinkHelpers.RemoveAt( i );
							m_ConnectionPoint.Unadvise( helper.m_dwCookie );
							// Release only when the whole list empties.
							if( aEventSinkHelperCount == 1 )
							{
								// No more sinks , release all
								Marshal.ReleaseComObject( m_ConnectionPoint );
								// Next add fetches a new connection point.
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							// One registration removed per call.
							break;
						}
					}
				}
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and attach a delegate
		//------------------------------------------------------------------------------------------------
		public void add_PenDown( _IDPPenManagerEvents_PenDownEventHandler handler )
		{
			// Serialized with every add and remove.
			lock( this )
			{
				// Lazy fetch of the connection point.
				if( null == m_ConnectionPoint )
					Init();

				// New helper per handler.
				_IDPPenManagerEvents_SinkHelper helper = new _IDPPenManagerEvents_SinkHelper();

				int cookie;
				// The cookie ties this sink to a later Unadvise.
				m_ConnectionPoint.Advise( helper, out cookie );
				helper.m_dwCookie = cookie;
				// Sets only the PenDown slot.
				helper.m_PenDownDelegate = handler;
				m_aEventSinkHelpers.Add( helper );
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and remove a delegate
		//------------------------------------------------------------------------------------------------
		public void remove_PenDown( _IDPPenManagerEvents_PenDownEventHandler handler )
		{
			// Shared lock for the scan.
			lock( this )
			{
				// A null list means nothing is registered.
				if( null != m_aEventSinkHelpers )
				{
					int aEventSinkHelperCount = m_aEventSinkHelpers.Count;

					for( int i = 0; i < aEventSinkHelperCount; i++ )
					{
						_IDPPenManagerEvents_SinkHelper helper = (_IDPPenManagerEvents_SinkHelper) m_aEventSinkHelpers[ i ];
						// Matches on the PenDown slot only.
						if( null != helper.m_PenDownDelegate && helper.m_PenDownDelegate.Equals( handler ) )
						{
							m_aEventSinkHelpers.RemoveAt( i );
							m_ConnectionPoint.Unadvise( helper.m_dwCookie );
							// Example: after PenDown and PenUp handlers were added and PenUp was
							// already removed, the count here is 1 and the connection point is
							// released.
							if( aEventSinkHelperCount == 1 )
							{
								// No more sinks , release all
								Marshal.ReleaseComObject( m_ConnectionPoint );
								// Init will run on the next add.
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							// Stops at the first match.
							break;
						}
					}
				}
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and attach a delegate
		//------------------------------------------------------------------------------------------------
		public void add_PenStarted( _IDPPenManagerEvents_PenStartedEventHandler handler )
		{
			// Same lock as the other add_ methods.
			lock( this )
			{
				// Runs Init when nothing is held.
				if( null == m_ConnectionPoint )
					Init();

				// Each registration has its own sink.
				_IDPPenManagerEvents_SinkHelper helper = new _IDPPenManagerEvents_SinkHelper();

				int cookie;
				// Advise must succeed before anything is recorded.
				m_ConnectionPoint.Advise( helper, out cookie );
				helper.m_dwCookie = cookie;
				// The PenStarted slot identifies this helper.
				helper.m_PenStartedDelegate = handler;
				m_aEventSinkHelpers.Add( helper );
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and remove a delegate
		//------------------------------------------------------------------------------------------------
		public void remove_PenStarted( _IDPPenManagerEvents_PenStartedEventHandler handler )
		{
			// Lock held for the entire removal.
			lock( this )
			{
				// Nothing to remove without a list.
				if( null != m_aEventSinkHelpers )
				{
					int aEventSinkHelperCount = m_aEventSinkHelpers.Count;

					for( int i = 0; i < aEventSinkHelperCount; i++ )
					{
						_IDPPenManagerEvents_SinkHelper helper = (_IDPPenManagerEvents_SinkHelper) m_aEventSinkHelpers[ i ];
						// Only helpers with an equal PenStarted delegate match.
						if( null != helper.m_PenStartedDelegate && helper.m_PenStartedDelegate.Equals( handler ) )
						{
							m_aEventSinkHelpers.RemoveAt( i );
							m_ConnectionPoint.Unadvise( helper.m_dwCookie );
							// Counts helpers of every event before this removal.
							if( aEventSinkHelperCount == 1 )
							{
								// No more sinks , release all
								Marshal.ReleaseComObject( m_ConnectionPoint );
								// Both fields are cleared together.
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							// Further duplicates remain registered.
							break;
						}
					}
				}
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and attach a delegate
		//------------------------------------------------------------------------------------------------
		public void add_PenStartSend( _IDPPenManagerEvents_PenStartSendEventHandler handler )
		{
			// Serialized with all other members that change the shared state.
			lock( this )
			{
				// Fetches the connection point on demand.
				if( null == m_ConnectionPoint )
					Init();

				// Fresh helper for this handler.
				_IDPPenManagerEvents_SinkHelper helper = new _IDPPenManagerEvents_SinkHelper();

				int cookie;
				// Registers the sink with the source.
				m_ConnectionPoint.Advise( helper, out cookie );
				helper.m_dwCookie = cookie;
				// Only the PenStartSend slot is set.
				helper.m_PenStartSendDelegate = handler;
				m_aEventSinkHelpers.Add( helper );
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and remove a delegate
		//------------------------------------------------------------------------------------------------
		public void remove_PenStartSend( _IDPPenManagerEvents_PenStartSendEventHandler handler )
		{
			// Same provider lock as the adds.
			lock( this )
			{
				// No list means no registrations.
				if( null != m_aEventSinkHelpers )
				{
					int aEventSinkHelperCount = m_aEventSinkHelpers.Count;

					for( int i = 0; i < aEventSinkHelperCount; i++ )
					{
						_IDPPenManagerEvents_SinkHelper helper = (_IDPPenManagerEvents_SinkHelper) m_aEventSinkHelpers[ i ];
						// Checks the PenStartSend slot and delegate equality.
						if( null != helper.m_PenStartSendDelegate && helper.m_PenStartSendDelegate.Equals( handler ) )
						{
							m_aEventSinkHelpers.RemoveAt( i );
							m_ConnectionPoint.Unadvise( helper.m_dwCookie );
							// Releases when this was the last helper overall.
							if( aEventSinkHelperCount == 1 )
							{
								// No more sinks , release all
								Marshal.ReleaseComObject( m_ConnectionPoint );
								// Next add re-runs Init.
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							// One removal per call.
							break;
						}
					}
				}
			}
		}
        

        //------------------------------------------------------------------------------------------------
        // Helper function to check if connection point is already present
        // and attach a delegate
        //------------------------------------------------------------------------------------------------
        public void add_BtDisconnected( _IDPPenManagerEvents_BtDisconnectedEventHandler handler )
        {
            // Same lock as every other registration.
            lock( this )
            {
                // Covers the first use and use after a release.
                if( null == m_ConnectionPoint )
                    Init();

                // Separate helper and cookie for this handler.
                _IDPPenManagerEvents_SinkHelper helper = new _IDPPenManagerEvents_SinkHelper();

                int cookie;
                // The source keeps this sink until the cookie is unadvised.
                m_ConnectionPoint.Advise( helper, out cookie );
                helper.m_dwCookie = cookie;
                // Only the BtDisconnected slot is filled.
                helper.m_BtDisconnectedDelegate = handler;
                m_aEventSinkHelpers.Add( helper );
            }
        }

        //------------------------------------------------------------------------------------------------
        // Helper function to check if connection point is already present
        // and remove a delegate
        //------------------------------------------------------------------------------------------------
        public void remove_BtDisconnected( _IDPPenManagerEvents_BtDisconnectedEventHandler handler )
        {
            // Lock held across the scan and release.
            lock( this )
            {
                // Nothing is registered when the list is null.
                if( null != m_aEventSinkHelpers )
                {
                    int aEventSinkHelperCount = m_aEventSinkHelpers.Count;

                    for( int i = 0; i < aEventSinkHelperCount; i++ )
                    {
                        _IDPPenManagerEvents_SinkHelper helper = (_IDPPenManagerEvents_SinkHelper) m_aEventSinkHelpers[ i ];
                        // Matches only BtDisconnected delegates equal to the handler.
                        if( null != helper.m_BtDisconnectedDelegate && helper.m_BtDisconnectedDelegate.Equals( handler ) )
                        {
                            m_aEventSinkHelpers.RemoveAt( i );
                            m_ConnectionPoint.Unadvise( helper.m_dwCookie );
                            // 1 means the list is now empty for all events.
                            if( aEventSinkHelperCount == 1 )
                            {
                                // No more sinks , release all
                                Marshal.ReleaseComObject( m_ConnectionPoint );
                                // Returns to the state before Init.
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            // Stops after removing one helper.
                            break;
                        }
                    }
                }
            }
        }


//------------------------------------------------------------------------------------------------
// Helper function to check if connection point is already present
// and attach a delegate
//------------------------------------------------------------------------------------------------
		public void add_CameraRestarted( _IDPPenManagerEvents_CameraRestartedEventHandler handler )
		{
			// Serialized with the other add_ and remove_ methods.
			lock( this )
			{
				// Lazy Init when no connection point is held.
				if( null == m_ConnectionPoint )
					Init();

				// One helper per registration.
				_IDPPenManagerEvents_SinkHelper helper = new _IDPPenManagerEvents_SinkHelper();

				int cookie;
				// The cookie is kept for Unadvise.
				m_ConnectionPoint.Advise( helper, out cookie );
				helper.m_dwCookie = cookie;
				// The CameraRestarted slot keys the matching removal.
				helper.m_CameraRestartedDelegate = handler;
				m_aEventSinkHelpers.Add( helper );
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and remove a delegate
		//------------------------------------------------------------------------------------------------
		public void remove_CameraRestarted( _IDPPenManagerEvents_CameraRestartedEventHandler handler )
		{
			// Same lock as the adds.
			lock( this )
			{
				// Nothing to do without a list.
				if( null != m_aEventSinkHelpers )
				{
					int aEventSinkHelperCount = m_aEventSinkHelpers.Count;

					for( int i = 0; i < aEventSinkHelperCount; i++ )
					{
						_IDPPenManagerEvents_SinkHelper helper = (_IDPPenManagerEvents_SinkHelper) m_aEventSinkHelpers[ i ];
						// Helpers for other events are skipped by the null test.
						if( null != helper.m_CameraRestartedDelegate && helper.m_CameraRestartedDelegate.Equals( handler ) )
						{
							m_aEventSinkHelpers.RemoveAt( i );
							m_ConnectionPoint.Unadvise( helper.m_dwCookie );
							// Release only when no registrations remain.
							if( aEventSinkHelperCount == 1 )
							{
								// No more sinks , release all
								Marshal.ReleaseComObject( m_ConnectionPoint );
								// The next add will call Init.
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							// One registration removed per call.
							break;
						}
					}
				}
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and attach a delegate
		//------------------------------------------------------------------------------------------------
		public void add_PenError( _IDPPenManagerEvents_PenErrorEventHandler handler )
		{
			// Held across Init, Advise and Add.
			lock( this )
			{
				// Fetches the connection point if none is held.
				if( null == m_ConnectionPoint )
					Init();

				// New sink per handler, so duplicates are separate.
				_IDPPenManagerEvents_SinkHelper helper = new _IDPPenManagerEvents_SinkHelper();

				int cookie;
				// Advise must succeed before recording.
				m_ConnectionPoint.Advise( helper, out cookie );
				helper.m_dwCookie = cookie;
				// Only the PenError slot is set.
				helper.m_PenErrorDelegate = handler;
				m_aEventSinkHelpers.Add( helper );
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and remove a delegate
		//------------------------------------------------------------------------------------------------
		public void remove_PenError( _IDPPenManagerEvents_PenErrorEventHandler handler )
		{
			// Shared lock for the scan.
			lock( this )
			{
				// A null list means nothing is registered.
				if( null != m_aEventSinkHelpers )
				{
					int aEventSinkHelperCount = m_aEventSinkHelpers.Count;

					for( int i = 0; i < aEventSinkHelperCount; i++ )
					{
						_IDPPenManagerEvents_SinkHelper helper = (_IDPPenManagerEvents_SinkHelper) m_aEventSinkHelpers[ i ];
						// Matches an equal PenError delegate.
						if( null != helper.m_PenErrorDelegate && helper.m_PenErrorDelegate.Equals( handler ) )
						{
							m_aEventSinkHelpers.RemoveAt( i );
							m_ConnectionPoint.Unadvise( helper.m_dwCookie );
							// The count spans every event's helpers.
							if( aEventSinkHelperCount == 1 )
							{
								// No more sinks , release all
								Marshal.ReleaseComObject( m_ConnectionPoint );
								// Both fields reset for the next Init.
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							// Stops at the first match.
							break;
						}
					}
				}
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and attach a delegate
		//------------------------------------------------------------------------------------------------
		public void add_NewEraserCoordinate( _IDPPenManagerEvents_NewEraserCoordinateEventHandler handler )
		{
			// Serialized with every other registration.
			lock( this )
			{
				// Lazy Init.
				if( null == m_ConnectionPoint )
					Init();

				// Fresh helper for this handler.
				_IDPPenManagerEvents_SinkHelper helper = new _IDPPenManagerEvents_SinkHelper();

				int cookie;
				// Registers the sink and gets its cookie.
				m_ConnectionPoint.Advise( helper, out cookie );
				helper.m_dwCookie = cookie;
				// The NewEraserCoordinate slot keys removal, separate from NewCoordinate.
				helper.m_NewEraserCoordinateDelegate = handler;
				m_aEventSinkHelpers.Add( helper );
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and remove a delegate
		//------------------------------------------------------------------------------------------------
		public void remove_NewEraserCoordinate( _IDPPenManagerEvents_NewEraserCoordinateEventHandler handler )
		{
			// Lock held for the scan.
			lock( this )
			{
				// No list, nothing to remove.
				if( null != m_aEventSinkHelpers )
				{
					int aEventSinkHelperCount = m_aEventSinkHelpers.Count;

					for( int i = 0; i < aEventSinkHelperCount; i++ )
					{
						_IDPPenManagerEvents_SinkHelper helper = (_IDPPenManagerEvents_SinkHelper) m_aEventSinkHelpers[ i ];
						// Only NewEraserCoordinate delegates match; a NewCoordinate registration
						// of the same handler is not touched.
						if( null != helper.m_NewEraserCoordinateDelegate && helper.m_NewEraserCoordinateDelegate.Equals( handler ) )
						{
							m_aEventSinkHelpers.RemoveAt( i );
							m_ConnectionPoint.Unadvise( helper.m_dwCookie );
							// Releases when the list empties.
							if( aEventSinkHelperCount == 1 )
							{
								// No more sinks , release all
								Marshal.ReleaseComObject( m_ConnectionPoint );
								// Next add re-runs Init.
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							// One removal per call.
							break;
						}
					}
				}
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and attach a delegate
		//------------------------------------------------------------------------------------------------
		public void add_ReportBufferStatus( _IDPPenManagerEvents_ReportBufferStatusEventHandler handler )
		{
			// Same lock as all other registrations.
			lock( this )
			{
				// Runs Init only when needed.
				if( null == m_ConnectionPoint )
					Init();

				// Separate helper per handler.
				_IDPPenManagerEvents_SinkHelper helper = new _IDPPenManagerEvents_SinkHelper();

				int cookie;
				// The cookie is stored for the later Unadvise.
				m_ConnectionPoint.Advise( helper, out cookie );
				helper.m_dwCookie = cookie;
				// Only the ReportBufferStatus slot is set.
				helper.m_ReportBufferStatusDelegate = handler;
				m_aEventSinkHelpers.Add( helper );
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and remove a delegate
		//------------------------------------------------------------------------------------------------
		public void remove_ReportBufferStatus( _IDPPenManagerEvents_ReportBufferStatusEventHandler handler )
		{
			// Shared provider lock.
			lock( this )
			{
				// Nothing registered if null.
				if( null != m_aEventSinkHelpers )
				{
					int aEventSinkHelperCount = m_aEventSinkHelpers.Count;

					for( int i = 0; i < aEventSinkHelperCount; i++ )
					{
						_IDPPenManagerEvents_SinkHelper helper = (_IDPPenManagerEvents_SinkHelper) m_aEventSinkHelpers[ i ];
						// Matches the ReportBufferStatus slot only.
						if( null != helper.m_ReportBufferStatusDelegate && helper.m_ReportBufferStatusDelegate.Equals( handler ) )
						{
							m_aEventSinkHelpers.RemoveAt( i );
							m_ConnectionPoint.Unadvise( helper.m_dwCookie );
							// Release only on the last helper of any event.
							if( aEventSinkHelperCount == 1 )
							{
								// No more sinks , release all
								Marshal.ReleaseComObject( m_ConnectionPoint );
								// Returns to the state before Init.
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							// Stops after one match.
							break;
						}
					}
				}
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and attach a delegate
		//------------------------------------------------------------------------------------------------
		public void add_ReportSequenceStatus( _IDPPenManagerEvents_ReportSequenceStatusEventHandler handler )
		{
			// Serialized with the other members.
			lock( this )
			{
				// Lazy fetch of the connection point.
				if( null == m_ConnectionPoint )
					Init();

				// New helper for this registration.
				_IDPPenManagerEvents_SinkHelper helper = new _IDPPenManagerEvents_SinkHelper();

				int cookie;
				// Advise must succeed before the helper is stored.
				m_ConnectionPoint.Advise( helper, out cookie );
				helper.m_dwCookie = cookie;
				// Sets the ReportSequenceStatus slot.
				helper.m_ReportSequenceStatusDelegate = handler;
				m_aEventSinkHelpers.Add( helper );
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and remove a delegate
		//------------------------------------------------------------------------------------------------
		public void remove_ReportSequenceStatus( _IDPPenManagerEvents_ReportSequenceStatusEventHandler handler )
		{
			// Lock held for the scan and release.
			lock( this )
			{
				// No list means no registrations.
				if( null != m_aEventSinkHelpers )
				{
					int aEventSinkHelperCount = m_aEventSinkHelpers.Count;

					for( int i = 0; i < aEventSinkHelperCount; i++ )
					{
						_IDPPenManagerEvents_SinkHelper helper = (_IDPPenManagerEvents_SinkHelper) m_aEventSinkHelpers[ i ];
						// Only equal ReportSequenceStatus delegates match.
						if( null != helper.m_ReportSequenceStatusDelegate && helper.m_ReportSequenceStatusDelegate.Equals( handler ) )
						{
							m_aEventSinkHelpers.RemoveAt( i );
							m_ConnectionPoint.Unadvise( helper.m_dwCookie );
							// The count covers all events before removal.
							if( aEventSinkHelperCount == 1 )
							{
								// No more sinks , release all
								Marshal.ReleaseComObject( m_ConnectionPoint );
								// The next add re-runs Init.
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							// One removal per call.
							break;
						}
					}
				}
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and attach a delegate
		//------------------------------------------------------------------------------------------------
		public void add_RemainingBatteryCapacity( _IDPPenManagerEvents_RemainingBatteryCapacityEventHandler handler )
		{
			// Same lock as every add and remove.
			lock( this )
			{
				// Init on first use or after a release.
				if( null == m_ConnectionPoint )
					Init();

				// One helper per handler.
				_IDPPenManagerEvents_SinkHelper helper = new _IDPPenManagerEvents_SinkHelper();

				int cookie;
				// Registers the sink with the source.
				m_ConnectionPoint.Advise( helper, out cookie );
				helper.m_dwCookie = cookie;
				// Only the RemainingBatteryCapacity slot is filled.
				helper.m_RemainingBatteryCapacityDelegate = handler;
				m_aEventSinkHelpers.Add( helper );
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and remove a delegate
		//------------------------------------------------------------------------------------------------
		public void remove_RemainingBatteryCapacity( _IDPPenManagerEvents_RemainingBatteryCapacityEventHandler handler )
		{
			// Shared lock.
			lock( this )
			{
				// Nothing to remove without a list.
				if( null != m_aEventSinkHelpers )
				{
					int aEventSinkHelperCount = m_aEventSinkHelpers.Count;

					for( int i = 0; i < aEventSinkHelperCount; i++ )
					{
						_IDPPenManagerEvents_SinkHelper helper = (_IDPPenManagerEvents_SinkHelper) m_aEventSinkHelpers[ i ];
						// Matches on the RemainingBatteryCapacity slot.
						if( null != helper.m_RemainingBatteryCapacityDelegate && helper.m_RemainingBatteryCapacityDelegate.Equals( handler ) )
						{
							m_aEventSinkHelpers.RemoveAt( i );
							m_ConnectionPoint.Unadvise( helper.m_dwCookie );
							// Releases when no helpers remain.
							if( aEventSinkHelperCount == 1 )
							{
								// No more sinks , release all
								Marshal.ReleaseComObject( m_ConnectionPoint );
								// Both fields cleared together.
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							// Stops at the first match.
							break;
						}
					}
				}
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and attach a delegate
		//------------------------------------------------------------------------------------------------
		public void add_MemoryFillLevel( _IDPPenManagerEvents_MemoryFillLevelEventHandler handler )
		{
			// Serialized with the other registrations.
			lock( this )
			{
				// Lazy Init.
				if( null == m_ConnectionPoint )
					Init();

				// Fresh sink per handler.
				_IDPPenManagerEvents_SinkHelper helper = new _IDPPenManagerEvents_SinkHelper();

				int cookie;
				// The cookie is kept for Unadvise.
				m_ConnectionPoint.Advise( helper, out cookie );
				helper.m_dwCookie = cookie;
				// Sets the MemoryFillLevel slot.
				helper.m_MemoryFillLevelDelegate = handler;
				m_aEventSinkHelpers.Add( helper );
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and remove a delegate
		//------------------------------------------------------------------------------------------------
		public void remove_MemoryFillLevel( _IDPPenManagerEvents_MemoryFillLevelEventHandler handler )
		{
			// Lock for the scan.
			lock( this )
			{
				// A null list means nothing is registered.
				if( null != m_aEventSinkHelpers )
				{
					int aEventSinkHelperCount = m_aEventSinkHelpers.Count;

					for( int i = 0; i < aEventSinkHelperCount; i++ )
					{
						_IDPPenManagerEvents_SinkHelper helper = (_IDPPenManagerEvents_SinkHelper) m_aEventSinkHelpers[ i ];
						// Only equal MemoryFillLevel delegates match.
						if( null != helper.m_MemoryFillLevelDelegate && helper.m_MemoryFillLevelDelegate.Equals( handler ) )
						{
							m_aEventSinkHelpers.RemoveAt( i );
							m_ConnectionPoint.Unadvise( helper.m_dwCookie );
							// 1 means this was the last registration overall.
							if( aEventSinkHelperCount == 1 )
							{
								// No more sinks , release all
								Marshal.ReleaseComObject( m_ConnectionPoint );
								// Next add re-runs Init.
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							// One removal per call.
							break;
						}
					}
				}
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and attach a delegate
		//------------------------------------------------------------------------------------------------
		public void add_ClearStrokesStatus( _IDPPenManagerEvents_ClearStrokesStatusEventHandler handler )
		{
			// Same lock as the other add_ methods.
			lock( this )
			{
				// Fetches the connection point when none is held.
				if( null == m_ConnectionPoint )
					Init();

				// Separate helper and cookie.
				_IDPPenManagerEvents_SinkHelper helper = new _IDPPenManagerEvents_SinkHelper();

				int cookie;
				// Registers the sink.
				m_ConnectionPoint.Advise( helper, out cookie );
				helper.m_dwCookie = cookie;
				// Only the ClearStrokesStatus slot is set.
				helper.m_ClearStrokesStatusDelegate = handler;
				m_aEventSinkHelpers.Add( helper );
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and remove a delegate
		//------------------------------------------------------------------------------------------------
		public void remove_ClearStrokesStatus( _IDPPenManagerEvents_ClearStrokesStatusEventHandler handler )
		{
			// Shared lock for the removal.
			lock( this )
			{
				// Nothing registered if null.
				if( null != m_aEventSinkHelpers )
				{
					int aEventSinkHelperCount = m_aEventSinkHelpers.Count;

					for( int i = 0; i < aEventSinkHelperCount; i++ )
					{
						_IDPPenManagerEvents_SinkHelper helper = (_IDPPenManagerEvents_SinkHelper) m_aEventSinkHelpers[ i ];
						// Matches on the ClearStrokesStatus slot.
						if( null != helper.m_ClearStrokesStatusDelegate && helper.m_ClearStrokesStatusDelegate.Equals( handler ) )
						{
							m_aEventSinkHelpers.RemoveAt( i );
							m_ConnectionPoint.Unadvise( helper.m_dwCookie );
							// Release only when the list empties.
							if( aEventSinkHelperCount == 1 )
							{
								// No more sinks , release all
								Marshal.ReleaseComObject( m_ConnectionPoint );
								// Returns to the state before Init.
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							// Stops after one match.
							break;
						}
					}
				}
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and attach a delegate
		//------------------------------------------------------------------------------------------------
		public void add_HoverModeReply( _IDPPenManagerEvents_HoverModeReplyEventHandler handler )
		{
			// Serialized with the other members.
			lock( this )
			{
				// Lazy Init.
				if( null == m_ConnectionPoint )
					Init();

				// New helper per registration.
				_IDPPenManagerEvents_SinkHelper helper = new _IDPPenManagerEvents_SinkHelper();

				int cookie;
				// Advise before recording anything.
				m_ConnectionPoint.Advise( helper, out cookie );
				helper.m_dwCookie = cookie;
				// Sets the HoverModeReply slot.
				helper.m_HoverModeReplyDelegate = handler;
				m_aEventSinkHelpers.Add( helper );
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and remove a delegate
		//------------------------------------------------------------------------------------------------
		public void remove_HoverModeReply( _IDPPenManagerEvents_HoverModeReplyEventHandler handler )
		{
			// Lock held across the scan.
			lock( this )
			{
				// No list, nothing to remove.
				if( null != m_aEventSinkHelpers )
				{
					int aEventSinkHelperCount = m_aEventSinkHelpers.Count;

					for( int i = 0; i < aEventSinkHelperCount; i++ )
					{
						_IDPPenManagerEvents_SinkHelper helper = (_IDPPenManagerEvents_SinkHelper) m_aEventSinkHelpers[ i ];
						// Only equal HoverModeReply delegates match.
						if( null != helper.m_HoverModeReplyDelegate && helper.m_HoverModeReplyDelegate.Equals( handler ) )
						{
							m_aEventSinkHelpers.RemoveAt( i );
							m_ConnectionPoint.Unadvise( helper.m_dwCookie );
							// The count spans all events.
							if( aEventSinkHelperCount == 1 )
							{
								// No more sinks , release all
								Marshal.ReleaseComObject( m_ConnectionPoint );
								// The next add re-runs Init.
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							// One removal per call.
							break;
						}
					}
				}
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and attach a delegate
		//------------------------------------------------------------------------------------------------
		public void add_OperatingModeStatus( _IDPPenManagerEvents_OperatingModeStatusEventHandler handler )
		{
			// Same lock as all other registrations.
			lock( this )
			{
				// Init when no connection point is held.
				if( null == m_ConnectionPoint )
					Init();

				// Fresh helper for this handler.
				_IDPPenManagerEvents_SinkHelper helper = new _IDPPenManagerEvents_SinkHelper();

				int cookie;
				// The cookie is stored for Unadvise.
				m_ConnectionPoint.Advise( helper, out cookie );
				helper.m_dwCookie = cookie;
				// Only the OperatingModeStatus slot is set.
				helper.m_OperatingModeStatusDelegate = handler;
				m_aEventSinkHelpers.Add( helper );
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and remove a delegate
		//------------------------------------------------------------------------------------------------
		public void remove_OperatingModeStatus( _IDPPenManagerEvents_OperatingModeStatusEventHandler handler )
		{
			// Shared provider lock.
			lock( this )
			{
				// Nothing registered when null.
				if( null != m_aEventSinkHelpers )
				{
					int aEventSinkHelperCount = m_aEventSinkHelpers.Count;

					for( int i = 0; i < aEventSinkHelperCount; i++ )
					{
						_IDPPenManagerEvents_SinkHelper helper = (_IDPPenManagerEvents_SinkHelper) m_aEventSinkHelpers[ i ];
						// Matches on the OperatingModeStatus slot.
						if( null != helper.m_OperatingModeStatusDelegate && helper.m_OperatingModeStatusDelegate.Equals( handler ) )
						{
							m_aEventSinkHelpers.RemoveAt( i );
							m_ConnectionPoint.Unadvise( helper.m_dwCookie );
							// Releases on the last helper of any event.
							if( aEventSinkHelperCount == 1 )
							{
								// No more sinks , release all
								Marshal.ReleaseComObject( m_ConnectionPoint );
								// Both fields reset.
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							// Stops at the first match.
							break;
						}
					}
				}
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and attach a delegate
		//------------------------------------------------------------------------------------------------
		public void add_FactoryResetReply( _IDPPenManagerEvents_FactoryResetReplyEventHandler handler )
		{
			// Serialized with every other registration.
			lock( this )
			{
				// Lazy fetch.
				if( null == m_ConnectionPoint )
					Init();

				// One helper per handler.
				_IDPPenManagerEvents_SinkHelper helper = new _IDPPenManagerEvents_SinkHelper();

				int cookie;
				// Registers the sink and gets its cookie.
				m_ConnectionPoint.Advise( helper, out cookie );
				helper.m_dwCookie = cookie;
				// Sets the FactoryResetReply slot.
				helper.m_FactoryResetReplyDelegate = handler;
				m_aEventSinkHelpers.Add( helper );
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and remove a delegate
		//------------------------------------------------------------------------------------------------
		public void remove_FactoryResetReply( _IDPPenManagerEvents_FactoryResetReplyEventHandler handler )
		{
			// Lock for the scan and release.
			lock( this )
			{
				// Nothing to remove without a list.
				if( null != m_aEventSinkHelpers )
				{
					int aEventSinkHelperCount = m_aEventSinkHelpers.Count;

					for( int i = 0; i < aEventSinkHelperCount; i++ )
					{
						_IDPPenManagerEvents_SinkHelper helper = (_IDPPenManagerEvents_SinkHelper) m_aEventSinkHelpers[ i ];
						// Only equal FactoryResetReply delegates match.
						if( null != helper.m_FactoryResetReplyDelegate && helper.m_FactoryResetReplyDelegate.Equals( handler ) )
						{
							m_aEventSinkHelpers.RemoveAt( i );
							m_ConnectionPoint.Unadvise( helper.m_dwCookie );
							// Release only when no registrations remain.
							if( aEventSinkHelperCount == 1 )
							{
								// No more sinks , release all
								Marshal.ReleaseComObject( m_ConnectionPoint );
								// The next add re-runs Init.
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							// One removal per call.
							break;
						}
					}
				}
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and attach a delegate
		//------------------------------------------------------------------------------------------------
		public void add_SoundControlReply( _IDPPenManagerEvents_SoundControlReplyEventHandler handler )
		{
			// Same lock as the other add_ methods.
			lock( this )
			{
				// Init on first use or after a release.
				if( null == m_ConnectionPoint )
					Init();

				// Separate helper and cookie for this handler.
				_IDPPenManagerEvents_SinkHelper helper = new _IDPPenManagerEvents_SinkHelper();

				int cookie;
				// Advise must succeed before the helper is stored.
				m_ConnectionPoint.Advise( helper, out cookie );
				helper.m_dwCookie = cookie;
				// Only the SoundControlReply slot is set.
				helper.m_SoundControlReplyDelegate = handler;
				m_aEventSinkHelpers.Add( helper );
			}
		}

		//------------------------------------------------------------------------------------------------
		// Helper function to check if connection point is already present
		// and remove a delegate
		//------------------------------------------------------------------------------------------------
		public void remove_SoundControlReply( _IDPPenManagerEvents_SoundControlReplyEventHandler handler )
		{
			// Shared lock for the removal.
			lock( this )
			{
				// A null list means nothing is registered.
				if( null != m_aEventSinkHelpers )
				{
					int aEventSinkHelperCount = m_aEventSinkHelpers.Count;

					for( int i = 0; i < aEventSinkHelperCount; i++ )
					{
						_IDPPenManagerEvents_SinkHelper helper = (_IDPPenManagerEvents_SinkHelper) m_aEventSinkHelpers[ i ];
						// Matches on the SoundControlReply slot.
						if( null != helper.m_SoundControlReplyDelegate && helper.m_SoundControlReplyDelegate.Equals( handler ) )
						{
							m_aEventSinkHelpers.RemoveAt( i );
							m_ConnectionPoint.Unadvise( helper.m_dwCookie );
							// The count covers every event's helpers before removal.
							if( aEventSinkHelperCount == 1 )
							{
								// No more sinks , release all
								Marshal.ReleaseComObject( m_ConnectionPoint );
								// Returns to the state before Init.
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							// Stops after the first match.
							break;
						}
					}
				}
			}
		}
		// Dispose( call Finalize )
		public void Dispose()
		{
			// Looks up the non-public instance method named Finalize on the runtime type and
			// invokes it with no arguments. Whatever that method does runs now, on the calling
			// thread.
			GetType().GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
			// This stops the garbage collector from running Finalize a second time for this
			// instance.
			GC.SuppressFinalize( this );
		}
	}
}
