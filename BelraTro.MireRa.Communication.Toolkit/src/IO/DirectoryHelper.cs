/*
 * Copies a directory tree recursively and builds one MD5 digest for a whole tree. Copying handles
 * each folder's files first, then its subdirectories, creating each destination folder before
 * recursing into it. The tree digest hashes each file with FileHelper.GetFileMD5, joins those
 * hashes in the order GetFiles returns the files, then applies GetMD5 to the joined bytes. The hex
 * variant formats that result with ToHex.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using BelraTro.MireRa.Communication.Toolkit.Extension;

namespace BelraTro.MireRa.Communication.Toolkit.IO
{
    public static class DirectoryHelper
    {
        /// <summary>
        /// 复制目录
        /// </summary>
        /// <param name="srcBaseDirPath">原始盘目录Path</param>
        /// <param name="dstBaseDirPath">目的地目录Path</param>
        public static void DirectoryCopy(string srcBaseDirPath, string dstBaseDirPath)
        {
            var srcBaseDirInfo = new DirectoryInfo(srcBaseDirPath);
            var dstBaseDirInfo = new DirectoryInfo(dstBaseDirPath);
            DirectoryCopy_Internal(srcBaseDirInfo, dstBaseDirInfo);
        }
        private static void DirectoryCopy_Internal(DirectoryInfo srcBaseDirInfo, DirectoryInfo dstBaseDirInfo)
        {
            // Any exception stops the copy and reaches the caller; entries already copied stay in
            // place.
            try
            {
                if (!dstBaseDirInfo.Exists)
                    dstBaseDirInfo.Create();
                //获取目录下所有文件
                var FileInfos = srcBaseDirInfo.GetFiles();
                if (FileInfos != null)
                {
                    //复制目录下文件
                    foreach (FileInfo fileInfo in FileInfos)
                    {
                        // Files keep their names under the destination, and File.Copy with
                        // overwrite true replaces any existing file of that name.
                        var tempFilePath = System.IO.Path.Combine(dstBaseDirInfo.ToString(), fileInfo.Name);
                        System.IO.File.Copy(fileInfo.FullName, tempFilePath, true);
                    }
                }

                //获取目录下所有子目录
                var dirs = srcBaseDirInfo.GetDirectories();
                if (dirs != null)
                {
                    //递归获取复制子目录
                    foreach (var dir in dirs)
                    {
                        // Each source subdirectory maps to a same-named folder under the
                        // destination, which the recursive call then fills.
                        DirectoryInfo tmp = new DirectoryInfo(System.IO.Path.Combine(dstBaseDirInfo.ToString(), dir.Name));
                        if (!tmp.Exists)
                            tmp.Create();
                        DirectoryCopy_Internal(new DirectoryInfo(dir.FullName), tmp);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获得目录的md5
        /// </summary>
        /// <param name="directoryPath"></param>
        /// <returns></returns>
        public static byte[] GetDirectoryMD5(string directoryPath)
        {
            byte[] result = null;
            // Null, blank or missing paths give null rather than a hash, and GetDirectoryMD5InHex
            // passes that null on to ToHex.
            if (string.IsNullOrWhiteSpace(directoryPath) || !Directory.Exists(directoryPath))
            {
                return result;
            }
            // CreateDirectory on an existing path returns its DirectoryInfo without changing it,
            // and the search takes files from every nested subdirectory.
            FileInfo[] fileInfos = Directory.CreateDirectory(directoryPath).GetFiles("*", SearchOption.AllDirectories);
            if (fileInfos != null)
            {
                byte[] hashObject = null;
                using (MemoryStream ms = new MemoryStream())
                {
                    foreach (FileInfo fileInfo in fileInfos)
                    {
                        var md5 = FileHelper.GetFileMD5(fileInfo.FullName);
                        // A file whose hash fails comes back as null from GetFileMD5 and is left
                        // out, so the digest covers only files that could be read.
                        if (md5 != null && md5.Length > 0)
                        {
                            ms.Write(md5, 0, md5.Length);
                        }
                    }
                    hashObject = ms.ToArray();
                }
                // With no files the joined buffer is empty, so the result is GetMD5 applied to an
                // empty array.
                result = hashObject.GetMD5();
            }
            return result;
        }

        /// <summary>
        /// 获得目录十六进制MD5
        /// </summary>
        /// <param name="directoryPath"></param>
        /// <returns></returns>
        public static string GetDirectoryMD5InHex(string directoryPath)
        {
            return GetDirectoryMD5(directoryPath).ToHex();
        }
    }
}
