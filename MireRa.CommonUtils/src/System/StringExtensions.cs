/*
 * String helpers for null checks, conditional replace, joining, MD5 hex digests, URL and path
 * joining, file and folder housekeeping, write-permission probing and sortable padding of numbers.
 * GetUniqueFileName works with the static regex at the end of the class: that pattern picks out
 * the path, name, numeric suffix and extension of names like C:\a\Demo_1.zip, and a name without
 * such a suffix is retried with _0 added. The file and folder helpers swallow or log I/O errors
 * instead of throwing, and HasFolderAuth builds on PathCombine and DeleteFileIfExist.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using MireRa.CommonUtils.Logger;

namespace System
{
    /// <summary>
    /// 字符串扩展
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// 返回指示指定字符串是null还是Empty空字符串。
        /// </summary>
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// 指示指定的字符串是 null、空还是仅由空白字符组成。
        /// </summary>
        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// 有条件的替换指定的 String 中的所有相似字符串。
        /// </summary>
        public static string Replace(this string value, string oldValue, string newValue, bool condition)
        {
            return condition ? value.Replace(oldValue, newValue) : value;
        }

        /// <summary>
        /// An empty or null separator just concatenates; otherwise every string is followed by the
        /// separator and the last one is trimmed, so {"a","b"} with "," gives "a,b" and an empty
        /// source gives "".
        /// </summary>
        public static string Join(this IEnumerable<string> source, string separator)
        {
            var result = new StringBuilder();
            if (string.IsNullOrEmpty(separator))
            {
                foreach (var s in source)
                {
                    result.Append(s);
                }
                return result.ToString();
            }
            foreach (var s in source)
            {
                result.Append(s).Append(separator);
            }
            return result.ToString(0, Math.Max(0, result.Length - separator.Length));
        }

        public static string GetMD5Hash(this string s)
        {
            using (var md5 = MD5.Create())
            {
                var builder = new StringBuilder(32);                                                 //预设长度为32位
                // The text is hashed as UTF-8 into a 16-byte digest, which becomes 32 uppercase
                // hex characters; a null string throws from GetBytes.
                var bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(s));                        //获取bytes类型数据
                foreach (var b in bytes)
                {
                    builder.Append(b.ToString("X2"));                                              //X2表示生成两位的16进制大写字符串，小写为x2
                }
                return builder.ToString();                                                        //将bytes中每一项数据加入缓存字符串中
            }
        }

        /// <summary>
        /// 生成唯一文件名
        /// </summary>
        /// <param name="sourceFileName">
        /// 源文件名(含路径信息)
        /// </param>
        /// <returns>
        /// 唯一文件名(含路径信息)
        /// </returns>
        /// <remarks>
        /// 如源文件存在，则在源文件名后添加递增序号，如(Demo.zip=>Demo_1.zip)。
        /// </remarks>
        public static string GetUniqueFileName(this string sourceFileName)
        {
            if (!File.Exists(sourceFileName))
            {
                return sourceFileName;
            }

            // The regex only matches rooted paths whose name already ends in _digits before an
            // extension, such as C:\a\Demo_1.zip; Replace leaves any other name unchanged, and
            // that case is handled below.
            string result = regex.Replace(sourceFileName, match =>
            {
                var groups = match.Groups;
                var uniqueFileName = groups[0].Value;
                // Empty digits as in "a_.txt" fail to parse, leaving number 0.
                int.TryParse(groups["Number"].Value, out int number);
                // The first check is the matched name itself, which exists; the suffix then counts
                // up from the parsed number, so with Demo_1.zip and Demo_2.zip present the result
                // is Demo_3.zip.
                while (File.Exists(uniqueFileName))
                {
                    uniqueFileName = $"{groups["Path"].Value}{groups["Name"].Value}_{number++}.{groups["Extension"].Value}";
                }

                return uniqueFileName;
            });

            // An unchanged name means no match, so "_0" is appended in the same folder and that name
            // is checked in turn, e.g. C:\a\Demo.zip becomes C:\a\Demo_0.zip, or C:\a\Demo_1.zip
            // when that exists.
            return sourceFileName != result
                ? result
                : Path.Combine(Path.GetDirectoryName(sourceFileName), $"{Path.GetFileNameWithoutExtension(sourceFileName)}_0{Path.GetExtension(sourceFileName)}").GetUniqueFileName();
        }

        /// <summary>
        /// Pads the leading and trailing digit runs to at least three digits so that plain string
        /// comparison orders them numerically: "5a12" becomes "005a012" and "1234b" stays as is. A
        /// value with digits inside its middle part, such as "a1b2", does not match and is returned
        /// unchanged.
        /// </summary>
        public static string GetSortStr(this string value)
        {
            return Regex.Replace(value, @"^(?<num1>[\d]*)(?<str>[^\d]*)(?<num2>[\d]*)$",
                (m) =>
                {
                    StringBuilder newStr = new StringBuilder();
                    string middle = m.Groups["str"].Value;
                    string leadingDigits = m.Groups["num1"].Value;
                    string trailingDigits = m.Groups["num2"].Value;

                    // An empty run appends nothing, so "abc" passes through as "abc".
                    if (leadingDigits.Length == 1)
                    {
                        newStr.Append("00" + leadingDigits);
                    }
                    else if (leadingDigits.Length == 2)
                    {
                        newStr.Append("0" + leadingDigits);
                    }
                    else if (leadingDigits.Length > 2)
                    {
                        newStr.Append(leadingDigits);
                    }

                    newStr.Append(middle);

                    if (trailingDigits.Length == 1)
                    {
                        newStr.Append("00" + trailingDigits);
                    }
                    else if (trailingDigits.Length == 2)
                    {
                        newStr.Append("0" + trailingDigits);
                    }
                    else if (trailingDigits.Length > 2)
                    {
                        newStr.Append(trailingDigits);
                    }


                    return newStr.ToString();
                });

        }

        public static string UrlCombine(this string url, string append)
        {
            if (string.IsNullOrEmpty(url))
            {
                return append;
            }
            if (string.IsNullOrEmpty(append))
            {
                return url;
            }
            return url.TrimEnd('/') + "/" + append.TrimStart('/');
        }

        /// <summary>
        /// Null or empty on either side returns the other side unchanged, without calling
        /// Path.Combine.
        /// </summary>
        public static string PathCombine(this string path, string append)
        {
            if (string.IsNullOrEmpty(path))
            {
                return append;
            }

            if (string.IsNullOrEmpty(append))
            {
                return path;
            }

            // An absolute append makes Path.Combine discard path.
            return Path.Combine(path, append);       // 这个函数底层实现已经做了统一
        }

        public static void DeleteFileIfExist(this string path)
        {
            // Every exception, such as a locked file or denied access, is swallowed, so the caller
            // cannot tell whether the file was removed.
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch
            {
            }
        }

        public static void DeleteFolderIfExist(this string folder)
        {
            if (string.IsNullOrEmpty(folder))
            {
                return;
            }
            try
            {
                if (Directory.Exists(folder))
                {
                    // Deletes recursively, including files and subfolders; errors are swallowed as
                    // in DeleteFileIfExist.
                    Directory.Delete(folder, true);
                }
            }
            catch
            {
            }
        }

        public static string CreateFolderIfNotExist(this string folder)
        {
            // CreateDirectory 文件夹可能被访问拒绝
            try
            {
                if (string.IsNullOrEmpty(folder))
                {
                    return null;
                }
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                // Returns the folder on success, or null for an empty name or a failure, which is
                // logged.
                return folder;
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
                return null;
            }
        }


        /// <summary>
        /// 检验Folder的写权限
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        public static bool HasFolderAuth(this string folder)
        {
            if (!Directory.Exists(folder))
            {
                return false;
            }

            // The "N" format gives 32 hex digits without hyphens; a fresh GUID name keeps the
            // probe apart from existing files.
            var fileCheckPath = folder.PathCombine(Guid.NewGuid().ToString("N") + ".txt");
            try
            {
                // The probe's name is new, so no user file is touched; should it exist, a
                // successful delete counts as write access.
                if (File.Exists(fileCheckPath))
                {
                    File.Delete(fileCheckPath);
                }
                else
                {
                    // Close releases the handle from File.Create so the delete can proceed; a
                    // failure in that cleanup is swallowed by DeleteFileIfExist and the result is
                    // still true.
                    File.Create(fileCheckPath).Close();
                    fileCheckPath.DeleteFileIfExist();
                }

                return true;
            }
            catch
            {
                // Any failure to create or delete the probe is reported as missing write
                // permission.
                Log.Info("没有此文件夹 " + folder + " 的写权限");
                return false;
            }
        }

        /// <summary>
        /// 获取目录的父目录绝对路径
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetParentFolder(this string path)
        {
            // A trailing separator is dropped first, so C:\a\b\c and C:\a\b\c\ both give C:\a\b.
            return Directory.GetParent(path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)).FullName;
        }

        /// <summary>
        /// 解析文件路径 （必须路径，不含扩展名，除非不存在）
        /// </summary>
        static readonly Regex regex = new Regex(
            @"^(?<Path>(?:[a-zA-Z]:)?\\(?:[^\\\?\/\*\|<>:""]+\\)+)(?<Name>[^\\\?\/\*\|<>:""]+?)_(?<Number>\d*)\.(?<Extension>[^.\\\?\/\*\|<>:""]+)$",
                     RegexOptions.Compiled);
    }
}
