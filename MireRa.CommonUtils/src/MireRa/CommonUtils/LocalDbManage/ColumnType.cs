/*
 * Column type names for local database tables. VarChar is the zero default.
 */
namespace MireRa.CommonUtils.LocalDbManage
{
    public enum ColumnType
    {
        VarChar,
        Bool,
        DateTime,
        Int,
        Int64,
        Integer,
        NvarChar,    /**nvarchar*/
        Char,
        Text
    }
}
