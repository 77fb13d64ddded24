using System;
using System.Windows;
using MireRa.Common;
using MireRa.Controls;
using MireRa.Framework.Events;
using MireRa.Interface;
using MireRa.Services;
using AppContext = MireRa.Framework.AppContext;

namespace MireRa.Core
{
    /// <summary>
    /// Joins the application-wide events and functions that the libraries raise through
    /// AppContext.EventFacade to the program's own handlers; called once at start-up.
    /// </summary>
    public static class BusinessEventManager
    {
        public static void Register()
        {
            // Every module's usage report (App.Statistics.Behavior) is counted for the current user.
            AppContext.EventFacade.GetEvent<ModuleStatisticsEvent>().Subscribe(OnModuleStatistics, ThreadOption.PublisherThread, true);
            // Libraries that cannot reach the program's notifier (PPT, video) show their tips through it.
            AppContext.EventFacade.AddFuncT<string, bool>("NotifierShow", ShowNotifier);
            // The class heartbeat and the teacher commands multicast to the class go on to the pen host
            // (off the sending thread, whose pulse a missing host would otherwise hold up for a second).
            AppContext.EventFacade.GetEvent<TeacherHeartbeatDataEvent>().Subscribe(ICPenServiceController.Current.SendTeacherHeartbeatData, ThreadOption.BackgroundThread, true);
            AppContext.EventFacade.GetEvent<TeacherCommandDataEvent>().Subscribe(ICPenServiceController.Current.SendTeacherCommandData, ThreadOption.BackgroundThread, true);
        }

        private static void OnModuleStatistics(ModuleStatisticsArgs args)
        {
            ModuleStatisticsManager.Instance.Behavior(UserManager.Instance.GetCurrentUserInfo(), args.ModuleEnum);
        }

        private static bool ShowNotifier(string message)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() => MessageNotifier.Show(message, NotifyType.Warning)));
            return true;
        }
    }
}
