// Stand-in for the Flash Player ActiveX control wrapper (AxShockwaveFlashObjects.AxShockwaveFlash), with the
// members the drawing board's FlashPlayer and AdobeFlashPlayer use. It is a plain WinForms control: no Flash
// runtime is loaded, a movie is only remembered, it never plays, and it reports no frames and nothing loaded.
using System.ComponentModel;
using System.Windows.Forms;

namespace AxShockwaveFlashObjects
{
    /// <summary>The Flash movie control.</summary>
    public class AxShockwaveFlash : Control, ISupportInitialize
    {
        private int frameNum;

        /// <summary>Saved state of the ActiveX control (kept, not read).</summary>
        [Browsable(false)]
        public AxHost.State OcxState { get; set; }

        /// <summary>Path or URL of the movie.</summary>
        public string Movie { get; set; }

        /// <summary>How the movie is scaled into the control (0: show all).</summary>
        public int ScaleMode { get; set; }

        /// <summary>Number of frames of the movie.</summary>
        public int TotalFrames
        {
            get { return 0; }
        }

        /// <summary>Frame shown.</summary>
        public int FrameNum
        {
            get { return frameNum; }
            set { frameNum = value; }
        }

        public int CurrentFrame()
        {
            return frameNum;
        }

        public int PercentLoaded()
        {
            return 0;
        }

        public void GotoFrame(int frameNumber)
        {
            frameNum = frameNumber;
        }

        public void Zoom(int factor)
        {
        }

        public void Play()
        {
        }

        public void Stop()
        {
        }

        public void Rewind()
        {
            frameNum = 0;
        }

        public bool IsPlaying()
        {
            return false;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
