// Stand-in for the event side of the PowerPoint interop that PowerPoint/ (its sink helpers and event providers)
// builds on: the source interfaces, their _Event interfaces, the event delegates (with the arguments the sinks
// forward) and the argument types. No PowerPoint runs here, so no connection point is ever advised; the
// interfaces carry no members.
namespace Microsoft.Office.Interop.PowerPoint
{
    public interface Selection
    {
    }

    public interface SlideRange
    {
    }

    public interface Effect
    {
    }

    /// <summary>Application events; implemented by EApplication_SinkHelper.</summary>
    public interface EApplication
    {
    }

    /// <summary>Presentation events; implemented by PresEvents_SinkHelper.</summary>
    public interface PresEvents
    {
    }

    public interface PresEvents_Event
    {
    }

    /// <summary>Slide events; implemented by SldEvents_SinkHelper.</summary>
    public interface SldEvents
    {
    }

    public interface SldEvents_Event
    {
    }

    /// <summary>Control focus events; implemented by OCXExtenderEvents_SinkHelper.</summary>
    public interface OCXExtenderEvents
    {
    }

    public interface OCXExtenderEvents_Event
    {
    }

    public delegate void OCXExtenderEvents_GotFocusEventHandler();
    public delegate void OCXExtenderEvents_LostFocusEventHandler();

    public delegate void EApplication_WindowSelectionChangeEventHandler(Selection Sel);
    public delegate void EApplication_WindowBeforeRightClickEventHandler(Selection Sel, ref bool Cancel);
    public delegate void EApplication_WindowBeforeDoubleClickEventHandler(Selection Sel, ref bool Cancel);
    public delegate void EApplication_PresentationCloseEventHandler(Presentation Pres);
    public delegate void EApplication_PresentationSaveEventHandler(Presentation Pres);
    public delegate void EApplication_PresentationOpenEventHandler(Presentation Pres);
    public delegate void EApplication_NewPresentationEventHandler(Presentation Pres);
    public delegate void EApplication_PresentationNewSlideEventHandler(Slide Sld);
    public delegate void EApplication_WindowActivateEventHandler(Presentation Pres, DocumentWindow Wn);
    public delegate void EApplication_WindowDeactivateEventHandler(Presentation Pres, DocumentWindow Wn);
    public delegate void EApplication_SlideShowBeginEventHandler(SlideShowWindow Wn);
    public delegate void EApplication_SlideShowNextBuildEventHandler(SlideShowWindow Wn);
    public delegate void EApplication_SlideShowNextSlideEventHandler(SlideShowWindow Wn);
    public delegate void EApplication_SlideShowEndEventHandler(Presentation Pres);
    public delegate void EApplication_PresentationPrintEventHandler(Presentation Pres);
    public delegate void EApplication_SlideSelectionChangedEventHandler(SlideRange SldRange);
    public delegate void EApplication_ColorSchemeChangedEventHandler(SlideRange SldRange);
    public delegate void EApplication_PresentationBeforeSaveEventHandler(Presentation Pres, ref bool Cancel);
    public delegate void EApplication_SlideShowNextClickEventHandler(SlideShowWindow Wn, Effect nEffect);
    public delegate void EApplication_AfterNewPresentationEventHandler(Presentation Pres);
    public delegate void EApplication_AfterPresentationOpenEventHandler(Presentation Pres);
    public delegate void EApplication_PresentationSyncEventHandler(Presentation Pres, Microsoft.Office.Core.MsoSyncEventType SyncEventType);
}
