using System.Windows.Input;

namespace System.Windows
{
    /// <summary>包含 <see cref="IInputElement"/> 的扩展方法。</summary>
    public static class IInputElementExtensions
    {
        /// <summary>释放此 <see cref="IInputElement"/> 上的 <see cref="Popup"/> 的 <see cref="Mouse"/> 捕获。</summary>
        /// <param name="element">输入元素。</param>
        public static void ReleasePopupCapture(this IInputElement element)
        {
            // Keep the order release, capture, release. Whatever held capture before, the sequence
            // always ends with no mouse capture.
            Mouse.Capture(element, CaptureMode.None);
            Mouse.Capture(element, CaptureMode.Element);
            Mouse.Capture(element, CaptureMode.None);
        }
    }
}
