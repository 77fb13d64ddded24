/*
 * Adds files and folders to a ZipFile only when they exist on disk, returning null instead of
 * handing a missing path to the library.
 */
using Ionic.Zip;
using System.IO;

namespace Ionic.Zip
{
    internal static class ZipFileExtensions
    {
        /// <summary>
        /// 独立出来 尽可能 降低版本的耦合性
        /// 与 ZipFile.AddFile 的区别在于 获取的ZipEntry对象 可以为空  其他一致
        /// </summary>
        public static ZipEntry TryAddFile(this ZipFile zipFile,
                                          string fileName,
                                          string directoryPathInArchive,
                                          string nameInArchive)
        {
            // A missing file gives null, so callers must check the entry before using it; a null
            // directoryPathInArchive is passed on as an empty string.
            if (File.Exists(fileName))
            {
                var entry = zipFile.AddFile(fileName, directoryPathInArchive ?? string.Empty);
                // FileName is set after adding, so the entry ends up named nameInArchive in the
                // archive.
                entry.FileName = nameInArchive; //关键 不同于 AddFile(fileName, entryName)
                return entry;
            }
            return null;
        }

        public static ZipEntry TryAddDirectory(this ZipFile zipFile, string directoryName, string directoryPathInArchive = null)
        {
            if (!Directory.Exists(directoryName))
            {
                return null;
            }
            return zipFile.AddDirectory(directoryName, directoryPathInArchive);
        }
    }
}
