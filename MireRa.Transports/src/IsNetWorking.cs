/*
 * Watches internet connectivity through the Windows WinINet InternetGetConnectedState call. A
 * static constructor starts a dispatcher timer on the WPF application's dispatcher that polls
 * every four seconds. When the result differs from the remembered status, the status flips and
 * NetConectChanged is raised on the UI thread with a status message. IsConectNet, NetWork and
 * IsInternetConnected run the same call on demand.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Runtime.InteropServices;

namespace MireRa.Transports
{
    /// <summary>
    /// 网络检查
    /// </summary>
    public class IsNetWorking
    {
        [DllImport("winInet.dll ")]
        private static extern bool InternetGetConnectedState(ref int dwFlag, int dwReserved);
        /// <summary>
        /// WinINet flag bits returned through dwFlag; NetWork tests only the LAN, modem and proxy
        /// bits.
        /// </summary>
        private const long INTERNET_CONNECTION_MODEM = 0x1;
        private const long INTERNET_CONNECTION_LAN = 0x2;
        private const long INTERNET_CONNECTION_PROXY = 0x4;
        private const long INTERNET_CONNECTION_MODEM_BUSY = 0x8;
        private const long INTERNET_CONNECTION_CONFIGURED = 0x40;
        private const long INTERNET_CONNECTION_OFFLINE = 0x20;
        private const long INTERNET_RAS_INSTALLED = 0x10;

        private IsNetWorking()
        {

        }
        /// <summary>
        /// Starts true, so the first change ever raised reports a lost connection.
        /// </summary>
        static bool status = true;
        static DispatcherTimer timer = null;
        /// <summary>
        /// Runs on first use of the class and reads Application.Current.Dispatcher, so a WPF
        /// Application must already exist at that point.
        /// </summary>
        static IsNetWorking()
        {
            EventHandler eventhandler = delegate(object e, EventArgs o)
            {
                ChectNetConnect();
            };

            DispatcherTimer time = new DispatcherTimer(TimeSpan.FromSeconds(4),
            DispatcherPriority.Normal,
            eventhandler,
            Application.Current.Dispatcher);
            time.Start();
        }
        public static bool IsConectNet
        {
            get
            {
                int i = 0;
                return InternetGetConnectedState(ref i, 0);
            }
        }
        internal static void ChectNetConnect()
        {
            if (status != IsConectNet)
            {
                // Flipping is the same as assigning the new value here, because the two booleans
                // were just found to differ.
                status = !status;
                OnNetConectChanged(status, status ? "网络连接正常!" : "网络连接不可用!");
            }
        }
        internal static event Action<bool, string> NetConectChanged;
        static void OnNetConectChanged(bool isconect, string msg)
        {
            if (NetConectChanged != null)
            {
                // Invoke waits until the handlers have run on the UI thread; the polling timer
                // already ticks on that dispatcher.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    NetConectChanged(isconect, msg);
                }));
            }
        }
        internal TimeSpan SetInterval
        {
            set
            {
                timer.Interval = value;
            }
        }
        internal void Start()
        {
            timer.Start();

        }
        internal void Stop()
        {
            timer.Stop();
        }
        /// <summary>
        /// The flag bits are only examined after the call has already returned false; every branch
        /// except the first yields the same "unavailable" text.
        /// </summary>
        internal static string NetWork()
        {
            int Desc = 0;
            string mesgs = "";
            //判断网络连接方式
            if (InternetGetConnectedState(ref Desc, 0))
            {
                mesgs = "网络连接正常!";
            }
            else if ((Desc & INTERNET_CONNECTION_LAN) > 0)
            {
                mesgs = "网络连接不可用!";
            }
            else if ((Desc & INTERNET_CONNECTION_MODEM) > 0)
            {
                mesgs = "网络连接不可用!";
            }
            else if ((Desc & INTERNET_CONNECTION_PROXY) > 0)
            {
                mesgs = "网络连接不可用!";
            }
            else
            {
                mesgs = "网络连接不可用!";
            }
            return mesgs;
        }
        /// <summary>
        /// Same call as IsConectNet, returning only the boolean and discarding the flags.
        /// </summary>
        internal static bool IsInternetConnected()
        {
            int Desc = 0;
            return InternetGetConnectedState(ref  Desc, 0);
        }
    }
}
