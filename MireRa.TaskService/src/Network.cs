/*
 * Polls a heartbeat URL on a timer to decide whether the cloud service and the edge server can be
 * reached, and keeps the result in static properties. The cloud URL is the HDDomain setting plus a
 * fixed path; the edge URL is built from EdgeServer and checked only when it is set. StateChanged
 * fires only when the combined state differs from the last one raised, or after InvalidateState
 * has cleared it.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace MireRa.TaskService
{
    public static class Network
    {
        public static bool IsConnectedToInternet { get; set; }
        /// <summary>
        /// Address of the school's edge server, set by the main program after login when one is
        /// found; its heartbeat is checked beside the cloud's.
        /// </summary>
        public static string EdgeServer { get; set; }
        public static bool IsConnectedToEdgeServer { get; private set; }
        /// <summary>
        /// Poll period in milliseconds for the timer, also its first due time.
        /// </summary>
        private const int defaultPeriod = 4096;
        public static event EventHandler<NetworkStateChangedEventArgs> StateChanged;
        private const string API_Heartbeat_HDDomain = "/hdcourse/heartBeat/check";
        /// <summary>
        /// Created in the static constructor, so polling starts the first time any member of
        /// Network is used.
        /// </summary>
        private static readonly Timer timer;
        private static readonly HttpClient httpClient = new HttpClient();
        private static string domainHeartbeat;
        private static TimeSpan s_timeout;
        public static TimeSpan Timeout
        {
            get { return s_timeout; }
            set { s_timeout = value; }
        }

        private static NetworkStateChangedEventArgs e;
        private static int s_period;

        public static int Period
        {
            get
            {
                return s_period;
            }
            set
            {
                if (s_period != value)
                {
                    // Due time and period both take the new value, so the next check runs one full
                    // new period from now.
                    timer.Change(value, s_period = value);
                }
            }
        }

        static Network()
        {
            timer = new Timer(Timer_Elapsed, null, defaultPeriod, defaultPeriod);
            s_period = defaultPeriod;
            httpClient.DefaultRequestHeaders.Add("User-Agent", "MireRa");
            s_timeout = TimeSpan.FromMilliseconds(4000);
            // The client itself never times out; each request gets its own limit from s_timeout
            // through a cancellation token in CheckConnection, so a later change to Timeout
            // applies to the next check.
            httpClient.Timeout = System.Threading.Timeout.InfiniteTimeSpan;
        }

        public static void InvalidateState()
        {
            // Clearing the last raised state makes the next check raise StateChanged even if
            // nothing changed; the check is started at once on the thread pool.
            e = null;
            Task.Factory.StartNew(Timer_Elapsed, null);
        }

        private static void Timer_Elapsed(object state)
        {
            var domain = Common.ConfigHelper.MireRaConfiguration.AppSettings.Settings["HDDomain"]?.Value;
            // With HDDomain missing this is only the relative path, and the request for it fails
            // and counts as offline; the URL is logged only when it changes.
            var heartbeat = domain + API_Heartbeat_HDDomain;
            if (domainHeartbeat != heartbeat)
            {
                domainHeartbeat = heartbeat;
                Logger.Log.Info(domainHeartbeat);
            }

            // 检测所添加的业务域名联网状态
            IsConnectedToInternet = CheckConnection(domainHeartbeat);
            // A trailing slash on EdgeServer is trimmed so the joined path has a single slash.
            IsConnectedToEdgeServer = !String.IsNullOrWhiteSpace(EdgeServer) && CheckConnection(EdgeServer.TrimEnd('/') + API_Heartbeat_HDDomain);

            var e = new NetworkStateChangedEventArgs(IsConnectedToInternet, IsConnectedToEdgeServer, System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable());
            // The local e hides the field, so Network.e is the last raised state; != compares the
            // three flags, and a new state replaces the old one before StateChanged is raised.
            if (e != Network.e)
            {
                OnStateChanged(Network.e = e);
            }

        }

        private static bool CheckConnection(string uri)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(uri))
                    return false;

                // The request blocks on Result; when the 4 s default runs out the token cancels
                // it, the exception lands in the catch and the check returns false.
                using (var cts = new CancellationTokenSource(s_timeout))
                using (var response = httpClient.GetAsync(uri, cts.Token).Result)
                {
                    // Reachable means a success status and a non-blank body; a 2xx with an empty
                    // body still counts as not connected.
                    if (!String.IsNullOrWhiteSpace(response.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result))
                        return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void OnStateChanged(NetworkStateChangedEventArgs e)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // null check and the call cannot cause a null call; sender is always null.
            var handler = StateChanged;
            if (handler != null)
                handler(null, e);
        }
    }
    /// <summary>
    /// 网络状态改变时触发该事件
    /// </summary>
    public sealed class NetworkStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 获取一个值，判断是否联网
        /// </summary>
        public bool IsConnectedToInternet { get; private set; }

        /// <summary>
        /// Whether the school's edge server answers.
        /// </summary>
        public bool IsConnectedToEdgeServer { get; private set; }

        /// <summary>
        /// Whether this computer is on a network at all (a network card is up).
        /// </summary>
        public bool IsConnected { get; private set; }

        /// <summary>
        /// 初始化网络状态改变参数接口
        /// </summary>
        /// <param name="isConnectedToInternet">判断是否联网</param>
        public NetworkStateChangedEventArgs(bool isConnectedToInternet, bool isConnectedToEdgeServer = false, bool isConnected = false)
        {
            this.IsConnectedToInternet = isConnectedToInternet;
            this.IsConnectedToEdgeServer = isConnectedToEdgeServer;
            // IsConnected is true whenever either server answers, even if the adapter check said
            // false.
            this.IsConnected = isConnected || isConnectedToInternet || isConnectedToEdgeServer;
        }


        /// <summary>
        /// 判断两个对象是否相等
        /// </summary>
        /// <param name="a">对象1</param>
        /// <param name="b">对象2</param>
        /// <returns>如果相等返回TRUE，否则返回FALSE</returns>
        public static bool operator ==(NetworkStateChangedEventArgs a, NetworkStateChangedEventArgs b)
        {
            if ((object)a == (object)b) return true;
            if ((object)a == null || (object)b == null) return false;
            // Equality is by value over the three flags, which is what lets Timer_Elapsed detect a
            // real change between two separate instances.
            return a.IsConnectedToInternet == b.IsConnectedToInternet && a.IsConnectedToEdgeServer == b.IsConnectedToEdgeServer && a.IsConnected == b.IsConnected;
        }
        /// <summary>
        /// 判断两个对象是否不相等
        /// </summary>
        /// <param name="a">对象1</param>
        /// <param name="b">对象2</param>
        /// <returns>如果不相等返回TRUE，否则返回FALSE</returns>
        public static bool operator !=(NetworkStateChangedEventArgs a, NetworkStateChangedEventArgs b)
        {
            return !(a == b);
        }

        /// <summary>
        /// 判断两个对象是否相等
        /// </summary>
        /// <param name="obj">对象</param>
        /// <returns>如果相等返回TRUE，否则返回FALSE</returns>
        public override bool Equals(object obj)
        {
            if (obj is NetworkStateChangedEventArgs)
                return (obj as NetworkStateChangedEventArgs) == this;
            return false;
        }

        /// <summary>
        /// 获取哈希值
        /// </summary>
        /// <returns>对象的哈系值</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Only the internet flag is printed; the edge and adapter flags are left out.
            return string.Format("IsConnectedToInternet:{0}", this.IsConnectedToInternet);
        }
    }
}
