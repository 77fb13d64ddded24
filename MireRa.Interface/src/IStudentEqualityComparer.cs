/*
 * Compares students by UserId alone, ignoring case under the invariant culture, so collections
 * such as HashSet can drop duplicate students; it keeps no state, so one shared instance serves
 * all callers.
 */
using System;
using System.Collections.Generic;

namespace MireRa.Interface
{
    /// <summary>
    /// 一个学生的比较器
    /// ICStudents集合的另一种构建方法
    /// 使用HashSet<IStudent>的构造函数，使用比较器，来过滤不重复的IStudent
    /// HashSet<IStudent> result = new HashSet<IStudent>(students, IStudentEqualityComparer.Default);
    /// </summary>
    public sealed class IStudentEqualityComparer : IEqualityComparer<IStudent>
    {
        /// <summary>
        /// 获取一个实例，因为比较器无状态，可以使用单例
        /// </summary>
        public static IStudentEqualityComparer Default { get; } = new IStudentEqualityComparer();

        public IStudentEqualityComparer() { }

        bool IEqualityComparer<IStudent>.Equals(IStudent x, IStudent y)
        {
            // The same reference, including both being null, counts as equal.
            if (ReferenceEquals(x, y))
                return true;

            if (x == null || y == null)
                return false;

            // Two students whose UserIds are both null also count as equal, matching the hash of 0
            // that GetHashCode gives them.
            return string.Equals(x.UserId, y.UserId, StringComparison.InvariantCultureIgnoreCase);
        }

        int IEqualityComparer<IStudent>.GetHashCode(IStudent obj)
        {
            if (obj != null && obj.UserId != null)
                return StringComparer.InvariantCultureIgnoreCase.GetHashCode(obj.UserId);

            return 0;
        }
    }
}
