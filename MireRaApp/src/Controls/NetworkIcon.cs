/*
 * Shows an icon at the top right only while the network is up but limited, and picks the image
 * frame from the kind of limited state. Once loaded, the icon listens to the shared Network state
 * event and asks for a state refresh. Each event is reduced to one NetworkState, and the
 * visibility and frame are then updated on the control's dispatcher.
 */
using MireRa.Core;
using MireRa.NetTask;
using MireRa.TaskService;
using MireRa.Windows.Media.Imaging;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MireRa.Controls
{
    public sealed class NetworkIcon : Image
    {
        static NetworkIcon()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NetworkIcon), new FrameworkPropertyMetadata(typeof(NetworkIcon)));
        }

        private static readonly DependencyPropertyKey NetworkStatePropertyKey = DependencyProperty.RegisterReadOnly("NetworkState", typeof(NetworkState), typeof(NetworkIcon), new PropertyMetadata(NetworkState.Connected));

        public static readonly DependencyProperty NetworkStateProperty = NetworkStatePropertyKey.DependencyProperty;

        public NetworkState NetworkState
        {
            get { return (NetworkState)GetValue(NetworkStateProperty); }
            private set { SetValue(NetworkStatePropertyKey, value); }
        }

        public NetworkIcon()
        {
            this.Stretch = Stretch.None;
            this.HorizontalAlignment = HorizontalAlignment.Right;
            this.VerticalAlignment = VerticalAlignment.Top;
            this.Visibility = Visibility.Collapsed;
            this.Loaded += NetworkIcon_Loaded;
            this.Unloaded += NetworkIcon_Unloaded;
        }

        void NetworkIcon_Loaded(object sender, RoutedEventArgs e)
        {
            // Each handler removes itself, so the subscription is made on the first load and
            // dropped on the first unload only.
            this.Loaded -= NetworkIcon_Loaded;

            Network.StateChanged += Network_StateChanged;
            Network.InvalidateState();
        }

        void NetworkIcon_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= NetworkIcon_Unloaded;

            Network.StateChanged -= Network_StateChanged;
        }

        void Network_StateChanged(object sender, NetworkStateChangedEventArgs e)
        {
            var networkState = NetworkState.Connected;
            if (e.IsConnected)
            {
                // A connection counts as limited only if it reaches neither the edge server nor
                // the internet. Reaching either one leaves the state as Connected.
                if (!e.IsConnectedToEdgeServer && !e.IsConnectedToInternet)
                {
                    networkState = GetNetworkState();
                }
            }
            else
            {
                networkState = NetworkState.Disconnected;
            }

            // Invoke runs the update on the control's own thread, so the event may be raised from
            // another thread.
            Dispatcher.Invoke(new Action<NetworkState>(state =>
            {
                switch (state)
                {
                    case NetworkState.Disconnected:
                    case NetworkState.Connected:
                        Visibility = Visibility.Collapsed;
                        break;

                    case NetworkState.WLANLimited:
                    case NetworkState.LANLimited:
                        this.Visibility = Visibility.Visible;
                        // The enum value is used as the frame index. NetworkState is stored only
                        // for the two limited states, so the hidden states keep the last stored
                        // value.
                        BitmapService.SetSelectedFrame(this, (int)(this.NetworkState = state));
                        break;

                    default:
                        throw new InvalidOperationException();
                }
            }), networkState);
        }

        private NetworkState GetNetworkState()
        {
            // Finds the local adapter whose IPv4 address matches the host IP in use. An adapter
            // with an SSID counts as wireless and any other as wired, and no match counts as
            // Disconnected.
            var networkInfo = MireRa.Net.LocalNetworkInfoHelper.GetAllNetworkInfoByIpv4().FirstOrDefault(network => string.Equals(network.IPv4, GlobalNetworkParameter.HostIpInUse, StringComparison.InvariantCultureIgnoreCase));

            if (networkInfo != null)
            {
                if (!string.IsNullOrEmpty(networkInfo.SSID))
                {
                    return NetworkState.WLANLimited;
                }
                else
                {
                    return NetworkState.LANLimited;
                }
            }

            return NetworkState.Disconnected;
        }
    }
}
