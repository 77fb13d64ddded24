/*
 * Hands out elements in insertion order, in batches. It remembers where the last batch ended and
 * wraps back to the start when the end is reached. Every member takes innerSynlock, so concurrent
 * callers of Next each advance the shared cursor over their own run of elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelraTro.MireRa.Communication.Toolkit.Synchronization
{
    /// <summary>
    /// 环形数据容器
    /// 按顺序提取元素, 并在提取超过集合索引时, 从起点继续提取.
    /// </summary>
    public class CircularList<T>
    {
        private List<T> list = new List<T>();

        /// <summary>
        /// Index of the element the next call to Next starts from. It returns to 0 once it reaches
        /// the end of the list.
        /// </summary>
        private int nextElementIndex;

        private object innerSynlock = new object();

        /// <summary>
        /// 添加一个元素
        /// </summary>
        /// <param name="element"></param>
        public void Add(T element)
        {
            lock (innerSynlock)
            {
                this.list.Add(element);
            }
        }

        /// <summary>
        /// 添加一定数量的元素
        /// </summary>
        /// <param name="elements"></param>
        public void AddRange(IEnumerable<T> elements)
        {
            // Null or empty sequences return before the lock is taken.
            if (elements == null || elements.Count() <= 0)
                return;

            lock (innerSynlock)
            {
                this.list.AddRange(elements);
            }
        }

        /// <summary>
        /// 获取下一批元素
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public List<T> Next(uint count)
        {
            lock (innerSynlock)
            {
                List<T> Tlist = new List<T>();

                #region 提取一批元素

                // First pass: take elements from the cursor to the end of the list, stopping once
                // count is reached.
                while (this.nextElementIndex < this.list.Count)
                {
                    if (Tlist.Count >= count)
                        break;

                    Tlist.Add(list[this.nextElementIndex]);
                    ++this.nextElementIndex;
                }

                #endregion

                #region 若下一批有索引未达到要求, 则继续循环提取

                // When the first pass reaches the end, the cursor wraps and a second pass
                // continues from index 0. For example, with [a,b,c,d,e], cursor 3 and count 4, the
                // result is [d,e,a,b] and the cursor ends at 2. Only one wrap happens, so a batch
                // never holds more than the tail plus the whole list once.
                if (this.nextElementIndex >= this.list.Count)
                {
                    this.nextElementIndex = 0;

                    #region 继续提取索引指向的元素

                    while (this.nextElementIndex < this.list.Count)
                    {
                        if (Tlist.Count >= count)
                            break;

                        Tlist.Add(list[this.nextElementIndex]);
                        ++this.nextElementIndex;
                    }

                    #endregion
                }

                #endregion

                return Tlist;
            }
        }
    }
}
