using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using MireRa.CommonUtils;
using MireRa.CommonUtils.Authorization;
using MireRa.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MireRa.Modules.Authorization
{
    /// <summary>
    /// The classroom licence of this machine. The licence server (AuthDomain) binds a licence code to
    /// the machine and validates it; the licence it returns is kept in Licence.dat, 3DES-encrypted
    /// with a key made from the machine code, so it opens only on this machine. The result sets
    /// AppConfig.IsActive (the licensed features) and AppConfig.MaxClientCount (the seats sent to the
    /// tablets). Without a licence the server accepted, the program stays unauthorized.
    /// </summary>
    public sealed class Authority3DES
    {
        private const string SuccessCode = "000000";

        public static readonly Authority3DES Instance = new Authority3DES();

        private readonly string licencePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Licence.dat");

        private Authority3DES()
        {
        }

        /// <summary>
        /// True once a verification (RemoteSync or LocalVerify) has finished, whatever its result.
        /// </summary>
        public bool IsVerified { get; private set; }

        /// <summary>
        /// The valid licence after the last verification; null when unauthorized.
        /// </summary>
        public AuthModel Auth { get; private set; }

        /// <summary>
        /// Asks the licence server to validate the stored licence. A licence the server returns
        /// replaces the stored one and one it refuses is removed; when the server cannot be reached
        /// the stored licence is checked on its own. Ends with LocalVerify.
        /// </summary>
        public void RemoteSync()
        {
            try
            {
                AuthModel stored = ReadLocal();
                JObject result = Post(AppConfig.LicenceValidate2, stored == null ? string.Empty : stored.LicenceCode);
                if (result.Value<string>("result") == SuccessCode && result["data"] != null)
                {
                    SaveLocal(result["data"].ToObject<AuthModel>());
                }
                else
                {
                    Logger.Log.Warning("授权验证未通过：" + result.Value<string>("resultDesc"));
                    DeleteLocal();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error("授权同步失败", ex);
            }
            LocalVerify();
        }

        /// <summary>
        /// Checks the stored licence: it must open on this machine, name this machine's CPU, disk and
        /// network card, and be within its validity period. Sets AppConfig.IsActive and MaxClientCount.
        /// </summary>
        public bool LocalVerify()
        {
            AuthModel model = null;
            try
            {
                model = ReadLocal();
                if (model != null && !IsValid(model))
                {
                    model = null;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error("本地授权验证失败", ex);
                model = null;
            }
            Auth = model;
            AppConfig.IsActive = model != null;
            AppConfig.MaxClientCount = model != null ? model.MaxClientCount : 0;
            IsVerified = true;
            return model != null;
        }

        /// <summary>
        /// Binds a licence code to this machine (the activation of the settings page). Returns the
        /// server's message, or null when the licence was accepted and is now in force.
        /// </summary>
        public string Bind(string licenceCode)
        {
            try
            {
                JObject result = Post(AppConfig.LicenceBinding2, licenceCode);
                if (result.Value<string>("result") != SuccessCode || result["data"] == null)
                {
                    return result.Value<string>("resultDesc") ?? "授权码激活失败";
                }
                SaveLocal(result["data"].ToObject<AuthModel>());
            }
            catch (Exception ex)
            {
                Logger.Log.Error("授权码激活失败", ex);
                return "无法连接授权服务器，请检查网络后重试";
            }
            return LocalVerify() ? null : "授权码无效或已过期";
        }

        private static bool IsValid(AuthModel model)
        {
            long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
            return model.StartTime <= now && now < model.CurrentTime
                && model.CPUInfo == HardWareTool.GetCPUId()
                && model.DiskInfo == HardWareTool.GetDiskId()
                && model.MacInfo == HardWareTool.GetMacAddress();
        }

        private static JObject Post(string url, string licenceCode)
        {
            var data = new JObject
            {
                { "licenceCode", licenceCode },
                { "machineCode", HardWareTool.CurrentMachineCode },
                { "cpuInfo", HardWareTool.GetCPUId() },
                { "diskInfo", HardWareTool.GetDiskId() },
                { "macInfo", HardWareTool.GetMacAddress() }
            };
            return JObject.Parse(HttpHelper.HttpPost(url, data.ToString(Formatting.None), 10000));
        }

        private AuthModel ReadLocal()
        {
            if (!File.Exists(licencePath)) return null;
            using (var des = CreateCipher())
            using (var decryptor = des.CreateDecryptor())
            {
                byte[] data = File.ReadAllBytes(licencePath);
                byte[] plain = decryptor.TransformFinalBlock(data, 0, data.Length);
                return JsonConvert.DeserializeObject<AuthModel>(Encoding.UTF8.GetString(plain));
            }
        }

        private void SaveLocal(AuthModel model)
        {
            using (var des = CreateCipher())
            using (var encryptor = des.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(model));
                File.WriteAllBytes(licencePath, encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        private void DeleteLocal()
        {
            if (File.Exists(licencePath)) File.Delete(licencePath);
        }

        // The key is the MD5 of this machine's code (two-key 3DES), so the file opens only here.
        private static TripleDES CreateCipher()
        {
            var des = TripleDES.Create();
            using (var md5 = MD5.Create())
            {
                des.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(HardWareTool.CurrentMachineCode));
            }
            des.IV = new byte[8];
            return des;
        }
    }
}
