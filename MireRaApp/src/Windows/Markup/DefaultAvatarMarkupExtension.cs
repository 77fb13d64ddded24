/*
 * Supplies the default avatar image, packed in the application assembly, as a XAML image source.
 * When a target-property service is present, it decodes a new frame from the pack URI on each use.
 * Otherwise it returns the extension itself.
 */
using System;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

namespace MireRa.Windows.Markup
{
    /// <summary>
    /// 默认头像图片源标记扩展.
    /// </summary>
    [MarkupExtensionReturnType(typeof(System.Windows.Media.ImageSource))]
    internal sealed class DefaultAvatarMarkupExtension : MarkupExtension
    {
        private const string DEFAULT_AVATAR_URI =
            "pack://application:,,,/MireRaApp;component/Images/Login/New/登录.默认头像.png";

        public DefaultAvatarMarkupExtension()
        {
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return (serviceProvider is IProvideValueTarget)
                ? BitmapFrame.Create(new Uri(DEFAULT_AVATAR_URI, UriKind.Absolute))
                : (object)this;
        }
    }
}
