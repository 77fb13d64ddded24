using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace System
{
    public static class IServiceProviderExtensions
    {
        /// <summary>
        /// 获取服务
        /// </summary>
        public static TService GetService<TService>(this IServiceProvider serviceProvider)
        {
            // Throws InvalidCastException when the service found is not a TService; a missing
            // reference service gives null, a missing value type throws.
            return (TService)serviceProvider.GetService(typeof(TService));
        }

        /// <summary>
        /// 是否XAML模板
        /// </summary>
        /// <param name="serviceProvider">服务提供支持器</param>
        /// <remarks>
        /// 不使用 Visual/Application.DesignModeProperty 用于 MEF 控件的 ViewModel 会被初始化
        /// System.ComponentModel.DesignerProperties.GetIsInDesignMode() 等等
        /// 同时不使用 IXamlSchemaContextProvider 兼容 PPT Add-In 的 InkPresenter
        /// </remarks>
        public static bool IsInTemplate(this IServiceProvider serviceProvider)
        {
            // Compares the provider's runtime type name, so it returns false for null providers
            // and for any other provider type.
            return serviceProvider?.GetType().FullName == "System.Windows.TemplateContent+ServiceProviderWrapper";
        }
    }
}
