/*
 * When a lesson starts, the launcher window finds the courseware selected in the user view and
 * copies its resource file into a folder named after the courseware id under the courseware root.
 * It then stores the resulting path in the application properties under "CoursewarePathInner".
 * PowerPoint items are copied under an .edux name and unzipped in place, and the first file found
 * beneath that folder whose name ends in "ppt" becomes the path. Other items keep their own file
 * name.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MireRa.Model;
using System.ComponentModel;
using MireRa.Framework;
using MireRa.CommonUtils.ManageMyCourseware;
using MireRa.CommonUtils;
using System.IO;
using MireRa.Core;
using MireRa.Framework.Events;
using MireRa.Common;
using AppContext = MireRa.Framework.AppContext;

namespace MireRa.Modules.Login
{
    public class LauncherWindowEx : LauncherWindow
    {
        /// <summary>
        /// Fixes the window at 1112 by 825. Outside the designer it subscribes to StartLessonEvent,
        /// so every lesson start reruns SetCoursePath; the event payload is ignored.
        /// </summary>
        public LauncherWindowEx() : base()
        {
            Width = 1112;
            Height = 825;
            MaxWidth = 1112;
            MaxHeight = 825;
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                AppContext.EventFacade.GetEvent<StartLessonEvent>().Subscribe((p) =>
                {
                    //文件存储
                    SetCoursePath();
                });
            }
        }
        /// <summary>
        /// SetCoursePath later reads this view's DataContext as a UserViewModel.
        /// </summary>
        protected override UserControl CreateUserView()
        {
            return new UserViewPad();
        }

        private void SetCoursePath()
        {
            UserViewModel userViewPadModel = userView.DataContext as UserViewModel;
            if (userViewPadModel.MyCoursewareViewModel.SourceItems != null)
            {
                // Only the first selected item is used; with none selected nothing is copied and
                // the property keeps its earlier value.
                CoursewareModel courswarer = userViewPadModel.MyCoursewareViewModel.SourceItems.FirstOrDefault(item => item.Selected);
                if (courswarer != null)
                {
                    // A result of "0" means the resource was not found; any other value is used as
                    // the source file path.
                    string str = MyCoursewareManager.CheckRes(courswarer.Id, ClassModel.CurrentClass.TeacherLoginInfo.TeacherId);
                    String CoursePath = string.Empty;
                    if (str != "0")
                    {
                        // Leading dots are stripped and case is ignored, so ".PPTX" and "ppt" both
                        // match.
                        if (courswarer.Extension.TrimStart('.').ToLower() == "ppt" || courswarer.Extension.TrimStart('.').ToLower() == "pptx")
                        {
                            //目标路径
                            CoursePath = Path.Combine(GlobalConstant.MyCouserwarePath,courswarer.Id, Path.GetFileNameWithoutExtension(courswarer.FileName) + ".edux");
                            // File.Copy does not create folders, so the folder is made first;
                            // overwrite lets a later lesson replace an earlier copy.
                            Directory.CreateDirectory(Path.GetDirectoryName(CoursePath));
                            File.Copy(str, CoursePath, true);
                            if (courswarer.Extension != "edux")
                            {
                                try
                                {
                                    // If extraction throws, the search below still runs, and the
                                    // path stays the .edux copy when nothing matches.
                                    ZiplibHelper.UnZip(CoursePath, Path.GetDirectoryName(CoursePath), "ZIP_PASSWORD_PLACEHOLDER");
                                }
                                catch (Exception)
                                {
                                }
                                // For id "42" and FileName "intro.pptx", the copy lands at
                                // root/42/intro.edux; the first match from any subfolder replaces
                                // that path.
                                string[] files2 = Directory.GetFiles(Path.GetDirectoryName(CoursePath), "*ppt", SearchOption.AllDirectories);
                                if (files2.Length > 0)
                                {
                                    CoursePath = files2[0];
                                }
                            }
                        }
                        else
                        {
                            var targetFolder = Path.Combine(GlobalConstant.MyCouserwarePath, courswarer.Id);
                            if (!Directory.Exists(targetFolder))
                                Directory.CreateDirectory(targetFolder);
                            // The path is published even when the source file does not exist and
                            // nothing is copied.
                            CoursePath = Path.Combine(targetFolder, courswarer.FileName);
                            //拷贝课件资源
                            if (File.Exists(str))
                                File.Copy(str, CoursePath, true);
                        }
                        Application.Current.Properties["CoursewarePathInner"] = CoursePath;
                    }
                    else
                    {
                        // The property is left unchanged in this case.
                        Logger.Log.Error("资源没有找到！");
                    }
                    
                }
            }
            
        }
    }
}
