/*
 * Wraps the one StudentMangerViewModel that ViewModelLocator supplies, so callers can load a
 * teacher's classes, refresh student caches and receive notices through one shared object. Members
 * fetch that view model from the locator on each call and hold no copy, so the loaded flag, online
 * mode and class list all live in the view model. Each load first passes the user, local classes,
 * query and mode to Initialize, then asks the view model to load, and GetClasss reads the result
 * afterward. Per-class student loading checks the cached class first and only goes online when it
 * is not yet loaded.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using MireRa.ClassManager.Locators;
using MireRa.ClassManager.Model;
using MireRa.ClassManager.ViewModel;
using MireRa.CommonUtils.Logger;
using MireRa.Interface;

#endregion

namespace MireRa.ClassManager
{
    #region Student Manager

    /// <summary>
    /// 学生管理器类
    /// </summary>
    public class StudentManger
    {
        #region Public

        public static StudentManger instance;
        
        /// <summary>
        /// 获取学生管理器实例
        /// </summary>
        /// <returns>学生管理器实例</returns>
        public static StudentManger GetInstance()
        {
            // Lazy creation: the first call builds the instance and every later call returns that
            // same object.
            if (instance == null)
            {
                instance = new StudentManger();
            }
            return instance;
        }
        /// <summary>
        /// 获取班级，如果没有加载则加载
        /// </summary>
        /// <param name="user">当前用户</param>
        /// <returns>班级列表</returns>
        public IEnumerable<IClass> GetClasssByLoad(IUser user,bool isOnlineMode)
        {
            //不要使用异步，控制台不会等装载完再退出
            Load(user, null, null,isOnlineMode);
            // Runs only after the synchronous load succeeds; if Load throws, the exception reaches
            // the caller and no list is returned.
            return GetClasss();
        }
        /// <summary>
        /// 获取班级，如果没有加载则加载
        /// </summary>
        /// <param name="user">当前用户</param>
        /// <param name="realClasses">从本地插入这些班级数据</param>
        /// <param name="realStuQuery">把这些班级的学生导入</param>
        /// <returns>班级列表</returns>
        public IEnumerable<IClass> GetClasssByLoad(IUser user, IEnumerable<IClass> realClasses, string realStuQuery, bool isOnlineMode)
        {
            //不要使用异步，控制台不会等装载完再退出
            Load(user, realClasses, realStuQuery, isOnlineMode);
            return GetClasss();
        }

        public IEnumerable<IClass> GetClasssByLoad1(IUser user, IEnumerable<IClass> realClasses, string realStuQuery, bool isOnlineMode)
        {
            //不要使用异步，控制台不会等装载完再退出
            Load1(user, realClasses, realStuQuery, isOnlineMode);
            // Unlike the overload above, Load1 asks the view model to load even when it already
            // reports being loaded, so this forces a reload.
            return GetClasss();
        }
        /// <summary>
        /// 异步刷新班级学生缓存
        /// </summary>
        public Task RefreshCacheAsync(IUser user, IEnumerable<IClass> realClasses, string realStuQuery, bool isOnlineMode)
        {
            // Runs on the default thread-pool scheduler; failures are logged and not rethrown, so
            // the returned task completes normally even when the refresh fails.
            Task t = Task.Factory.StartNew(() =>
            {
                try
                {
                    StudentMangerViewModel studentMangerViewModel = ViewModelLocator.GetInstance().StudentMangerViewModel;
                    studentMangerViewModel.Initialize(user, realClasses, realStuQuery, isOnlineMode);
                    studentMangerViewModel.RefreshCache();
                }
                catch (Exception e)
                {
                    Log.Error("一次性加载班级失败", e);
                }
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);

            return t;
        }
        /// <summary>
        /// 异步刷新指定班级学生数据
        /// </summary>
        /// <param name="classId">班级ID</param>
        public Task<bool> LoadStudentsAsync(string classId)
        {
            // Matches the class by exact Id equality, taking the first match.
            ClassModel destItem = Service.Teacher.Classs.FirstOrDefault(item => item.Id == classId);
            // An unknown class id gives a task holding false rather than an exception.
            if (destItem == null) return Task<bool>.Factory.StartNew(() => false);

            //假如已加载
            if (destItem.CloudLoaded)
            {
                return Task<bool>.Factory.StartNew(() => true);
            }

            if (IsOnline)
            {
                return Service.LoadStudentsAsync(destItem);
            }
            else//离线模式
            {
                // CloudLoaded was already false at this point, so offline success depends only on
                // cached students: three cached students give true, an empty list gives false.
                return Task<bool>.Factory.StartNew(() => destItem.CloudLoaded || destItem.Students.Count > 0);
            }
        }
        #endregion

        #region private
        //在全局代码缓冲区加载学生数据
        private Task LoadAsync(IUser user, IEnumerable<IClass> realClasses, string realStuQuery,bool isOnlineMode)
        {
            return Task.Factory.StartNew(() =>
            {
                Load(user, realClasses, realStuQuery,isOnlineMode);
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }
        //在全局代码缓冲区加载学生数据
        private void Load(IUser user, IEnumerable<IClass> realClasses, string realStuQuery, bool isOnlineMode)
        {
            StudentMangerViewModel studentMangerViewModel = ViewModelLocator.GetInstance().StudentMangerViewModel;
            studentMangerViewModel.Initialize(user, realClasses, realStuQuery, isOnlineMode);

            // Once loaded, repeated calls only re-run Initialize and skip the view model's load.
            if (!IsLoaded)
            {
                if (!studentMangerViewModel.Load())
                {
                    // A false result from the view model becomes an exception that propagates out
                    // of GetClasssByLoad.
                    throw new ApplicationException("获取班级失败，请重试！");
                }
            }
        }

        private void Load1(IUser user, IEnumerable<IClass> realClasses, string realStuQuery, bool isOnlineMode)
        {
            StudentMangerViewModel studentMangerViewModel = ViewModelLocator.GetInstance().StudentMangerViewModel;
            studentMangerViewModel.Initialize(user, realClasses, realStuQuery, isOnlineMode);

            if (!studentMangerViewModel.Load())
            {
                throw new ApplicationException("获取班级失败，请重试！");
            }
        }
        #endregion

        #region Private

        //在全局代码缓冲区获取班级数据
        public IEnumerable<IClass> GetClasss()
        {
            // Returns the view model's class collection itself, which holds nothing useful until a
            // load has run.
            return ViewModelLocator.GetInstance().StudentMangerViewModel.Teacher.Classs;
        }

        #endregion

        #region Save Cache

        //保存缓存
        public void SaveCache()
        {
            Service.SaveCache();
        }

        #endregion

        #region Properties

        /// <summary>
        /// 获取区分是否已经加载
        /// </summary>
        /// <returns>False：标识没有加载班级；True 标识已经加载班级</returns>
        public bool IsLoaded
        {
            get { return ViewModelLocator.GetInstance().StudentMangerViewModel.IsLoaded; }
        }

        public bool IsOnline
        {
            get { return ViewModelLocator.GetInstance().StudentMangerViewModel.IsOnlineMode; }
        }
        #endregion

        #region RequestNotice

        /// <summary>
        /// 统一事件转发
        /// </summary>
        public event EventHandler<NotificationEventArgs<string, bool>> RequestNotice
        {
            add
            {
                // Handlers are attached to the view model obtained from the locator, so they stay
                // subscribed there for as long as that view model object is kept.
                ViewModelLocator.GetInstance().StudentMangerViewModel.RequestNotice += value;
            }
            remove
            {
                ViewModelLocator.GetInstance().StudentMangerViewModel.RequestNotice -= value;
            }
        }

        private StudentMangerViewModel Service
        {
            get { return ViewModelLocator.GetInstance().StudentMangerViewModel; }
        }
        #endregion
    }

    #endregion
}
