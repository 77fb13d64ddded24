/*
 * Keeps a teacher's linked textbooks and their chapters. It fetches them from the server through
 * one UserServiceAgent and stores them with DatEx in per-user files next to the program, so
 * offline use reads back the last saved copy. Textbooks are stored under the user id in section
 * textBookInfo, and chapters under each book's id in section chapterInfo. GetBookChapers both
 * returns chapters and refreshes the local file. The two Update methods rely on that to cache data
 * while online, logging failures instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using MireRa.CommonUtils;
using MireRa.Core;
using MireRa.Interface;
using MireRa.Model;
using TeachingChapter = MireRa.TaskService.ClassroomTask.TeachingChapter;

namespace MireRa.Services
{
    /// <summary>
    /// 教师关联的电子课本及其章节：在线时从服务器取，同时存到本地（Users\用户ID\TextBooks.Dat、Chapters.Dat），
    /// 离线时读本地。
    /// </summary>
    public class AssociateBookManager
    {
        private const string TextBookSection = "textBookInfo";
        private const string ChapterSection = "chapterInfo";
        private static readonly AssociateBookManager instance = new AssociateBookManager();
        private readonly MireRa.TerminalServices.UserServiceAgent serviceAgent = new MireRa.TerminalServices.UserServiceAgent();

        public static AssociateBookManager Instance
        {
            get { return instance; }
        }

        private static string UserFile(string userId, string fileName)
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Users", userId ?? string.Empty, fileName);
        }

        /// <summary>
        /// 服务器上教师的电子课本
        /// </summary>
        public List<TeachingChapter> GetMyTeachingBooks(User user)
        {
            return serviceAgent.GetMyTeachingBooks(user);
        }

        /// <summary>
        /// 本地保存的电子课本（没有时为空表）
        /// </summary>
        public List<TeachingChapter> GetTextBookInfoFromLocal(User user)
        {
            string path = UserFile(user.UserId, "TextBooks.Dat");
            if (File.Exists(path))
            {
                DatEx.LoadDataInfo(TextBookSection, path);
                // If GetData gives null or a value that is not this list type, the cast yields
                // null and an empty list is returned.
                var books = DatEx.GetData(TextBookSection, user.UserId) as List<TeachingChapter>;
                if (books != null)
                    return books;
            }
            return new List<TeachingChapter>();
        }

        public void SaveTextBookListInfo(ObservableCollection<TeachingChapter> books, User user)
        {
            DatEx.SetData(TextBookSection, user.UserId, books.ToList());
            DatEx.SaveDataInfo1(TextBookSection, UserFile(user.UserId, "TextBooks.Dat"));
        }

        /// <summary>
        /// 课本的章节：在线时取服务器的并存到本地，离线或取不到时读本地
        /// </summary>
        public List<TeachingChapter> GetBookChapers(TeachingChapter textbookChapter, IUser user)
        {
            string path = UserFile(user.UserId, "Chapters.Dat");
            if (AppConfig.IsOnline)
            {
                var chapters = serviceAgent.GetBookChapersOnline(textbookChapter);
                // A null or empty server answer is not saved and falls back to the local copy.
                if (chapters != null && chapters.Count > 0)
                {
                    if (File.Exists(path))
                        DatEx.LoadDataInfo(ChapterSection, path);
                    DatEx.SetData(ChapterSection, textbookChapter.Id, chapters);
                    DatEx.SaveDataInfo1(ChapterSection, path);
                    return chapters;
                }
            }
            if (File.Exists(path))
            {
                DatEx.LoadDataInfo(ChapterSection, path);
                // Unlike the textbook reader, this returns null when there is no file, and also
                // when a book has no saved entry. Exceptions from the server call above are not
                // caught in this method.
                return DatEx.GetData(ChapterSection, textbookChapter.Id) as List<TeachingChapter>;
            }
            return null;
        }

        /// <summary>
        /// 在线时把当前用户的电子课本存到本地
        /// </summary>
        public void UpdateLocalTextBooksInfo()
        {
            if (!AppConfig.IsOnline || App.User == null)
                return;
            try
            {
                // A null server answer makes the ObservableCollection constructor throw, which the
                // catch logs like any other failure.
                SaveTextBookListInfo(new ObservableCollection<TeachingChapter>(GetMyTeachingBooks(App.User)), App.User);
            }
            catch (Exception ex)
            {
                Logger.Log.Error("更新本地课本失败", ex);
            }
        }

        /// <summary>
        /// 在线时把这些课本的章节存到本地
        /// </summary>
        public void UpdateLocalChapterInfo(ObservableCollection<TeachingChapter> books)
        {
            if (!AppConfig.IsOnline || App.User == null || books == null)
                return;
            foreach (var book in books)
            {
                try
                {
                    // Called for its side effect of saving chapters; the returned list is
                    // discarded, and one book's failure is logged without stopping the rest.
                    GetBookChapers(book, App.User);
                }
                catch (Exception ex)
                {
                    Logger.Log.Error("更新本地章节失败", ex);
                }
            }
        }
    }
}
