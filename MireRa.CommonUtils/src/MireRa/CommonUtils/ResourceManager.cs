/*
 * Reference-counts files, keyed by their original path, in a dictionary. The first AddResource for
 * a path copies the file to the destination and records a count of 1; later adds for that path
 * only raise the count. RemoveResource lowers the count and, once it reaches zero, deletes the
 * file at the recorded path, which is the original path, and drops the entry. Exceptions from
 * either method are logged and not thrown.
 */
namespace MireRa.CommonUtils
{
    using Logger;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;

    public class ResourceManager
    {
        #region 单体

        /// <summary>
        /// Instance gives one shared manager, but the public constructor also allows separate
        /// managers, each with its own dictionary.
        /// </summary>
        private static ResourceManager instance = new ResourceManager();

        public static ResourceManager Instance
        {
            get
            {
                return instance;
            }

        }
        #endregion
        /// <summary>
        /// 资源原件
        /// </summary>
        public struct FileResource
        {
            /// <summary>
            /// 计数
            /// </summary>
            public int Count { get; set; }
            /// <summary>
            /// 路径
            /// </summary>
            public String Path { get; set; }
        }

        /// <summary>
        /// 构造
        /// </summary>
        public ResourceManager()
        {
            ResDic = new Dictionary<string, FileResource>();
        }
        /// <summary>
        /// 资源字典
        /// </summary>
        public Dictionary<string, FileResource> ResDic { get; set; }

        /// <summary>
        /// 添加资源文件
        /// </summary>
        /// <param name="ori">原始文件</param>
        /// <param name="des">目标文件</param>
        public void AddResource(string ori, string des)
        {
            try
            {

                if (ResDic.ContainsKey(ori))//如果已经存在副本
                {
                    //计数
                    var res = ResDic[ori];
                    // FileResource is a struct, so the modified copy has to be written back to the
                    // dictionary for the new count to take effect.
                    res.Count++;
                    ResDic[ori] = res;
                }
                else
                {
                    // The entry is added before the copy. If File.Copy then fails, for example
                    // because des already exists and overwrite is false, the entry stays at count
                    // 1 and the error is only logged.
                    ResDic.Add(ori, new FileResource() { Count = 1, Path = ori });
                    File.Copy(ori, des, false);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
        /// <summary>
        /// 移除资源
        /// </summary>
        /// <param name="ori"></param>
        public void RemoveResource(string ori)
        {
            try
            {
                // A remove for a path that was never added does nothing.
                if (ResDic.ContainsKey(ori))//如果已经存在副本
                {
                    //计数--
                    //最后删除
                    var res = ResDic[ori];
                    res.Count--;
                    // After two adds and two removes the count reaches 0 and the file is deleted.
                    if (res.Count <= 0)
                    {
                        //删除原件

                        File.Delete(res.Path);
                        // If File.Delete throws, this line is skipped and the entry keeps its old
                        // count, because the decremented copy is never stored.
                        ResDic.Remove(ori);
                    }
                    else
                    {
                        ResDic[ori] = res;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
    }
}
