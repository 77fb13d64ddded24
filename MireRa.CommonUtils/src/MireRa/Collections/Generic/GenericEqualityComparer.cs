/*
 * Wraps caller-supplied delegates as an EqualityComparer so LINQ set operators and hashed
 * collections can use custom equality. The static class lets Create infer T from the lambda.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MireRa.Collections.Generic
{
    /// <summary>
    /// 泛型相等比较器
    /// example:
    /// var same = new[] { "B" }.Intersect(new[] { "B", "B", "A" }, GenericEqualityComparer.Create((String t1, String t2) => string.Equals(t1, t2, StringComparison.InvariantCultureIgnoreCase)));
    /// </summary>
    public sealed class GenericEqualityComparer<T> : EqualityComparer<T>
    {
        private readonly Func<T, T, bool> equals;
        private readonly Func<T, int> getHashCode;
        public GenericEqualityComparer(Func<T, T, bool> equals)
        {
            this.equals = equals ?? throw new ArgumentNullException(nameof(equals));
        }

        public GenericEqualityComparer(Func<T, T, bool> equals, Func<T, int> getHashCode)
        {
            this.equals = equals ?? throw new ArgumentNullException(nameof(equals));
            this.getHashCode = getHashCode ?? throw new ArgumentNullException(nameof(getHashCode));
        }

        /// <summary>
        /// Identical references, including two nulls, are equal and a single null is unequal, so
        /// the equals delegate never receives null.
        /// </summary>
        public override bool Equals(T x, T y) => ReferenceEquals(x, y) || (!(x is null) && !(y is null) && equals(x, y));

        /// <summary>
        /// Without a getHashCode delegate the object's own hash is used, so hash-based callers only
        /// pair items whose own hashes also match, whatever equals says.
        /// </summary>
        public override int GetHashCode(T obj) => obj == null ? 0 : getHashCode != null ? getHashCode(obj) : obj.GetHashCode();
    }

    public static class GenericEqualityComparer
    {
        public static GenericEqualityComparer<T> Create<T>(Func<T, T, bool> equals) => new GenericEqualityComparer<T>(equals);
        public static GenericEqualityComparer<T> Create<T>(Func<T, T, bool> equals, Func<T, int> getHashCode) => new GenericEqualityComparer<T>(equals, getHashCode);
    }
}
