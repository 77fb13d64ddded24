/*
 * Holds the enums for interactive modes and their sub-steps: the mutually exclusive mode in a
 * command header, the on/off switch, class-test exam types, single-vote and pick-student steps,
 * and lock-screen styles.
 */
namespace BelraTro.MireRa.Communication.Data.Command
{
    public enum MutexInteractiveStatus
    {
        /// <summary>
        /// Numbering starts at -1, so ClassRoomOper is 0 and each later member is one higher, which
        /// makes AnswerCard 18; the aliases below share these numbers.
        /// </summary>
        None = -1,

        ClassRoomOper,

        TeacherShow,

        StudentShow,

        StudentScreenMonitor,

        MediaShare,

        FileReceive,

        FileSend,

        MultiSendBoard,

        StudentWritingCollect,

        LockStudentScreen,

        UniqueVote,

        AllVote,

        HandUpVote,

        ClassTest,

        RemoteControl,

        TerminalAppsMonitor,

        GroupChat,

        InteractiveClassTest,

        AnswerCard,

        // Names the main program uses for the same modes.
        NoStatus = None, EndClassCommand = ClassRoomOper, Teaching = TeacherShow, ShortSwitchMutexInteractive = StudentShow,
        TestQuestion = AllVote, INTERACTION_COMMON = InteractiveClassTest, AnswerCardSwitch = AnswerCard
    }

    public enum ClassTestExamType {
        Default = 0,
        H5Version1 = 1,
        H5Version2 = 2
    }

    public enum UniqueVoteSubCommand
    {
        End,

        Begin,

        OnceAgain,

        ResultNotify,

        UniqueSuccessNotify
    }

    public enum InteractiveSwitch
    {
        Off,

        On,

        /// <summary>
        /// The aliases share 0 or 1, so a value decodes the same whichever name wrote it; None is
        /// set explicitly to -1.
        /// </summary>
        OFF = Off, Close = Off, Disabled = Off, ON = On, Open = On, Enabled = On,

        /// <summary>Not switched either way: the idle state of the main program's command templates.</summary>
        None = -1
    }

    public enum LockScreenType : byte {
        Default = 0,
        BlackScreen = 1,
        Normal = Default
    }

    public enum PickStudentSubCommand {
        End,
        Begin,
        PickedStudentNotify
    }
}
