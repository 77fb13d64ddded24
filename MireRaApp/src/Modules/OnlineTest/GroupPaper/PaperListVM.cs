/*
 * Loads the current chapter's unsent online-test papers in a background call and fills the
 * inherited CurrentObjectList, which the constructor makes the list box's ItemsSource, so added
 * items appear in the list. The constructor loads once and ReloadCmd repeats the same query.
 * IsLoading, IsError and ExistData are the flags the view binds to for its loading, failure and
 * empty states.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using MireRa.CommonUtils.ViewModel;
using MireRa.Model;
using MireRa.Model.OnlineTest;
using MireRa.Services;

namespace MireRa.Modules.OnlineTest.GroupPaper
{
    /// <summary>
    /// View-model of PaperList: the online-test papers of the current chapter not yet sent to the
    /// class, shown in the list box.
    /// </summary>
    public class PaperListVM : ObjectSetViewModel<PushedCheck>
    {
        /// <summary>
        /// publishStatus of the paper query: papers not yet sent.
        /// </summary>
        private const int NotPublished = 1;
        private const int PageSize = 100;

        private bool isLoading;
        /// <summary>
        /// Starts true so the empty-state view stays hidden before the first query returns.
        /// </summary>
        private bool existData = true;
        private bool isError;

        public PaperListVM(ListBox listboxPaper)
        {
            listboxPaper.ItemsSource = CurrentObjectList;
            ReloadCmd = new DelegateCommand(QueryData);
            QueryData();
        }

        public DelegateCommand ReloadCmd { get; private set; }

        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                if (isLoading == value)
                {
                    return;
                }
                isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        public bool ExistData
        {
            get { return existData; }
            set
            {
                if (existData == value)
                {
                    return;
                }
                existData = value;
                RaisePropertyChanged("ExistData");
            }
        }

        public bool IsError
        {
            get { return isError; }
            set
            {
                if (isError == value)
                {
                    return;
                }
                isError = value;
                RaisePropertyChanged("IsError");
            }
        }

        public void QueryData()
        {
            ClassModel currentClass = ClassModel.CurrentClass;
            if (currentClass == null)
            {
                ExistData = false;
                return;
            }
            // The chapter is read here, before the background call, so the query uses the class
            // that was current when the load was asked for.
            string chapterId = currentClass.ChapterId;
            IsLoading = true;
            IsError = false;
            AsyncHelper.DoAsync<List<PushedCheck>>(() =>
            {
                // Only page 1 with PageSize entries is requested; with 130 unsent papers, 100 are
                // listed and no later page is fetched.
                PageListAgent<PushedCheck> page = OnlineTestManager.Instance.GetExamPapersList(chapterId, 1, PageSize, NotPublished);
                return page == null ? null : page.DataList;
            }, e =>
            {
                IsLoading = false;
                // Cleared before the outcome is checked, so a failed reload leaves an empty list
                // rather than stale papers.
                CurrentObjectList.Clear();
                // Error is tested first, so Result is not read when the call failed; a null page
                // also counts as a failure.
                if (e.Error != null || e.Result == null)
                {
                    IsError = true;
                    ExistData = false;
                    Log.Error("获取试卷列表失败！", e.Error);
                    return;
                }
                foreach (PushedCheck paper in e.Result)
                {
                    CurrentObjectList.Add(paper);
                }
                ExistData = CurrentObjectList.Count > 0;
            });
        }
    }
}
