/*
 * Starts a program in the interactive user's desktop session instead of the caller's. Start lists
 * the machine's terminal sessions and takes the first active one whose user token can be obtained.
 * It builds that user's environment block, calls CreateProcessAsUser with it, and then closes the
 * token and the returned handles. It returns false when the listing fails, no active session
 * yields a token, or creation fails; the session list is freed in the finally block whenever it
 * was allocated.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace MireRa.Ipc
{
    /// <summary>
    /// 【DLL文件】实现当前进程启动另外一个进程 便捷方式集合
    /// </summary>
    internal static class ProcessEx
    {
        /// <summary>
        /// 启动参数
        /// </summary>
        private const int DwCreationFlags = NativeMethods.CREATE_NEW_CONSOLE |
                                                NativeMethods.CREATE_UNICODE_ENVIRONMENT |
                                                NativeMethods.NORMAL_PRIORITY_CLASS;

        /// <summary>
        /// fileName is expected to be a full path: it is the application name, the quoted first
        /// token of the command line and the source of the working directory. For example,
        /// C:\App\a.exe with args /X gives the command line "C:\App\a.exe" /X and the working
        /// directory C:\App.
        /// </summary>
        internal static bool Start(string fileName, string args = "")
        {
            var pSessionInfo = IntPtr.Zero;
            uint iCount = 0;
            try
            {
                // 获得当前服务器中所有Session的信息到一个用户连接会话结构体链表中.
                if (!NativeMethods.WTSEnumerateSessions(IntPtr.Zero, 0, 1, ref pSessionInfo, ref iCount))
                {
                    // IntPtr.Zero selects the local server, and the API requires Reserved to be 0
                    // and Version to be 1.
                    return false; // 调用失败
                }

                // 遍历用户连接会话结构体链表.
                for (var i = 0; i < iCount; i++)
                {
                    // 获得链表中的当前用户连接会话结构体.
                    var sessionInfo = (NativeMethods.WTS_SESSION_INFO)Marshal.PtrToStructure(
                        pSessionInfo + (i * Marshal.SizeOf(typeof(NativeMethods.WTS_SESSION_INFO))),
                        typeof(NativeMethods.WTS_SESSION_INFO));

                    // Each entry is read at offset i * Marshal.SizeOf(WTS_SESSION_INFO) into the
                    // returned array. Only sessions in the Active state are tried; disconnected or
                    // listening ones are skipped.
                    if (sessionInfo.State == NativeMethods.WTS_CONNECTSTATE_CLASS.WTSActive)
                    {
                        // If the environment block cannot be created, result stays false, and that
                        // false is returned without trying other sessions.
                        var result = false;

                        // Querying a session's user token requires the SE_TCB_NAME privilege,
                        // which normally means running as LocalSystem. If the query fails, the
                        // loop moves on to the next active session.
                        if (NativeMethods.WTSQueryUserToken(sessionInfo.SessionID, out var hToken))
                        {
                            // cb must hold the structure's byte size before the call.
                            var si = new NativeMethods.STARTUPINFO
                            {
                                cb = Marshal.SizeOf(typeof(NativeMethods.STARTUPINFO))
                            };

                            // With bInherit false the block is built only from the user's own
                            // variables, not the caller's environment. The block is Unicode, which
                            // is why the creation flags include CREATE_UNICODE_ENVIRONMENT.
                            if (NativeMethods.CreateEnvironmentBlock(out var pEnv, hToken, false))
                            {
                                // bInheritHandles is false, so none of the caller's handles pass
                                // to the new process.
                                result = NativeMethods.CreateProcessAsUser(
                                    hToken,
                                    fileName,
                                    $"\"{fileName}\" {args}",
                                    IntPtr.Zero,
                                    IntPtr.Zero,
                                    false,
                                    DwCreationFlags,
                                    pEnv,
                                    Path.GetDirectoryName(fileName),
                                    ref si,
                                    out var pi);

                                // The handles in pi are valid only after a successful creation.
                                // Closing them does not affect the new process, which keeps
                                // running on its own.
                                if (result)
                                {
                                    // 关闭不使用的句柄
                                    NativeMethods.CloseHandle(pi.hThread);
                                    NativeMethods.CloseHandle(pi.hProcess);
                                }
                            }

                            /* 【严格按照MSDN建议和DEMO建议：顺序不能错】
                             * 1.确保pEnv不为空 so，CreateEnvironmentBlock()必须在CloseHandle()之前使用
                             * 2.不能使用结束进程的方式，因为 进程会独立与调用者主进程的 自动保留环境块
                             */
                            NativeMethods.CloseHandle(hToken);

                            // Returns at the first active session that produced a token, whether
                            // or not the launch succeeded.
                            return result;
                        }
                    }
                }

                // Reached when no session was active or no active session's token could be
                // obtained.
                return false;
            }
            finally
            {
                // 释放由内存指针WTSEnumerateSessions返回的内存.
                if (pSessionInfo != IntPtr.Zero)
                {
                    // The session array belongs to WTSAPI32 and must be released with
                    // WTSFreeMemory.
                    NativeMethods.WTSFreeMemory(pSessionInfo);
                }
            }
        }

        /// <summary>
        /// Win32 declarations used by Start. Struct field order and enum member order must match
        /// the native definitions, because marshaling maps them by position.
        /// </summary>
        private static class NativeMethods
        {
            #region 锁定终端的CreateProcess方法创建进程 必须使用(直接调用 API)

            /// <summary>
            /// Combined into DwCreationFlags as 0x10 | 0x400 | 0x20 = 0x430: a new console, a
            /// Unicode environment block and normal priority.
            /// </summary>
            internal const int CREATE_NEW_CONSOLE = 0x00000010;

            internal const int CREATE_UNICODE_ENVIRONMENT = 0x00000400;

            internal const int NORMAL_PRIORITY_CLASS = 0x00000020;

            /* 启动参数结构体类型
             * MSDN 详解：https://msdn.microsoft.com/en-us/library/windows/desktop/ms686331.aspx
             */
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
            internal struct STARTUPINFO
            {
                /// <summary>
                /// Start fills this with Marshal.SizeOf of the structure, which the API reads to
                /// know the structure's size.
                /// </summary>
                public int cb;
                public string lpReserved;
                public string lpDesktop;
                public string lpTitle;
                public int dwX;
                public int dwY;
                public int dwXSize;
                public int dwYSize;
                public int dwXCountChars;
                public int dwYCountChars;
                public int dwFillAttribute;
                public int dwFlags;
                public short wShowWindow;
                public short cbReserved2;
                public IntPtr lpReserved2;
                public IntPtr hStdInput;
                public IntPtr hStdOutput;
                public IntPtr hStdError;
            }

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
            internal struct PROCESS_INFORMATION
            {
                /// <summary>
                /// Filled by CreateProcessAsUser; Start closes hProcess and hThread right after a
                /// successful call and does not use the ids.
                /// </summary>
                public IntPtr hProcess;
                public IntPtr hThread;
                public int dwProcessId;
                public int dwThreadId;
            }

            /* CreateProcess 用户权限创建进程方法
             * MSDN 详解：https://docs.microsoft.com/en-us/windows/win32/api/processthreadsapi/nf-processthreadsapi-createprocessasuserw?redirectedfrom=MSDN
             * 可查看MSDN备注需要使用此方法的说明，
             * LocalSystem账户启动pe参数设置建议：lpDesktop = WinSta0\Default，lpUserName = .，lpPassword = NULL
             */
            [DllImport("ADVAPI32.dll", EntryPoint = "CreateProcessAsUser")]
            internal static extern bool CreateProcessAsUser(
                IntPtr hToken,
                string lpApplicationName,
                string lpCommandLine,
                IntPtr lpProcessAttributes,
                IntPtr lpThreadAttributes,
                bool bInheritHandles,
                int dwCreationFlags,
                IntPtr lpEnvironment,
                string lpCurrentDirectory,
                ref STARTUPINFO lpStartupInfo,
                out PROCESS_INFORMATION lpProcessInformation);

            /* WTS_CURRENT_SERVER_HANDLE 防范终端服务器收集会话
             * MSDN 详解：https://docs.microsoft.com/en-us/windows/win32/termserv/the-wts-current-server-handle
             */
            internal const int WTS_CURRENT_SERVER_HANDLE = 0x0000;

            /* WTSEnumerateSessions 获得主机用户会话方法
             * MSDN 详解：https://docs.microsoft.com/en-us/windows/win32/api/wtsapi32/nf-wtsapi32-wtsenumeratesessionsw
             */
            [DllImport("WTSAPI32.dll", EntryPoint = "WTSEnumerateSessions")]
            internal static extern bool WTSEnumerateSessions(
                IntPtr hServer,
                [MarshalAs(UnmanagedType.U4)] uint Reserved,
                [MarshalAs(UnmanagedType.U4)] uint Version,
                ref IntPtr ppSessionInfo,
                [MarshalAs(UnmanagedType.U4)] ref uint pSessionInfoCount);

            /* WTS_CONNECTSTATE_CLASS 获得主机用户会话状态枚举类型
             * MSDN 详解：https://docs.microsoft.com/en-us/windows/win32/api/wtsapi32/ne-wtsapi32-wts_connectstate_class
             */
            internal enum WTS_CONNECTSTATE_CLASS
            {
                /// <summary>
                /// WTSActive is the first member, with value 0, as in the native enum; Start
                /// compares session states against it.
                /// </summary>
                WTSActive,
                WTSConnected,
                WTSConnectQuery,
                WTSShadow,
                WTSDisconnected,
                WTSIdle,
                WTSListen,
                WTSReset,
                WTSDown,
                WTSInit
            }

            /* 主机用户会话结构体
             * MSDN 详解：https://docs.microsoft.com/en-us/windows/win32/api/wtsapi32/ns-wtsapi32-wts_session_infow
             */
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
            internal struct WTS_SESSION_INFO
            {
                /// <summary>
                /// Mirrors one element of the array that WTSEnumerateSessions returns; only
                /// SessionID and State are used.
                /// </summary>
                public uint SessionID;
                public string pWinStationName;
                public WTS_CONNECTSTATE_CLASS State;
            }

            /* 检索与指定的终端服务器对话相关联的用户的令牌
             * MSDN 详解：https://docs.microsoft.com/en-us/windows/win32/api/wtsapi32/nf-wtsapi32-wtsqueryusertoken
             */
            [DllImport("WTSAPI32.dll", EntryPoint = "WTSQueryUserToken")]
            internal static extern bool WTSQueryUserToken(
                uint sessionId,
                out IntPtr Token);

            /* 释放分配供用户会话缓冲区API使用的的一块内存
             * MSDN 详解：https://docs.microsoft.com/en-us/windows/win32/api/wtsapi32/nf-wtsapi32-wtsfreememory
             */
            [DllImport("WTSAPI32.dll", EntryPoint = "WTSFreeMemory")]
            internal static extern void WTSFreeMemory(
                IntPtr pMemory);

            /* 为指定的用户创建用于环境变量的块
             * MSDN 详解：https://docs.microsoft.com/en-us/windows/win32/api/userenv/nf-userenv-createenvironmentblock
             */
            [DllImport("UserEnv.dll", EntryPoint = "CreateEnvironmentBlock")]
            internal static extern bool CreateEnvironmentBlock(
                out IntPtr lpEnvironment,
                IntPtr hToken,
                bool bInherit);

            /* 关闭 NativeMethods.CreateProcessAsUser() 创建进程所使用的句柄
             * MSDN 详解：https://docs.microsoft.com/en-us/windows/win32/api/handleapi/nf-handleapi-closehandle
             */
            [DllImport("Kernel32.dll", EntryPoint = "CloseHandle")]
            internal static extern bool CloseHandle(
                IntPtr hHandle);

            #endregion
        }
    }
}
