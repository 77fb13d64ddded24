/*
 * Marks where a barrage session starts with its start time; IsStuMsg always reads false because
 * the setter discards values.
 */
using ELBEBEX.Device.Pen;

namespace MireRa.Modules.Barrage
{

    public class BarrageStarter : IBarrageEntry
    {
        public string StartTime { get; set; }

        private bool isStuMsg = false;
        public bool IsStuMsg
        {
            get { return isStuMsg; }
            set
            {
            }
        }
    }
}
