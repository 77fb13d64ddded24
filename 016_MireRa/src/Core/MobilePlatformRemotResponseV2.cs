using AnMo.MM;
using MireRa.Core.EDU;
using MireRa.Global;
using MireRa.Interface;
using MireRa.Modules.Main;
using MireRa.Transports;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TeacherAssistant.CoursewareEditor.Core;
using TeacherAssistant.CoursewareEditor.SaveAndLoad;
using TeacherAssistant.CoursewareEditor.SaveAndLoad.Common;
using TeacherAssistant.CoursewareEditor.Utils;
using TeacherAssistant.CoursewareEditor.View.Pages;
using TeacherAssistant.CoursewareEditor.Widget;
using BelraTro.MireRa.Communication.Data.DataItem;
using BelraTro.MireRa.Communication.Data.PIPServiceProxy;
using BelraTro.MireRa.Communication.Data.PIPServiceProxy.ContentServiceEDU;
using BelraTro.MireRa.Communication.Data.PIPServiceProxy.SchoolBasicSV;
using BelraTro.MireRa.Communication.Toolkit.HttpService;
using BelraTro.MireRa.Communication.Toolkits;
using BelraTro.MireRa.Communication.Toolkits.LogService;
using BelraTro.MireRa.Communication.Toolkits.PluginHelper;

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

        public string preStuAnswermD5Hash;


        #endregion SocketFromMobile

        private int sum = 0;

        private int currentPage = 0;

        private static MobilePlatformRemotResponseV2 _instance;
        public static MobilePlatformRemotResponseV2 Instance
        {
            get
            {
                // Created on first read, so code reading Instance after Dispose gets a new, empty
                // object.
                if (_instance == null)
                {
                    _instance = new MobilePlatformRemotResponseV2();
                }
                return _instance;
            }
            set
            {
                // Assigning null has the same effect as Dispose.
                if (_instance != value)
                {
                    _instance = value;
                }
            }
        }

        /// <summary>
        /// Only clears the shared reference. The next read of Instance builds a fresh coordinator,
        /// so image chunks, counters and timings held by the old one are not carried over.
        /// </summary>
        public static void Dispose()
        {
            _instance = null;
        }

        /// <summary>
        /// 主窗体
        /// </summary>
        public MainWindow mainWindow
        {
            // Yields null when the board window is missing or is not a MainWindow.
            get { return App.BoardWindow as MainWindow; }
        }
        public BoardMainView boardMainView
        {
            // Needs mainWindow to be non-null, or the read throws NullReferenceException.
            get { return mainWindow.BoardView; }
        }

        public MobilePlatformRemotResponseV2()
        {

        }

    }

}
