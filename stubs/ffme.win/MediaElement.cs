// Stand-in for Unosquare.FFME.MediaElement, the FFmpeg-based media element, with the members the drawing board's
// video player calls. It decodes nothing: opening a source fails (no media is reported), so Source stays null,
// and play, pause and stop report false.
using System;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace Unosquare.FFME
{
    /// <summary>A media player element.</summary>
    public class MediaElement : UserControl
    {
        /// <summary>The opened media (null: none).</summary>
        public Uri Source { get; private set; }

        /// <summary>Playback position.</summary>
        public TimeSpan Position { get; set; }

        /// <summary>Share of the media downloaded, 0 to 1.</summary>
        public double DownloadProgress
        {
            get { return 0; }
        }

        /// <summary>Volume, 0 to 1.</summary>
        public double Volume { get; set; } = 1;

        public bool IsMuted { get; set; }

        /// <summary>Opens a media source; true when it could be opened.</summary>
        public Task<bool> Open(Uri uri)
        {
            return Task.FromResult(false);
        }

        public Task<bool> Play()
        {
            return Task.FromResult(false);
        }

        public Task<bool> Pause()
        {
            return Task.FromResult(false);
        }

        public Task<bool> Stop()
        {
            Position = TimeSpan.Zero;
            return Task.FromResult(false);
        }
    }
}
