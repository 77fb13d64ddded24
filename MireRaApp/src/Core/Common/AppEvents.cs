using MireRa.Framework.Events;
using MireRa.Model;
using MireRa.Model.Resource;

namespace MireRa.Common
{
    /// <summary>
    /// A lesson started (true) or ended (false); published by the user panel's start command.
    /// </summary>
    public class StartLessonEvent : CompositePresentationEvent<bool>
    {
    }

    /// <summary>
    /// The screen projection ("same screen") became available (true) or stopped (false).
    /// </summary>
    public class SreenDisplayEvent : CompositePresentationEvent<bool>
    {
    }

    /// <summary>
    /// A student vote arrived for the board whose id is the payload.
    /// </summary>
    public class GetVoteEvent : CompositePresentationEvent<string>
    {
    }

    /// <summary>
    /// A teacher command was multicast to the class (JSON of the command data).
    /// </summary>
    public class TeacherCommandDataEvent : CompositePresentationEvent<string>
    {
    }

    /// <summary>
    /// The teacher's class heartbeat was sent (JSON of the pulse data, host ip and port).
    /// </summary>
    public class TeacherHeartbeatDataEvent : CompositePresentationEvent<string>
    {
    }

    /// <summary>
    /// The document camera took one picture, to be placed on the board.
    /// </summary>
    public class CapOneShootEvent : CompositePresentationEvent<CupImg>
    {
    }

    /// <summary>
    /// A courseware file is to be inserted into the board.
    /// </summary>
    public class InsertEduxEvent : CompositePresentationEvent<BoardAddItemArgs>
    {
    }

    /// <summary>
    /// A screen region was cut from the document camera view, to be placed on the board.
    /// </summary>
    public class CapCutEvent : CompositePresentationEvent<ScreenShotModel>
    {
    }
}
