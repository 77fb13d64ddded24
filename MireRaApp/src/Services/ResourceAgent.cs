/*
 * Resource service covering paged resource search, file download with progress and cancellation,
 * upload of resource metadata, and deletion by id. Search, upload and delete build a JObject from
 * the caller's session and platform data and post it through EdgeServHttp, passing
 * AppConfig.IsExistEdgeServ along with two URL values. Download runs on a thread-pool task that
 * creates a DownloadItem. The DownloadItem starts an asynchronous WebClient transfer and blocks on
 * an AutoResetEvent until the completion handler signals it. After an error it retries once when
 * the edge-server flag was set.
 */
using MireRa.CommonUtils;
using MireRa.EdgeServ;
using MireRa.Model;
using MireRa.Model.Resource;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using MireRa.Core;
using MireRa.Modules;

namespace MireRa.Services
{
    public class ResourceAgent : IResourceAgent
    {
        public IEnumerable<ResourceModel> GetResources(ResourceQuery query, out PageInfoAgent pageInfo)
        {
            // Delegates to the generic helper with ResourceModel; the helper also fills pageInfo
            // from the reply.
            return GetMyResource<ResourceModel>(query,out pageInfo);
        }

        public Task<bool> Download(ResourceModel resource, string destPath, CancellationToken cancellationToken, IProgress<int> progress, object asyncState)
        {
            return Download_Extend(resource, destPath, cancellationToken, progress, asyncState);
        }

        private Task<bool> Download_Extend(ResourceModel resource, string destPath, CancellationToken cancellationToken, IProgress<int> progress, object asyncState)
        {
            // The DownloadItem exists only inside the task and is disposed when Download returns.
            // Because cancellationToken is also passed to StartNew, a token that is already
            // cancelled keeps the body from starting.
            return Task<bool>.Factory.StartNew(state => {
                using (DownloadItem item = new DownloadItem(resource, destPath, cancellationToken, progress))
                {
                    return item.Download(resource);
                }
            }, asyncState, cancellationToken, TaskCreationOptions.None, TaskScheduler.Default);
        }
        /// <summary>
        /// Performs a blocking download of a resource URL to a file; Download holds the calling
        /// thread until the transfer completes, fails or is cancelled.
        /// </summary>
        public class DownloadItem : IDisposable {
            private string url;
            private string filePath;
            private CancellationToken cancellationToken;
            private IProgress<int> progress;

            private WebClient client;
            private AutoResetEvent finishEvent;
            /// <summary>
            /// Outcome set by the completion handler: true on success, false on error, and null
            /// when cancelled.
            /// </summary>
            private bool? result = false;
            private Exception exception;
            /// <summary>
            /// Whether a retry is still allowed. It is taken from AppConfig.IsExistEdgeServ on the
            /// first attempt and cleared before retrying, so there is at most one retry.
            /// </summary>
            private bool temp = true;

            public DownloadItem (ResourceModel resource, string filePath, CancellationToken cancellationToken, IProgress<int> progress) {
                // Only the path is checked here; the resource's download URL is read without a
                // check.
                if (string.IsNullOrWhiteSpace(filePath)) {
                    throw new ArgumentNullException("fid and filePath must not be null");
                }
                this.url = resource.ResDownloadUrl;
                this.filePath = filePath;
                this.cancellationToken = cancellationToken;
                this.progress = progress;
                this.client = new WebClient();
                this.finishEvent = new AutoResetEvent(false);
                // Cancelling the token calls CancelAsync, which ends the transfer with e.Cancelled
                // set. The null check skips this once Dispose has cleared client.
                if (cancellationToken != CancellationToken.None) {
                    cancellationToken.Register(() => {
                        if (client != null) {
                            client.CancelAsync();
                        }
                    });
                }
            }

