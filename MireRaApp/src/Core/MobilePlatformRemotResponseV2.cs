/*
 * Holds one shared, lazily created instance of this partial class, plus state fields and shortcuts
 * to the main window and its board view. Reading Instance builds the object when none exists, and
 * Dispose clears the static reference so the next read builds a fresh one.
 */
using MireRa.Interface;
using MireRa.Modules.Main;
using MireRa.Transports;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace MireRa.Core
{
    public partial class MobilePlatformRemotResponseV2
    {
        #region Field



        private bool IsPPTMax;


        private bool IsStuMonitorFromMininze = false;



        private DateTime? startLiveStreamTime = null;

        #endregion Field

        #region SocketFromMobile

        List<byte[]> ListImageBytes = new List<byte[]>();
        private long ticks = 0;
        private long ticks1 = 0;

        #endregion SocketFromMobile

        private static MobilePlatformRemotResponseV2 _instance;
        public static MobilePlatformRemotResponseV2 Instance
        {
            get
            {
                // A new instance is created on the first read, and again after Dispose or after
                // null is assigned through the setter.
                if (_instance == null)
                {
                    _instance = new MobilePlatformRemotResponseV2();
                }
                return _instance;
            }
            set
            {
                if (_instance != value)
                {
                    _instance = value;
                }
            }
        }

        public static void Dispose()
        {
            // Only the static reference is dropped, so code still holding the old instance keeps
            // using it.
            _instance = null;
        }

        /// <summary>
        /// 主窗体
        /// </summary>
        public MainWindow mainWindow
        {
            // The as cast gives null instead of throwing when BoardWindow is not a MainWindow.
            get { return App.BoardWindow as MainWindow; }
        }
        public BoardMainView boardMainView
        {
            // Throws NullReferenceException when mainWindow is null.
            get { return mainWindow.BoardView; }
        }

        public MobilePlatformRemotResponseV2()
        {

        }

    }

}
