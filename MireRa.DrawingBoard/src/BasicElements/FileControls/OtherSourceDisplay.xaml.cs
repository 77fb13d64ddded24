/*
 * User control that shows a file as a type icon plus a wrapped, ellipsis-trimmed name, and sits
 * inside a DesignerItem on the drawing board. Setting mPath drives the display: it picks the icon
 * from the extension, derives FileName if none was set, and pushes the name to the tooltip and the
 * text block. Dragging the thumb moves the ParentItem when AllowDrop is true. Saving and resource
 * loading go through FileControlFactory, while Load from XML throws NotSupportedException.
 */
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.BasicElements.FileControls.FileInterface;
using MireRa.DrawingBoard.Interface;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using MireRa.Globalization;
using System.Windows.Interop;
using System.Windows.Media.Effects;


namespace MireRa.DrawingBoard.BasicElements.FileControls
{
    /// <summary>
    /// OtherSourceDisplay.xaml 的交互逻辑
    /// </summary>
    public partial class OtherSourceDisplay : UserControl, IResource, IElementControl, IFileControl, ILoadControl
    {
        string _mPath;
        DesignerItem item;

        public bool IsNotePaper
        {
            get { return (bool)GetValue(IsNotePaperProperty); }
            set { SetValue(IsNotePaperProperty, value); }
        }
        // Using a DependencyProperty as the backing store for IsNotePaper.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsNotePaperProperty =
            DependencyProperty.Register("IsNotePaper", typeof(bool), typeof(OtherSourceDisplay), new PropertyMetadata(false));

        public string ResourceName { get; set; }

        /// <summary>
        /// Stays empty until a caller or the mPath setter fills it. A name assigned before mPath is
        /// kept instead of one derived from the path.
        /// </summary>
        public string FileName = string.Empty;

        public OtherSourceDisplay()
        {
            InitializeComponent();
            // Set in code so that long names wrap and end in an ellipsis at a word boundary
            // instead of running past the control.
            filename.TextWrapping = TextWrapping.Wrap;
            filename.TextTrimming = TextTrimming.WordEllipsis;
        }


        public string mPath
        {
            get
            {
                return _mPath;
            }
            set
            {
                // A null value keeps the previous path, but the icon and the labels are still
                // refreshed from that path.
                if (value != null)
                {
                    _mPath = value;
                }
                PART_Text.Source = GetIcon(_mPath);
                // FileName is derived only once, so later path changes keep the first name unless
                // FileName is reset to empty.
                if (FileName == string.Empty)
                    FileName = getFileName(_mPath);
                Drthumb.ToolTip = FileName;
                filename.Text = FileName;

            }
        }

        private string getFileName(string path)
        {
            string tempName = System.IO.Path.GetFileName(path) ?? string.Empty;
            if (tempName.LastIndexOf("@") > 0)
            {
                return tempName.Substring(0, tempName.LastIndexOf("@")) + Path.GetExtension(path);
            }
            return tempName;
        }

        public static ImageSource GetIcon(string fileName)
        {
            string uriStrFormat = @"../../Images/ResourceUpload/ResType/{0}.png";
            // The extension is upper-cased so that .Pdf and .pdf hit the same case. A null path,
            // or one without an extension, falls to default. Each branch builds a relative URI to
            // a png named after the file group.
            switch ((System.IO.Path.GetExtension(fileName) ?? string.Empty).ToUpper())
            {
                case ".TXT": return new BitmapImage(new Uri(string.Format(uriStrFormat, "txt"), UriKind.Relative));
                case ".DOC":
                case ".DOCX": return new BitmapImage(new Uri(string.Format(uriStrFormat, "word"), UriKind.Relative));
                case ".EDU": return new BitmapImage(new Uri(string.Format(uriStrFormat, "edu"), UriKind.Relative));
                case ".XLS":
                case ".XLSX": return new BitmapImage(new Uri(string.Format(uriStrFormat, "excel"), UriKind.Relative));
                case ".TIR": return new BitmapImage(new Uri(string.Format(uriStrFormat, "tir"), UriKind.Relative));
                case ".JPG":
                case ".PNG":
                case ".BMP": return new BitmapImage(new Uri(string.Format(uriStrFormat, "image"), UriKind.Relative));
                case ".MP3": return new BitmapImage(new Uri(string.Format(uriStrFormat, "music"), UriKind.Relative));
                case ".PPT":
                case ".PPTX": return new BitmapImage(new Uri(string.Format(uriStrFormat, "ppt"), UriKind.Relative));
                case ".PDF": return new BitmapImage(new Uri(string.Format(uriStrFormat, "pdf"), UriKind.Relative));
                case ".SWF": return new BitmapImage(new Uri(string.Format(uriStrFormat, "flash"), UriKind.Relative));
                case ".AVI":
                case ".WMV":
                case ".RM":
                case ".RMVB":
                case ".3GP":
                case ".MPG":
                case ".MP4":
                case ".FLV":
                case ".MOV": return new BitmapImage(new Uri(string.Format(uriStrFormat, "video"), UriKind.Relative));
                case ".ZIP":
                case ".7Z":
                case ".RAR": return new BitmapImage(new Uri(string.Format(uriStrFormat, "rar"), UriKind.Relative));
                default:
                    return new BitmapImage(new Uri(string.Format(uriStrFormat, "default"), UriKind.Relative));
            }
        }

        private void PART_Text_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }


        public DesignerItem ParentItem
        {
            get
            {
                return item;
            }
            set
            {
                item = value;
            }
        }

        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Moves the DesignerItem held in ParentItem, not the visual parent, and only while
            // AllowDrop is true. Without a ParentItem the drag does nothing.
            var item = this.ParentItem;

            if (item != null)
            {
                if (this.AllowDrop == true)
                {
                    item.SetControlLocation(item, e);
                }

            }
            if (this.Parent is DesignerItem)
            {
                DesignerItem d = this.Parent as DesignerItem;
            }
        }



        public XElement Save(XElement rawitem)
        {
            // The passed element is not used; the factory builds the whole XML from this control.
            return FileControlFactory.SaveFileControl(this);
        }

        public IElementControl Load(XElement item, bool isEdited = false)
        {
            // This control cannot be rebuilt from XML through this method, so callers get
            // NotSupportedException.
            throw new NotSupportedException();
        }
        public void LoadResource()
        {
            // Resource loading is left to FileControlFactory, which is given this control.
            FileControlFactory.LoadResource(this);
        }

        private void Drthumb_PreviewMouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {
        }

        private void Drthumb_PreviewTouchDown(object sender, TouchEventArgs e)
        {
        }
    }
}