            public bool Download(ResourceModel resource, bool isRetry = false) {
                if (!isRetry)
                {
                    temp = AppConfig.IsExistEdgeServ;
                }
                // The target folder is created if it is missing, so destPath may point into a new
                // directory.
                string dir = Path.GetDirectoryName(filePath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                // Cleared so that an error from an earlier attempt cannot trigger the retry check
                // below.
                exception = null;
                client.DownloadProgressChanged += client_DownloadProgressChanged;
                client.DownloadFileCompleted += client_DownloadFileCompleted;
                url = resource.ResDownloadUrl;
                // Cleared before the start, so a download that finishes at once still leaves the
                // event set for WaitOne.
                finishEvent.Reset();
                client.DownloadFileAsync(new Uri(url), filePath);
                if (progress != null) {
                    // Reports 0 right after the start, so a listener sees progress begin before
                    // the first WebClient update.
                    progress.Report(0);
                }
                // Blocks until client_DownloadFileCompleted sets the event, whether the transfer
                // succeeded, failed or was cancelled.
                finishEvent.WaitOne();

                // Retries only after an error on the first attempt, and only when the edge-server
                // flag was true. A cancelled download, whose result is null, is never retried and
                // returns false, as does a second failure.
                if (exception != null && result == false && temp)
                {
                    temp = false;
                    return Download(resource, true);
                }
                else 
                    return result == true;
            }

            private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e) {
                // Starts at true and is then overridden. Cancellation is checked before error, so
                // a cancelled transfer reports null even if Error is also set.
                result = true;
                if (e.Cancelled) {
                    result = null;
                } else if (e.Error != null) {
                    result = false;
                }
                exception = e.Error;
                // Any exception from Set, such as one raised when the event has already been
                // disposed, is swallowed so the WebClient callback does not throw.
                try {
                    finishEvent.Set();
                } catch {
                }
            }

            private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e) {
                if (progress != null) {
                    // WebClient's percentage, 0 to 100, is forwarded unchanged.
                    progress.Report(e.ProgressPercentage);
                }
            }
            public void Dispose()
            {
                if (client != null)
                {
                    client.Dispose();
                }
                if (finishEvent != null)
                {
                    finishEvent.Dispose();
                }
                // Clearing client makes the cancellation callback see null and skip CancelAsync on
                // a disposed client.
                client = null;
            }
        }

        private static IEnumerable<T> GetMyResource<T>(ResourceQuery query, out PageInfoAgent pageInfo) where T : ResourceModel
        {
            // Builds the search request with paging nested under pageInfo. The share type is sent
            // as its numeric value in string form.
            JObject j_para = new JObject(new JProperty("pageInfo", new JObject
            {
                new JProperty("currPage", query.PageIndex),
                new JProperty("pageSize", query.PageSize)
            }),
            new JProperty("userSessionId", query.SessionId),
            new JProperty("loginPlatformCode", query.LoginPlatformCode),
            new JProperty("userId", query.UserId),
            new JProperty("from", query.ResFormat),
            new JProperty("type", ((int)query.ShareType).ToString()),
            new JProperty("title", query.QueryString),
            new JProperty("order", query.Order),
            new JProperty("platformCode", query.PlatformCode),
            new JProperty("chapterId", query.ChapterId));
            // courseType is sent only when it is not an empty string.
            if (query.CourseType != "")
            {
                j_para.Add("courseType", query.CourseType.ToString());
            }
            // For shared resources the region style decides which id is required: School sends
            // SchoolId as orgId, and Region sends AreaId as areaId. Other styles send neither, and
            // a missing required id throws before any request is made.
            if (query.ShareType == ShareType.Share)
            {
                j_para.Add("shareType", ((int)query.ShareRegionStyle).ToString());
                switch(query.ShareRegionStyle){
                    case ShareRegionStyle.School:
                        {
                            if (string.IsNullOrWhiteSpace(query.SchoolId))
                            {
                                throw new ArgumentNullException("when shareRegionStyle is Region, the SchoolId must not be empty");
                            }
                            j_para.Add("orgId", query.SchoolId);
                        }; break;
                    case ShareRegionStyle.Region:
                        {
                            if (string.IsNullOrWhiteSpace(query.AreaId))
                            {
                                throw new ArgumentNullException("when shareRegionStyle is Region, the AreaId must not be empty");
                            }
                            j_para.Add("areaId", query.AreaId);
                        }; break;
                }
            }

            List<T> list = new List<T>();
            // The out parameter must be assigned before it is used in the result object. The empty
            // list and null page info go to HttpPostEdgeServ with the request, and the returned
            // object supplies both outputs.
            pageInfo = null;
            PagedListResult<List<T>, PageInfoAgent> res_putin = new PagedListResult<List<T>, PageInfoAgent>(list, pageInfo);

            PagedListResult<List<T>, PageInfoAgent> res = EdgeServHttp.HttpPostEdgeServ(AppConfig.IsExistEdgeServ, AppConfig.GetMyResourceListUrl(), AppConfig.QueryMyResourceListUrl, j_para.ToString(),res_putin, 10000, "application/json;charset=utf-8");
            pageInfo = res.pageInfo;
            return res.list;
        }

