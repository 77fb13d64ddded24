/*
 * Gives every derived effect a PixelShader loaded from a .ps resource in this assembly. The
 * resource is named by ShaderName or, when that is null as by default, by the derived type's name.
 */
using System;
using System.Reflection;
using System.Windows.Media.Effects;
namespace MireRa.Windows.Media.Effects
{
    /// <summary>
    /// 表示所有着色器的基类。
    /// </summary>
    public abstract class ShaderEffectBase : ShaderEffect
    {
        private static readonly string assemblyShortName = typeof(ShaderEffectBase).Assembly.GetName(false).Name;
        /// <summary>
        /// 表示着色器的名称。
        /// 设置该值以指定着色器的目标源。
        /// </summary>
        protected virtual string ShaderName => default;
        /// <summary>
        /// 初始化着色器。
        /// </summary>
        protected ShaderEffectBase()
        {
            PixelShader = new PixelShader()
            {
                UriSource = new Uri($@"pack://application:,,,/{assemblyShortName};component/Resources/Shaders/{ShaderName ?? GetType().Name}.ps", UriKind.Absolute)
            };
        }
    }
}
