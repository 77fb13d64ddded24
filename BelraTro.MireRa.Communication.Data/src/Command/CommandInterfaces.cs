/*
 * Declares the small contracts that command classes combine: a sequence number, a target scope, an
 * on/off switch, a protocol type, a mutex-mode header, and two shapes of multicast address
 * settings. Each command class implements only the pieces it carries, so code can handle any
 * command through these interfaces without knowing its concrete type.
 */
using System.Collections.Generic;

namespace BelraTro.MireRa.Communication.Data.Command
{
    public interface ICommandHeader
    {
        MutexInteractiveStatus CommandHeader
        {
            get;
            set;
        }
    }

    public interface ICommandProtocolType
    {
        CommandProtocolType ProtocolType
        {
            get;
            set;
        }
    }

    public interface ICommandSequentialNumber
    {
        long CommandSequentialNumber
        {
            get;
            set;
        }
    }

    public interface ICommandStatus
    {
        InteractiveSwitch SwitchStatus
        {
            get;
            set;
        }
    }

    public interface ICommandTargetScope
    {
        CommandTargetType CommandTargetType
        {
            get;
            set;
        }

        List<string> CommandTargetList
        {
            get;
            set;
        }

        /// <summary>
        /// Implementations in this namespace return true for a Global scope, and otherwise only
        /// when CommandTargetList is non-null and holds targetId.
        /// </summary>
        bool IsNeedToResponseCommand(string targetId);
    }

    public interface IReliableMultiUdpCommandData
    {
        string NormalGroupIp
        {
            get;
            set;
        }

        ushort NormalGroupPort
        {
            get;
            set;
        }

        string FixGroupIp
        {
            get;
            set;
        }

        ushort FixGroupPort
        {
            get;
            set;
        }

        List<ushort> ReceiveFixPortList
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Holds the same kind of multicast settings as IReliableMultiUdpCommandData under different
    /// member names; the two interfaces are not related by inheritance.
    /// </summary>
    public interface IReliableMultiUdpCommandData2
    {
        string GroupIp
        {
            get;
            set;
        }

        ushort GroupPort
        {
            get;
            set;
        }

        string RetransGroupIp
        {
            get;
            set;
        }

        ushort RetransDestPort
        {
            get;
            set;
        }

        List<ushort> ReceiveRetransPortList
        {
            get;
            set;
        }
    }
}
