using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Cryptography;

namespace System.Linq
{
    /// <summary>提供对实现 System.Linq.IEnumerable`1 的对象进行查询的静态方法。</summary>
    public static class IEnumerableGenericExtensions
    {
        /// <summary>将一个新会话的会话状态添加到 System.Collections.Generic.IEnumerable`1 中。</summary>
        /// <returns>包含元素的 System.Collections.Generic.IEnumerable`1。</returns>
        /// <param name="source">要向其添加会话状态的 System.Collections.Generic.IEnumerable`1。</param>
        /// <typeparam name="TSource">source 中的元素的类型 。</typeparam>
        public static ReadOnlyCollection<TSource> AsReadOnly<TSource>(this IEnumerable<TSource> source)
        {
            // ToArray copies the items once, so later changes to source do not show through the
            // returned collection.
            return new ReadOnlyCollection<TSource>(source.ToArray());
        }

        /// <summary>将 <see cref="ObservableCollection{T}"/> 对象结果转换为 <see cref="ReadOnlyObservableCollection{T}"/>。</summary>
        /// <typeparam name="TSource"><paramref name="source"/> 中元素的类型。</typeparam>
        /// <param name="source">要转换的集合。</param>
        /// <returns>转换得到的 <see cref="ReadOnlyObservableCollection{T}"/>。</returns>
        public static ReadOnlyObservableCollection<TSource> AsReadOnly<TSource>(this ObservableCollection<TSource> source)
        {
            // Unlike the overload above, this wrapper stays live: later changes to source are
            // visible through it and raise its change notifications.
            return new ReadOnlyObservableCollection<TSource>(source);
        }

        /// <summary>计算符合指定条件的元素的平均值。</summary>
        /// <returns>一个数字序列的平均值。 如果没有匹配项，则为 0。</returns>
        /// <param name="source">包含要计算平均值的数字的 System.Collections.Generic.IEnumerable`1。</param>
        /// <param name="predicate">每个元素所需满足的条件。</param>
        /// <param name="selector">将 source 中的每个元素转换为 <see cref="int"/> 的转换器。</param>
        /// <typeparam name="TSource">source 中的元素的类型 。</typeparam>
        public static int Average<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate, Func<TSource, int> selector)
        {
            // An empty source returns 0 without calling predicate or selector. Otherwise source is
            // enumerated again by the loop, so it is read twice.
            if (source.Count() == 0)
                return 0;

            // Integer division truncates toward zero: matched values 1, 2 and 2 give 5 / 3 = 1.
            int sum = 0, count = 0;
            foreach (TSource element in source)
                if (predicate(element))
                {
                    sum += selector(element);
                    ++count;
                }

            // No match and a true average of 0 both return 0.
            return count == 0 ? 0 : sum / count;
        }

