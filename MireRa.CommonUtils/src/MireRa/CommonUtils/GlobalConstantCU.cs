using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;

namespace MireRa.CommonUtils
{
    /// <summary>
    /// Values shared across the program: screen scale against the 1024x768 design layout, the
    /// board viewbox size in design units, login flags and the lesson's used modules.
    /// </summary>
    public static class GlobalConstantCU
    {
        /// <summary>Screen pixels per design unit (Utils.GetScale).</summary>
        public static double Scale { get; private set; } = 1;

        public static double ViewboxWidth { get; private set; } = 1024;

        public static double ViewboxHeight { get; private set; } = 768;

        public static double CurrentScreenWidth { get; private set; }

        public static double CurrentScreenHeight { get; private set; }

        /// <summary>Screen width divided by height, e.g. 1.777 for 1920x1080.</summary>
        public static double CurrentScreenRatio { get; private set; }

        /// <summary>Password of the tool (.tir) packages; not shipped in the repository.</summary>
        public static string ZipTirPwd = string.Empty;

        public static bool IsQRLogin { get; set; }

        public static string LatestLoginFlag { get; set; } = string.Empty;

        /// <summary>Modules used in the current lesson, one entry per use.</summary>
        public static List<ClassroomStatisticsICModuleEnum> clsassenumerator = new List<ClassroomStatisticsICModuleEnum>();

        /// <summary>
        /// Reads the primary screen size and works out the scale and the viewbox size from it.
        /// </summary>
        public static void InvalidateMeasure()
        {
            CurrentScreenWidth = SystemParameters.PrimaryScreenWidth;
            CurrentScreenHeight = SystemParameters.PrimaryScreenHeight;
            CurrentScreenRatio = CurrentScreenWidth / CurrentScreenHeight;
            Scale = Utils.GetScale();
            ViewboxWidth = CurrentScreenWidth / Scale;
            ViewboxHeight = CurrentScreenHeight / Scale;
        }

        /// <summary>
        /// Geometric mean of the horizontal and vertical scales against 1024x768.
        /// </summary>
        public static double GetGeometricScale()
        {
            return Math.Sqrt(SystemParameters.PrimaryScreenWidth / 1024 * (SystemParameters.PrimaryScreenHeight / 768));
        }

        /// <summary>
        /// Forgets the signed-in user's flags and the lesson's module list (logout).
        /// </summary>
        public static void ClearAll()
        {
            IsQRLogin = false;
            LatestLoginFlag = string.Empty;
            clsassenumerator.Clear();
        }

        /// <summary>
        /// Ends running PowerPoint processes so that a new PowerPoint.Application can start.
        /// </summary>
        public static void KillPPTProcess()
        {
            foreach (Process process in Process.GetProcessesByName("POWERPNT"))
            {
                try
                {
                    process.Kill();
                }
                catch (Exception ex)
                {
                    Logger.Log.Error(ex);
                }
            }
        }
    }
}
