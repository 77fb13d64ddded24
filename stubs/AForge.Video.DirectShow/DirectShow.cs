// Stand-in for AForge.Video.DirectShow: there is no DirectShow here, so the device enumeration finds no
// capture device and a capture device that is started reports a VideoSourceError and finishes. Members are
// those PhotoWindowViewModel calls.
using System;
using System.Collections.ObjectModel;
using System.Drawing;

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid(0x860BB310, 0x5D01, 0x11D0, 0xBD, 0x3B, 0x00, 0xA0, 0xC9, 0x11, 0xCE, 0x86);
    }

    public class FilterInfo
    {
        public FilterInfo(string name, string monikerString)
        {
            Name = name;
            MonikerString = monikerString;
        }

        public string Name { get; private set; }
        public string MonikerString { get; private set; }
    }

    /// <summary>The devices of a filter category; none can be enumerated without DirectShow.</summary>
    public class FilterInfoCollection : Collection<FilterInfo>
    {
        public FilterInfoCollection(Guid category)
        {
        }
    }

    public class VideoCapabilities
    {
        public VideoCapabilities(Size frameSize)
        {
            FrameSize = frameSize;
        }

        public Size FrameSize { get; private set; }
    }

    public class VideoCaptureDevice : IVideoSource
    {
        public VideoCaptureDevice(string deviceMoniker)
        {
            Source = deviceMoniker;
        }

#pragma warning disable 67 // no frames come without a device
        public event NewFrameEventHandler NewFrame;
        public event NewFrameEventHandler SnapshotFrame;
        public event VideoSourceErrorEventHandler VideoSourceError;
        public event PlayingFinishedEventHandler PlayingFinished;
#pragma warning restore 67

        public string Source { get; private set; }

        public VideoCapabilities[] VideoCapabilities
        {
            get { return new VideoCapabilities[0]; }
        }

        public VideoCapabilities VideoResolution { get; set; }

        public bool IsRunning { get; private set; }

        public void Start()
        {
            VideoSourceError?.Invoke(this, new VideoSourceErrorEventArgs("No capture device: " + Source));
            PlayingFinished?.Invoke(this, ReasonToFinishPlaying.DeviceLost);
        }

        public void SignalToStop()
        {
            IsRunning = false;
        }
    }
}
