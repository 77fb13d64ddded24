/*
 * Supports a WPF host for CefSharp browsers. GetParameter pulls one query value out of a URL
 * string in one of two ways: by an exact name match that keeps HTML entities intact, or by
 * scanning up to the next known parameter name. LifeSpanHandler hosts each popup in a new
 * ChromiumWebBrowser inside a new window owned by the opener's window. It assigns itself as that
 * browser's handler, so nested popups, showing and closing all follow the same path, and it shows
 * or closes a window only when a browser is that window's whole Content. All window work is
 * marshalled to the browser control's dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using Keys = System.Windows.Forms.Keys;
using CefSharp;
using System.Collections.Generic;
namespace MireRa.CommonUtils
    
{
    /// <summary>
    /// 提供Cef浏览器一些常用的方法
    /// </summary>
    public class CefBrowserHelper
    {
        /// <summary>
        /// 取出Url中其中的一个参数值
        /// </summary>
        /// <param name="url">Url字符串</param>
        /// <param name="pName">参数名</param>
        /// <param name="paraNames">除了取出的参数,字符串中包含的可能的参数名称列表</param>
        /// <returns></returns>
        public static string GetParameter(string url,string pName,List<string> paraNames=null)
        {
            // Null is returned for a missing url or name; an empty string is returned when the
            // name is found but has nothing after it.
            if(string.IsNullOrEmpty(url) || string.IsNullOrEmpty(pName))
            {
                return null;
            }
            string result = "";
            // Without a list of other names, the value is cut at the first '&'. With a list, an
            // '&' ends the value only if another listed name follows it directly.
            if(paraNames==null || paraNames.Count <= 0)
            {
                string maskedUrl = url;
                string[] entities = new string[5]
               {
                    "&nbsp;",
                    "&quot;",
                    "&amp;",
                    "&lt;",
                    "&gt;"
               };
                string[] maskedEntities = new string[5]
                {
                    "#nbsp;",
                    "#quot;",
                    "#amp;",
                    "#lt;",
                    "#gt;"
                };
                // Entities are masked to '#' forms so their '&' is not taken as a separator, then
                // restored in the result. For example, in "a=1&b=2&amp;c" with name "b", the value
                // is read as "2#amp;c" and returned as "2&amp;c".
                for (int i = 0; i < maskedEntities.Length; i++)
                {
                    maskedUrl = maskedUrl.Replace(entities[i], maskedEntities[i]);
                }
                // Finds the first occurrence of the name that starts a parameter and is followed by '='.
                int nameIndex = maskedUrl.IndexOf(pName);
                // For "uid=5&id=7" and name "id", the match at index 1 is rejected because it
                // follows 'u', and the one at index 7 is taken. A name that ends the string with
                // no '=' also matches, which gives an empty value.
                while (nameIndex >= 0 && !((nameIndex == 0 || maskedUrl[nameIndex - 1] == '&' || maskedUrl[nameIndex - 1] == '?')
                    && (nameIndex + pName.Length == maskedUrl.Length || maskedUrl[nameIndex + pName.Length] == '=')))
                    nameIndex = maskedUrl.IndexOf(pName, nameIndex + 1);
                if (nameIndex < 0)
                {
                    return null;
                }
                // Reading starts one character past the name, which skips the '='.
                for (int startIndex = nameIndex + pName.Length + 1; startIndex < maskedUrl.Length; ++startIndex)
                {
                    if (maskedUrl[startIndex] == '&')
                        break;
                    result += maskedUrl[startIndex].ToString();
                }
                for (int i = 0; i < maskedEntities.Length; i++)
                    result = result.Replace(maskedEntities[i], entities[i]);
            }
            else
            {
                // This branch takes the first plain occurrence of the name, with no check of the
                // characters around it, and it also assumes one '=' character follows it.
                int nameIndex = url.IndexOf(pName);
                if (nameIndex < 0)
                {
                    return null;
                }
                // For "q=a&b&page=2" with name "q" and list {"q","page"}, the '&' before "b" is
                // kept because "b" is not listed, so the result is "a&b".
                for (int startIndex = nameIndex + pName.Length + 1; startIndex < url.Length; ++startIndex)
                {
                    bool nextNameFound=false;
                    if (url[startIndex] == '&')
                    {
                        foreach(string tempName in paraNames)
                        {
                            // The requested name itself never ends its own value.
                            if (tempName == pName)
                                continue;
                            // The search starts at this position, so only an "&name" beginning
                            // exactly here counts as a separator.
                            if (url.IndexOf("&"+tempName, startIndex) == startIndex)
                            {
                                nextNameFound = true;
                                break;
                            }
                        }
                        if (nextNameFound)
                            break;
                    }
                    result += url[startIndex].ToString();
                }
            }
            return result;
        }
    }

    /// <summary>
    /// 自定义的一个LifeSpwanHandler类
    /// </summary>
    public class LifeSpanHandler:ILifeSpanHandler
    {
        /// <summary>
        /// 实现ILifeSpanHandler的DoClose方法
        /// </summary>
        /// <param name="browserControl"></param>
        /// <param name="browser"></param>
        /// <returns></returns>
        public bool DoClose(IWebBrowser browserControl, IBrowser browser)
        {
            // Returning false lets the close proceed; the hosting window is closed separately in
            // OnBeforeClose.
            return false;
        }
        /// <summary>
        /// 实现ILifeSpanHandler的OnAfterCreated方法
        /// </summary>
        /// <param name="browserControl"></param>
        /// <param name="browser"></param>
        public void OnAfterCreated(IWebBrowser browserControl, IBrowser browser)
        {
            // The cast requires every browser using this handler to be a WPF ChromiumWebBrowser;
            // any other IWebBrowser throws InvalidCastException here.
            CefSharp.Wpf.ChromiumWebBrowser webbrowser = (CefSharp.Wpf.ChromiumWebBrowser)browserControl;

            webbrowser.Dispatcher.Invoke(new Action(() =>
            {
                Window window = System.Windows.Window.GetWindow(webbrowser);

                // Only a window whose Content is this browser, as set up for popups in
                // OnBeforePopup, is shown; a browser embedded deeper in a layout leaves its window
                // alone.
                if (window != null && window.Content == browserControl)
                    window.Show();
            }));
        }
        /// <summary>
        /// 实现ILifeSpanHandler的OnBeforeClose方法
        /// </summary>
        /// <param name="browserControl"></param>
        /// <param name="browser"></param>
        public void OnBeforeClose(IWebBrowser browserControl, IBrowser browser)
        {
            CefSharp.Wpf.ChromiumWebBrowser webbrowser = (CefSharp.Wpf.ChromiumWebBrowser)browserControl;

            webbrowser.Dispatcher.Invoke(new Action(() =>
            {
                Window window = System.Windows.Window.GetWindow(webbrowser);

                // The same Content test stops a closing browser from closing a window that holds
                // other controls.
                if (window != null && window.Content == browserControl)
                    window.Close();
            }));
        }
        /// <summary>
        /// 实现ILifeSpanHandler的OnBeforePopup方法
        /// </summary>
        /// <param name="browserControl"></param>
        /// <param name="browser"></param>
        /// <param name="frame"></param>
        /// <param name="targetUrl"></param>
        /// <param name="targetFrameName"></param>
        /// <param name="targetDisposition"></param>
        /// <param name="userGesture"></param>
        /// <param name="windowInfo"></param>
        /// <param name="noJavascriptAccess"></param>
        /// <param name="newBrowser"></param>
        /// <returns></returns>
        public bool OnBeforePopup(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IWindowInfo windowInfo, ref bool noJavascriptAccess, out IWebBrowser newBrowser)
        {
            CefSharp.Wpf.ChromiumWebBrowser webbrowser = (CefSharp.Wpf.ChromiumWebBrowser)browserControl;
            CefSharp.Wpf.ChromiumWebBrowser chromiumBrowser = null;
            // An int.MinValue field becomes NaN, which WPF treats as no explicit value, so that
            // position or size is left automatic. For example, X = 100 with Width = int.MinValue
            // gives Left 100 and an automatic width.
            double windowX= windowInfo.X == int.MinValue ? Double.NaN : windowInfo.X;
            double windowY = windowInfo.Y == int.MinValue ? Double.NaN : windowInfo.Y;
            double windowWidth = windowInfo.Width == int.MinValue ? Double.NaN : windowInfo.Width;
            double windowHeight = windowInfo.Height == int.MinValue ? Double.NaN : windowInfo.Height;
            // Invoke is synchronous, so chromiumBrowser is set before newBrowser is assigned
            // below, and the window is built on the control's dispatcher thread.
            webbrowser.Dispatcher.Invoke(new System.Action(() =>
            {

                Window window =Window.GetWindow(webbrowser);
                //创建一个ChromiumWebBrowser
                chromiumBrowser = new CefSharp.Wpf.ChromiumWebBrowser();
                //设置Address
                chromiumBrowser.Address = targetUrl;
                Window win = null;
                try
                {
                    // The popup window type is created by name through its parameterless
                    // constructor. If that throws (including when PopupWindowType is unset) or
                    // yields no Window, a plain Window titled with the target frame name is used
                    // instead.
                    win = this.PopupWindowType.Assembly.CreateInstance(this.PopupWindowType.ToString()) as Window;
                }
                catch (Exception ex)
                {
                    Logger.Log.Error(ex);
                    win = null;
                }
                if (win == null)
                {
                    win= new Window();
                    win.Title = targetFrameName;
                }
                win.Left = windowX;
                win.Top = windowY;
                win.Width = windowWidth;
                win.Height = windowHeight;
                win.Content = chromiumBrowser;
                // Owning the popup by the opener's window keeps it above that window and closes it
                // along with it.
                win.Owner = window;

                //增加Closed的事件的处理
                win.Closed += (o, e) => {
                    Window owindow = o as Window;
                    if (owindow != null && owindow.Content is IWebBrowser)
                    {
                        (owindow.Content as IWebBrowser).Dispose();
                        owindow.Content = null;   
                    }
                    
                };
                // Using this handler for the popup makes OnAfterCreated show the new window and
                // OnBeforeClose close it, and it routes nested popups through the same code.
                chromiumBrowser.LifeSpanHandler = this;
            }));
            newBrowser = chromiumBrowser;
            // Returning false with newBrowser set lets the popup load in the browser created here
            // instead of being cancelled.
            return false;
        }
        /// <summary>
        /// 弹出新窗口的数据类型
        /// </summary>
        public Type PopupWindowType { get; set; }
    }
}
