// Stand-in for AForge.Video: the video source contract (IVideoSource) and the event arguments and handlers
// the program's document-camera window (PhotoWindowViewModel) and the VideoPlayer stand-in use.
using System;
using System.Drawing;

namespace AForge.Video
{
    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);

    public delegate void VideoSourceErrorEventHandler(object sender, VideoSourceErrorEventArgs eventArgs);

    public delegate void PlayingFinishedEventHandler(object sender, ReasonToFinishPlaying reason);

    public enum ReasonToFinishPlaying
    {
        EndOfStreamReached,
        StoppedByUser,
        DeviceLost,
        VideoSourceError
    }

    public class NewFrameEventArgs : EventArgs
    {
        public NewFrameEventArgs(Bitmap frame)
        {
            Frame = frame;
        }

        public Bitmap Frame { get; private set; }
    }

    public class VideoSourceErrorEventArgs : EventArgs
    {
        public VideoSourceErrorEventArgs(string description)
        {
            Description = description;
        }

        public string Description { get; private set; }
    }

    /// <summary>
    /// AForge's interface also declares FramesReceived, BytesReceived, WaitForStop and Stop, which
    /// this one lacks.
    /// </summary>
    public interface IVideoSource
    {
        event NewFrameEventHandler NewFrame;
        event VideoSourceErrorEventHandler VideoSourceError;
        event PlayingFinishedEventHandler PlayingFinished;

        string Source { get; }
        bool IsRunning { get; }

        void Start();
        void SignalToStop();
    }
}
