// The Windows Firewall COM type library (NetFwTypeLib, netfw.h): the interfaces and enums the callers use (ICPenHost,
// WindowsServiceHost, MireRaApp, MireRa.SystemManager), as COM interfaces with their Guids. Each interface lists its vtable in netfw.h's order up to the
// last member a caller uses; the slots before it that nobody calls are declared only to keep that order.
using System.Collections;
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
    /// <summary>Protocol numbers as IP uses them (the callers give 256 for "all protocols").</summary>
    public enum NET_FW_IP_PROTOCOL_
    {
        NET_FW_IP_PROTOCOL_TCP = 6,
        NET_FW_IP_PROTOCOL_UDP = 17,
    }

    public enum NET_FW_SCOPE_
    {
        /// <summary>
        /// The type library also names LOCAL_SUBNET as 1 and CUSTOM as 2; only ALL is named here.
        /// </summary>
        NET_FW_SCOPE_ALL = 0,
    }

    public enum NET_FW_ACTION_
    {
        /// <summary>
        /// The type library also names NET_FW_ACTION_BLOCK as 0; only allow is named here.
        /// </summary>
        NET_FW_ACTION_ALLOW = 1,
    }

    /// <summary>Profile bits as the callers' comments give them: domain 1, private 2, public 4.</summary>
    public enum NET_FW_PROFILE_TYPE2_
    {
        /// <summary>
        /// The type library also names the domain profile (1) and all profiles (0x7FFFFFFF);
        /// neither has a name here.
        /// </summary>
        NET_FW_PROFILE2_PRIVATE = 2,
        NET_FW_PROFILE2_PUBLIC = 4,
    }

    /// <summary>The enumerator of a collection's _NewEnum, as the type library's interop marshals it.</summary>
    internal static class NewEnum
    {
        internal const string Marshaler = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
    }

    [ComImport, Guid("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INetFwMgr
    {
        INetFwPolicy LocalPolicy { get; }
    }

    [ComImport, Guid("D46D2478-9AC9-4008-9DC7-5563CE5536CC"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INetFwPolicy
    {
        INetFwProfile CurrentProfile { get; }
    }

    [ComImport, Guid("174A0DDA-E9F9-449D-993B-21AB667CA456"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INetFwProfile
    {
        /// <summary>
        /// The type library types this as the NET_FW_PROFILE_TYPE_ enum; int fills the same four
        /// bytes in the vtable slot.
        /// </summary>
        int Type { get; }
        bool FirewallEnabled { get; set; }
        bool ExceptionsNotAllowed { get; set; }
        bool NotificationsDisabled { get; set; }
        bool UnicastResponsesToMulticastBroadcastDisabled { get; set; }
        object RemoteAdminSettings { [return: MarshalAs(UnmanagedType.Interface)] get; }
        object IcmpSettings { [return: MarshalAs(UnmanagedType.Interface)] get; }
        INetFwOpenPorts GloballyOpenPorts { get; }
        object Services { [return: MarshalAs(UnmanagedType.Interface)] get; }
        INetFwAuthorizedApplications AuthorizedApplications { get; }
    }

    [ComImport, Guid("E0483BA0-47FF-4D9C-A6D6-7741D0B195F7"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INetFwOpenPort
    {
        string Name { get; set; }
        int IpVersion { get; set; }
        NET_FW_IP_PROTOCOL_ Protocol { get; set; }
        int Port { get; set; }
        NET_FW_SCOPE_ Scope { get; set; }
        string RemoteAddresses { get; set; }
        bool Enabled { get; set; }
    }

    [ComImport, Guid("C0E9D7FA-E07E-430A-B19A-090CE82D92E2"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INetFwOpenPorts : IEnumerable
    {
        int Count { get; }
        void Add(INetFwOpenPort port);
        void Remove(int portNumber, NET_FW_IP_PROTOCOL_ ipProtocol);
        INetFwOpenPort Item(int portNumber, NET_FW_IP_PROTOCOL_ ipProtocol);
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = NewEnum.Marshaler)]
        new IEnumerator GetEnumerator();
    }

    [ComImport, Guid("B5E64FFA-C2C5-444E-A301-FB5E00018050"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INetFwAuthorizedApplication
    {
        string Name { get; set; }
        string ProcessImageFileName { get; set; }
        int IpVersion { get; set; }
        NET_FW_SCOPE_ Scope { get; set; }
        string RemoteAddresses { get; set; }
        bool Enabled { get; set; }
    }

    [ComImport, Guid("644EFD52-CCF9-486C-97A2-39F352570B30"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INetFwAuthorizedApplications : IEnumerable
    {
        int Count { get; }
        void Add(INetFwAuthorizedApplication app);
        void Remove(string imageFileName);
        INetFwAuthorizedApplication Item(string imageFileName);
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = NewEnum.Marshaler)]
        new IEnumerator GetEnumerator();
    }

    [ComImport, Guid("98325047-C671-4174-8D81-DEFCD3F03186"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INetFwPolicy2
    {
        int CurrentProfileTypes { get; }
        /// <summary>Whether the firewall is on for the given profile (the type library's FirewallEnabled).</summary>
        bool get_FirewallEnabled(NET_FW_PROFILE_TYPE2_ profileType);
        void set_FirewallEnabled(NET_FW_PROFILE_TYPE2_ profileType, bool enabled);
        object get_ExcludedInterfaces(NET_FW_PROFILE_TYPE2_ profileType);
        void set_ExcludedInterfaces(NET_FW_PROFILE_TYPE2_ profileType, object interfaces);
        bool get_BlockAllInboundTraffic(NET_FW_PROFILE_TYPE2_ profileType);
        void set_BlockAllInboundTraffic(NET_FW_PROFILE_TYPE2_ profileType, bool block);
        bool get_NotificationsDisabled(NET_FW_PROFILE_TYPE2_ profileType);
        void set_NotificationsDisabled(NET_FW_PROFILE_TYPE2_ profileType, bool disabled);
        bool get_UnicastResponsesToMulticastBroadcastDisabled(NET_FW_PROFILE_TYPE2_ profileType);
        void set_UnicastResponsesToMulticastBroadcastDisabled(NET_FW_PROFILE_TYPE2_ profileType, bool disabled);
        INetFwRules Rules { get; }
    }

    [ComImport, Guid("AF230D27-BABA-4E42-ACED-F524F22CFCE2"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INetFwRule
    {
        string Name { get; set; }
        string Description { get; set; }
        string ApplicationName { get; set; }
        string ServiceName { get; set; }
        int Protocol { get; set; }
        string LocalPorts { get; set; }
        string RemotePorts { get; set; }
        string LocalAddresses { get; set; }
        string RemoteAddresses { get; set; }
        string IcmpTypesAndCodes { get; set; }
        /// <summary>
        /// The type library types this as the NET_FW_RULE_DIRECTION_ enum; int fills the same four
        /// bytes in the vtable slot.
        /// </summary>
        int Direction { get; set; }
        object Interfaces { get; set; }
        string InterfaceTypes { get; set; }
        bool Enabled { get; set; }
        string Grouping { get; set; }
        int Profiles { get; set; }
        bool EdgeTraversal { get; set; }
        NET_FW_ACTION_ Action { get; set; }
    }

    [ComImport, Guid("9C4C6277-5027-441E-AFAE-CA1F542DA009"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INetFwRules : IEnumerable
    {
        int Count { get; }
        void Add(INetFwRule rule);
        void Remove(string name);
        INetFwRule Item(string name);
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = NewEnum.Marshaler)]
        new IEnumerator GetEnumerator();
    }
}
