/*
 * Puts the Windows magnifier functions behind one interface with three implementations.
 * WindowsMagSet calls initialize, uninitialize and the full-screen transform in Magnification.dll.
 * Win7MagSet calls only initialize and uninitialize, and its transform returns false.
 * NotSupportMagSet returns false for all three calls. Callers pick one implementation and then
 * make the same three calls. Every native call goes through WindowsMagSet.Call, so a call that
 * throws becomes a logged false.
 */
using System;
using System.Runtime.InteropServices;
using MireRa.CommonUtils.Logger;

namespace MireRa.Modules.Tools.Mark
{
    /// <summary>
    /// 全屏放大（Windows 放大镜 API）的接口，按系统版本选实现
    /// </summary>
    public interface IMagSet
    {
        bool MagInitializeAPI();

        bool MagUninitializeAPI();

        /// <summary>
        /// 全屏放大 magLevel 倍，屏幕左上角移到 (xOffset, yOffset)
        /// </summary>
        bool MagSetFullscreenTransformAPI(float magLevel, int xOffset, int yOffset);
    }

    /// <summary>
    /// Windows 8 及以上：Magnification.dll 的全屏变换
    /// </summary>
    public class WindowsMagSet : IMagSet
    {
        [DllImport("Magnification.dll")]
        private static extern bool MagInitialize();

        [DllImport("Magnification.dll")]
        private static extern bool MagUninitialize();

        [DllImport("Magnification.dll")]
        private static extern bool MagSetFullscreenTransform(float magLevel, int xOffset, int yOffset);

        public bool MagInitializeAPI()
        {
            return Call(MagInitialize);
        }

        public bool MagUninitializeAPI()
        {
            return Call(MagUninitialize);
        }

        public bool MagSetFullscreenTransformAPI(float magLevel, int xOffset, int yOffset)
        {
            return Call(() => MagSetFullscreenTransform(magLevel, xOffset, yOffset));
        }

        /// <summary>
        /// Returns the native result unchanged when the call succeeds, and logs any exception and
        /// returns false. A false result can therefore mean either that the API failed or that it
        /// could not be reached. The method is internal static so Win7MagSet can reuse the same
        /// handling.
        /// </summary>
        internal static bool Call(Func<bool> api)
        {
            try
            {
                return api();
            }
            catch (Exception ex)
            {
                // 没有 Magnification.dll 或其入口时视为不支持
                Log.Error(ex);
                return false;
            }
        }
    }

    /// <summary>
    /// Windows Vista / 7：放大镜 API 可初始化，但没有全屏变换，不能缩放
    /// </summary>
    public class Win7MagSet : IMagSet
    {
        [DllImport("Magnification.dll")]
        private static extern bool MagInitialize();

        [DllImport("Magnification.dll")]
        private static extern bool MagUninitialize();

        public bool MagInitializeAPI()
        {
            return WindowsMagSet.Call(MagInitialize);
        }

        public bool MagUninitializeAPI()
        {
            return WindowsMagSet.Call(MagUninitialize);
        }

        /// <summary>
        /// Win7MagSet has no transform import, so this call returns false even after
        /// MagInitializeAPI has succeeded, and callers have to treat that as zoom being
        /// unavailable.
        /// </summary>
        public bool MagSetFullscreenTransformAPI(float magLevel, int xOffset, int yOffset)
        {
            return false;
        }
    }

    /// <summary>
    /// Windows XP 及以下：不支持放大
    /// </summary>
    public class NotSupportMagSet : IMagSet
    {
        public bool MagInitializeAPI()
        {
            return false;
        }

        public bool MagUninitializeAPI()
        {
            return false;
        }

        public bool MagSetFullscreenTransformAPI(float magLevel, int xOffset, int yOffset)
        {
            return false;
        }
    }
}
