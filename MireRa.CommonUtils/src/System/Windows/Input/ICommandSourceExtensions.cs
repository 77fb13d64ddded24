/*
 * Runs WPF's internal helpers ExecuteCommandSource and CanExecuteCommandSource on
 * MS.Internal.Commands.CommandHelpers, so any ICommandSource can run or query its command the way
 * built-in controls do. The static constructor finds both non-public static methods once by
 * reflection and compiles each into a typed delegate. The public methods only forward to those
 * cached delegates.
 */
using System.Linq.Expressions;
using System.Reflection;

namespace System.Windows.Input
{
    /// <summary>包含 <see cref="ICommandSource"/> 的扩展方法。</summary>
    public static class ICommandSourceExtensions
    {
        private static readonly Action<ICommandSource> executeCommandSource;
        private static readonly Func<ICommandSource, bool> canExecuteCommandSource;

        static ICommandSourceExtensions()
        {
            // The helper type lives in the same assembly as Application, so that assembly is
            // searched for it by full name.
            var assembly = typeof(Application).Assembly;
            var type = assembly.GetType("MS.Internal.Commands.CommandHelpers");
            var executeCommandSourceMethod = type.GetMethod("ExecuteCommandSource", BindingFlags.NonPublic | BindingFlags.Static);
            var canExecuteCommandSourceMethod = type.GetMethod("CanExecuteCommandSource", BindingFlags.NonPublic | BindingFlags.Static);
            var commandSource = System.Linq.Expressions.Expression.Parameter(typeof(ICommandSource), "commandSource");

            var executeCommandSourceExpr = System.Linq.Expressions.Expression.Call(null, executeCommandSourceMethod, commandSource);
            var canExecuteCommandSourceExpr = System.Linq.Expressions.Expression.Call(null, canExecuteCommandSourceMethod, commandSource);

            // The untyped Lambda overload infers the delegate type from the call: a void method
            // gives Action<ICommandSource> and a bool method gives Func<ICommandSource, bool>.
            // These are the types the casts below expect.
            var executeCommandSourceDelegate = System.Linq.Expressions.Expression.Lambda(executeCommandSourceExpr, commandSource);
            var canExecuteCommandSourceDelegate = System.Linq.Expressions.Expression.Lambda(canExecuteCommandSourceExpr, commandSource);

            executeCommandSource = (Action<ICommandSource>)executeCommandSourceDelegate.Compile();
            canExecuteCommandSource = (Func<ICommandSource, bool>)canExecuteCommandSourceDelegate.Compile();
        }

        /// <summary>检查指定 <see cref="ICommandSource"/> 关联的命令是否可以执行，若可以执行则执行它。</summary>
        /// <param name="commandSource">关联到命令的对象。</param>
        public static void ExecuteCommandSource(this ICommandSource commandSource)
        {
            executeCommandSource(commandSource);
        }

        /// <summary>检查指定 <see cref="ICommandSource"/> 关联的命令是否可以执行。</summary>
        /// <param name="commandSource">关联到命令的对象。</param>
        /// <returns>检查结果。</returns>
        public static bool CanExecuteCommandSource(this ICommandSource commandSource)
        {
            return canExecuteCommandSource.Invoke(commandSource);
        }
    }
}
