/*
 * Describes the local cache row kept for one user on one login platform. Each property maps to a
 * column of the UserCacheInfo table through a FileOrm attribute that gives its type, length,
 * nullability and key role. The static constructor has OrmSys synchronise the table with this
 * class before any member of the type is first used.
 */
using System;
using System.Data;

namespace MireRa.CommonUtils.LocalDbManage
{
    /// <summary>
    /// 缓存用户信息
    /// </summary>
    [TableOrm("UserCacheInfo")]
    public class UserCacheInfo
    {
        /// <summary>
        /// Runs once, before the first access to the type. Any failure is replaced by a
        /// DataException, which the runtime wraps in a TypeInitializationException, and every later
        /// use of the type then fails the same way.
        /// </summary>
        static UserCacheInfo()
        {
            try
            {
                OrmSys.OrmSynchronize<UserCacheInfo>();
            }
            catch
            {
                throw new DataException("错误");
            }
        }
        /// <summary>
        /// The only column marked as the entity key. UserCacheInfoManager fills it with
        /// CacheInfoQuery.ID, which is UserId and LoginPlatformCode joined by '&amp;', for example
        /// "u1&amp;p2".
        /// </summary>
        [FileOrm(ColumnType.VarChar, Lenght = 128, IsEntityKey = true, IsNullable = false)]
        //用户id+平台编号
        public string ID { get; set; }

        [FileOrm(ColumnType.VarChar, Lenght = 128, IsNullable = false)]
        //用户Id
        public string UserId { get; set; }

        [FileOrm(ColumnType.VarChar, Lenght = 64)]
        //平台编号
        public string PlatformCode { get; set; }

        [FileOrm(ColumnType.VarChar, Lenght = 128)]
        //用户名
        public string UserName { get; set; }

        [FileOrm(ColumnType.VarChar, Lenght = 128, IsNullable = false)]
        //登录的平台编号
        public string LoginPlatformCode { get; set; }


        //初始背景图片编号
        [FileOrm(ColumnType.VarChar, Lenght = 10)]
        public string InitBackgroundIndex { get; set; }

        //权限编码 
        [FileOrm(ColumnType.VarChar, Lenght = 512)]
        public string AuthorityCodes { get; set; }

        //离线登录次数
        [FileOrm(ColumnType.Int, Lenght = 10)]
        public int OfflineLoginCount { get; set; }

        //离线登录天数
        [FileOrm(ColumnType.Int, Lenght = 10)]
        public int OfflineLoginDays { get; set; }

        //离线开始登录日期
        [FileOrm(ColumnType.DateTime)]
        public DateTime OfflineLoginDate { get; set; }

        //离线最大登录次数
        [FileOrm(ColumnType.Int, Lenght = 10)]
        public int OfflineLoginMaxCount { get; set; }

        //离线最大登录天数
        [FileOrm(ColumnType.Int, Lenght = 10)]
        public int OfflineLoginMaxDays { get; set; }

        //最大可用网盘容量
        [FileOrm(ColumnType.Int64, Lenght = 10)]
        public long MaxCapacity { get; set; }

        //已使用网盘容量
        [FileOrm(ColumnType.Int64, Lenght = 10)]
        public long UsedCapacity { get; set; }

        //添加个人网盘功能是否开通
        [FileOrm(ColumnType.VarChar, Lenght = 10)]
        public string PersonDiskOpen { get; set; }

        /// <summary>
        /// 是否允许对话分享
        /// </summary>
        [FileOrm(ColumnType.VarChar, Lenght = 2)]
        public string IsAllowShare { get; set; }

        /// <summary>
        /// 屏幕网边缘服务器信息
        /// </summary>
        [FileOrm(ColumnType.VarChar, Lenght = 50)]
        public string EdgeServAddress { get; set; }

        /// <summary>
        /// 课堂答题模块版本号
        /// </summary>
        [FileOrm(ColumnType.VarChar, Lenght = 50)]
        public string AnswerModualVersion { get; set; }
        /// <summary>
        /// Stored as text like the other option columns, and written only by
        /// UserCacheInfoManager.UpdateRightPercentLevel.
        /// </summary>
        [FileOrm(ColumnType.VarChar, Lenght = 50)]
        public string RightPercentLevel { get; set; }
    }
}
