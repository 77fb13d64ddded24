using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Xml.Linq;
using CefSharp.Wpf;
using MireRa.DrawingBoard.BasicElements.FileControls.FileInterface;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Interface;

namespace MireRa.DrawingBoard.BasicElements.FileControls
{
    /// <summary>
    /// A local HTML page on the board (the index page of an unpacked .tir package, or an .html
    /// file), shown in an embedded browser under a bar by which the item is dragged.
    /// </summary>
    public class HtmlDisplayer : UserControl, IFileControl, IDeleteRelease
    {
        /// <summary>
        /// The browser showing the page.
        /// </summary>
        public ChromiumWebBrowser browser;

        public HtmlDisplayer(string htmlPath) : this(htmlPath, 800, 600)
        {
        }

        protected HtmlDisplayer(string htmlPath, double width, double height)
        {
            HtmlPath = htmlPath;
            Width = width;
            Height = height;
            AllowDrop = true;
            var dragBar = new Thumb { Height = 24, Cursor = System.Windows.Input.Cursors.SizeAll, Background = new SolidColorBrush(Color.FromRgb(0x2B, 0x2B, 0x2B)) };
            dragBar.DragDelta += DragBar_DragDelta;
            browser = new ChromiumWebBrowser();
            var panel = new DockPanel();
            DockPanel.SetDock(dragBar, Dock.Top);
            panel.Children.Add(dragBar);
            panel.Children.Add(browser);
            Content = panel;
            LoadResource();
        }

        /// <summary>
        /// Path of the page shown.
        /// </summary>
        public string HtmlPath { get; private set; }

        public string ResourceName { get; set; }

        public DesignerItem ParentItem { get; set; }

        private void DragBar_DragDelta(object sender, DragDeltaEventArgs e)
        {
            DesignerItem item = ParentItem ?? Parent as DesignerItem;
            if (item != null && AllowDrop && !item.IsLock)
            {
                item.SetControlLocation(item, e);
            }
        }

        /// <summary>
        /// (Re)opens the page.
        /// </summary>
        public void LoadResource()
        {
            if (browser != null && !string.IsNullOrEmpty(HtmlPath))
            {
                browser.Address = new Uri(HtmlPath, UriKind.RelativeOrAbsolute).ToString();
            }
        }

        public XElement Save(XElement rawitem)
        {
            return FileControlFactory.SaveFileControl(this);
        }

        public IElementControl Load(XElement item, bool isEdited = false)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Closes the browser.
        /// </summary>
        public void ReleaseObject()
        {
            browser?.Dispose();
        }
    }

    /// <summary>
    /// A tool package shown in the small embedded view.
    /// </summary>
    public class MiniHtmlDisplayer : HtmlDisplayer
    {
        public MiniHtmlDisplayer(string htmlPath) : base(htmlPath, 400, 300)
        {
        }
    }

    /// <summary>
    /// An .html file put on the board.
    /// </summary>
    public class BroswerDisplay : HtmlDisplayer
    {
        public BroswerDisplay(string htmlPath) : base(htmlPath, 800, 600)
        {
        }
    }

    /// <summary>
    /// The audio player of the board (the same player as the tile, MiniSoundPlayer).
    /// </summary>
    public class SoundDisplayer : MiniSoundPlayer
    {
        public SoundDisplayer(Uri mediaSource) : base(mediaSource)
        {
        }
    }

    /// <summary>
    /// The Flash player as made by the file factory: mPath is the movie, Isedu marks the
    /// lesson-package (TA) mode.
    /// </summary>
    public class FlashDisplayerNew : FlashDisplayer
    {
        public string mPath
        {
            get { return MediaSource; }
            set { MediaSource = value; }
        }

        public bool Isedu { get; set; }
    }
}
