/*
 * Resolves a classroom URL setting by key. A value supplied through the app's ClassroomSettings
 * event wins; for four known keys, AppConfig supplies a fallback when that value is null or empty.
 */
using MireRa.Framework;
using AppContext = MireRa.Framework.AppContext;
using System;

namespace MireRa.Core
{
    internal class AppContextClassroomConfiguration
    {
        /// <summary>
        /// For an unknown key with no event value, this returns whatever the event produced, which
        /// is null or empty.
        /// </summary>
        internal static string GetAppClassroomSettings(string con)
        {
            string fun=AppContext.EventFacade.Func<string>("ClassroomSettings",con);
                        
            if (string.IsNullOrEmpty(fun))
            {
                 switch (con)
                 {
                     case "Classroom_CreateFidUrl":
                         fun= AppConfig.ClassroomCreate;
                         break;
                     case "Classroom_FileResumeUrl":
                         fun= AppConfig.ClassroomFileResume;
                        break;
                     case "Classroom_UncompletedFilesUrl":
                         fun= AppConfig.ClassroomUncompletedFiles;
                         break;
                     case "Classroom_UploadClassroomUrl":
                         fun = AppConfig.UploadClassroomUrl;
                         break;
                }
            }
            return fun ;
        }
    }
}