        /// <summary>计算符合指定条件的元素的平均值。</summary>
        /// <returns>一个数字序列的平均值。 如果没有匹配项，则为 0。</returns>
        /// <param name="source">包含要计算平均值的数字的 System.Collections.Generic.IEnumerable`1。</param>
        /// <param name="predicate">每个元素所需满足的条件。</param>
        /// <param name="selector">将 source 中的每个元素转换为 <see cref="long"/> 的转换器。</param>
        /// <typeparam name="TSource">source 中的元素的类型 。</typeparam>
        public static long Average<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate, Func<TSource, long> selector)
        {
            if (source.Count() == 0)
                return 0;

            long sum = 0;
            int count = 0;
            foreach (TSource element in source)
                if (predicate(element))
                {
                    sum += selector(element);
                    ++count;
                }

            // Long division also truncates, e.g. 7 / 2 = 3.
            return count == 0 ? 0 : sum / count;
        }

        /// <summary>计算符合指定条件的元素的平均值。</summary>
        /// <returns>一个数字序列的平均值。 如果没有匹配项，则为 0。</returns>
        /// <param name="source">包含要计算平均值的数字的 System.Collections.Generic.IEnumerable`1。</param>
        /// <param name="predicate">每个元素所需满足的条件。</param>
        /// <param name="selector">将 source 中的每个元素转换为 <see cref="float"/> 的转换器。</param>
        /// <typeparam name="TSource">source 中的元素的类型 。</typeparam>
        public static float Average<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate, Func<TSource, float> selector)
        {
            if (source.Count() == 0)
                return 0F;

            float sum = 0F;
            int count = 0;
            foreach (TSource element in source)
                if (predicate(element))
                {
                    sum += selector(element);
                    ++count;
                }

            // The sum is divided as float: 1, 2 and 2 give about 1.6666666.
            return count == 0 ? 0F : sum / count;
        }

        /// <summary>计算符合指定条件的元素的平均值。</summary>
        /// <returns>一个数字序列的平均值。 如果没有匹配项，则为 0。</returns>
        /// <param name="source">包含要计算平均值的数字的 System.Collections.Generic.IEnumerable`1。</param>
        /// <param name="predicate">每个元素所需满足的条件。</param>
        /// <param name="selector">将 source 中的每个元素转换为 <see cref="double"/> 的转换器。</param>
        /// <typeparam name="TSource">source 中的元素的类型 。</typeparam>
        public static double Average<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate, Func<TSource, double> selector)
        {
            if (source.Count() == 0)
                return 0D;

            double sum = 0D;
            int count = 0;
            foreach (TSource element in source)
                if (predicate(element))
                {
                    sum += selector(element);
                    ++count;
                }

            // The sum is divided as double: 1, 2 and 2 give about 1.6666666666666667.
            return count == 0 ? 0D : sum / count;
        }

        /// <summary>计算符合指定条件的元素的平均值。</summary>
        /// <returns>一个数字序列的平均值。 如果没有匹配项，则为 0。</returns>
        /// <param name="source">包含要计算平均值的数字的 System.Collections.Generic.IEnumerable`1。</param>
        /// <param name="predicate">每个元素所需满足的条件。</param>
        /// <param name="selector">将 source 中的每个元素转换为 <see cref="decimal"/> 的转换器。</param>
        /// <typeparam name="TSource">source 中的元素的类型 。</typeparam>
        public static decimal Average<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate, Func<TSource, decimal> selector)
        {
            if (source.Count() == 0)
                return decimal.Zero;

            decimal sum = default;
            int count = 0;
            foreach (TSource element in source)
                if (predicate(element))
                {
                    sum += selector(element);
                    ++count;
                }

            // Decimal division keeps the fraction, e.g. 5 / 3 gives about
            // 1.6666666666666666666666666667.
            return count == 0 ? decimal.Zero : sum / count;
        }

        /// <summary>随机获取元素。</summary>
        /// <typeparam name="TSource">集合中的元素的类型。</typeparam>
        /// <param name="alternatives">待选的集合。</param>
        /// <param name="count">获取的元素数量。</param>
        /// <returns>随机选择的集合。</returns>
        public static IEnumerable<TSource> Random<TSource>(this IEnumerable<TSource> alternatives, int count)
            => Random(alternatives, Enumerable.Empty<TSource>(), EqualityComparer<TSource>.Default, count);

        /// <summary>随机获取元素。</summary>
        /// <typeparam name="TSource">集合中的元素的类型。</typeparam>
        /// <param name="alternatives">待选的集合。</param>
        /// <param name="exclude">排除的集合。</param>
        /// <param name="count">获取的元素数量。</param>
        /// <returns>随机选择的集合。</returns>
        public static IEnumerable<TSource> Random<TSource>(this IEnumerable<TSource> alternatives, IEnumerable<TSource> exclude, int count)
            => Random(alternatives, exclude, EqualityComparer<TSource>.Default, count);

        /// <summary>随机获取元素。</summary>
        /// <typeparam name="TSource">集合中的元素的类型。</typeparam>
        /// <param name="alternatives">待选的集合。</param>
        /// <param name="comparer">比较器。</param>
        /// <param name="count">获取的元素数量。</param>
        /// <returns>随机选择的集合。</returns>
        public static IEnumerable<TSource> Random<TSource>(this IEnumerable<TSource> alternatives, IEqualityComparer<TSource> comparer, int count)
            => Random(alternatives, Enumerable.Empty<TSource>(), comparer, count);

        /// <summary>随机获取元素。</summary>
        /// <typeparam name="TSource">集合中的元素的类型。</typeparam>
        /// <param name="alternatives">待选的集合。</param>
        /// <param name="exclude">排除的集合。</param>
        /// <param name="comparer">比较器。</param>
        /// <param name="count">获取的元素数量。</param>
        /// <returns>随机选择的集合。</returns>
        public static IEnumerable<TSource> Random<TSource>(this IEnumerable<TSource> alternatives, IEnumerable<TSource> exclude, IEqualityComparer<TSource> comparer, int count)
        {
            // When count reaches or exceeds the number of alternatives, exclude is not applied and
            // sampling runs over all alternatives.
            if (alternatives.Count() <= count)
                return RandomCore(alternatives, Enumerable.Empty<TSource>(), comparer, count);

            // Except also drops duplicates, so all holds distinct items of alternatives that are
            // not in exclude, as judged by comparer.
            TSource[] all = alternatives.Except(exclude ?? Enumerable.Empty<TSource>(), comparer).ToArray();
            // Example: 10 alternatives, 3 excluded and count 8 give 7 remaining and diff -1. All 7
            // are yielded first, then 1 more is drawn from the full alternatives. Because only
            // unyielded items are taken, that extra item can only be an excluded one.
            int diff = all.Length - count;
            if (diff <= 0)
                return RandomCore(alternatives, all, comparer, -diff);

            // Enough items remain, so count items are drawn from the filtered array only.
            return RandomCore(all, Enumerable.Empty<TSource>(), comparer, count);
        }

        /// <summary>
        /// Yields every reserved item first, then draws further items that have not been yielded
        /// yet. At most count new items are drawn. The loop stops early once length new items have
        /// been yielded, even when length is below count.
        /// </summary>
        private static IEnumerable<TSource> RandomCore<TSource>(this IEnumerable<TSource> alternatives, IEnumerable<TSource> reserved, IEqualityComparer<TSource> comparer, int count)
        {
            foreach (TSource item in reserved)
                yield return item;

            List<TSource> results = new List<TSource>(reserved);
            int alternativesCount = alternatives.Count();
            // Indexes come from single bytes (0 to 255) taken modulo the number of alternatives.
            // Only the first 256 alternatives can ever be picked, and at most 256 new items are
            // drawn.
            int length = Math.Min(alternatives.Take(256).Except(results, comparer).Count(), Math.Min(256, count));
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                // Four bytes per wanted item give spare draws to cover repeats. The buffer is
                // refilled on each pass of the loop.
                byte[] buffer = new byte[length * 4];
                int selected = 0;
                while (selected < length)
                {
                    random.GetBytes(buffer);

                    foreach (byte randomNumber in buffer)
                    {
                        // Example: byte 200 with 7 alternatives picks index 200 % 7 = 4. ElementAt
                        // re-enumerates alternatives when it is not a list.
                        TSource item = alternatives.ElementAt(randomNumber % alternativesCount);
                        // Reserved items and earlier picks are skipped. Contains compares
                        // them with comparer.
                        if (results.Contains(item, comparer))
                            continue;

                        results.Add(item);
                        yield return item;

                        // selected counts only the items drawn here, not the reserved ones.
                        if (++selected == count)
                            yield break;
                    }
                }
            }
        }
    }
}
