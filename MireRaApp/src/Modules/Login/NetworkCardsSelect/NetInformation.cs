using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using MireRa.Net;
using MireRa.NetTask;

namespace MireRa.Modules.Login.NetworkCardsSelect
{
    public enum NetType
    {
        Ethernet,
        WLAN
    }

    public enum NetStatus
    {
        Accessable,
        /// <summary>No network card with an IPv4 address.</summary>
        Unaccessable
    }

    /// <summary>
    /// One network card with an IPv4 address (listed under its SSID when it is a wireless one).
    /// </summary>
    public class NetDescription
    {
        public string Name { get; set; }

        public string Ssid { get; set; }

        public NetType NetType { get; set; }

        public string IpAddress { get; set; }

        public string NetId { get; set; }
    }

    public class NetDescriptionList : ObservableCollection<NetDescription>
    {
    }

    /// <summary>
    /// The network cards of this computer and the one the classroom works over (its IP is the one
    /// the class traffic uses; the choice is kept in the user's network preferences).
    /// </summary>
    public class NetInformation : INotifyPropertyChanged
    {
        private NetStatus netStatus;
        private NetDescription workingNet;

        public event PropertyChangedEventHandler PropertyChanged;

        public NetDescriptionList NetDescriptionList { get; set; }

        public NetStatus NetStatus
        {
            get { return netStatus; }
            set
            {
                if (netStatus == value) return;
                netStatus = value;
                OnPropertyChanged("NetStatus");
            }
        }

        public NetDescription WorkingNet
        {
            get { return workingNet; }
            private set
            {
                if (workingNet == value) return;
                workingNet = value;
                OnPropertyChanged("WorkingNet");
            }
        }

        /// <summary>
        /// Makes the card the one the classroom works over.
        /// </summary>
        public void SetWorkingNet(NetDescription netDescription)
        {
            if (netDescription == null) return;
            WorkingNet = netDescription;
            NetworkSettingPreferencesConfiguration.NetworkCardIdPreference = netDescription.NetId;
            GlobalNetworkParameter.HostIpInUse = netDescription.IpAddress;
            GlobalNetworkParameter.HostSsidInUse = netDescription.Ssid ?? string.Empty;
        }

        /// <summary>
        /// Takes the cards found now; the working card stays the preferred one while it is there,
        /// otherwise the first card becomes the working one.
        /// </summary>
        public void RefreshBy(NetInformation current)
        {
            NetStatus = current.NetStatus;
            NetDescriptionList = current.NetDescriptionList;
            OnPropertyChanged("NetDescriptionList");
            var preferred = NetDescriptionList.FirstOrDefault(n => n.NetId == NetworkSettingPreferencesConfiguration.NetworkCardIdPreference)
                ?? NetDescriptionList.FirstOrDefault();
            if (preferred == null)
            {
                WorkingNet = null;
            }
            else if (WorkingNet == null || WorkingNet.NetId != preferred.NetId || WorkingNet.IpAddress != preferred.IpAddress)
            {
                SetWorkingNet(preferred);
            }
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
