// Stand-in for the PowerPoint COM object model (Microsoft.Office.Interop.PowerPoint): only the types and
// members MireRaApp (PPTManage) and MireRa.CommonUtils (PPTController, PPTPresentationAgent) call. There is no PowerPoint here:
// creating an Application fails with the COMException COM gives for a class that is not registered, so the
// callers take their "Office not installed" paths. The other types are interfaces nothing implements, and
// a running PowerPoint found through the ROT does not cast to them, so nothing is ever driven.
using System.Collections;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    /// <summary>The PowerPoint application. Never created: the constructor fails as for an unregistered COM class.</summary>
    public class Application
    {
        /// <summary>HRESULT of CoCreateInstance for a class that is not registered.</summary>
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public Application()
        {
            throw new COMException("Class not registered: PowerPoint is not installed.", REGDB_E_CLASSNOTREG);
        }

        public Presentations Presentations { get; }

        public Presentation ActivePresentation { get; }

        public DocumentWindow ActiveWindow { get; }

        public DocumentWindows Windows { get; }

        public SlideShowWindows SlideShowWindows { get; }
    }

    public interface Presentations : IEnumerable
    {
        Presentation Open(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow);
    }

    public interface Presentation
    {
        string FullName { get; }

        string Name { get; }

        Slides Slides { get; }

        PageSetup PageSetup { get; }

        SlideShowWindow SlideShowWindow { get; }

        SlideShowSettings SlideShowSettings { get; }

        void Close();
    }

    public interface PageSetup
    {
        float SlideWidth { get; }

        float SlideHeight { get; }
    }

    /// <summary>Slides of a presentation, 1-based.</summary>
    public interface Slides
    {
        int Count { get; }

        Slide this[int index] { get; }
    }

    public interface Slide
    {
        int SlideIndex { get; }

        void Export(string FileName, string FilterName, int ScaleWidth, int ScaleHeight);
    }

    public interface SlideShowSettings
    {
        void Run();
    }

    /// <summary>Running slide show windows, 1-based.</summary>
    public interface SlideShowWindows : IEnumerable
    {
        int Count { get; }

        SlideShowWindow this[int index] { get; }
    }

    public interface SlideShowWindow
    {
        Presentation Presentation { get; }

        SlideShowView View { get; }

        void Activate();
    }

    public interface SlideShowView
    {
        int CurrentShowPosition { get; }

        PpSlideShowPointerType PointerType { get; set; }

        void First();

        void Last();

        void Next();

        void Previous();

        void GotoSlide(int Index, MsoTriState ResetSlide);

        void Exit();
    }

    public enum PpSlideShowPointerType
    {
        ppSlideShowPointerPen
    }

    /// <summary>Editing windows, 1-based.</summary>
    public interface DocumentWindows
    {
        int Count { get; }

        DocumentWindow this[int index] { get; }
    }

    public interface DocumentWindow
    {
        Presentation Presentation { get; }

        View View { get; }

        void Activate();
    }

    /// <summary>The view of an editing window; Slide is the slide shown in it.</summary>
    public interface View
    {
        object Slide { get; }
    }
}
