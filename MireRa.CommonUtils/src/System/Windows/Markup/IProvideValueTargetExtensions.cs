/*
 * Lets a markup extension tell, from the IProvideValueTarget service it receives, whether it is
 * being evaluated inside a template or in the designer. Both checks return false for a null
 * service.
 */
namespace System.Windows.Markup
{
    /// <summary>为 <see cref="IProvideValueTarget"/> 实现的扩展方法。</summary>
    public static class IProvideValueTargetExtensions
    {
        /// <summary>判断目标指示器对象依赖于控件模板具体化。</summary>
        /// <param name="service">当前 <see cref="IProvideValueTarget"/>。</param>
        /// <returns>若目标指示器对象不依赖于控件模板具体化，则返回 <c>false</c>；否则返回 <c>true</c>。</returns>
        public static bool IsInTemplate(this IProvideValueTarget service)
        {
            // Detection compares the service's runtime type name as an exact string, so a service
            // of any other type returns false.
            return service != null && service.GetType().FullName == "System.Windows.TemplateContent+ServiceProviderWrapper";
        }

        /// <summary>判断目标指示器对象依赖于设计模式。</summary>
        /// <param name="service">当前 <see cref="IProvideValueTarget"/>。</param>
        /// <returns>若目标指示器对象不依赖于设计模式，则返回 <c>false</c>；否则返回 <c>true</c>。</returns>
        public static bool IsInDesignMode(this IProvideValueTarget service)
        {
            if (service == null)
            {
                return false;
            }
            if (service.TargetObject is DependencyObject element)
            {
                return element.IsInDesignMode();
            }
            return false;
        }
    }
}
