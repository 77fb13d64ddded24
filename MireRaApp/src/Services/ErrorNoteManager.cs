/*
 * Sends wrong-answer records to an external error-note service through signed form parameters.
 * Every request adds appKey, messageFormat, method and v, then a "sign" value. The sign is an
 * uppercase SHA-1 hex digest of the sorted parameter names and values, wrapped in appSecret. The
 * parameters are then joined as an URL-encoded query string and posted. For uploads,
 * interfaceClient also attaches a JSON array built from MyErrorNote.ErrorNoteData. Request
 * failures are logged and not rethrown.
 */
using MireRa.Core;
using MireRa.Model.OnlineTest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Windows.Controls;
using MireRa.CommonUtils;

namespace MireRa.Services
{
    public class ErrorNoteManager
    {
        /// <summary>
        /// Read once during static initialisation, so later changes to AppConfig.ErrorNoteAddUrl do
        /// not reach this class.
        /// </summary>
        private static string url = AppConfig.ErrorNoteAddUrl;
        public static string appKey = "YOUR_APP_KEY";
        private static string appSecret = "YOUR_APP_SECRET";
        private static string messageFormat = "json";
        private static string v = "1.0";
        public static string appName = "智慧课堂";
        #region  新增普通错题
        public static void AddErrorNoteExercise()
        {
            // The method name "errornote.addbatch" selects the batch-add operation; the dictionary
            // starts empty, so only the standard fields and data are sent.
            interfaceClient(new Dictionary<String, String>(),null, "errornote.addbatch");
        }
        #endregion
        #region  查询普通错题
        public static void QueryErrorNoteExercise()
        {
            Dictionary<string, string> sign = new Dictionary<string, string>();
            sign.Add("usercode", "YOUR_USER_CODE");
            sign.Add("appKey", appKey);
            sign.Add("messageFormat", messageFormat);
            sign.Add("method", "errornote.query");
            sign.Add("v", v);
            // The sign is computed before it is added, so it covers usercode, appKey,
            // messageFormat, method and v but not itself.
            sign.Add("sign", initparam(sign, appSecret));
            string para = parseParameters(sign);
            try
            {
                // This request is posted with a JSON content type even though parseParameters
                // produces form-style key=value text.
                HttpHelperEx.HttpPostAgent(url, para, 10 * 1000, "application/json;charset=utf-8");
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex);
            }
        }
        #endregion

