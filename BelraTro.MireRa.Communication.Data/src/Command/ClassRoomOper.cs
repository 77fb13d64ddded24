using BelraTro.MireRa.Communication.Data;
using Newtonsoft.Json;

namespace BelraTro.MireRa.Communication.Data.Command
{
    /// <summary>
    /// Invalid is -1 and Quit is 0, so an absent or default value reads as Quit.
    /// </summary>
    public enum ClassRoomOper
    {
        Invalid = -1,

        Quit,

        EndClass = Quit,

        /// <summary>Restart the student terminal.</summary>
        Restart,

        /// <summary>Shut the student terminal down.</summary>
        Shutdown
    }
}
