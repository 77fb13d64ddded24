/*
 * Adds shortcuts on LiteRepository for deleting stored files by id prefix, lookup by _id, id
 * generation and setting a password, plus a thin wrapper over Query.And.
 */
using System.Linq;

namespace LiteDB
{
    /// <summary>
    /// LiteDB扩展
    /// (必须)删除接口的集合类型问题，因为LiteDB无法协变将ILiteCollection<CToData>赋值给ILiteCollection<IData>或将CToData[]转为IData[]
    /// </summary>
    public static class LiteDBExtensions
    {
        // ~= Query.And() 如果有性能问题 自己优化
        public static BsonExpression AndQ(this BsonExpression q, BsonExpression andQ)
        {
            return Query.And(q, andQ);
        }

        /// <summary>
        /// 删除指定前缀的文件，避免写循环
        /// </summary>
        public static void DeleteFiles(this LiteRepository r, string prefix)
        {
            // Matching ids are copied into a list first, so the deletes run after the storage
            // query has finished; prefix "a/" removes "a/x" and "a/y".
            foreach (var info in r.Database.FileStorage.Find("_id LIKE @0", prefix + "%").Select(f => new { Id = f.Id }).ToList())
            {
                r.Database.FileStorage.Delete(info.Id);
            }
        }

        public static T SingleOrDefaultById<T>(this LiteRepository r, BsonValue id)
        {
            return r.SingleOrDefault<T>(Query.EQ("_id", id));
        }
        public static string GenId(this LiteRepository r)
        {
            // The repository is not used; each call returns a fresh ObjectId as text.
            return ObjectId.NewObjectId().ToString();
        }

        public static void SetPassword(this LiteRepository r, string pwd)
        {
            r.Database.Rebuild(new LiteDB.Engine.RebuildOptions { Password = pwd });
        }
    }
}
