/*
 * Adapts COM connection-point events from the PowerPoint object model to .NET delegates. Each
 * *_EventProvider wraps an object cast to IConnectionPointContainer. On the first subscription it
 * looks up one connection point by a fixed interface identifier. Every subscription creates a
 * fresh *_SinkHelper, registers it with Advise, stores the returned cookie and the caller's
 * delegate in it, and keeps it in a list. The COM source then calls the helper's interface
 * methods, which forward to the stored delegate, and removing a handler calls Unadvise with that
 * helper's cookie, releasing the connection point once no helpers remain.
 */
namespace Microsoft.Office.Interop.PowerPoint {
    using System;
    using System.Runtime.InteropServices;
    using System.Collections;
    
    
    /// <summary>
    /// FHidden keeps the type out of type-library browsing. ClassInterfaceType.None means COM sees
    /// the class only through the interfaces it implements, with no generated class interface.
    /// </summary>
    [TypeLibTypeAttribute(TypeLibTypeFlags.FHidden)]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    public sealed class PresEvents_SinkHelper : PresEvents {
        
        /// <summary>
        /// Cookie returned by IConnectionPoint.Advise for this helper, and 0 until then. Unadvise
        /// needs this exact value to detach the helper.
        /// </summary>
        public int m_dwCookie;
        
        /// <summary>
        /// Internal, so only code in this assembly can create helpers, which keeps their setup in
        /// the providers' hands.
        /// </summary>
        internal PresEvents_SinkHelper() {
            m_dwCookie = 0;
        }
    }

    internal sealed partial class PresEvents_EventProvider : PresEvents_Event, IDisposable {
        
        /// <summary>
        /// Source object given to the constructor; Init asks it for the connection point.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        
        /// <summary>
        /// Holds the live sink helpers for this provider. It is null before Init and becomes null
        /// again after the last helper is removed.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// Connection point for this provider's event interface. Its null state doubles as the "not
        /// yet initialised" marker that triggers Init.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        /// Resolves the connection point and starts an empty helper list. Calling it again would
        /// replace both fields, so it should run only while m_ConnectionPoint is null.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
            // Fixed 16-byte interface identifier that selects which connection point the container
            // returns. It differs between the providers, so each one binds to its own event
            // interface.
            System.Guid g = new System.Guid(new byte[] {
                        99,
                        52,
                        73,
                        145,
                        145,
                        90,
                        207,
                        17,
                        135,
                        0,
                        0,
                        170,
                        0,
                        96,
                        38,
                        59});
            // FindConnectionPoint takes the identifier by ref and returns the point through pCP.
            // If the container rejects the identifier, the call throws before either field below
            // is assigned.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref g, out pCP);
            this.m_ConnectionPoint = pCP;
            // The list is created only after the connection point was found, so a failed lookup
            // leaves the provider uninitialised.
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        /// Casting queries the object for IConnectionPointContainer. An object without that
        /// interface throws InvalidCastException here, before any subscription is attempted.
        /// </summary>
        public PresEvents_EventProvider(object obj) {
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(obj));
        }
        
