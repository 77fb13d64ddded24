using System;
using System.Collections.Generic;
using System.Linq;

namespace BelraTro.MireRa.Communication.Toolkit.Synchronization
{
    /// <summary>
    /// 线程安全, 有序, 容量可限制的Dictionary集合
    /// </summary>
    /// <typeparam name="M"></typeparam>
    /// <typeparam name="N"></typeparam>
    public class MultiSortedList<M, N>
    {
        public MultiSortedList()
        {
        }

        public MultiSortedList(uint capacity)
        {
            this.capacity = capacity;
        }

        private SortedList<M, N> list = new SortedList<M, N>();

        private uint capacity = uint.MaxValue;

        private readonly object lockObj = new object();

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Add(M key, N value)
        {
            lock (this.lockObj)
            {
                // When full, the entry with the smallest key is evicted, even if the key being
                // added already exists and would only be replaced.
                if (this.list.Count >= this.capacity && this.list.Count > 0)
                    this.list.RemoveAt(0);
                this.list[key] = value;
            }
        }

        /// <summary>
        /// 根据Key移除对象
        /// </summary>
        /// <param name="key"></param>
        public void Remove(M key)
        {
            lock (this.lockObj)
            {
                if (this.list.ContainsKey(key))
                    this.list.Remove(key);
            }
        }

        /// <summary>
        /// 根据索引移除对象
        /// </summary>
        /// <param name="index"></param>
        public void RemoveByIndex(int index)
        {
            lock (this.lockObj)
            {
                if (index >= 0 && index < this.list.Count)
                    this.list.RemoveAt(index);
            }
        }

        /// <summary>
        /// 获取集合中的元素个数
        /// </summary>
        public int Count
        {
            get
            {
                lock (this.lockObj)
                {
                    return this.list.Count;
                }
            }
        }

        /// <summary>
        /// 判断是否存在指定关键字
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool IsExsit(M key)
        {
            lock (this.lockObj)
            {
                return this.list.ContainsKey(key);
            }
        }

        /// <summary>
        /// 获取集合索引元素
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public N this[M key]
        {
            get
            {
                lock (this.lockObj)
                {
                    // A missing key yields default(N) instead of throwing, so a stored default
                    // value and a missing key look the same.
                    return this.list.ContainsKey(key) ? this.list[key] : default(N);
                }
            }
        }

        /// <summary>
        /// 清空集合
        /// </summary>
        public void Clear()
        {
            lock (this.lockObj)
            {
                this.list.Clear();
            }
        }

        /// <summary>
        /// 获取KeyList
        /// </summary>
        public IList<M> KeyList
        {
            get
            {
                lock (this.lockObj)
                {
                    // A copy is returned, so it can be enumerated outside the lock.
                    return this.list.Keys.ToList();
                }
            }
        }
    }
}
