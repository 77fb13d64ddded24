/*
 * Wraps a List in lockObj so each member runs as one atomic step. RemoveAt ignores indexes that
 * are out of range instead of throwing. A caller's Contains followed by a separate Remove can
 * still see the list change between the two calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelraTro.MireRa.Communication.Toolkit.Synchronization
{
    /// <summary>
    /// 线程安全, 无序, 容量无限的泛型集合
    /// </summary>
    /// <typeparam name="M"></typeparam>
    public class MultiList<M>
    {
        private List<M> list = new List<M>();

        private readonly object lockObj = new object();

        /// <summary>
        /// 向集合添加元素
        /// </summary>
        /// <param name="element"></param>
        public void Add(M element)
        {
            lock (this.lockObj)
            {
                this.list.Add(element);
            }
        }

        /// <summary>
        /// 从集合中移除指定元素
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public void Remove(M element)
        {
            lock (this.lockObj)
            {
                // Only the first equal element is removed, so a value added twice needs two calls
                // to Remove.
                if (this.list.Contains(element))
                {
                    this.list.Remove(element);
                }
            }
        }

        /// <summary>
        /// 按照集合索引下标移除元素
        /// </summary>
        /// <param name="index"></param>
        public void RemoveAt(int index)
        {
            lock (this.lockObj)
            {
                // Negative or too-large indexes are ignored rather than raising
                // ArgumentOutOfRangeException.
                if (index >= 0 && index < this.list.Count)
                {
                    this.list.RemoveAt(index);
                }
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
        /// 判断集合是否已存在某个元素
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public bool Contains(M element)
        {
            lock (this.lockObj)
            {
                return this.list.Contains(element);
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
    }
}
