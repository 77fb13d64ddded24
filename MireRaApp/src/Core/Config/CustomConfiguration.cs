/*
 * Settings are read from and written to AppConfig on every access, with nothing cached. Per-user
 * settings go through the static field current. Constructing any UserLastInfo makes it current,
 * and its keys are the plain names for a null user, or prefixed with the user's id and an
 * underscore. LastGroupScore and LastVideoPath use unprefixed keys shared by all users.
 * LastChapterName exists only on UserLastInfo.
 */
using System;
using MireRa.Model;

namespace MireRa.Core.Config
{
    /// <summary>
    /// 用户上次使用的设置（教材、章节、班级、评分样式、录课视频目录），存于程序配置文件。
    /// 班级、章节等按用户保存：登录时建立的 UserLastInfo 成为当前用户的设置。
    /// </summary>
    public static class CustomConfiguration
    {
        /// <summary>
        /// Until a user's UserLastInfo is created, per-user settings use unprefixed keys.
        /// </summary>
        private static UserLastInfo current = new UserLastInfo(null);

        public static string LastTextBookId
        {
            get { return current.LastTextBookId; }
            set { current.LastTextBookId = value; }
        }

        public static string LastChapterId
        {
            get { return current.LastChapterId; }
            set { current.LastChapterId = value; }
        }

        public static string LastClassId
        {
            get { return current.LastClassId; }
            set { current.LastClassId = value; }
        }

        public static string LastClassName
        {
            get { return current.LastClassName; }
            set { current.LastClassName = value; }
        }

        /// <summary>
        /// 小组评分上次选的奖励样式（按钮 Tag，"0"～"5"）
        /// </summary>
        public static string LastGroupScore
        {
            get { return AppConfig.Get("LastGroupScore"); }
            set { AppConfig.Set("LastGroupScore", value); }
        }

        /// <summary>
        /// 录课视频保存到的目录，未设置时为“我的视频”
        /// </summary>
        public static string LastVideoPath
        {
            get
            {
                var path = AppConfig.Get("LastVideoPath");
                // A missing or empty stored value falls back to the My Videos folder. This class
                // only reads the key and has no setter for it.
                return string.IsNullOrEmpty(path) ? Environment.GetFolderPath(Environment.SpecialFolder.MyVideos) : path;
            }
        }

        /// <summary>
        /// 某个用户上次的教材、章节、班级；建立后即为当前用户的设置
        /// </summary>
        public class UserLastInfo
        {
            private readonly string prefix;

            public UserLastInfo(User user)
            {
                // Example: UserId "u7" gives the key "u7_LastClassId", and a null user gives
                // "LastClassId".
                prefix = user == null ? string.Empty : user.UserId + "_";
                // Each constructor makes its instance current, so creating one for any user, even
                // briefly, redirects all the static per-user properties to that user.
                current = this;
            }

            public string LastTextBookId
            {
                get { return AppConfig.Get(prefix + "LastTextBookId"); }
                set { AppConfig.Set(prefix + "LastTextBookId", value); }
            }

            public string LastChapterId
            {
                get { return AppConfig.Get(prefix + "LastChapterId"); }
                set { AppConfig.Set(prefix + "LastChapterId", value); }
            }

            public string LastChapterName
            {
                get { return AppConfig.Get(prefix + "LastChapterName"); }
                set { AppConfig.Set(prefix + "LastChapterName", value); }
            }

            public string LastClassId
            {
                get { return AppConfig.Get(prefix + "LastClassId"); }
                set { AppConfig.Set(prefix + "LastClassId", value); }
            }

            public string LastClassName
            {
                get { return AppConfig.Get(prefix + "LastClassName"); }
                set { AppConfig.Set(prefix + "LastClassName", value); }
            }
        }
    }
}
