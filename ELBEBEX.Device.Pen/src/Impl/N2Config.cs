/*
 * Builds the fixed set of page layouts used with the N2 pen. Each PenConfig ties a note id and a
 * page id range to rectangles in pen coordinate units: button areas, where a tap becomes an
 * ECommandType, and a valid area, where points count as ink. N2Impl picks one of these by matching
 * the noteId reported with each coordinate, so the note ids in the list must differ, since the
 * first match wins. PenManager then reads the chosen layout's rectangles and page ranges for every
 * point.
 */
using System.Collections.Generic;

namespace ELBEBEX.Device.Pen.Impl
{
    /// <summary>
    /// N2手写笔配置
    /// </summary>
    public class N2Config
    {
        /// <summary>
        /// 设置不同类型视图的按键配置
        /// </summary>
        /// <returns></returns>
        public static List<PenConfig> GetConfigList()
        {
            // A fresh list and fresh objects are built on every call, so each caller owns its own
            // copies and may change them.
            List<PenConfig> penConfigList = new List<PenConfig>();

            //首页
            PenConfig penConfig = new PenConfig()
            {
                BookWidth = 7900,
                BookHeight = 5660,

                ButtonAreaList = new List<ButtonAreaModel>()
                {
                    new ButtonAreaModel(552, 846549536, 13544792356, 675, 362, 247, 247, ECommandType.Start),             //启动
                    new ButtonAreaModel(552, 846549536, 13544792356, 1136, 362, 247, 247, ECommandType.Pause),            //暂停
                    new ButtonAreaModel(552, 846549536, 13544792356, 1540, 362, 247, 247, ECommandType.Save),             //保存

                    new ButtonAreaModel(552, 846549536, 13544792356, 2240, 362, 247, 247, ECommandType.ZoomIn),           //放大
                    new ButtonAreaModel(552, 846549536, 13544792356, 2680, 362, 247, 247, ECommandType.ZoomOut),          //缩小
                    new ButtonAreaModel(552, 846549536, 13544792356, 3100, 362, 247, 247, ECommandType.ActualSize),       //实际大小

                    new ButtonAreaModel(552, 846549536, 13544792356, 4190, 362, 170, 240, ECommandType.Blue),             //蓝色画笔
                    new ButtonAreaModel(552, 846549536, 13544792356, 4358, 362, 170, 240, ECommandType.Red),              //红色画笔
                    new ButtonAreaModel(552, 846549536, 13544792356, 4538, 362, 170, 240, ECommandType.Black),            //黑色画笔
                    new ButtonAreaModel(552, 846549536, 13544792356, 4901, 362, 170, 240, ECommandType.Thin),             //细笔
                    new ButtonAreaModel(552, 846549536, 13544792356, 5088, 362, 170, 240, ECommandType.Middle),           //中等笔
                    new ButtonAreaModel(552, 846549536, 13544792356, 5261, 362, 170, 240, ECommandType.Thick),            //粗笔

                    new ButtonAreaModel(552, 846549536, 13544792356, 6243, 362, 247, 247, ECommandType.ScreenBroadcast),  //屏幕广播
                    new ButtonAreaModel(552, 846549536, 13544792356, 6678, 362, 247, 247, ECommandType.PagePush),         //页面推送
                    new ButtonAreaModel(552, 846549536, 13544792356, 7105, 362, 247, 247, ECommandType.PublishHomework),  //布置作业

                    //增加额外的按键配置
                    new ButtonAreaModel(551, 13544789265, 13544789265, 4150, 2110, 950, 320, ECommandType.Archive),       //归档
                },

                NoteId = 552,
                StartPageId = 846549536,
                EndPageId = 13544792356,

                FunctionX = 0,
                FunctionY = 0,
                FunctionWidth = 7900,
                FunctionHeight = 746,

                ValidX = 0,
                ValidY = 747,
                ValidWidth = 7900,
                ValidHeight = 4913,
            };

            // Home layout: the function strip spans y 0 to 746 and the valid area spans y 747 to
            // 5660 (747 + 4913), so the button row at y 362 to 609 lies inside the strip. The
            // Archive area carries note id 551 and sits inside the valid area, but only on page
            // 13544789265. HandlePenPoint checks buttons before ink and does not compare an area's
            // note id, so a tap there becomes a command, not a stroke. N2Impl maps note 551 to
            // this config.
            penConfigList.Add(penConfig);



            //画板
            penConfig = new PenConfig()
            {
                ButtonAreaList = new List<ButtonAreaModel>()
                {
                    new ButtonAreaModel(0, 840041045, 840041045, 3166, 1180, 300, 300, ECommandType.Start),
                    new ButtonAreaModel(0, 840041045, 840041045, 3670, 1180, 300, 300, ECommandType.Pause),
                    new ButtonAreaModel(0, 840041045, 840041045, 4180, 1180, 300, 300, ECommandType.Save),

                    new ButtonAreaModel(0, 840041045, 840041045, 4684, 1180, 300, 300, ECommandType.Thin),
                    new ButtonAreaModel(0, 840041045, 840041045, 5187, 1180, 300, 300, ECommandType.Middle),
                    new ButtonAreaModel(0, 840041045, 840041045, 5696, 1180, 300, 300, ECommandType.Thick),

                    new ButtonAreaModel(0, 840041045, 840041045, 3290, 1720, 100, 100, ECommandType.Color_E61E67),
                    new ButtonAreaModel(0, 840041045, 840041045, 3600, 1720, 100, 100, ECommandType.Color_E71C19),
                    new ButtonAreaModel(0, 840041045, 840041045, 3900, 1720, 100, 100, ECommandType.Color_F4BF21),
                    new ButtonAreaModel(0, 840041045, 840041045, 4210, 1720, 100, 100, ECommandType.Color_6FBC57),
                    new ButtonAreaModel(0, 840041045, 840041045, 4510, 1720, 100, 100, ECommandType.Color_22BDFF),
                    new ButtonAreaModel(0, 840041045, 840041045, 4823, 1720, 100, 100, ECommandType.Color_3368B1),
                    new ButtonAreaModel(0, 840041045, 840041045, 5120, 1720, 100, 100, ECommandType.Color_2E3390),
                    new ButtonAreaModel(0, 840041045, 840041045, 5434, 1720, 100, 100, ECommandType.Color_872589),
                    new ButtonAreaModel(0, 840041045, 840041045, 5744, 1720, 100, 100, ECommandType.Color_FFFFFF),
                },

                NoteId = 0,
                StartPageId = 0,
                EndPageId = 0,
            };

            // Drawing-board layout: note id 0, a config page range of 0 to 0, and no valid area
            // set. Its valid rectangle is therefore empty, and HandlePenPoint never accepts a
            // point here as ink. Only the button areas, each limited to page 840041045, produce
            // commands.
            penConfigList.Add(penConfig);



            //放大镜
            penConfig = new PenConfig()
            {
                BookWidth = 5650,
                BookHeight = 8000,

                NoteId = 250,
                StartPageId = 841032960,
                EndPageId = 841032990,


                ValidX = 0,
                ValidY = 0,
                ValidWidth = 11300,
                ValidHeight = 8000
            };
            // Magnifier layout: note 250 over pages 841032960 to 841032990 inclusive, which is 31
            // pages. It has no button list, so GetIfIsCommand returns None for every point, and
            // points strictly inside the valid rectangle pass as ink.
            penConfigList.Add(penConfig);

            return penConfigList;
        }
    }
}
