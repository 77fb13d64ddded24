/*
 * Returns the native code pointer held inside a delegate by reading private Delegate fields
 * through IL that is emitted once into a DynamicMethod and cached in a static field.
 */
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

namespace System
{
    /// <summary>
    /// Delegate扩展
    /// </summary>
    public static class DelegateExtensions
    {
        /// <summary>
        /// 获取代理的内部方法指针
        /// </summary>
        public static IntPtr GetMethodPointer(this Delegate @delegate)
        {
            return getMethodPointer(@delegate);
        }

        static Func<Delegate, IntPtr> CompileGetMethodPointerFunc()
        {
            // The final true skips visibility checks, which the IL needs to load the non-public
            // fields.
            var dynamicMethod = new DynamicMethod("GetMethodPointer", typeof(IntPtr), new[] { typeof(Delegate) }, true);
            var il = dynamicMethod.GetILGenerator();
            var labelStatic = il.DefineLabel();

            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Callvirt, typeof(Delegate).GetMethod("get_Method", Reflection.BindingFlags.Instance | Reflection.BindingFlags.Public));
            il.Emit(OpCodes.Callvirt, typeof(Reflection.MethodBase).GetMethod("get_IsStatic", Reflection.BindingFlags.Instance | Reflection.BindingFlags.Public));
            // Brfalse jumps when IsStatic is false: instance-method delegates return _methodPtr,
            // while static-method delegates fall through and return _methodPtrAux.
            il.Emit(OpCodes.Brfalse, labelStatic);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, typeof(Delegate).GetField("_methodPtrAux", Reflection.BindingFlags.Instance | Reflection.BindingFlags.NonPublic));
            il.Emit(OpCodes.Ret);
            il.MarkLabel(labelStatic);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, typeof(Delegate).GetField("_methodPtr", Reflection.BindingFlags.Instance | Reflection.BindingFlags.NonPublic));
            il.Emit(OpCodes.Ret);

            return dynamicMethod.CreateDelegate<Func<Delegate, IntPtr>>();
        }

        /// <summary>
        /// Compiled during type initialization; if either private field is not found, the Emit call
        /// gets null and throws, and the type cannot be used.
        /// </summary>
        static readonly Func<Delegate, IntPtr> getMethodPointer = CompileGetMethodPointerFunc();
    }
}
