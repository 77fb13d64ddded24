/*
 * Gates externally requested functions behind a key-based authorization and then carries them out.
 * Init starts a background task that first loads any authorization cached for the key. It then
 * asks a remote registration service and, on a positive answer, updates the cache and saves it
 * again. Execute checks the resulting flag and function mask, launches the desktop application
 * locally for the start function, and forwards other functions as JSON over IpcChannel.
 */
using MireRa.Logger;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace MireRa.Ipc
{
    public class IpcIntegration
    {
        /// <summary>
        /// Stays false until the Init task sets it, so Execute calls made earlier are refused.
        /// </summary>
        private static bool IsAuth = false;

        /// <summary>
        /// Bit mask of granted functions. Execute allows a function only when its bits overlap this
        /// value; 0 grants nothing.
        /// </summary>
        private static IpcFuncType FunctionType;
        /// <summary>
        /// IPC初始化
        /// </summary>
        /// <param name="key">申请的Key</param>
        public static void Init(string key)
        {
            // The callback is added to the process-wide setting, so it applies to every HTTPS
            // request made through ServicePointManager in this process, and each Init call adds it
            // again.
            ServicePointManager.ServerCertificateValidationCallback += (sender, cert, chain, sslPolicyErrors) =>
            {
                // 仅接受校验通过的证书
                return sslPolicyErrors == SslPolicyErrors.None;
            };
            ServicePointManager.DefaultConnectionLimit = int.MaxValue;
            // A value of 0 (system default) is left alone so the operating system chooses the
            // protocol; otherwise TLS 1.2 is added to the protocols already enabled.
            if (ServicePointManager.SecurityProtocol != 0) ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The cached authorization is loaded first, so Execute has a usable state even
                    // when the remote call below fails or times out.
                    Dat.LoadDataInfo("");
                    if (Dat.IsExist(key))
                    {
                        AuthInfo authInfo = Dat.GetData(key) as AuthInfo;
                        if (authInfo != null)
                        {
                            IsAuth = authInfo.IsAuth;
                            // Enum.TryParse also accepts a numeric string and returns that value
                            // even when it is not a named member, so a stored "6" becomes
                            // (IpcFuncType)6; text that cannot be parsed falls back to 0.
                            FunctionType = Enum.TryParse(authInfo.AuthCode, out IpcFuncType type) ? type : 0;
                        }
                    }
                    // Failures of the remote call are caught here, so the cached values loaded
                    // above stay in effect.
                    try
                    {
                        string apiUrl = "https://course.example/hdcourse/key_ipc/getKeyIpc";
                        JObject param = new JObject(
                            new JProperty("appKey", key),
                            new JProperty("appSecret", "YOUR_APP_SECRET")
                            );
                        var res = HttpHelperForIpc.HttpPostEx(apiUrl, param.ToString(), 10000, "application/json;charset=utf-8");
                        if (res != null)
                        {
                            // Only a result of "000000" counts as success; any other answer is
                            // logged and leaves the current state unchanged.
                            if (res.Value<string>("result") == "000000")
                            {
                                var data = res.GetValue("data");
                                // isAuth must be the string "1". Otherwise IsAuth becomes false,
                                // while FunctionType and the cache keep their earlier values.
                                IsAuth = data.Value<string>("isAuth") == "1";
                                if (IsAuth)
                                {
                                    // The code arrives as a number and is turned into its decimal
                                    // string, the same text form the cache load parses.
                                    string authCode = data.Value<long>("authCode").ToString();
                                    IpcFuncType type;
                                    FunctionType = Enum.TryParse(authCode, out type) ? type : 0;
                                    Dat.SetData(key, new AuthInfo { IsAuth = IsAuth, AuthCode = authCode });
                                    Dat.SaveDataInfo("");
                                }
                            }
                            else
                            {
                               MireRa.Logger.Log<MireRa.Logger.IPC>.Error("外部集成服务登记接口返回失败！");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MireRa.Logger.Log<MireRa.Logger.IPC>.Error("外部集成服务登记接口异常！", ex);
                    }
                }
                catch (Exception ex)
                {
                   MireRa.Logger.Log<MireRa.Logger.IPC>.Error("外部集成服务初始化异常！", ex);
                }
                // Logged after both paths, so the final state is recorded even when both the cache
                // and the remote call failed.
                MireRa.Logger.Log<MireRa.Logger.IPC>.Info("外部集成服务授权：" + IsAuth + "\r\n外部集成服务授权功能：" + FunctionType);
            });
        }

        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="type"></param>
        /// <param name="parameter"></param>
        public static void Execute(IpcFuncType type, string parameter = "")
        {
            if (!IsAuth) { MireRa.Logger.Log<MireRa.Logger.IPC>.Info("外部集成服务未授权！"); return; }
            if (FunctionType == 0) { MireRa.Logger.Log<MireRa.Logger.IPC>.Info("外部集成服务未授权！"); return; }
            // Example: with FunctionType 0b0110, a type of 0b0010 passes (0b0110 & 0b0010 =
            // 0b0010), while a type of 0b1000 is refused.
            if ((FunctionType & (type)) == 0) { MireRa.Logger.Log<MireRa.Logger.IPC>.Info(type.ToString() + "功能未授权！"); return; }

            //开启
            if (type == IpcFuncType.开启)
            {
                StartHDKT(parameter);
                return;
            }
            //退出
            if (type == IpcFuncType.退出)
            {
                ExitHDKT();
                return;
            }

            // Each function other than the start and exit functions is sent as UTF-8 JSON of
            // IpcFuncData, with the parameter string as params; it is dropped if IpcChannel is not
            // connected.
            IpcChannel.FireEventAsync(IpcCommand.外部集成_客户端, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new IpcFuncData(type, parameter))));
        }

        /// <summary>
        /// 启动互动课堂
        /// </summary>
        /// <param name="paramater"></param>
        private static void StartHDKT(string paramater)
        {
            try
            {
                // Despite the variable name, the install location is read from HKEY_LOCAL_MACHINE,
                // under the 32-bit registry view path.
                Microsoft.Win32.RegistryKey currentUser = Microsoft.Win32.Registry.LocalMachine;
                Microsoft.Win32.RegistryKey currentUserSubKey = currentUser.OpenSubKey(@"Software\Wow6432Node\ZALRIRIO\MireRaApp", false);
                if (currentUserSubKey != null)
                {
                    // The launch argument is always this fixed switch; the parameter string only
                    // selects how the process is started.
                    string commandName = string.Format("{0}", "/WBFW");
                    string desktopAppLocationPath = Path.Combine(currentUserSubKey.GetValue("InstallPath").ToString(), "MireRaApp.exe");
                    // Only an empty parameter or "1" starts anything; any other value leaves the
                    // application unstarted.
                    if (File.Exists(desktopAppLocationPath))
                    {
                        //如果参数值为""，则启动的进程不会显示在互动课堂任务管理器中
                        if (paramater == "") ProcessEx.Start(desktopAppLocationPath, commandName);
                        //如果参数值为1，则启动的进程会显示在互动课堂任务管理器中
                        if (paramater == "1") System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = desktopAppLocationPath, Arguments = commandName });
                    }
                }
                currentUserSubKey.Close();
                currentUser.Close();
            }
            catch (Exception ex)
            {
               MireRa.Logger.Log<MireRa.Logger.IPC>.Error("启动互动课堂失败！" + ex);
            }
        }

        /// <summary>
        /// 退出互动课堂
        /// </summary>
        private static void ExitHDKT()
        {
        }
    }
}
