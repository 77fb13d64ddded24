/*
 * Exposes the Popup's non-public instance Reposition method as a public extension. The static
 * constructor compiles, once, an expression-tree delegate that calls that method, and every call
 * then reuses the cached delegate.
 */
using System.Linq.Expressions;
using System.Reflection;

namespace System.Windows.Controls.Primitives
{
    /// <summary>Popup 类提供了一种简便方式，可将内容呈现在父窗口或控件上或父级之外的一个单独的弹出窗口中</summary>
    public static class PopupExtensions
    {
        private static readonly Action<Popup> reposition;// 委托 Reposition 以保存方法

        static PopupExtensions()
        {
            reposition = CreateRepositionDelegate();
        }

        /// <summary>在单击时重新定位 <see cref="Popup"/>。</summary>
        /// <param name="popup">包含内容和弹出窗口布局的控件。</param>
        public static void Reposition(this Popup popup)
        {
            reposition(popup);
        }

        private static Action<Popup> CreateRepositionDelegate()
        {
            var type = typeof(Popup);
            // The reflection lookup and compilation happen once per process, so later calls run a
            // compiled call rather than MethodInfo.Invoke.
            var method = type.GetMethod("Reposition", BindingFlags.NonPublic | BindingFlags.Instance);
            var param = System.Linq.Expressions.Expression.Parameter(type, "obj");
            var expression = System.Linq.Expressions.Expression.Call(param, method);
            var lambda = System.Linq.Expressions.Expression.Lambda<Action<Popup>>(expression, param);
            return lambda.Compile();
        }
    }
}
