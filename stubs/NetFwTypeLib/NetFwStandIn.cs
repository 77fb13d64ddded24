// Stand-in for the Windows Firewall COM objects (HNetCfg.FwMgr, HNetCfg.FwPolicy2, HNetCfg.FWRule,
// HNetCfg.FwAuthorizedApplication, HNetCfg.FwOpenPort): one firewall held in memory per process (static lists),
// switched on in every profile, so what a caller adds is found by later queries in the same process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
    /// <summary>
    /// Finds the stand-in class for a firewall ProgID. Type.GetTypeFromProgID cannot be used: Mono has no COM
    /// (it throws NotImplementedException), and on Windows it would give the real COM class, which does not
    /// implement these plain interfaces. Like Type.GetTypeFromProgID, an unknown ProgID gives null.
    /// </summary>
    public static class NetFwProgID
    {
        public static Type GetTypeFromProgID(string progID)
        {
            return typeof(NetFwProgID).Assembly.GetTypes().FirstOrDefault(t =>
                t.GetCustomAttributes(typeof(ProgIdAttribute), false).Cast<ProgIdAttribute>()
                    .Any(a => string.Equals(a.Value, progID, StringComparison.OrdinalIgnoreCase)));
        }
    }

    /// <summary>The firewall's state, shared by every stand-in object of the process.</summary>
    internal static class FirewallStore
    {
        internal static readonly Dictionary<NET_FW_PROFILE_TYPE2_, bool> Profiles = new Dictionary<NET_FW_PROFILE_TYPE2_, bool>
        {
            { NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE, true },
            { NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC, true },
        };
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
    }

    internal class OpenPorts : StoreList<INetFwOpenPort>, INetFwOpenPorts
    {
        public void Remove(int portNumber, NET_FW_IP_PROTOCOL_ ipProtocol)
        {
            lock (Items) Items.RemoveAll(p => p.Port == portNumber && p.Protocol == ipProtocol);
        }
    }

    internal class AuthorizedApplications : StoreList<INetFwAuthorizedApplication>, INetFwAuthorizedApplications
    {
        public void Remove(string imageFileName)
        {
            lock (Items) Items.RemoveAll(a => string.Equals(a.ProcessImageFileName, imageFileName, StringComparison.OrdinalIgnoreCase));
        }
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
    }

    [ProgId("HNetCfg.FwPolicy2")]
    public class NetFwPolicy2 : INetFwPolicy2
    {
        public bool this[NET_FW_PROFILE_TYPE2_ profileType]
        {
            get { lock (FirewallStore.Profiles) return FirewallStore.Profiles[profileType]; }
            set { lock (FirewallStore.Profiles) FirewallStore.Profiles[profileType] = value; }
        }
        public INetFwRules Rules => FirewallStore.Rules;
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
    }

    [ProgId("HNetCfg.FwAuthorizedApplication")]
    public class NetFwAuthorizedApplication : INetFwAuthorizedApplication
    {
        public string Name { get; set; }
        public string ProcessImageFileName { get; set; }
        public bool Enabled { get; set; }
    }

    [ProgId("HNetCfg.FwOpenPort")]
    public class NetFwOpenPort : INetFwOpenPort
    {
        public string Name { get; set; }
        public int Port { get; set; }
        public NET_FW_IP_PROTOCOL_ Protocol { get; set; }
        public NET_FW_SCOPE_ Scope { get; set; }
        public bool Enabled { get; set; }
    }
}