        /// <summary>
        /// Runs cleanup on demand: reflection finds the nonpublic instance Finalize method on the
        /// runtime type and invokes it directly.
        /// </summary>
        public void Dispose() {
            this.GetType().GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            // Finalize has just run through the reflective call, so the GC is told not to queue it
            // a second time.
            System.GC.SuppressFinalize(this);
        }
    }


    [TypeLibTypeAttribute(TypeLibTypeFlags.FHidden)]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    public sealed class SldEvents_SinkHelper : SldEvents {
        
        /// <summary>
        /// Advise cookie for this helper, left at 0 until a registration stores one.
        /// </summary>
        public int m_dwCookie;
        
        internal SldEvents_SinkHelper() {
            m_dwCookie = 0;
        }
    }

    internal sealed partial class SldEvents_EventProvider : SldEvents_Event, IDisposable {
        
        /// <summary>
        /// Plays the same role as in the PresEvents provider, holding the container from the
        /// constructor until Init queries it.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        /// This setup differs from PresEvents_EventProvider.Init only in the identifier below,
        /// which selects a different connection point.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
            System.Guid g = new System.Guid(new byte[] {
                        109,
                        52,
                        73,
                        145,
                        145,
                        90,
                        207,
                        17,
                        135,
                        0,
                        0,
                        170,
                        0,
                        96,
                        38,
                        59});
            this.m_ConnectionPointContainer.FindConnectionPoint(ref g, out pCP);
            this.m_ConnectionPoint = pCP;
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        public SldEvents_EventProvider(object obj) {
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(obj));
        }
        
        /// <summary>
        /// Same reflective Finalize call and suppression as the PresEvents provider.
        /// </summary>
        public void Dispose() {
            this.GetType().GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            System.GC.SuppressFinalize(this);
        }
    }


    /// <summary>
    /// Focus sink: the COM source calls GotFocus or LostFocus on every advised helper, and each
    /// helper passes the call to whichever delegate the provider stored in it.
    /// </summary>
    [TypeLibTypeAttribute(TypeLibTypeFlags.FHidden)]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    public sealed class OCXExtenderEvents_SinkHelper : OCXExtenderEvents {
        
        /// <summary>
        /// Set by the GotFocus add accessor after Advise succeeds. It stays null on helpers created
        /// for LostFocus, so those helpers ignore GotFocus callbacks.
        /// </summary>
        public PowerPoint.OCXExtenderEvents_GotFocusEventHandler m_GotFocusDelegate;
        
        public PowerPoint.OCXExtenderEvents_LostFocusEventHandler m_LostFocusDelegate;
        
        public int m_dwCookie;
        
        /// <summary>
        /// Because only helpers holding a GotFocus delegate forward this call, each subscribed
        /// handler runs once per subscription.
        /// </summary>
        public void GotFocus() {
            if ((this.m_GotFocusDelegate != null)) {
                this.m_GotFocusDelegate();
            }
        }
        
        /// <summary>
        /// A helper registered for GotFocus has no LostFocus delegate and returns here without
        /// doing anything.
        /// </summary>
        public void LostFocus() {
            if ((this.m_LostFocusDelegate != null)) {
                this.m_LostFocusDelegate();
            }
        }
        
        /// <summary>
        /// The helper starts unregistered and without delegates; the provider fills these fields in
        /// after Advise.
        /// </summary>
        internal OCXExtenderEvents_SinkHelper() {
            m_dwCookie = 0;
            m_GotFocusDelegate = null;
            m_LostFocusDelegate = null;
        }
    }

    internal sealed partial class OCXExtenderEvents_EventProvider : OCXExtenderEvents_Event, IDisposable {
        
        /// <summary>
        /// Kept from the constructor; nothing touches the COM source until the first add accessor
        /// calls Init.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        /// Binds to the focus event interface through the identifier below, after which the helper
        /// list starts empty.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
            System.Guid g = new System.Guid(new byte[] {
                        193,
                        52,
                        73,
                        145,
                        145,
                        90,
                        207,
                        17,
                        135,
                        0,
                        0,
                        170,
                        0,
                        96,
                        38,
                        59});
            this.m_ConnectionPointContainer.FindConnectionPoint(ref g, out pCP);
            this.m_ConnectionPoint = pCP;
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        /// Each subscription adds a separate COM sink rather than combining delegates. N
        /// subscriptions mean N Advise registrations and N callbacks from the source for each
        /// event.
        /// </summary>
        public event PowerPoint.OCXExtenderEvents_GotFocusEventHandler GotFocus {
            add {
                // Locks on the provider instance, so concurrent add and remove calls cannot
                // interleave their checks of m_ConnectionPoint and the helper list.
                System.Threading.Monitor.Enter(this);
                try {
                    // Lazy setup: the first subscription, or the first one after every helper was
                    // removed, looks the connection point up again.
                    if ((this.m_ConnectionPoint == null)) {
                        this.Init();
                    }
                    // A new helper per handler, so every subscription has its own cookie to
                    // unadvise later.
                    PowerPoint.OCXExtenderEvents_SinkHelper oCXExtenderEvents_SinkHelper = new PowerPoint.OCXExtenderEvents_SinkHelper();
                    int cookie = 0;
                    // The helper is advised before its delegate is set. A callback arriving in
                    // between hits the null check in GotFocus and is dropped. If Advise throws,
                    // the helper is never added to the list.
                    this.m_ConnectionPoint.Advise(oCXExtenderEvents_SinkHelper, out cookie);
                    oCXExtenderEvents_SinkHelper.m_dwCookie = cookie;
                    // Only the GotFocus field is set, which is what lets the remove loop tell
                    // GotFocus helpers from LostFocus ones.
                    oCXExtenderEvents_SinkHelper.m_GotFocusDelegate = value;
                    // GotFocus and LostFocus subscriptions share this list, so its count covers
                    // both kinds.
                    this.m_aEventSinkHelpers.Add(oCXExtenderEvents_SinkHelper);
                }
                finally {
                    System.Threading.Monitor.Exit(this);
                }
            }
            remove {
                System.Threading.Monitor.Enter(this);
                try {
                    // The list is null when nothing has been subscribed yet or the last helper was
                    // already removed. In that case removing a handler does nothing.
                    if ((this.m_aEventSinkHelpers != null)) {
                        // The count is taken before any removal and includes helpers of both event
                        // kinds, not only GotFocus ones.
                        int limit = this.m_aEventSinkHelpers.Count;
                        // Despite its name, cookie here is a list index, not an Advise cookie.
                        for (int cookie = 0; (cookie < limit); cookie = (cookie + 1)) {
                            PowerPoint.OCXExtenderEvents_SinkHelper oCXExtenderEvents_SinkHelper = ((PowerPoint.OCXExtenderEvents_SinkHelper)(this.m_aEventSinkHelpers[cookie]));
                            // Delegate equality compares target and method, so the first helper
                            // holding an equal handler is chosen. If the same handler was added
                            // twice, one remove detaches only one of the two registrations. A
                            // handler that was never added leaves everything unchanged.
                            if (((oCXExtenderEvents_SinkHelper.m_GotFocusDelegate != null) 
                                        && oCXExtenderEvents_SinkHelper.m_GotFocusDelegate.Equals(value))) {
                                // The loop breaks right after RemoveAt, so the index shift that
                                // RemoveAt causes never affects the iteration.
                                this.m_aEventSinkHelpers.RemoveAt(cookie);
                                // Unadvise uses the cookie saved at subscription time, which stops
                                // the source from calling this helper.
                                this.m_ConnectionPoint.Unadvise(oCXExtenderEvents_SinkHelper.m_dwCookie);
                                // limit is the count before RemoveAt, so limit <= 1 means the list
                                // is now empty. For example, one GotFocus and one LostFocus
                                // handler give limit 2, so removing the GotFocus one keeps the
                                // connection point. Removing the LostFocus one afterwards sees
                                // limit 1 and releases it.
                                if ((limit <= 1)) {
                                    // Releases the runtime callable wrapper's reference and clears
                                    // both fields, so the next add runs Init again.
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                // Stops after the first match, so at most one subscription is
                                // removed per call.
                                break;
                            }
                        }
                    }
                }
                finally {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Mirrors GotFocus but stores the delegate in m_LostFocusDelegate. Both events share the
        /// same lock, connection point and helper list.
        /// </summary>
        public event PowerPoint.OCXExtenderEvents_LostFocusEventHandler LostFocus {
            add {
                System.Threading.Monitor.Enter(this);
                try {
                    // Whichever event is subscribed first performs the Init for both events.
                    if ((this.m_ConnectionPoint == null)) {
                        this.Init();
                    }
                    PowerPoint.OCXExtenderEvents_SinkHelper oCXExtenderEvents_SinkHelper = new PowerPoint.OCXExtenderEvents_SinkHelper();
                    int cookie = 0;
                    this.m_ConnectionPoint.Advise(oCXExtenderEvents_SinkHelper, out cookie);
                    oCXExtenderEvents_SinkHelper.m_dwCookie = cookie;
                    // Leaves m_GotFocusDelegate null, so this helper ignores GotFocus callbacks.
                    oCXExtenderEvents_SinkHelper.m_LostFocusDelegate = value;
                    this.m_aEventSinkHelpers.Add(oCXExtenderEvents_SinkHelper);
                }
                finally {
                    System.Threading.Monitor.Exit(this);
                }
            }
            remove {
                System.Threading.Monitor.Enter(this);
                try {
                    if ((this.m_aEventSinkHelpers != null)) {
                        int limit = this.m_aEventSinkHelpers.Count;
                        for (int cookie = 0; (cookie < limit); cookie = (cookie + 1)) {
                            PowerPoint.OCXExtenderEvents_SinkHelper oCXExtenderEvents_SinkHelper = ((PowerPoint.OCXExtenderEvents_SinkHelper)(this.m_aEventSinkHelpers[cookie]));
                            // Matches only helpers created by LostFocus subscriptions, since
                            // GotFocus helpers leave this field null.
                            if (((oCXExtenderEvents_SinkHelper.m_LostFocusDelegate != null) 
                                        && oCXExtenderEvents_SinkHelper.m_LostFocusDelegate.Equals(value))) {
                                this.m_aEventSinkHelpers.RemoveAt(cookie);
                                this.m_ConnectionPoint.Unadvise(oCXExtenderEvents_SinkHelper.m_dwCookie);
                                // Uses the same emptiness test as the GotFocus remove, counting
                                // helpers of both events.
                                if ((limit <= 1)) {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                        }
                    }
                }
                finally {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Only stores the container. No COM connection is made until the first handler is added.
        /// </summary>
        public OCXExtenderEvents_EventProvider(object obj) {
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(obj));
        }
        
        /// <summary>
        /// Uses the same reflective Finalize call followed by suppression as the other providers.
        /// </summary>
        public void Dispose() {
            this.GetType().GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            System.GC.SuppressFinalize(this);
        }
    }


    /// <summary>
    /// Sink for the application event interface. Each method the COM source calls forwards its
    /// arguments to the matching delegate field when that field is set, and does nothing otherwise.
    /// </summary>
    [TypeLibTypeAttribute(TypeLibTypeFlags.FHidden)]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    public sealed class EApplication_SinkHelper : EApplication {
        
        public PowerPoint.EApplication_WindowSelectionChangeEventHandler m_WindowSelectionChangeDelegate;
        
        public PowerPoint.EApplication_WindowBeforeRightClickEventHandler m_WindowBeforeRightClickDelegate;
        
        public PowerPoint.EApplication_WindowBeforeDoubleClickEventHandler m_WindowBeforeDoubleClickDelegate;
        
        public PowerPoint.EApplication_PresentationCloseEventHandler m_PresentationCloseDelegate;
        
        public PowerPoint.EApplication_PresentationSaveEventHandler m_PresentationSaveDelegate;
        
        public PowerPoint.EApplication_PresentationOpenEventHandler m_PresentationOpenDelegate;
        
        public PowerPoint.EApplication_NewPresentationEventHandler m_NewPresentationDelegate;
        
        public PowerPoint.EApplication_PresentationNewSlideEventHandler m_PresentationNewSlideDelegate;
        
        public PowerPoint.EApplication_WindowActivateEventHandler m_WindowActivateDelegate;
        
        public PowerPoint.EApplication_WindowDeactivateEventHandler m_WindowDeactivateDelegate;
        
        public PowerPoint.EApplication_SlideShowBeginEventHandler m_SlideShowBeginDelegate;
        
        public PowerPoint.EApplication_SlideShowNextBuildEventHandler m_SlideShowNextBuildDelegate;
        
        public PowerPoint.EApplication_SlideShowNextSlideEventHandler m_SlideShowNextSlideDelegate;
        
        public PowerPoint.EApplication_SlideShowEndEventHandler m_SlideShowEndDelegate;
        
        public PowerPoint.EApplication_PresentationPrintEventHandler m_PresentationPrintDelegate;
        
        public PowerPoint.EApplication_SlideSelectionChangedEventHandler m_SlideSelectionChangedDelegate;
        
        public PowerPoint.EApplication_ColorSchemeChangedEventHandler m_ColorSchemeChangedDelegate;
        
        public PowerPoint.EApplication_PresentationBeforeSaveEventHandler m_PresentationBeforeSaveDelegate;
        
        public PowerPoint.EApplication_SlideShowNextClickEventHandler m_SlideShowNextClickDelegate;
        
        public PowerPoint.EApplication_AfterNewPresentationEventHandler m_AfterNewPresentationDelegate;
        
        public PowerPoint.EApplication_AfterPresentationOpenEventHandler m_AfterPresentationOpenDelegate;
        
        public PowerPoint.EApplication_PresentationSyncEventHandler m_PresentationSyncDelegate;
        
        /// <summary>
        /// Advise cookie for this helper, used for Unadvise as in the other sinks.
        /// </summary>
        public int m_dwCookie;
        
        public void WindowSelectionChange(PowerPoint.Selection Sel) {
            if ((this.m_WindowSelectionChangeDelegate != null)) {
                this.m_WindowSelectionChangeDelegate(Sel);
            }
        }
        
        /// <summary>
        /// Cancel is passed by ref, so a value the handler assigns to it flows back through this
        /// method to the COM caller.
        /// </summary>
        public void WindowBeforeRightClick(PowerPoint.Selection Sel, ref bool Cancel) {
            if ((this.m_WindowBeforeRightClickDelegate != null)) {
                this.m_WindowBeforeRightClickDelegate(Sel, ref Cancel);
            }
        }
        
        /// <summary>
        /// Uses the same ref pass-through of Cancel as the right-click callback.
        /// </summary>
        public void WindowBeforeDoubleClick(PowerPoint.Selection Sel, ref bool Cancel) {
            if ((this.m_WindowBeforeDoubleClickDelegate != null)) {
                this.m_WindowBeforeDoubleClickDelegate(Sel, ref Cancel);
            }
        }
        
        public void PresentationClose(PowerPoint.Presentation Pres) {
            if ((this.m_PresentationCloseDelegate != null)) {
                this.m_PresentationCloseDelegate(Pres);
            }
        }
        
        public void PresentationSave(PowerPoint.Presentation Pres) {
            if ((this.m_PresentationSaveDelegate != null)) {
                this.m_PresentationSaveDelegate(Pres);
            }
        }
        
        public void PresentationOpen(PowerPoint.Presentation Pres) {
            if ((this.m_PresentationOpenDelegate != null)) {
                this.m_PresentationOpenDelegate(Pres);
            }
        }
        
        public void NewPresentation(PowerPoint.Presentation Pres) {
            if ((this.m_NewPresentationDelegate != null)) {
                this.m_NewPresentationDelegate(Pres);
            }
        }
        
        public void PresentationNewSlide(PowerPoint.Slide Sld) {
            if ((this.m_PresentationNewSlideDelegate != null)) {
                this.m_PresentationNewSlideDelegate(Sld);
            }
        }
        
        public void WindowActivate(PowerPoint.Presentation Pres, PowerPoint.DocumentWindow Wn) {
            if ((this.m_WindowActivateDelegate != null)) {
                this.m_WindowActivateDelegate(Pres, Wn);
            }
        }
        
        public void WindowDeactivate(PowerPoint.Presentation Pres, PowerPoint.DocumentWindow Wn) {
            if ((this.m_WindowDeactivateDelegate != null)) {
                this.m_WindowDeactivateDelegate(Pres, Wn);
            }
        }
        
        public void SlideShowBegin(PowerPoint.SlideShowWindow Wn) {
            if ((this.m_SlideShowBeginDelegate != null)) {
                this.m_SlideShowBeginDelegate(Wn);
            }
        }
        
        public void SlideShowNextBuild(PowerPoint.SlideShowWindow Wn) {
            if ((this.m_SlideShowNextBuildDelegate != null)) {
                this.m_SlideShowNextBuildDelegate(Wn);
            }
        }
        
        public void SlideShowNextSlide(PowerPoint.SlideShowWindow Wn) {
            if ((this.m_SlideShowNextSlideDelegate != null)) {
                this.m_SlideShowNextSlideDelegate(Wn);
            }
        }
        
        public void SlideShowEnd(PowerPoint.Presentation Pres) {
            if ((this.m_SlideShowEndDelegate != null)) {
                this.m_SlideShowEndDelegate(Pres);
            }
        }
        
        public void PresentationPrint(PowerPoint.Presentation Pres) {
            if ((this.m_PresentationPrintDelegate != null)) {
                this.m_PresentationPrintDelegate(Pres);
            }
        }
        
        public void SlideSelectionChanged(PowerPoint.SlideRange SldRange) {
            if ((this.m_SlideSelectionChangedDelegate != null)) {
                this.m_SlideSelectionChangedDelegate(SldRange);
            }
        }
        
        public void ColorSchemeChanged(PowerPoint.SlideRange SldRange) {
            if ((this.m_ColorSchemeChangedDelegate != null)) {
                this.m_ColorSchemeChangedDelegate(SldRange);
            }
        }
        
        /// <summary>
        /// Cancel is passed through by ref here as well, so a value the handler sets is returned to
        /// the caller that raised this event.
        /// </summary>
        public void PresentationBeforeSave(PowerPoint.Presentation Pres, ref bool Cancel) {
            if ((this.m_PresentationBeforeSaveDelegate != null)) {
                this.m_PresentationBeforeSaveDelegate(Pres, ref Cancel);
            }
        }
        
        /// <summary>
        /// The window and effect objects are handed to the handler unchanged; the helper neither
        /// inspects nor releases them.
        /// </summary>
        public void SlideShowNextClick(PowerPoint.SlideShowWindow Wn, PowerPoint.Effect nEffect) {
            if ((this.m_SlideShowNextClickDelegate != null)) {
                this.m_SlideShowNextClickDelegate(Wn, nEffect);
            }
        }
        
        public void AfterNewPresentation(PowerPoint.Presentation Pres) {
            if ((this.m_AfterNewPresentationDelegate != null)) {
                this.m_AfterNewPresentationDelegate(Pres);
            }
        }
        
        public void AfterPresentationOpen(PowerPoint.Presentation Pres) {
            if ((this.m_AfterPresentationOpenDelegate != null)) {
                this.m_AfterPresentationOpenDelegate(Pres);
            }
        }
        
        /// <summary>
        /// The sync event type comes from the Office core library's enumeration and is forwarded
        /// unchanged.
        /// </summary>
        public void PresentationSync(PowerPoint.Presentation Pres, Microsoft.Office.Core.MsoSyncEventType SyncEventType) {
            if ((this.m_PresentationSyncDelegate != null)) {
                this.m_PresentationSyncDelegate(Pres, SyncEventType);
            }
        }
        
        /// <summary>
        /// Every delegate starts null, so a helper forwards only the callbacks whose fields are
        /// later assigned.
        /// </summary>
        internal EApplication_SinkHelper() {
            m_dwCookie = 0;
            m_WindowSelectionChangeDelegate = null;
            m_WindowBeforeRightClickDelegate = null;
            m_WindowBeforeDoubleClickDelegate = null;
            m_PresentationCloseDelegate = null;
            m_PresentationSaveDelegate = null;
            m_PresentationOpenDelegate = null;
            m_NewPresentationDelegate = null;
            m_PresentationNewSlideDelegate = null;
            m_WindowActivateDelegate = null;
            m_WindowDeactivateDelegate = null;
            m_SlideShowBeginDelegate = null;
            m_SlideShowNextBuildDelegate = null;
            m_SlideShowNextSlideDelegate = null;
            m_SlideShowEndDelegate = null;
            m_PresentationPrintDelegate = null;
            m_SlideSelectionChangedDelegate = null;
            m_ColorSchemeChangedDelegate = null;
            m_PresentationBeforeSaveDelegate = null;
            m_SlideShowNextClickDelegate = null;
            m_AfterNewPresentationDelegate = null;
            m_AfterPresentationOpenDelegate = null;
            m_PresentationSyncDelegate = null;
        }
    }
}
