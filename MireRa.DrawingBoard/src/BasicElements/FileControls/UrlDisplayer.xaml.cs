/*
 * Shows a link's title in a wrapping text block and as a thumb tooltip, moves its parent designer
 * item when dragged, and hands saving and resource loading to FileControlFactory, passing itself
 * so the factory reads its properties.
 */
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Interface;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using MireRa.DrawingBoard.BasicElements.FileControls.FileInterface;
using System.Windows.Controls.Primitives;

namespace MireRa.DrawingBoard.BasicElements.FileControls
{
    /// <summary>
    /// Interaction logic for UrlDisplayer.xaml
    /// </summary>
    public partial class UrlDisplayer : UserControl, IResource, IElementControl ,IFileControl, ILoadControl
    {
        #region fileds

        public string ResourceName
        {
            get;
            set;
        }

        private string _url;

        private string _title;

        DesignerItem item;
        #endregion fileds

        #region ctor

        public UrlDisplayer()
        {
            InitializeComponent();
            // Wrapping plus word ellipsis lets a long title span several lines and end with an
            // ellipsis once it runs out of space.
            filename.TextWrapping = System.Windows.TextWrapping.Wrap;
            this.filename.TextTrimming = TextTrimming.WordEllipsis;
        }
        #endregion ctor
        #region props

        public string Url
        {
            get
            {
                return _url;
            }

            set
            {
                // Null assignments are ignored, so Url keeps its earlier value.
                if (value != null)
                {
                    _url = value;
                }
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                if (value != null)
                {
                    _title = value;
                }
                // The tooltip and text refresh even when value is null, so they show the earlier
                // title, or nothing if none was ever set.
                this.Drthumb.ToolTip = _title;
                filename.Text = _title;
            }
        }

        public DesignerItem ParentItem
        {
            get { return item; }
            set { item = value; }
        }

        #endregion props
        #region events

        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            DesignerItem parentItem = this.ParentItem as DesignerItem;

            if (parentItem != null)
            {
                // Dragging moves the parent only while AllowDrop is true; with no ParentItem,
                // dragging does nothing.
                if(this.AllowDrop)
                {
                    parentItem.SetControlLocation(parentItem, e);
                }
            }
        }
        #endregion events


        public XElement Save(XElement rawitem)
        {
            // The returned XML is built by the factory from this control alone.
            return FileControlFactory.SaveFileControl(this);
        }

        public IElementControl Load(XElement item, bool isEdited = false)
        {
            throw new NotSupportedException();
        }

        public void LoadResource()
        {
            FileControlFactory.LoadResource(this);
        }
    }
}
