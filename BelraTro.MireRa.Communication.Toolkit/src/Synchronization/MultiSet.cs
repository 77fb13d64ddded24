/*
 * A list guarded by syncRoot that, once full, evicts the earliest element still stored. Add does
 * not check for duplicates, so equal values can be stored more than once. Foreach runs the
 * caller's function while holding syncRoot.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelraTro.MireRa.Communication.Toolkit.Synchronization
{
    public class MultiSet<T>
    {
        /// <summary>
        /// The int.MaxValue constant converts to a capacity of 2147483647, which replaces the
        /// field's uint.MaxValue default.
        /// </summary>
        public MultiSet() : this(int.MaxValue)
        {
        }

        private List<T> list = new List<T>();

        private uint capacity = uint.MaxValue;

        private readonly object syncRoot = new object();

        public MultiSet(uint capacity)
        {
            this.capacity = capacity;
        }

        /// <summary>
        /// 向集合添加元素
        /// </summary>
        /// <param name="value"></param>
        public void Add(T value)
        {
            lock (this.syncRoot)
            {
                // At capacity the element at index 0, the earliest still stored, is removed before
                // appending. Capacity 0 still keeps one element.
                if (this.list.Count >= this.capacity && this.list.Count > 0)
                    this.list.RemoveAt(0);
                this.list.Add(value);
            }
        }

        /// <summary>
        /// 从集合中移除元素
        /// </summary>
        /// <param name="value"></param>
        public void Remove(T value)
        {
            lock (this.syncRoot)
            {
                // Only the first element equal to value is removed.
                if (this.list.Contains(value))
                    this.list.Remove(value);
            }
        }

        public void RemoveByIndex(int index)
        {
            lock (this.syncRoot)
            {
                // Out-of-range indexes are ignored rather than throwing.
                if (index >= 0 && index < this.list.Count)
                    this.list.RemoveAt(index);
            }
        }

        /// <summary>
        /// 返回集合中的元素个数
        /// </summary>
        public int Count
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.list.Count;
                }
            }
        }

        /// <summary>
        /// 判断集合中是否存在某个特定的元素
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool IsExsit(T value)
        {
            lock (this.syncRoot)
            {
                return this.list.Contains(value);
            }
        }

        /// <summary>
        /// 清空集合
        /// </summary>
        public void Clear()
        {
            lock (this.syncRoot)
            {
                this.list.Clear();
            }
        }

        /// <summary>
        /// 遍历集合
        /// 
        /// 注:
        /// 1.遍历过程会给整个集合加锁, 因此操作需迅速.
        /// 2.可从actin中返回bool型退出遍历
        /// </summary>
        /// <param name="action"></param>
        public void Foreach(Func<T, bool> action)
        {
            // The callback runs while syncRoot is held. Monitor is reentrant, so the callback can
            // call other members on the same thread. Calling Add or Remove that way changes the
            // list mid-walk, and the List enumerator then throws InvalidOperationException.
            lock (this.syncRoot)
            {
                foreach (var item in this.list)
                {
                    // Returning false from action stops the walk early. Returning true moves on to
                    // the next element.
                    if (!action(item))
                        break;
                }
            }
        }
    }
}
