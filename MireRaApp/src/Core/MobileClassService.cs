/*
 * One shared HttpClient is set up in the static constructor from the "EDUOpen" configuration value
 * and is used for two calls. PushCore gathers class, teacher, network and port data through
 * GetContent and its helpers, then POSTs it as JSON to the add endpoint. RemoveCore sends a GET to
 * the delete endpoint with the current teacher's id. Both methods are async void and return
 * quietly when required state is missing. Both catch and log every error, so callers see neither
 * results nor failures. The nested classes set the JSON key names of the payload.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Text;
using MireRa.Device;
using MireRa.Net;
using MireRa.ClassManager;
using MireRa.Model;
using MireRa.NetTask;
using BelraTro.MireRa.Communication.Data.Heartbeat;
using MireRa.RemoteControl;
using MireRa.CommonUtils.Logger;

namespace MireRa.Core
{
    /// <summary>
    /// 提供将参与课堂的信息推送至“家校帮”APP功能。
    /// </summary>
    internal static class MobileClassService
    {
        #region 字段

        /// <summary>
        /// Relative paths, resolved against the client's BaseAddress.
        /// </summary>
        private const string ADD = "mobileclass/addMobileClass";
        /// <summary>
        /// Removal is issued as a GET request, not an HTTP DELETE.
        /// </summary>
        private const string DELETE = "mobileclass/deleteMobileClass?TeacherID={0}"; // {0}：教师 ID

        /// <summary>
        /// Lives for the whole process; BaseAddress and headers are set once and never changed
        /// afterward.
        /// </summary>
        private static readonly HttpClient httpClient;
        
        #endregion
        #region 构造

        /// <summary>
        /// Any failure is wrapped as a ConfigurationErrorsException, and because it escapes a
        /// static constructor, every later use of the type throws TypeInitializationException.
        /// </summary>
        static MobileClassService()
        {
            httpClient = new HttpClient();

            try
            {
                httpClient.BaseAddress = new Uri(AppConfig.Get("EDUOpen"));

                // Falls back to a fixed version string when none is configured, so the header is
                // always added.
                string version = AppConfig.SoftwareVersion ?? "1.0.0.0";
                httpClient.DefaultRequestHeaders.Add("User-Agent", $"MireRa v{version}");
            }
            catch (Exception ex)
            {
                throw new ConfigurationErrorsException("未找到键为“EDUOpen”的配置项或其值不是有效的 RUI。", ex);
            }
        }

        #endregion
        #region 核心业务

#pragma warning disable PH_S001_1
        /// <summary>
        /// Callers cannot await this or see its outcome; a null payload means a prerequisite is
        /// missing and no request is sent.
        /// </summary>
        private static async void PushCore()
        {
            try
            {
                string content = GetContent();
                if (content == null)
                {
                    return;
                }

                HttpResponseMessage responseMessage = await httpClient.PostAsync(ADD, new StringContent(content, Encoding.UTF8, "application/json"));
                // A non-success status throws here and is logged by the catch below; the body is
                // read only on success.
                string result = await responseMessage.EnsureSuccessStatusCode().Content.ReadAsStringAsync();
                Log.Info("已完成将课堂信息推送至《家校帮》，结果：{0}", result);
            }
            catch (Exception ex)
            {
                Log.Error("将课堂信息推送至《家校帮》时发生错误：{0}", ex.ToString());
            }
        }
#pragma warning restore PH_S001_1

#pragma warning disable PH_S001_1
        /// <summary>
        /// Does nothing when there is no current class or it has no teacher; a non-success status
        /// makes GetStringAsync throw, which is logged.
        /// </summary>
        private static async void RemoveCore()
        {
            try
            {
                TeacherModel teacher = ClassModel.CurrentClass?.Teacher;
                if (teacher == null)
                {
                    return;
                }

                string result = await httpClient.GetStringAsync(string.Format(DELETE, teacher.Id));
                Log.Info("已完成从《家校帮》移除课堂信息，结果：{0}", result);
            }
            catch (Exception ex)
            {
                Log.Error("从《家校帮》移除课堂信息时发生错误：{0}", ex.ToString());
            }
        }
#pragma warning restore PH_S001_1

        #endregion
        #region 帮助方法

        /// <summary>
        /// Returns null when teacher command data, the current class, its teacher or its subject is
        /// missing; otherwise serializes every field with Json.NET default settings.
        /// </summary>
        private static string GetContent()
        {
            if (UdpCommandSender.Instance.TeacherCommandData == null)
            {
                return null;
            }

            ClassModel @class = ClassModel.CurrentClass;
            if (@class == null)
            {
                return null;
            }

            TeacherModel teacher = @class.Teacher;
            SubjectModel subject = @class.Subject;
            if (teacher == null || subject == null)
            {
                return null;
            }

            // The port fields come from helpers that return 0 when their service is not running,
            // so the receiver sees 0 rather than a missing value.
            MobileClassInfo dataModel = new MobileClassInfo
            {
                InteractiveID = UdpCommandSender.Instance.TeacherCommandData.InteractiveId,	// 本期课 ID
                TeacherID = teacher.Id,																// 教师 ID
                TeacherName = teacher.Name,															// 教师姓名
                ClassID = @class.ClassID,															// 班级 ID
                ClassName = @class.ClassName,														// 班级名称
                SubjectID = subject.Id,																// 课程 ID
                SubjectFullName = subject.FullName,													// 课程全称
                ChapterName = @class.ChapterName,													// 章节名称

                Scan = GetScan(),																	// 扫描二维码

                StudentJoinClassType = NetworkSettingPreferencesConfiguration.StudentJoinClassType, // 学生加入课堂的方式。See: <cref>StudentJoinClassType</cref>

                UploadFile = GetStandFileListenerPort(),                                            // 不为零时表示支持终端主动请求白板下载教学文件，此时表示白板主动发送状态信息对应的端口，值的范围：[0, 65535)

                CommandGroupIP = NetAddress.CommandGroupIp,                                         // 组播指令组 IP
                ComandGroupPort = NetAddress.CommandGroupPort,                                      // 组播指令组接收端口

                RemoteControlCommandListenPort = GetRemoteControlCommandListenPort(),               // 白板监听远程控制指令端口(该字段值会随着教师登录账户的切换而改变)
                TernimalHeartBeatListenPort = GetTernimalHeartBeatListenPort(),                     // 白板监听终端设备上线消息端口(该字段值会随着教师登录账户的切换而改变)

                IsAuthorized = AppConfig.IsActive,                                                  // 是否激活
                MaxClientCount = AppConfig.MaxClientCount,                                          // 课程总人数

                TeacherSoftwareVersion = AppConfig.SoftwareVersion                                  // 教师端版本号
            };

            return JsonConvert.SerializeObject(dataModel);
        }

        /// <summary>
        /// Describes how a device reaches the board: the IP in use, the auto-connector's local
        /// port, that interface's SSID, and every IPv4 interface found.
        /// </summary>
        private static Scan GetScan()
        {   
            string currentIP = GlobalNetworkParameter.HostIpInUse;

            List<Net.LocalNetworkInfo> hostInfo = LocalNetworkInfoHelper.GetAllNetworkInfoByIpv4();
            // Exact string match on the address; if the IP in use is not among the listed
            // interfaces, SSID becomes an empty string.
            Net.LocalNetworkInfo localNetworkInfo = hostInfo.FirstOrDefault(predicate => predicate.IPv4 == currentIP);

            Scan dataModel = new Scan
            {
                IP = currentIP,                                                 // 白板 IP
                Port = RemoteAutoConnector.GetInstance().LocalEndPoint.Port,    // 白板端口
                SSID = localNetworkInfo == null ?
                    string.Empty : localNetworkInfo.SSID,                       // 无线热点名称

                LocalNetworkInfos =                                             // 局域网信息
                      (from selector in hostInfo
                       select new LocalNetworkInfo(selector.IPv4, selector.SSID)).ToArray()
            };

            return dataModel;
        }

        /// <summary>
        /// Returns 0 while the mobile platform controller is not started, so the port is only
        /// reported while that service runs.
        /// </summary>
        private static int GetStandFileListenerPort()
        {
            if (!MobilePlatformController.Instance.IsStart)
            {
                return 0;
            }

            return MobilePlatformController.Instance.StandFileListenerPort;
        }

        /// <summary>
        /// Same rule as above: 0 unless the controller is started, otherwise its listener port.
        /// </summary>
        private static int GetRemoteControlCommandListenPort()
        {
            if (!MobilePlatformController.Instance.IsStart)
            {
                return 0;
            }

            return MobilePlatformController.Instance.ListenerPort;
        }

        /// <summary>
        /// 0 when there is no pulse client for class-online messages.
        /// </summary>
        private static int GetTernimalHeartBeatListenPort()
        {
            PulseClient client = Net.ClassManager.Instance.PulseClientForClassOnline;
            return client == null ? 0 : client.ListenPort;
        }

        #endregion
        #region 数据模型

        /// <summary>
        /// Wire form of one interface entry, with lowercase JSON keys; values are fixed at
        /// construction.
        /// </summary>
        internal sealed class LocalNetworkInfo
        {
            [JsonProperty("ip")]
            public string IP { get; private set; }

            [JsonProperty("ssid")]
            public string SSID { get; private set; }

            internal LocalNetworkInfo(string ip, string ssid)
            {
                IP = ip;
                SSID = ssid;
            }
        }

        internal sealed class Scan
        {
            [JsonProperty("ip")]
            public string IP { get; set; }

            [JsonProperty("port")]
            public int Port { get; set; }

            [JsonProperty("ssid")]
            public string SSID { get; set; }

            [JsonProperty("localNetworkInfos")]
            public LocalNetworkInfo[] LocalNetworkInfos { get; set; }
        }

        /// <summary>
        /// JSON keys come verbatim from the JsonProperty attributes, so renaming a property is
        /// harmless but editing an attribute changes what the receiver reads.
        /// </summary>
        internal sealed class MobileClassInfo
        {
            [JsonProperty("interactiveId")]
            public string InteractiveID { get; set; }

            [JsonProperty("teacherId")]
            public string TeacherID { get; set; }

            [JsonProperty("teacherName")]
            public string TeacherName { get; set; }

            [JsonProperty("classId")]
            public string ClassID { get; set; }

            [JsonProperty("className")]
            public string ClassName { get; set; }

            [JsonProperty("subjectId")]
            public string SubjectID { get; set; }

            [JsonProperty("subjectFullName")]
            public string SubjectFullName { get; set; }

            [JsonProperty("chapterName")]
            public string ChapterName { get; set; }

            [JsonProperty("scan")]
            public Scan Scan { get; set; }

            [JsonProperty("studentJoinClassType")]
            public StudentJoinClassType StudentJoinClassType { get; set; }

            [JsonProperty("uploadFile")]
            public int UploadFile { get; set; }

            [JsonProperty("commandGroupIp")]
            public string CommandGroupIP { get; set; }

            [JsonProperty("comandGroupPort")]
            public int ComandGroupPort { get; set; }

            [JsonProperty("remoteControlCommandListenPort")]
            public int RemoteControlCommandListenPort { get; set; }

            [JsonProperty("ternimalHeartBeatListenPort")]
            public int TernimalHeartBeatListenPort { get; set; }

            /// <summary>
            /// Obsolete with error set stops code from compiling against it, but Json.NET still
            /// writes it, so the payload carries a null here.
            /// </summary>
            [JsonProperty("ternimalGetClassDetailInfoType")]
            [Obsolete("弃用！", true)]
            public string TernimalGetClassDetailInfoType { get; set; }

            /// <summary>
            /// Likewise never assigned, so it is serialized with its default value 0.
            /// </summary>
            [Obsolete("弃用！", true)]
            [JsonProperty("ternimalRequestClassDetailInfoPort")]
            public int TernimalRequestClassDetailInfoPort { get; set; }

            [JsonProperty("isAuthorized")]
            public bool IsAuthorized { get; set; }

            [JsonProperty("maxClientCount")]
            public int MaxClientCount { get; set; }

            [JsonProperty("teacherSoftwareVersion")]
            public string TeacherSoftwareVersion { get; set; }
        }

        #endregion
    }
}
