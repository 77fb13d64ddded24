using System.Collections.Generic;

namespace BelraTro.MireRa.Communication.Toolkit.Synchronization
{
    /// <summary>
    /// A thread-safe two-way map between M and N.
    /// </summary>
    public class TwoOrientationDictionary<M, N>
    {
        Dictionary<M, N> pDic = new Dictionary<M, N>();

        Dictionary<N, M> rDic = new Dictionary<N, M>();

        object innerSynlock = new object();

        /// <summary>
        /// 添加一个映射
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Add(M key, N value)
        {
            // Re-mapping a key or value first removes its old entry from the opposite map. For example,
            // Add(1,"a") then Add(1,"b") no longer maps "a" back to 1.
            lock (this.innerSynlock)
            {
                N oldValue;
                if (pDic.TryGetValue(key, out oldValue))
                {
                    rDic.Remove(oldValue);
                }
                M oldKey;
                if (rDic.TryGetValue(value, out oldKey))
                {
                    pDic.Remove(oldKey);
                }
                pDic[key] = value;
                rDic[value] = key;
            }
        }

        /// <summary>
        /// 清空容器
        /// </summary>
        public void Clear()
        {
            lock (this.innerSynlock)
            {
                pDic.Clear();
                rDic.Clear();
            }
        }

        /// <summary>
        /// 获取映射值
        /// </summary>
        /// <param name="key">主键</param>
        /// <param name="value">从键</param>
        /// <returns></returns>
        public bool TryGetValue(M key, out N value)
        {
            lock (this.innerSynlock)
            {
                bool result = pDic.ContainsKey(key);
                value = !result ? default(N) : pDic[key];
                return result;
            }
        }

        /// <summary>
        /// 获取映射值
        /// </summary>
        /// <param name="value">从键</param>
        /// <param name="key">主键</param>
        /// <returns></returns>
        public bool TryGetKey(N value, out M key)
        {
            lock (this.innerSynlock)
            {
                bool result = rDic.ContainsKey(value);
                key = !result ? default(M) : rDic[value];

                return result;
            }
        }

        /// <summary>
        /// 拷贝容器
        /// </summary>
        /// <returns></returns>
        public TwoOrientationDictionary<M, N> Copy()
        {
            lock (this.innerSynlock)
            {
                TwoOrientationDictionary<M, N> newDictionary = new TwoOrientationDictionary<M, N>();
                foreach (KeyValuePair<M, N> item in pDic)
                {
                    newDictionary.Add(item.Key, item.Value);
                }
                return newDictionary;
            }
        }
    }
}
