/*
 * Builds a tree from a flat list by reflection. The first pass groups each item under its parent's
 * Id, or makes it a root when its ParentId is null or names no Id in the list. The second pass
 * runs only when T has a writable Children property, and hands every item the list of its
 * children. Roots and each child list keep the input order. T must expose Id and ParentId
 * properties.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace MireRa.CommonUtils.Trees
{
    /// <summary>
    /// 由平铺的节点（Id、ParentId）生成树：返回根节点（父节点不在列表中的节点），
    /// 节点类型有可写的 Children 属性时填入各节点的子节点。
    /// </summary>
    public static class TreeHelper
    {
        public static IList<T> GenerateTree<T>(this IList<T> list) where T : class
        {
            var type = typeof(T);
            var idProperty = type.GetProperty("Id");
            var parentProperty = type.GetProperty("ParentId");
            var childrenProperty = type.GetProperty("Children");
            // Null Ids are dropped. Items sharing an Id are all looked up by that Id later, so
            // each of them receives the same child list instance.
            var ids = new HashSet<string>(list.Select(item => idProperty.GetValue(item, null) as string).Where(id => id != null));
            var roots = new List<T>();
            var childrenOf = new Dictionary<string, List<T>>();
            foreach (var item in list)
            {
                var parentId = parentProperty.GetValue(item, null) as string;
                // Example: A(Id "1", ParentId null), B("2", "1"), C("3", "9") gives roots A and C,
                // because "9" is not an Id in the list, and B goes under "1".
                if (parentId == null || !ids.Contains(parentId))
                {
                    roots.Add(item);
                    continue;
                }
                List<T> children;
                if (!childrenOf.TryGetValue(parentId, out children))
                    childrenOf[parentId] = children = new List<T>();
                children.Add(item);
            }
            if (childrenProperty != null && childrenProperty.CanWrite)
            {
                foreach (var item in list)
                {
                    List<T> children;
                    // An item with a null Id is looked up under the empty-string key.
                    childrenOf.TryGetValue(idProperty.GetValue(item, null) as string ?? string.Empty, out children);
                    var value = children ?? new List<T>();
                    // The value is set only when the property's type accepts a List<T>, such as
                    // IList<T> or IEnumerable<T>. Otherwise Children stays untouched. Leaves get
                    // an empty list, not null.
                    if (childrenProperty.PropertyType.IsAssignableFrom(value.GetType()))
                        childrenProperty.SetValue(item, value, null);
                }
            }
            return roots;
        }
    }
}
