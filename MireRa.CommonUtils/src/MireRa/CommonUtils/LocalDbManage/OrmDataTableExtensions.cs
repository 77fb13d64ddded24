using System.Collections.Generic;
using System.Data;

namespace MireRa.CommonUtils.LocalDbManage
{
    public static class OrmDataTableExtensions
    {
        /// <summary>
        /// The rows as objects of a [TableOrm] type (OrmSys.Serialize); null gives an empty list.
        /// </summary>
        public static List<T> Serialize<T>(this DataTable dt) where T : class, new()
        {
            return OrmSys.Serialize<T>(dt);
        }
    }
}
