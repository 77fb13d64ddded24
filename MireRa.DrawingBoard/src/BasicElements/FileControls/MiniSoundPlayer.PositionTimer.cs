using System;

namespace MireRa.DrawingBoard.BasicElements.FileControls
{
    public partial class MiniSoundPlayer
    {
        /// <summary>
        /// Once a second while open: the slider (milliseconds), the time display (seconds) and the
        /// progress share follow the player's position; not while the slider is being dragged.
        /// </summary>
        private void _timerVideoTime_Tick(object sender, EventArgs e)
        {
            if (mediaPlayerMain == null || IsDrag)
            {
                return;
            }
            TimeSpan position = mediaPlayerMain.Position;
            timeSlider.Value = position.TotalMilliseconds;
            timeShower.CurrentTime = Math.Round(position.TotalSeconds, 0);
            if (_totalTime.TotalMilliseconds > 0)
            {
                Percent = position.TotalMilliseconds / _totalTime.TotalMilliseconds * 100;
            }
        }
    }
}
