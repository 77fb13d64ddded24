/*
 * Declares the teaching-resource operations: paged listing with page info returned through an out
 * parameter, an asynchronous cancellable download reporting integer progress, uploading a file to
 * a chapter for a user, and deleting by a list of ids.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MireRa.CommonUtils;
using MireRa.Model;
using MireRa.Model.Resource;

namespace MireRa.Services
{
    /// <summary>
    /// 教学资源访问
    /// </summary>
    public interface IResourceAgent
    {
        IEnumerable<ResourceModel> GetResources(ResourceQuery query, out PageInfoAgent pageInfo);

        Task<bool> Download(ResourceModel resource, string destPath, CancellationToken cancellationToken, IProgress<int> progress, object asyncState);

        ResFile UploadResource(ResFile res, MireRa.Interface.ITeachingChapter chapter, User user);

        bool DeleteResource(List<string> resIdList, MireRa.Interface.IUser usr);
    }
}