        public ResFile UploadResource(ResFile res, MireRa.Interface.ITeachingChapter chapter, MireRa.Model.User user)
        {
            // Metadata from the file, the chapter and the user is flattened into one request. The
            // reply is deserialised into a new ResFile that is returned in place of res.
            JObject 参数 = new JObject(
                new JProperty("userSessionId", user.USessionId),
                new JProperty("userId", user.UserId),
                new JProperty("title", res.Title),
                new JProperty("intro", res.Intro),
                new JProperty("fileSize", res.FileSize),
                new JProperty("fileLength", res.FileLength),
                new JProperty("userName", user.RealName),
                new JProperty("fId", res.Fid),
                new JProperty("courseChapterId", chapter.ChapterId),
                new JProperty("courseChapterName", chapter.ObjectName),
                new JProperty("subjectId", chapter.SubjectId),
                new JProperty("subjectName", chapter.SubjectName),
                new JProperty("textbookId", chapter.TextbookId),
                new JProperty("textbookName", chapter.TextbookName),
                new JProperty("fileExt", res.FileExt),
                new JProperty("thumbnailUrl", res.ThumbnailUrl),
                new JProperty("classfiitonTypeId", res.ClassfiitonId),
                new JProperty("md5", res.Md5),
                new JProperty("areaId", user.AreaId),
                new JProperty("orgName", user.OrgName),
                new JProperty("orgId", user.OrgId),
                new JProperty("loginPlatformCode", user.LoginPlatformCode),
                new JProperty("platformCode", user.PlatformCode));
            ResFile r = EdgeServHttp.HttpPostAgent(AppConfig.IsExistEdgeServ, 
                AppConfig.GetUploadResourceUrl(), AppConfig.UploadResourceUrl,
                 参数.ToString(), 10000, httpContentType: "application/json;charset=utf-8").GetData<ResFile>();
            return r;
        }

        public bool DeleteResource(List<string> resIdList, Interface.IUser usr)
        {
            JObject req = new JObject(
                new JProperty("userId", usr.UserId),
                new JProperty("userSessionId", usr.USessionId),
                new JProperty("loginPlatformCode", usr.LoginPlatformCode),
                new JProperty("platformCode", usr.PlatformCode));
            JArray ja = new JArray();
            // Each id is wrapped as a courseId object in the list array. An empty id list still
            // sends the request, with an empty array.
            foreach (string s in resIdList)
            {
                JObject jo = new JObject(
                    new JProperty("courseId", s));
                ja.Add(jo);
            }
            req.Add("list", ja);
            // Returns the reply's success flag, not any data.
            return EdgeServHttp.HttpPostAgent(AppConfig.IsExistEdgeServ, AppConfig.GetDeleteResourceUrl(),
                AppConfig.DeleteResourceUrl, req.ToString(), 10000, httpContentType: "application/json;charset=utf-8").CheckIsSucceed;
        }
    }
}
