/*
 * Read-only view of a user account, covering identity and session id, school and class, image
 * bytes, platform codes, region codes, resource endpoints and flags that control which resource
 * sections are shown.
 */
using System.Collections.Generic;
namespace Quanevel.Common.Data.Interface {
    public interface IUser {
        string UserId { get; }
        string UserName { get; }
        string USessionId { get; }
        string RealName { get; }
        string Email { get; }
        string UserType { get; }
        string Gender { get; }
        string Status { get; }
        string SchoolId { get;  }
        string SchoolName { get;  }
        string ClassId { get; }
        string ClassName { get; }
        byte[] ImageByte { get; }
        string PlatformCode { get; }
        string LoginPlatformCode { get; }
        string QuerySHMyResourceListUrl { get; }
        string ResourceDownUrlFormat { get; }
        string ResourceH5PlayUrl { get; }
        string subjectidlist { get; }
        List<string> Orgaidentity { get; }
        /// <summary>
        /// Province, city and area codes give the user's region at three levels.
        /// </summary>
        string ProvinceCode { get; }
        string CityCode { get; }
        string AreaCode { get; }
        string WorkspaceUrl { get; }
        /// <summary>
        /// Both flags are read-only, so implementers set them when the user is built.
        /// </summary>
        bool isHasClass { get; }
        bool isHasAccount { get; }
        bool IsShowShareResource { get; }
        bool IsShowJiBeiResource { get; }
        bool IsShowClassicResource { get; }
    }
}
