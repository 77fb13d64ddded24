/*
 * A FIFO queue guarded by lockObj, with an optional capacity. When the queue is full, Enqueue
 * drops the oldest element, so the most recent items are kept. Capacity itself is read and written
 * without the lock.
 */
using System.Collections.Generic;

namespace BelraTro.MireRa.Communication.Toolkit.Synchronization
{
    /// <summary>
    /// 线程安全, 有序, 容量可限制的泛型集合
    /// </summary>
    /// <typeparam name="M"></typeparam>
    public class MultiQueue<M>
    {
        private Queue<M> quene = new Queue<M>();

        private readonly object lockObj = new object();

        private uint capacity = uint.MaxValue;

        public MultiQueue()
        {
        }

        public MultiQueue(uint capacity)
        {
            this.capacity = capacity;
        }

        /// <summary>
        /// 向集合尾部插入元素
        /// </summary>
        /// <param name="element"></param>
        public void Enqueue(M element)
        {
            lock (this.lockObj)
            {
                // At capacity the oldest element is dequeued first. For example, capacity 3
                // holding [a,b,c] followed by Enqueue(d) leaves [b,c,d]. Capacity 0 still keeps
                // one element, and lowering Capacity trims only one element per Enqueue.
                if (this.quene.Count >= this.capacity && this.quene.Count > 0)
                    this.quene.Dequeue();
                this.quene.Enqueue(element);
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
                    return this.quene.Count;
                }
            }
        }

        /// <summary>
        /// 尝试从集合的头部出列一个对象
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public bool TryDequeue(out M element)
        {
            lock (this.lockObj)
            {
                // On an empty queue this returns false with default(M), where Queue.Dequeue would
                // throw.
                if (this.quene.Count > 0)
                {
                    element = this.quene.Dequeue();
                    return true;
                }
                element = default(M);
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
                this.quene.Clear();
            }
        }

        /// <summary>
        /// 集合容量
        /// </summary>
        public uint Capacity
        {
            get { return this.capacity; }
            set { this.capacity = value; }
        }
    }
}
