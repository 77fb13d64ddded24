/*
 * Wraps a native voiceprint library: extern entry points for SDK and engine setup and teardown,
 * licence checks, enrollment, identification and group membership. Init starts the SDK from an
 * ANSI key/value config string, checks and updates the licence, starts the engine with the data
 * path and capability key, then creates a group named by the developer key. A failing stage
 * releases what was started before it and logs the step that failed. A static flag makes Init
 * succeed at once after a full start, and Release clears that flag.
 */
using MireRa.CommonUtils.Logger;
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace MireRa.Core
{
    /// <summary>
    /// Static members only; the HasInit flag is shared by every caller in the process.
    /// </summary>
    public class VPRTool
    {
        /// <summary>
        /// Set only after all four start-up stages succeed.
        /// </summary>
        private static bool HasInit;
        /// <summary>
        /// 初始化HCI SDK
        /// </summary>
        /// <returns></returns>
        [DllImport("VPRTools.dll", EntryPoint = "HCI_Init")]
        public static extern HCI_ERR_CODE HCI_Init(IntPtr pszConfig);

        /// <summary>
        /// VPR引擎资源释放的接口
        /// </summary>
        /// <returns></returns>
        [DllImport("VPRTools.dll", EntryPoint = "HCI_Release")]
        public static extern HCI_ERR_CODE HCI_Release();


        /// <summary>
        ///VPREngine的初始化接口
        /// </summary>
        /// <param name="pszConfig">组成初始化参数的键值对数组（如：“capkeys="vpr.long.v2",dataPath=...,loglevel=5”）</param>
        /// <returns></returns>
        [DllImport("VPRTools.dll", EntryPoint = "VPR_Init")]
        public static extern HCI_ERR_CODE VPR_Init(IntPtr pszConfig);
        /// <summary>
        /// VPREngine资源释放的接口
        /// </summary>
        /// <returns></returns>
        [DllImport("VPRTools.dll", EntryPoint = "VPR_Release")]
        public static extern HCI_ERR_CODE VPR_Release();

        /// <summary>
        /// 声纹引擎检测授权文件是否合法或已过期并更新授权文件
        /// </summary>
        /// <returns></returns>
        [DllImport("VPRTools.dll", EntryPoint = "VPR_CheckAndUpdateAuth")]
        public static extern bool VPR_CheckAndUpdateAuth();

        /// <summary>
        /// VPR建模接口2
        /// </summary>
        /// <param name="id">VPR建模回调</param>
        /// <param name="capkey">组成初始化参数的键值对数组（如：“capkeys="vpr.long.v2",dataPath=...,loglevel=5”）</param>
        /// <param name="test_data_path">登记测试文件的保存路径"D:/VPReg1.pcm"</param>
        /// <param name="realtime">设定为yes为实时建模，设定为no为离线建模</param>
        /// <returns></returns>
        [DllImport("VPRTools.dll", EntryPoint = "VPR_EnrollEx")]
        public static extern bool VPR_EnrollEx(IntPtr id, string capkey, IntPtr[] test_data_path, int count, string realtime = "no");

        /// <summary>
        /// VPR建模接口
        /// </summary>
        /// <param name="capkey">组成初始化参数的键值对数组(如：“capkeys="vpr.long.v2",dataPath=...,loglevel=5”)</param>
        /// <param name="test_data_path">登记测试文件的保存路径"D:/VPReg1.pcm"</param>
        /// <param name="realtime">设定为yes为实时建模，设定为no为离线建模</param>
        /// <returns></returns>
        [DllImport("VPRTools.dll", EntryPoint = "VPR_Enroll")]
        public static extern string VPR_Enroll(string capkey, string[] test_data_path, int count, string realtime = "no");

        /// <summary>
        /// VPR辨认接口
        /// </summary>
        /// <param name="id"></param>
        /// <param name="capkey"></param>
        /// <param name="test_data_path"></param>
        /// <param name="realtime"></param>
        /// <returns></returns>
        [DllImport("VPRTools.dll", EntryPoint = "VPR_Identify")]
        public static extern bool VPR_Identify(IntPtr id, string capkey, string groupId, IntPtr test_data_path, string realtime = "no");




        /// <summary>
        /// 创建一个群组
        /// </summary>
        /// <param name="groupID">"1"</param>
        /// <returns></returns>
        [DllImport("VPRTools.dll", EntryPoint = "CreateGroup")]
        public static extern bool CreateGroup(string groupID);

        /// <summary>
        /// 删除一个群组
        /// </summary>
        /// <param name="groupID">"1"</param>
        /// <returns></returns>
        [DllImport("VPRTools.dll", EntryPoint = "DeleteGroup")]
        public static extern bool DeleteGroup(string groupID);

        /// <summary>
        /// 添加用户进群组
        /// </summary>
        /// <param name="groupID">"1"</param>
        /// <param name="userID"></param>
        /// <returns></returns>
        [DllImport("VPRTools.dll", EntryPoint = "AddUserAndGroup")]
        public static extern bool AddUserAndGroup(string groupID, string userID);

        /// <summary>
        ///  从群组中删除用户
        /// </summary>
        /// <param name="groupID">"1"</param>
        /// <param name="userID"></param>
        /// <returns></returns>
        [DllImport("VPRTools.dll", EntryPoint = "RemoveUser")]
        public static extern bool RemoveUser(string groupID, string userID);


        /// <summary>
        /// 初始化VPR SDK
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public static bool Init()
        {
            // A repeat call after a successful start does no native work.
            if (HasInit) return true;

            bool result = false;
            //初始化
            string basedir = AppDomain.CurrentDomain.BaseDirectory;

            // Comma-separated key=value pairs copied to unmanaged ANSI memory, which must be freed
            // once HCI_Init has read it.
            IntPtr handle0 = Marshal.StringToHGlobalAnsi("appKey=" + AppConfig.AppKey + ",developerKey=" + AppConfig.DeveloperKey + ",cloudUrl=" + AppConfig.CloudUrl + ",authpath=" + basedir + ",logfilepath=" + basedir + ",loglevel=5,logfilesize=512");

            HCI_ERR_CODE iRet = HCI_ERR_CODE.HCI_ERR_UNKNOWN;
            try
            {
                // HandleProcessCorruptedStateExceptions on this method lets the catch below
                // receive native faults such as access violations on the .NET Framework.
                iRet = VPRTool.HCI_Init(handle0);
                Marshal.FreeHGlobal(handle0);
                if (iRet == HCI_ERR_CODE.HCI_ERR_NONE)
                {
                    // The licence is checked only once the SDK is up, and a false result stops the
                    // start-up.
                    bool authBool = VPRTool.VPR_CheckAndUpdateAuth();
                    if (authBool)
                    {
                        // Second config string: engine data in the application folder plus the
                        // configured capability key, freed right after VPR_Init.
                        IntPtr handle1 = Marshal.StringToHGlobalAnsi("dataPath=" + basedir + ",initCapkeys=" + AppConfig.CapKey);
                        HCI_ERR_CODE iRet1 = VPRTool.VPR_Init(handle1);
                        Marshal.FreeHGlobal(handle1);

                        if (iRet1 == HCI_ERR_CODE.HCI_ERR_NONE)
                        {
                            // The group ID is the developer key, so every enrollment in this
                            // installation shares one group.
                            bool groupCreated = VPRTool.CreateGroup(AppConfig.DeveloperKey);//添加创建群组用于判断登记过的同学
                            if (groupCreated)
                            {
                                HasInit = true;
                                result = true;
                            }
                            else
                            {
                                // Teardown runs in reverse order: engine first, then SDK.
                                VPRTool.VPR_Release();
                                VPRTool.HCI_Release();
                                Log.Info("VPRTool.CreateGroup   " + groupCreated.ToString());
                            }
                        }
                        else
                        {
                            VPRTool.VPR_Release();
                            VPRTool.HCI_Release();
                            Log.Info("VPRTool.VPR_Init   " + iRet1.ToString());
                        }
                    }
                    else
                    {
                        // The engine was never started here, so only the SDK is released.
                        VPRTool.HCI_Release();
                        Log.Info("VPRTool.VPR_CheckAndUpdateAuth   " + authBool.ToString());
                    }
                }
                else
                {
                    VPRTool.HCI_Release();
                    Log.Info("VPRTool.HCI_Init   " + iRet.ToString());
                }
                // Still false for every path that went through a release branch.
                return result;
            }
            catch (Exception e)
            {
                Log.Error(e);
                // Both releases are attempted even though the failing stage is unknown, and their
                // own errors are only logged.
                try
                {
                    VPRTool.VPR_Release();
                    VPRTool.HCI_Release();
                }
                catch (Exception e0)
                {
                    Log.Error(e0);
                }
                return false;
            }

        }


        /// <summary>
        /// 释放VPR资源
        /// </summary>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public static bool Release()
        {
            try
            {
                bool result = false;
                // The && stops early, so HCI_Release is skipped when VPR_Release reports an error.
                if (VPRTool.VPR_Release() == HCI_ERR_CODE.HCI_ERR_NONE && VPRTool.HCI_Release() == HCI_ERR_CODE.HCI_ERR_NONE)
                {
                    result = true;
                }
                // Cleared even when a release fails, so the next Init runs the full start-up
                // again.
                HasInit = false;
                return result;
            }
            catch (Exception e)
            {
                Log.Error(e);
                return false;
            }
        }


    }
}
