// Stand-in for the Bluetooth pens the host drives (their receivers and pages): a fixed page size; no pen is ever found,
// so no pad has a page and the teacher's data reaches no pen.
namespace Quanevel.InteractiveClassroom.BuletoothPen.ICPenHost
{
    public class PenDevice
    {
        /// <summary>The page size the pens' strokes are given in (the main program assumes the same).</summary>
        public double DefaultWidth { get; } = 1440;

        public double DefaultHeight { get; } = 960;

        /// <summary>Base64 of the ink of the pad's current page; empty: no pen has written.</summary>
        public string GetPageData(string padCode)
        {
            return string.Empty;
        }

        public void ChangedNetworkState(string state)
        {
        }

        public void SendTeacherHeartbeatData(string data)
        {
        }

        public void SendTeacherCommandData(string data)
        {
        }
    }
}
