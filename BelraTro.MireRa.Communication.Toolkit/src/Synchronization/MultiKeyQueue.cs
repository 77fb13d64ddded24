/*
 * Holds key/value pairs in a SortedList, which orders them by key rather than by arrival, and
 * dequeues the smallest key first. An optional capacity, unlimited by default, is enforced on
 * Enqueue by removing the smallest-key entry. Every member except Capacity takes lockObj.
 */
using System.Collections.Generic;

namespace BelraTro.MireRa.Communication.Toolkit.Synchronization
{
    /// <summary>
    /// 线程安全, 有序, 容量可限制的泛型集合
    /// </summary>
    /// <typeparam name="M"></typeparam>
    /// <typeparam name="N"></typeparam>
    public class MultiKeyQueue<M, N>
    {
        public MultiKeyQueue()
        {
        }

        public MultiKeyQueue(uint capacity)
        {
            this.capacity = capacity;
        }

        private SortedList<M, N> list = new SortedList<M, N>();

        private readonly object lockObj = new object();

        /// <summary>
        /// uint.MaxValue means no practical limit. The parameterless constructor leaves this value
        /// in place.
        /// </summary>
        private uint capacity = uint.MaxValue;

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
        /// 向集合尾部插入元素
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Enqueue(M key, N value)
        {
            lock (this.lockObj)
            {
                // At capacity the smallest key is removed before the write, even when key already
                // exists and would only have its value replaced. For example, capacity 2 holding
                // keys 1 and 2, then Enqueue(2, x), leaves only key 2. Capacity 0 still stores one
                // entry, because removal needs a non-empty list.
                if (this.list.Count >= this.capacity && this.list.Count > 0)
                    this.list.RemoveAt(0);
                // The indexer replaces the value of an existing key, where SortedList.Add would
                // throw.
                this.list[key] = value;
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
        /// 尝试从集合的头部出列一个对象
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public bool TryDequeue(out N element)
        {
            lock (this.lockObj)
            {
                if (this.list.Count > 0)
                {
                    // Index 0 holds the smallest key, so the head of this queue is set by key
                    // order, not by insertion order.
                    element = this.list.Values[0];
                    this.list.RemoveAt(0);
                    return true;
                }
                element = default(N);
                return false;
            }
        }

        /// <summary>
        /// 尝试从集合的头部出列一个对象
        /// </summary>
        /// <param name="key"></param>
        /// <param name="element"></param>
        /// <returns></returns>
        public bool TryDequeue(out M key, out N element)
        {
            lock (this.lockObj)
            {
                if (this.list.Count > 0)
                {
                    key = this.list.Keys[0];
                    element = this.list[key];
                    this.list.RemoveAt(0);
                    return true;
                }
                key = default(M);
                element = default(N);
                return false;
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
        /// 集合容量
        /// </summary>
        public uint Capacity
        {
            // Read and written without the lock. A lower capacity takes effect only on the next
            // Enqueue, which removes just one entry per call.
            get { return this.capacity; }
            set { this.capacity = value; }
        }
    }
}
