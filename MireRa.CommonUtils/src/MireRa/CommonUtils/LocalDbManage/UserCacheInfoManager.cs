/*
 * Keeps one cache row per user and login platform in the local database. CacheInfoQuery carries
 * the identity and derives the row key. BuildSql turns that key into a lookup statement, which
 * IsExist, GetUserInfo and each Update method run through OrmSys. Every Update method follows the
 * same upsert path: with no matching row it adds a new row holding the identity fields plus the
 * values being set, and otherwise it reads the row, changes those values and passes the row to
 * OrmSys.Update. The lookup and update methods catch failures and report them as false, null or an
 * empty string rather than throwing.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace MireRa.CommonUtils.LocalDbManage
{
    /// <summary>
    /// Identity of one cache row. PlatformCode and UserName are only copied into newly added rows,
    /// while the key depends on UserId and LoginPlatformCode alone.
    /// </summary>
    public class CacheInfoQuery
    {
        public string UserId { get; set; }
        public string UserName { get; set; }

        public string PlatformCode { get; set; }

        public string LoginPlatformCode { get; set; }

        /// <summary>
        /// Computed on every read. For example, UserId "42" and LoginPlatformCode "web" give
        /// "42&amp;web". A null part becomes an empty string, so null and "" produce the same key.
        /// </summary>
        public string ID => $"{UserId}&{LoginPlatformCode}";

        public CacheInfoQuery(string uid, string uname, string platformcode, string loginplatformcode)
        {
            UserId = uid;
            UserName = uname;
            PlatformCode = platformcode;
            LoginPlatformCode = loginplatformcode;
        }
    }
    public class UserCacheInfoManager
    {
        /// <summary>
        /// Format template with one placeholder, the row key, which is placed inside the quoted
        /// literal rather than passed as a parameter.
        /// </summary>
        static string sql = "SElECT* FROM UserCacheInfo WHERE  ID='{0}'";

        private static string BuildSql(CacheInfoQuery query)
        {
            // Doubling single quotes keeps a key such as "o'k&p" inside the literal, producing
            // ID='o''k&p'.
            return string.Format(sql, query.ID.Replace("'", "''"));
        }

        /// <summary>
        /// Returns false both when no row matches and when the query throws, so a failed read sends
        /// the callers down their add branch.
        /// </summary>
        private static bool IsExist(CacheInfoQuery query)
        {
            try
            {
                return OrmSys.Serialize<UserCacheInfo>(BuildSql(query)).FirstOrDefault() != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the first matching row, or null when there is none; null is also returned when
        /// the query fails.
        /// </summary>
        public static UserCacheInfo GetUserInfo(CacheInfoQuery query)
        {
            try
            {
                return OrmSys.Serialize<UserCacheInfo>(BuildSql(query)).FirstOrDefault();
            }
            catch
            {
                return null;
            }
        }

        public static bool UpdateInitBackgroundIndex(CacheInfoQuery query, string initBackgroundIndex)
        {
            try
            {
                // The existence check and the later re-read are separate queries, so the lookup
                // runs twice on the update branch.
                if (!IsExist(query))
                {
                    // The new row carries only the identity fields and this one value; every other
                    // property keeps its default (null strings, zero numbers, DateTime.MinValue).
                    OrmSys.Add(new UserCacheInfo()
                    {
                        ID = query.ID,
                        UserId = query.UserId,
                        PlatformCode = query.PlatformCode,
                        LoginPlatformCode = query.LoginPlatformCode,
                        UserName = query.UserName,
                        InitBackgroundIndex = initBackgroundIndex
                    });
                    // True means Add returned; an exception from Add is caught below and turned
                    // into false.
                    return true;
                }
                else
                {
                    // If this re-read finds no row, FirstOrDefault yields null, the next line
                    // throws, and the catch returns false.
                    UserCacheInfo info = OrmSys.Serialize<UserCacheInfo>(BuildSql(query)).FirstOrDefault();
                    info.InitBackgroundIndex = initBackgroundIndex;
                    OrmSys.Update(info);
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        public static bool UpdateAuthorityCodes(CacheInfoQuery query, string codes)
        {
            try
            {
                // Same upsert path as UpdateInitBackgroundIndex, here setting AuthorityCodes.
                if (!IsExist(query))
                {
                    OrmSys.Add(new UserCacheInfo()
                    {
                        ID = query.ID,
                        UserId = query.UserId,
                        PlatformCode = query.PlatformCode,
                        LoginPlatformCode = query.LoginPlatformCode,
                        UserName = query.UserName,
                        AuthorityCodes = codes
                    });
                    return true;
                }
                else
                {
                    UserCacheInfo info = OrmSys.Serialize<UserCacheInfo>(BuildSql(query)).FirstOrDefault();
                    info.AuthorityCodes = codes;
                    OrmSys.Update(info);
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Sets the five offline-login values together. strDate is parsed with Convert.ToDateTime
        /// under the current culture, so a null string gives DateTime.MinValue. An unparsable
        /// string is only logged: the date keeps its default on a new row or its stored value on an
        /// existing one, and the counts are still saved.
        /// </summary>
        public static bool UpdateOfflineLoginInfo(CacheInfoQuery query, int times, int days, string strDate, int maxTimes, int maxDays)
        {
            try
            {
                if (!IsExist(query))
                {
                    UserCacheInfo info = new UserCacheInfo()
                    {
                        ID = query.ID,
                        UserId = query.UserId,
                        PlatformCode = query.PlatformCode,
                        LoginPlatformCode = query.LoginPlatformCode,
                        UserName = query.UserName
                    };
                    // The inner try keeps a bad date string from reaching the outer catch, so one
                    // malformed date does not make the whole call return false.
                    try { info.OfflineLoginDate = Convert.ToDateTime(strDate); }
                    catch { Logger.Log.Warn("strDate:" + strDate); }
                    info.OfflineLoginCount = times;
                    info.OfflineLoginDays = days;
                    info.OfflineLoginMaxCount = maxTimes;
                    info.OfflineLoginMaxDays = maxDays;

                    OrmSys.Add(info);
                    return true;
                }
                else
                {
                    // Unlike the other update branches, this one reads the row from a DataTable
                    // that SqlLiteHelper.ExecuteDataTable fills using the same statement.
                    UserCacheInfo info = OrmSys.Serialize<UserCacheInfo>(SqlLiteHelper.ExecuteDataTable(BuildSql(query))).FirstOrDefault();
                    try { info.OfflineLoginDate = Convert.ToDateTime(strDate); }
                    catch { Logger.Log.Warn("strDate:" + strDate); }
                    info.OfflineLoginCount = times;
                    info.OfflineLoginDays = days;
                    info.OfflineLoginMaxCount = maxTimes;
                    info.OfflineLoginMaxDays = maxDays;
                    OrmSys.Update(info);
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The flag is stored as the text "1" or "0" in the two-character column, and IsAllowShare
        /// reads it back by comparing with "1".
        /// </summary>
        public static bool UpdateAllowShare(CacheInfoQuery query, bool isAllowShare)
        {
            try
            {
                if (!IsExist(query))
                {
                    OrmSys.Add(new UserCacheInfo()
                    {
                        ID = query.ID,
                        UserId = query.UserId,
                        PlatformCode = query.PlatformCode,
                        LoginPlatformCode = query.LoginPlatformCode,
                        UserName = query.UserName,
                        IsAllowShare = isAllowShare ? "1" : "0"
                    });
                    return true;
                }
                else
                {
                    UserCacheInfo info = OrmSys.Serialize<UserCacheInfo>(BuildSql(query)).FirstOrDefault();
                    info.IsAllowShare = isAllowShare ? "1" : "0";
                    OrmSys.Update(info);
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Runs the synchronous lookup on the thread pool so callers can await it. Only a stored
        /// "1" counts as allowed; a missing row, a failed query or any other value gives false.
        /// </summary>
        public static async System.Threading.Tasks.Task<bool> IsAllowShare(CacheInfoQuery query)
        {
            var userCache = await Task.Run(() => { return GetUserInfo(query); });
            if (userCache != null && userCache.IsAllowShare == "1")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 更新屏幕网边缘服务器信息
        /// </summary>
        /// <param name="query"></param>
        /// <param name="edgeServInfo"></param>
        /// <returns></returns>
        public static bool UpdateEdgeServInfo(CacheInfoQuery query, string edgeServInfo)
        {
            // Same upsert path, storing the edge server text in EdgeServAddress, which
            // GetExistEdgeServ reads back.
            try
            {
                if (!IsExist(query))
                {
                    OrmSys.Add(new UserCacheInfo()
                    {
                        ID = query.ID,
                        UserId = query.UserId,
                        PlatformCode = query.PlatformCode,
                        LoginPlatformCode = query.LoginPlatformCode,
                        UserName = query.UserName,
                        EdgeServAddress = edgeServInfo
                    });
                    return true;
                }
                else
                {
                    UserCacheInfo info = OrmSys.Serialize<UserCacheInfo>(BuildSql(query)).FirstOrDefault();
                    info.EdgeServAddress = edgeServInfo;
                    OrmSys.Update(info);
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 获取已存在的屏幕网边缘服务器信息
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public static string GetExistEdgeServ(CacheInfoQuery query)
        {
            // A missing row, a failed query and an empty address all give string.Empty, so callers
            // only need to test for one value.
            var userCache = GetUserInfo(query);
            if (userCache == null || string.IsNullOrEmpty(userCache.EdgeServAddress))
            {
                return string.Empty;
            }
            else
            {
                return userCache.EdgeServAddress;
            }
        }

        /// <summary>
        /// Stores version in the AnswerModualVersion column, using the same add-or-update path as
        /// the other setters.
        /// </summary>
        public static bool UpdateClassModualVersion(CacheInfoQuery query, string version)
        {
            try
            {
                if (!IsExist(query))
                {
                    OrmSys.Add(new UserCacheInfo()
                    {
                        ID = query.ID,
                        UserId = query.UserId,
                        PlatformCode = query.PlatformCode,
                        LoginPlatformCode = query.LoginPlatformCode,
                        UserName = query.UserName,
                        AnswerModualVersion = version
                    });
                    return true;
                }
                else
                {
                    UserCacheInfo info = OrmSys.Serialize<UserCacheInfo>(BuildSql(query)).FirstOrDefault();
                    info.AnswerModualVersion = version;
                    OrmSys.Update(info);
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Same upsert path, storing level in RightPercentLevel. As in the other setters, the
        /// identity fields of an existing row are not refreshed from the query.
        /// </summary>
        public static bool UpdateRightPercentLevel(CacheInfoQuery query, string level)
        {
            try
            {
                if (!IsExist(query))
                {
                    OrmSys.Add(new UserCacheInfo()
                    {
                        ID = query.ID,
                        UserId = query.UserId,
                        PlatformCode = query.PlatformCode,
                        LoginPlatformCode = query.LoginPlatformCode,
                        UserName = query.UserName,
                        RightPercentLevel = level
                    });
                    return true;
                }
                else
                {
                    UserCacheInfo info = OrmSys.Serialize<UserCacheInfo>(BuildSql(query)).FirstOrDefault();
                    info.RightPercentLevel = level;
                    OrmSys.Update(info);
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
