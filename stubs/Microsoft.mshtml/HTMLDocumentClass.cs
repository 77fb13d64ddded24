// Stand-in for the HTML document classes of the IE interop (Microsoft.mshtml): the document's root element
// style and the body attributes VideoViewerWindow sets to hide the scroll bars. Values are only kept.
using System.Collections.Generic;

namespace mshtml
{
    /// <summary>
    /// An HTML document: its root element and its body.
    /// </summary>
    public class HTMLDocumentClass
    {
        public HTMLDocumentClass()
        {
            documentElement = new IHTMLElement();
            body = new IHTMLElement();
        }

        public IHTMLElement documentElement { get; private set; }

        public IHTMLElement body { get; private set; }
    }

    /// <summary>
    /// An element: its inline style and its attributes.
    /// </summary>
    public class IHTMLElement
    {
        private readonly Dictionary<string, object> attributes = new Dictionary<string, object>();

        public IHTMLElement()
        {
            style = new IHTMLStyle();
        }

        public IHTMLStyle style { get; private set; }

        /// <summary>
        /// Sets an attribute; lFlags 1 matches the name case-sensitively (the stand-in always does).
        /// </summary>
        public void setAttribute(string strAttributeName, object AttributeValue, int lFlags)
        {
            attributes[strAttributeName] = AttributeValue;
        }
    }

    /// <summary>
    /// An element's inline style.
    /// </summary>
    public class IHTMLStyle
    {
        public string overflow { get; set; }
    }
}
