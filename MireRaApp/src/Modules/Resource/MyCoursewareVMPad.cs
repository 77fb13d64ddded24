/*
 * Builds the class context that this courseware view model variant uses, with six items per page
 * and IsUseByPad reporting true. GetCurrentClass reads the saved textbook, chapter and class ids
 * from CustomConfiguration. It resolves the chapter through UserManager and the class through the
 * class manager. It then assembles a ClassModel from the logged-in user, that chapter and that
 * class. When the chapter or class cannot be resolved, it shows an error message and throws
 * ApplicationException instead of returning.
 */
using System;
using System.Linq;
using System.Windows;
using MireRa.Core;
using MireRa.Core.Config;
using MireRa.Model;
using MireRa.Services;

namespace MireRa.Modules.Resource
{
    public class MyCoursewareVMPad : MyCoursewareVM
    {
        public MyCoursewareVMPad()
        {
            _pageSize = 6;
        }

        protected override ClassModel GetCurrentClass()
        {
            var userId = App.User.UserId;
            var userName = App.User.Name;
            var LoginUserName = App.User.UserName;
            var textbookId = CustomConfiguration.LastTextBookId;
            var chapterId = CustomConfiguration.LastChapterId;

            // Takes the first root whose textbook matches the saved textbook id; the chapter is
            // then looked up by the saved chapter id under that root for the current user.
            var chapterRoot = UserManager.Instance.GetAllRootTeachingChapter().FirstOrDefault(r => r.TextbookId == textbookId);
            var chapter = UserManager.Instance.GetTeachingChapterByRoot(chapterRoot, App.User).FirstOrDefault(r => r.ChapterId == chapterId);
            // Each failure path both informs the user and throws, so callers never receive a
            // partly filled ClassModel.
            if (chapter == null)
            {
                CommonUtils.Msg.ShowError("章节未设置!");
                throw new ApplicationException("章节未设置!");
            }
            //取班级
            var lastClasses = ClassManager.StudentManger.GetInstance().GetClasssByLoad(App.User, AppConfig.IsOnline);
            if (lastClasses == null)
            {
                CommonUtils.Msg.ShowError("未获取到班级信息，请重试！");
                CommonUtils.Logger.Log.Warning("未获取到班级信息，请重试！");
                throw new ApplicationException("未获取到班级信息，请重试！");
            }
            // The `as` cast yields null both when no class matches the saved id and when the match
            // is not a ClassManager.Model.ClassModel, so one null check covers both cases.
            var lastClass = lastClasses.FirstOrDefault(r => r.Id == CustomConfiguration.LastClassId) as ClassManager.Model.ClassModel;
            if (lastClass == null)
            {
                CommonUtils.Msg.ShowError("班级未设置!");
                throw new ApplicationException("班级未设置!");
            }

            var current = new ClassModel(new TeacherModel(userId, userName, LoginUserName), lastClass.Name, ClassType.Public,
                new SubjectModel
                {
                    Id = chapter.SubjectId,
                    FullName = chapter.SubjectName
                });
            current.TeachingChapter = chapter;
            current.ClassID = lastClass.Id;
            // True only for classes whose store source is Remote.
            current.IsRealClass = lastClass.Source == ClassManager.Model.StoreSource.Remote;
            current.TeacherLoginInfo = new Model.Base.TeacherLoginInfo
            {
                LoginMode = AppConfig.IsOnline ? Model.Base.LoginMode.Trial : Model.Base.LoginMode.Offline,
                TeacherId = current.Teacher.Id,
                TeacherName = current.Teacher.Name,
                TeacherLoginName = current.Teacher.UserName,
                SessionId = App.User.USessionId,
                LoginPlantFormCode = App.User.LoginPlatformCode,
                PlatformCode = App.User.PlatformCode,
            };
            current.BookId = chapter.TextbookId;
            current.BookName = chapter.TextbookName;
            current.ChapterId = chapter.ChapterId;
            current.ChapterName = chapter.ChapterName;

            current.Subject.Id = chapter.SubjectId;
            // FullName was set from the same chapter subject name at construction, so both names
            // match.
            current.Subject.ShortName = chapter.SubjectName;
            return current;
        }

        protected override bool IsUseByPad()
        {
            return true;
        }
    }
}
