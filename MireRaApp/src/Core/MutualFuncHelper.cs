using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MireRa.Modules.InterVote;
using MireRa.Modules.More;

namespace MireRa.Core
{
    /// <summary>
    /// 互斥的课堂互动功能
    /// </summary>
    public enum MutualFuncModule
    {
        StudentAnswer,
        Barrage,
        StudentMonitor,
        ScreenBroadcast,
        StudentWork,
        SendInterQuestion
    }

    /// <summary>
    /// 一个互动功能的状态：窗口是否打开、网络是否在收发
    /// </summary>
    public class MutualFuncModel
    {
        public MutualFuncModule FuncModule { get; set; }

        public bool IsWinOpen { get; set; }

        public bool IsNetStart { get; set; }
    }

    /// <summary>
    /// 记录各互动功能的窗口和网络状态，使它们互斥：开启一个功能前可先关掉其余在用的功能。
    /// </summary>
    public class MutualFuncHelper
    {
        /// <summary>
        /// Single shared instance. The dictionary has no locking, so all calls must come from one
        /// thread at a time.
        /// </summary>
        public static readonly MutualFuncHelper Instance = new MutualFuncHelper();

        private readonly Dictionary<MutualFuncModule, MutualFuncModel> modules = new Dictionary<MutualFuncModule, MutualFuncModel>();

        private MutualFuncHelper()
        {
        }

        /// <summary>
        /// Entries are created lazily. A module that was never updated has no entry, so
        /// GetCurrentNetStartModule and CloseModuleList do not see it.
        /// </summary>
        private MutualFuncModel Get(MutualFuncModule module)
        {
            MutualFuncModel model;
            if (!modules.TryGetValue(module, out model))
            {
                model = new MutualFuncModel { FuncModule = module };
                modules.Add(module, model);
            }
            return model;
        }

        public void UpdateModulNetState(MutualFuncModule module, bool isNetStart)
        {
            Get(module).IsNetStart = isNetStart;
        }

        public void UpdateModulWinState(MutualFuncModule module, bool isWinOpen)
        {
            Get(module).IsWinOpen = isWinOpen;
        }

        /// <summary>
        /// 正在收发网络数据的功能，没有时为 null
        /// </summary>
        public MutualFuncModel GetCurrentNetStartModule()
        {
            // Only the first match in dictionary order is returned, even if several modules are
            // marked as running.
            return modules.Values.FirstOrDefault(m => m.IsNetStart);
        }

        public string GetModuleName(MutualFuncModule module)
        {
            switch (module)
            {
                case MutualFuncModule.StudentAnswer:
                    return "课堂回执";
                case MutualFuncModule.Barrage:
                    return "弹幕互动";
                case MutualFuncModule.StudentMonitor:
                    return "学生演示";
                case MutualFuncModule.ScreenBroadcast:
                    return "屏幕广播";
                case MutualFuncModule.StudentWork:
                    return "作品展示";
                // Covers SendInterQuestion and any value outside the enum.
                default:
                    return "互动习题";
            }
        }

        /// <summary>
        /// 关掉窗口开着（closeWin）或网络在用（closeNet）的功能；clearState 时把所有功能记为已关闭。
        /// 作品展示、互动习题由其自身结束。
        /// </summary>
        public void CloseModuleList(bool closeWin, bool closeNet, bool clearState)
        {
            // The snapshot lets the close calls below update or add modules without breaking the
            // enumeration.
            foreach (var model in modules.Values.ToList())
            {
                if ((closeWin && model.IsWinOpen) || (closeNet && model.IsNetStart))
                {
                    switch (model.FuncModule)
                    {
                        case MutualFuncModule.StudentAnswer:
                            // ToList copies the window list, because closing a window removes it
                            // from Application.Current.Windows during the loop.
                            foreach (var win in Application.Current.Windows.OfType<StudentAnswerWindow>().ToList())
                            {
                                win.CloseStudentAnswerWin();
                            }
                            break;
                        case MutualFuncModule.Barrage:
                            MoreMenu.Request(Features.BarrageReviews, false);
                            break;
                        case MutualFuncModule.StudentMonitor:
                            MoreMenu.Request(Features.StudentMonitor, false);
                            break;
                        case MutualFuncModule.ScreenBroadcast:
                            MoreMenu.Request(Features.ScreenBroadcast, false);
                            break;
                    }
                }
                // This resets every module, including those the switch above does not close.
                if (clearState)
                {
                    model.IsWinOpen = false;
                    model.IsNetStart = false;
                }
            }
        }
    }
}
