/*
 * Generic object helpers: a deep copy through binary serialization, and scope-style functions that
 * pass a value to a block, optionally on a task, or keep the value only when a predicate holds.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MireRa.Threading.Tasks;

namespace System
{
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public static class ObjectExtensions
    {
        public static T DeepClone<T>(this T graph)
        {
            using (var memoryStream = new IO.MemoryStream())
            {
                var formatter = new Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // Every type in the graph must be serializable or Serialize throws; the stream is
                // then rewound so that Deserialize reads from the start.
                formatter.Serialize(memoryStream, graph);
                memoryStream.Seek(0, IO.SeekOrigin.Begin);
                return (T) formatter.Deserialize(memoryStream);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static R Let<T, R>(this T it, Func<T, R> block)
        {
            return block(it);
        }
        public static Task<R> LetAsync<T, R>(this T it, Func<T, R> block)
        {
            return Task.Factory.StartNew(block, it);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static T Also<T>(this T it, Action<T> block)
        {
            block(it);
            return it;
        }

        public static Task<T> AlsoAsync<T>(this T it, Action<T> block)
        {
            // The value and block travel together as the tuple state, so the task lambda captures
            // nothing and returns the original value after the block runs.
            return TaskFactoryExtensions.StartNew(Task.Factory, state =>
            {
                state.Item2(state.Item1);
                return state.Item1;
            }, (it, block));
        }

        /// <summary>
        /// obj.TakeIf(p => p.A == 3)
        /// </summary>
        public static T TakeIf<T>(this T it, Predicate<T> predicate) where T : class
        {
            // Returns null when the predicate fails, so callers can chain with ?. or ??.
            return predicate(it) ? it : default;
        }
        /// <summary>
        /// obj.TakeUnless(p => p.A == 3)
        /// </summary>
        public static T TakeUnless<T>(this T it, Predicate<T> predicate) where T : class
        {
            return !predicate(it) ? it : default;
        }
    }
}
