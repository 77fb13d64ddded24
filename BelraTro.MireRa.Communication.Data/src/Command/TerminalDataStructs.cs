using BelraTro.MireRa.Communication.Data;
using ProtoBuf;


namespace BelraTro.MireRa.Communication.Data.Command
{
    /// <summary>
    /// There is no 0 member. An unset value is 0, which is not Global, so IsNeedToResponseCommand
    /// falls back to the target list.
    /// </summary>
    public enum CommandTargetType
    {
        Global = 1,

        Partion = 2,

        // Names the main program uses: every terminal, or only those in the target list.
        All = Global, ALL_STUDENT = Global, Standard = Global, DEVICE = Global, Student = Global, ToServer = Global,
        TeacherTerminal = Global, StudentTerminal = Global, StudentPc = Global,
        Specific = Partion, SpecifiedGroups = Partion,
    }

    /// <summary>
    /// No 0 member, so a default value names no protocol.
    /// </summary>
    public enum CommandProtocolType
    {
        TCP = 1,

        UDP = 2,

        LongTCP = 3,

        // Names the main program uses: short data over TCP, screen streams over a long-lived TCP link.
        BasicProtocol = TCP, ScreenProtocol = LongTCP,
    }
}
