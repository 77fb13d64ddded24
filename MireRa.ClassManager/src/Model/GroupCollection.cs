/*
 * Keeps a class's groups in an observable list. After every change it renumbers each group's Index
 * to match its position. It finds or removes groups by Id, where the first match wins and a miss
 * gives null or false. It has no lock or dispatcher handling of its own.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace MireRa.ClassManager.Model
{
    /// <summary>
    /// 分组集合
    /// </summary>
    public class GroupCollection : ObservableCollection<GroupModel>
    {
        /// <summary>
        /// 根据Id查找分组
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public GroupModel FindById(string id)
        {
            foreach (GroupModel group in this)
            {
                // string.Equals treats two nulls as equal, so a null id finds a group whose Id is
                // null.
                if (string.Equals(group.Id, id))
                {
                    return group;
                }
            }
            return null;
        }

        /// <summary>
        /// 根据Id 移除分组
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool RemoveById(string id)
        {
            GroupModel findIt = null;
            foreach (GroupModel item in this)
            {
                if (string.Equals(item.Id, id))
                {
                    findIt = item;
                    break;
                }
            }
            if (findIt == null)
            {
                return false;
            }
            else
            {
                // Removes the exact object found above. The base change event then triggers the
                // renumbering below.
                base.Remove(findIt);

                return true;
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            // Example: after the first of three groups is removed, the other two get Index 0 and
            // 1. InitGroup and CreateNewStudent treat the group at Index 0 as the first group.
            int i = 0;
            foreach (var item in this)
            {
                item.Index = i++;
            }
        }
    }
}
