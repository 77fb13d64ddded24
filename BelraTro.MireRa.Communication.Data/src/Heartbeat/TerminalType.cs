/*
 * Lists two terminal kinds; by declaration order, Student is 0 and MobilePlateform is 1.
 */
namespace BelraTro.MireRa.Communication.Data.Heartbeat
{
    public enum TerminalType
    {
        Student,
        MobilePlateform
    }
}
