/*
 * Checks whether this machine is online in several ways: WinINet's connection state, a scan of
 * active network adapters, ICMP pings and, as a fallback, an HTTP request to a configured service.
 * IsNetworkAvailable chains these. It reads a ping target from app settings, PingDNS tries up to
 * four pings to it and, only if all four fail, TestHTServiceNetState posts to a URL built from two
 * other settings. Failures are logged and turned into false or an empty string rather than thrown.
 */
using System;
using System.Configuration;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;

namespace MireRa.Net
{
    public class NetWork
    {
        /// <summary>
        /// InternetGetConnectedState reports through dwFlag the kind of connection found; here the
        /// flag is only written to the log.
        /// </summary>
        [DllImport("winInet.dll")]
        private static extern bool InternetGetConnectedState(ref int dwFlag, int dwReserved);

        private NetWork()

        {
            ThreadPool.QueueUserWorkItem(o =>

            {
                while (true)
                {
                    Thread.Sleep(10000);
                }
            });
        }

        public void Start()

        {
        }


        public void UserHeartbeat()

        {
        }

        /// <summary>
        /// 检查本机网络连接
        /// </summary>
        /// <returns></returns>
        public static bool LocalConnectionStatus()
        {
            int dwflag = 0;

            dwflag = 0;

            if (InternetGetConnectedState(ref dwflag, 0))
            {
                Log.Debug("本地网络接口连通：检测函数为LocalConnectionStatus");
                return true;
            }
            else
            {
                Log.Debug("网络不连通：检测函数为LocalConnectionStatus daFlag的值为：" + dwflag);
                return false;
            }
        }

        /// <summary>
        /// 检测本机各接口网络状况
        /// </summary>
        /// <returns></returns>
        public bool CheckInterfaceNetWork()
        {
            // Returns true as soon as one adapter passes every filter; returns false when the OS
            // reports no network or when no adapter passes.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                //不存在网络
                return false;
            }
            else
            {
                //遍历每张网卡
                foreach (NetworkInterface netCard in NetworkInterface.GetAllNetworkInterfaces())
                {
                    //网络接口带宽大于等于10M
                    long bandWidth = 10*1000*1000;
                    // An adapter is rejected if it is not up, is a loopback or tunnel, is slower
                    // than 10,000,000 bits per second, has "virtual" in its name or description in
                    // any letter case, or is the Microsoft Loopback Adapter; e.g. an up Ethernet
                    // card at 100 Mbps named "Ethernet" passes.
                    if (netCard.OperationalStatus != OperationalStatus.Up
                        || netCard.NetworkInterfaceType == NetworkInterfaceType.Loopback
                        || netCard.NetworkInterfaceType == NetworkInterfaceType.Tunnel)
                    {
                        Log.Debug("OperationalStatus,NetworkInterfaceType网络不通");
                    }
                    else if (netCard.Speed < bandWidth)
                    {
                        Log.Debug("Speed 太小了,网络不给力啊");
                    }
                    else if ((netCard.Description.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) >= 0) ||
                             (netCard.Name.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) >= 0))
                    {
                        Log.Debug("virtual 出问题了");
                    }
                    else if (netCard.Description.Equals("Microsoft Loopback Adapter", StringComparison.OrdinalIgnoreCase))
                    {
                        Log.Debug("Microsoft Loopback Adapter了");
                    }
                    else
                    {
                        Log.Debug(DateTime.Now.ToString());
                        Log.Debug("网络接口没有问题");
                        return true;
                    }
                }
                Log.Debug("网络接口有问题");
                return false;
            }
        }

        /// <summary>
        /// 对指定主机地址进行一次ping操作
        /// </summary>
        /// <param name="hostName"></param>
        /// <returns></returns>
        public bool PingOnceTime(string hostName)
        {
            // A single echo with a 5,000 ms timeout and the DontFragment flag; any non-success
            // status or any exception gives false, and the Ping object is disposed on every path.
            Ping ping = new Ping();
            PingOptions pingOptions = new PingOptions();
            // 不分包传输
            pingOptions.DontFragment = true;
            string data = "beauty";
            byte[] pingData = Encoding.ASCII.GetBytes(data);
            try
            {
                {
                    // ping一次主机
                    PingReply pingReply = ping.Send(hostName, 5000, pingData, pingOptions);
                    if (pingReply.Status == IPStatus.Success)
                    {
                        return true;
                    }
                    else
                        return false;
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                ping.Dispose();
            }
        }

        public bool PingDNS(string hostName)
        {
            Ping ping = new Ping();
            PingOptions pingOptions = new PingOptions();
            // 不分包传输
            pingOptions.DontFragment = true;
            string data = "beauty";
            byte[] pingData = Encoding.ASCII.GetBytes(data);
            bool returnInfo = false;
            // mcount counts failed attempts, whether from a non-success reply or a thrown
            // exception; the loop ends at the first success or after four failures, reusing the
            // same Ping instance.
            var mcount = 0;
            while (mcount < 4 && returnInfo == false)
            {
                try
                {
                    {
                        // ping一次主机
                        PingReply pingReply = ping.Send(hostName, 5000, pingData, pingOptions);
                        if (pingReply.Status == IPStatus.Success)
                        {
                            returnInfo = true;
                        }
                        else
                            mcount++;
                    }

                }
                catch (Exception ex)
                {
                    Log.Error(string.Format("ping {0} 失败，异常信息:{1}", hostName, ex.Message));
                    mcount++;
                }
            }
            // Reached with mcount at 4 only when every ping failed. The result then depends on the
            // HTTP check, which counts as online only when its response text equals the expected
            // success message exactly.
            if (mcount >= 4)
            {
                try
                {
                    returnInfo = (TestHTServiceNetState() == "请求成功")?true:false;
                }
                catch (Exception ex)
                {
                    Log.Error("TestHTServiceNetState()执行异常：" + ex);
                    returnInfo = false;
                }
            }
            return returnInfo;
        }

        public bool IsNetworkAvailable()
        {
            try
            {
                // A missing PingIP key gives null, which is passed on to PingDNS as is.
                string pingIP = ConfigurationManager.AppSettings["PingIP"];
                return PingDNS(pingIP);

            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return false;
            }
        }

        public string TestHTServiceNetState()
        {
            string strResult = string.Empty;
            try
            {
                // The URL is the plain concatenation of the HTDomain and TestNetWorkUrl settings,
                // and the body is empty. On an exception the error is logged and the result stays
                // an empty string, which PingDNS treats as offline.
                strResult = HttpHelper.HttpPost(ConfigurationManager.AppSettings["HTDomain"] + ConfigurationManager.AppSettings["TestNetWorkUrl"], "", 0, "application/json;charset=utf-8", false);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            return strResult;
        }


    }
}
