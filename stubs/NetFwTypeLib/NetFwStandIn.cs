// Stand-in for the Windows Firewall COM objects (HNetCfg.FwMgr, HNetCfg.FwPolicy2, HNetCfg.FWRule,
// HNetCfg.FwAuthorizedApplication, HNetCfg.FwOpenPort): one firewall held in memory per process (static lists),
// switched on in every profile, so what a caller adds is found by later queries in the same process. The rule, port
// and application objects hold each property of their interface; the other members no caller uses throw
// NotSupportedException.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
    /// <summary>
    /// Finds the class for a firewall ProgID: the system's COM class where it has one (Windows), else the stand-in
    /// (Mono has no COM: there Type.GetTypeFromProgID throws NotImplementedException). Like Type.GetTypeFromProgID,
    /// an unknown ProgID gives null.
    /// </summary>
    public static class NetFwProgID
    {
        public static Type GetTypeFromProgID(string progID)
        {
            Type system = null;
            try
            {
                system = Type.GetTypeFromProgID(progID);
            }
            catch (NotImplementedException)
            {
            }
            return system ?? typeof(NetFwProgID).Assembly.GetTypes().FirstOrDefault(t =>
                t.GetCustomAttributes(typeof(ProgIdAttribute), false).Cast<ProgIdAttribute>()
                    .Any(a => string.Equals(a.Value, progID, StringComparison.OrdinalIgnoreCase)));
        }
    }

    /// <summary>The firewall's state, shared by every stand-in object of the process.</summary>
    internal static class FirewallStore
    {
        /// <summary>
        /// Only the private and public profiles are keys here. So get_FirewallEnabled for any other
        /// profile, such as domain (1), throws KeyNotFoundException, where Windows answers for
        /// every profile.
        /// </summary>
        internal static readonly Dictionary<NET_FW_PROFILE_TYPE2_, bool> Profiles = new Dictionary<NET_FW_PROFILE_TYPE2_, bool>
        {
            { NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE, true },
            { NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC, true },
        };
        /// <summary>
        /// NetFwMgr's FirewallEnabled reads and writes this switch alone, apart from Profiles.
        /// Turning it off leaves every get_FirewallEnabled answer as it was, whereas in Windows
        /// both objects reach the same firewall.
        /// </summary>
        internal static bool CurrentProfileEnabled = true;
        internal static readonly OpenPorts Ports = new OpenPorts();
        internal static readonly AuthorizedApplications Apps = new AuthorizedApplications();
        internal static readonly Rules Rules = new Rules();
    }

    /// <summary>A list guarded by a lock; it is walked as a copy, so callers may add or remove while they enumerate.</summary>
    internal class StoreList<T> : IEnumerable
    {
        protected readonly List<T> Items = new List<T>();

        public IEnumerator GetEnumerator()
        {
            lock (Items) return Items.ToArray().GetEnumerator();
        }

        public void Add(T item)
        {
            lock (Items) Items.Add(item);
        }

        /// <summary>
        /// Count throws NotSupportedException in all three collections, where the firewall's
        /// collections return the number of entries.
        /// </summary>
        public int Count => throw new NotSupportedException();
    }

    internal class OpenPorts : StoreList<INetFwOpenPort>, INetFwOpenPorts
    {
        public void Remove(int portNumber, NET_FW_IP_PROTOCOL_ ipProtocol)
        {
            lock (Items) Items.RemoveAll(p => p.Port == portNumber && p.Protocol == ipProtocol);
        }

        /// <summary>
        /// Item throws NotSupportedException here and in the two other collections, where the
        /// firewall's collections return the matching entry.
        /// </summary>
        public INetFwOpenPort Item(int portNumber, NET_FW_IP_PROTOCOL_ ipProtocol) => throw new NotSupportedException();
    }

    internal class AuthorizedApplications : StoreList<INetFwAuthorizedApplication>, INetFwAuthorizedApplications
    {
        public void Remove(string imageFileName)
        {
            lock (Items) Items.RemoveAll(a => string.Equals(a.ProcessImageFileName, imageFileName, StringComparison.OrdinalIgnoreCase));
        }

        public INetFwAuthorizedApplication Item(string imageFileName) => throw new NotSupportedException();
    }

    internal class Rules : StoreList<INetFwRule>, INetFwRules
    {
        /// <summary>Removes one rule of that name (the first), as each call of the callers expects.</summary>
        public void Remove(string name)
        {
            lock (Items)
            {
                int index = Items.FindIndex(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
                if (index >= 0)
                    Items.RemoveAt(index);
            }
        }

        public INetFwRule Item(string name) => throw new NotSupportedException();
    }

    [ProgId("HNetCfg.FwMgr")]
    public class NetFwMgr : INetFwMgr, INetFwPolicy, INetFwProfile
    {
        public INetFwPolicy LocalPolicy => this;
        public INetFwProfile CurrentProfile => this;

        public bool FirewallEnabled
        {
            get { return FirewallStore.CurrentProfileEnabled; }
            set { FirewallStore.CurrentProfileEnabled = value; }
        }
        public INetFwOpenPorts GloballyOpenPorts => FirewallStore.Ports;
        public INetFwAuthorizedApplications AuthorizedApplications => FirewallStore.Apps;

        /// <summary>
        /// Here every profile member other than FirewallEnabled, GloballyOpenPorts and
        /// AuthorizedApplications throws NotSupportedException, where the firewall returns its
        /// setting.
        /// </summary>
        int INetFwProfile.Type => throw new NotSupportedException();
        bool INetFwProfile.ExceptionsNotAllowed { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        bool INetFwProfile.NotificationsDisabled { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        bool INetFwProfile.UnicastResponsesToMulticastBroadcastDisabled { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        object INetFwProfile.RemoteAdminSettings => throw new NotSupportedException();
        object INetFwProfile.IcmpSettings => throw new NotSupportedException();
        object INetFwProfile.Services => throw new NotSupportedException();
    }

    [ProgId("HNetCfg.FwPolicy2")]
    public class NetFwPolicy2 : INetFwPolicy2
    {
        public bool get_FirewallEnabled(NET_FW_PROFILE_TYPE2_ profileType)
        {
            lock (FirewallStore.Profiles) return FirewallStore.Profiles[profileType];
        }
        public void set_FirewallEnabled(NET_FW_PROFILE_TYPE2_ profileType, bool enabled)
        {
            lock (FirewallStore.Profiles) FirewallStore.Profiles[profileType] = enabled;
        }
        public INetFwRules Rules => FirewallStore.Rules;

        /// <summary>
        /// Every INetFwPolicy2 member other than FirewallEnabled and Rules throws
        /// NotSupportedException here, where Windows reads or changes the setting.
        /// </summary>
        int INetFwPolicy2.CurrentProfileTypes => throw new NotSupportedException();
        object INetFwPolicy2.get_ExcludedInterfaces(NET_FW_PROFILE_TYPE2_ profileType) => throw new NotSupportedException();
        void INetFwPolicy2.set_ExcludedInterfaces(NET_FW_PROFILE_TYPE2_ profileType, object interfaces) => throw new NotSupportedException();
        bool INetFwPolicy2.get_BlockAllInboundTraffic(NET_FW_PROFILE_TYPE2_ profileType) => throw new NotSupportedException();
        void INetFwPolicy2.set_BlockAllInboundTraffic(NET_FW_PROFILE_TYPE2_ profileType, bool block) => throw new NotSupportedException();
        bool INetFwPolicy2.get_NotificationsDisabled(NET_FW_PROFILE_TYPE2_ profileType) => throw new NotSupportedException();
        void INetFwPolicy2.set_NotificationsDisabled(NET_FW_PROFILE_TYPE2_ profileType, bool disabled) => throw new NotSupportedException();
        bool INetFwPolicy2.get_UnicastResponsesToMulticastBroadcastDisabled(NET_FW_PROFILE_TYPE2_ profileType) => throw new NotSupportedException();
        void INetFwPolicy2.set_UnicastResponsesToMulticastBroadcastDisabled(NET_FW_PROFILE_TYPE2_ profileType, bool disabled) => throw new NotSupportedException();
    }

    [ProgId("HNetCfg.FWRule")]
    public class NetFwRule : INetFwRule
    {
        public string Name { get; set; }
        public string ApplicationName { get; set; }
        public NET_FW_ACTION_ Action { get; set; }
        public bool Enabled { get; set; }
        public string InterfaceTypes { get; set; }
        public int Profiles { get; set; }
        public int Protocol { get; set; }

        public string Description { get; set; }
        public string ServiceName { get; set; }
        public string LocalPorts { get; set; }
        public string RemotePorts { get; set; }
        public string LocalAddresses { get; set; }
        public string RemoteAddresses { get; set; }
        public string IcmpTypesAndCodes { get; set; }
        public int Direction { get; set; }
        public object Interfaces { get; set; }
        public string Grouping { get; set; }
        public bool EdgeTraversal { get; set; }
    }

    [ProgId("HNetCfg.FwAuthorizedApplication")]
    public class NetFwAuthorizedApplication : INetFwAuthorizedApplication
    {
        public string Name { get; set; }
        public string ProcessImageFileName { get; set; }
        public bool Enabled { get; set; }

        public int IpVersion { get; set; }
        public NET_FW_SCOPE_ Scope { get; set; }
        public string RemoteAddresses { get; set; }
    }

    [ProgId("HNetCfg.FwOpenPort")]
    public class NetFwOpenPort : INetFwOpenPort
    {
        public string Name { get; set; }
        public int Port { get; set; }
        public NET_FW_IP_PROTOCOL_ Protocol { get; set; }
        public NET_FW_SCOPE_ Scope { get; set; }
        public bool Enabled { get; set; }

        public int IpVersion { get; set; }
        public string RemoteAddresses { get; set; }
    }
}
