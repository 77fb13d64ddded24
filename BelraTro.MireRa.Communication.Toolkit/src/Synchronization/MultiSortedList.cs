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
                // When full and the key being added is new, the entry with the smallest key is evicted.
                if (this.list.Count >= this.capacity && this.list.Count > 0 && !this.list.ContainsKey(key))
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

        /// <summary>
        /// 获取ValueList
        /// </summary>
        public IList<N> ValueList
        {
            get
            {
                lock (this.lockObj)
                {
                    return this.list.Values.ToList();
                }
            }
        }

        /// <summary>
        /// 遍历集合
        /// 注: 遍历过程会给整个集合加锁, 因此操作需迅速; 可从action中返回false退出遍历
        /// </summary>
        /// <param name="action"></param>
        public void Foreach(Func<M, N, bool> action)
        {
            lock (this.lockObj)
            {
                foreach (var item in this.list)
                {
                    if (!action(item.Key, item.Value))
                        break;
                }
            }
        }
    }
}