        /// <summary>
        /// The sign dictionary is filled in place, so the caller's dictionary gains these keys.
        /// Passing one that already holds appKey, messageFormat, method, v, sign or data makes
        /// Dictionary.Add throw before anything is sent.
        /// </summary>
        public static void interfaceClient(Dictionary<string, string> sign, string para, string method)
        {
            sign.Add("appKey", appKey);
            sign.Add("messageFormat", messageFormat);
            sign.Add("method", method);
            sign.Add("v", v);
            sign.Add("sign", initparam(sign, appSecret));
            // "data" is added after the sign is computed, so the error-note payload itself is not
            // part of the signature.
            sign.Add("data", GetData());
            para = parseParameters(sign);
            try
            {
                // A timeout of 0 is passed here, unlike the 10 * 1000 used elsewhere. Any
                // exception from the post is only logged.
                HttpHelper.HttpPost(url, para, 0, "application/x-www-form-urlencoded;charset=utf-8", false);
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex);
            }
        }

        #region 获取错题简略信息
        /// <summary>
        /// Builds one JSON object per record in MyErrorNote.ErrorNoteData. For every record,
        /// source_code and source_name come from this class's appKey and appName, not from the
        /// record.
        /// </summary>
        private static string GetData()
        {
            JArray jarr = new JArray();
            JObject exercise = null;
            foreach (ErrorNoteExercise exer in MyErrorNote.ErrorNoteData)
            {
                exercise = new JObject(
                                new JProperty("usercode", exer.usercode),
                                new JProperty("ctime", exer.ctime),
                                new JProperty("subject_code", exer.subject_code),
                                new JProperty("subject_name", exer.subject_name),
                                new JProperty("source_code", appKey),
                                new JProperty("source_name", appName),
                                new JProperty("difficulty", exer.difficulty),
                                new JProperty("q_type_code", exer.q_type_code),
                                new JProperty("q_type_name", exer.q_type_name),
                                new JProperty("r_answer", exer.r_answer),
                                new JProperty("w_answer", exer.w_answer),
                                new JProperty("chapter_code", exer.chapter_code),
                                new JProperty("chapter_name", exer.chapter_name),
                                new JProperty("knowledge_code", exer.knowledge_code),
                                new JProperty("knowledge_name", exer.knowledge_name),
                                new JProperty("q_code", exer.q_code),
                                new JProperty("q_title", exer.q_title),
                                new JProperty("q_analysis1", exer.q_analysis1),
                                new JProperty("q_analysis2", exer.q_analysis2),
                                new JProperty("q_comment", exer.q_comment)
                                );
                if (exer.opt_list.Count > 0)
                {
                    // Options are numbered from 1, so three options become opt_1, opt_2 and opt_3,
                    // holding opt_list[0] to opt_list[2].
                    for (int i = 1; i <= exer.opt_list.Count; i++)
                    {
                        exercise.Add("opt_" + i, exer.opt_list[i - 1]);
                    }
                }
                jarr.Add(exercise);
            }
            return jarr.ToString();
        }
        #endregion

        #region "工具方法"
        /// <summary>
        /// Pairs are joined in dictionary enumeration order, and values are URL encoded as UTF-8.
        /// </summary>
        private static string parseParameters(Dictionary<string, string> parameters)
        {
            String result = "";
            if (parameters != null)
            {
                foreach (KeyValuePair<string, string> item in parameters)
                {
                    // Only values are encoded; keys are appended as they are. For example, {a:"x
                    // y"} gives "a=x+y&" before trimming.
                    result += item.Key + "=" + HttpUtility.UrlEncode(item.Value, Encoding.UTF8) + "&";
                }
                // Removes the one trailing "&". A null or empty dictionary returns "".
                result = result.LastIndexOf("&") == result.Length - 1 ? result.Substring(0, result.Length - 1) : result;
            }
            return result;
        }

        private static string initparam(Dictionary<string, string> form, string appSecret)
        {
            return GetSign(form, appSecret);
        }
        #endregion

        #region "区县接口"

        /**
         * <summary>生成签名</summary>
         * <param name="paramValues">参数键值对，包含语言协议等系统参数</param>
         * <param name="secret">platform分配的appSecret</param>
         * <returns>签名</returns>
         */
        private static string GetSign(Dictionary<string, string> paramValues, string secret)
        {
            return sign(paramValues, null, secret);
        }

        /**
         * <summary>生成签名</summary>
         * <param name="paramValues">参数键值对，包含语言协议等系统参数</param>
         * <param name="ignoreParamNames">计算签名需要忽略的键</param>
         * <param name="secret">platform分配的appSecret</param>
         * <returns>签名</returns>
         */
        private static string sign(Dictionary<string, string> paramValues, List<string> ignoreParamNames, string secret)
        {
            string result = null;
            try
            {
                //把所有参数名和参数值串在一起
                StringBuilder query = new StringBuilder();
                List<string> paramNames = new List<string>(paramValues.Count);
                paramNames.AddRange(paramValues.Keys);
                // No caller here passes ignore names, so every key present at the time of signing
                // takes part.
                if (ignoreParamNames != null && ignoreParamNames.Count > 0)
                {
                    foreach (string ignoreParamName in ignoreParamNames)
                    {
                        paramNames.Remove(ignoreParamName);
                    }
                }

                // List.Sort with the default comparer orders names by culture-aware comparison,
                // not by ordinal value. For example, keys appKey, messageFormat, method and v with
                // secret S give "S" + "appKey…" + "messageFormatjson" + "method…" + "v1.0" + "S".
                paramNames.Sort();
                query.Append(secret);
                foreach (string paramName in paramNames)
                {
                    query.Append(paramName).Append(paramValues[paramName]);
                }
                query.Append(secret);
                result = EncryptToSHA1(query.ToString());
            }
            catch (Exception ex)
            {
                // On any exception the error is logged and null is returned, so the "sign" entry
                // is then added with a null value.
                Logger.Log.Error(ex);
            }
            return result;
        }

        private static string EncryptToSHA1(String str)
        {
            // Encoding.Default is the system's ANSI code page, so non-ASCII parameter values hash
            // to bytes that depend on the machine's locale.
            byte[] bytes = Encoding.Default.GetBytes(str);
            
            SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
            bytes = sha1.ComputeHash(bytes);
            StringBuilder builder = new StringBuilder();
            foreach (byte b in bytes)
            {
                builder.AppendFormat("{0:x2}", b);
            }
            // Each byte is written as two lowercase hex digits and then the whole string is
            // uppercased, giving 40 uppercase hex characters.
            return builder.ToString().ToUpper();
        }
        #endregion
    }
}
