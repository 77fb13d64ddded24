/*
 * Shows one file resource on the drawing board as an icon chosen by file extension, plus a label
 * and a tooltip showing the file's display name. Setting mPath drives the display: it stores the
 * path, picks the icon through GetIcon, and derives a display name through getFileName unless
 * FileName was already set. Dragging the thumb moves the ParentItem and turns on the decorators of
 * the logical parent when that parent is a DesignerItem. Saving and resource loading go to
 * FileControlFactory, while the XML Load entry point always throws NotSupportedException.
 */
using MireRa.DrawingBoard.BasicElements.FileControls.FileInterface;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Interface;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace MireRa.DrawingBoard.BasicElements.FileControls.View
{
    /// <summary>
    /// ResourceDisplay.xaml 的交互逻辑
    /// </summary>
    public partial class ResourceDisplay : UserControl, IResource, IElementControl, IFileControl, ILoadControl
    {
        public string ResourceName { get; set; }

        /// <summary>
        /// Once this is non-empty, the mPath setter keeps it rather than deriving a name from the
        /// path, so a name set before mPath wins.
        /// </summary>
        public string FileName = string.Empty;

        public ResourceDisplay()
        {
            InitializeComponent();
        }

        private int TickCount;

        public string mControlName { get; set; }

        public string _mPath;

        public string mPath
        {
            get { return _mPath; }
            set
            {
                // A null value keeps the previous path, yet the icon, tooltip and label are still
                // refreshed from it.
                if (value != null)
                {
                    _mPath = value;
                }
                PART_Text.Source=GetIcon(_mPath);
                if (FileName == string.Empty)
                {
                    FileName = getFileName(_mPath);
                }
                Drthumb.ToolTip = FileName;
                filename.Text = FileName;
            }
        }

        private string getFileName(string path)
        {
            string name = System.IO.Path.GetFileName(path) ?? string.Empty;
            if (name.LastIndexOf("@") > 0)
            {
                return name.Substring(0, name.LastIndexOf("@")) + System.IO.Path.GetExtension(path);
            }
            else
                return name;
        }

        /// <summary>
        /// Matching ignores case and a leading dot, so ".Mp4" gives "MP4" and the video icon. A
        /// path with no extension, or an unlisted one, gets the default icon. Each call builds a
        /// new BitmapImage from a relative URI.
        /// </summary>
        public static ImageSource GetIcon(string fileName)
        {
            string iconPath = "../../Images/ResourceUpload/ResType/{0}.png";
            string extension = System.IO.Path.GetExtension(fileName);
            switch ((extension ?? string.Empty).ToUpper().TrimStart('.'))
            {
                case "TXT":
                    return new BitmapImage(new Uri(string.Format(iconPath, "txt"), UriKind.Relative));

                case "DOC":
                case "DOCX":
                    return new BitmapImage(new Uri(string.Format(iconPath, "word"), UriKind.Relative));

                case "EDU":
                    return new BitmapImage(new Uri(string.Format(iconPath, "edu"), UriKind.Relative));

                case "XLS":
                case "XLSX":
                    return new BitmapImage(new Uri(string.Format(iconPath, "excel"), UriKind.Relative));

                case "JPG":
                case "JPEG":
                case "PNG":
                case "BMP":
                case "GIF":
                    return new BitmapImage(new Uri(string.Format(iconPath, "image"), UriKind.Relative));

                case "MP3":
                case "WMA":
                case "WAV":
                case "M4A":
                    return new BitmapImage(new Uri(string.Format(iconPath, "music"), UriKind.Relative));

                case "PPT":
                case "PPTX":
                    return new BitmapImage(new Uri(string.Format(iconPath, "ppt"), UriKind.Relative));

                case "PDF":
                    return new BitmapImage(new Uri(string.Format(iconPath, "pdf"), UriKind.Relative));

                case "SWF":
                    return new BitmapImage(new Uri(string.Format(iconPath, "flash"), UriKind.Relative));

                case "AVI":
                case "WMV":
                case "RM":
                case "RMVB":
                case "3GP":
                case "MPG":
                case "MP4":
                case "FLV":
                case "MOV":
                case "MKV":
                case "F4V":
                case "ASF":
                case "WEBM":
                    return new BitmapImage(new Uri(string.Format(iconPath, "video"), UriKind.Relative));

                case "TIR":
                    return new BitmapImage(new Uri(string.Format(iconPath, "tir"), UriKind.Relative));

                case "ZIP":
                case "7Z":
                case "RAR":
                    return new BitmapImage(new Uri(string.Format(iconPath, "rar"), UriKind.Relative));

                default:
                    return new BitmapImage(new Uri(string.Format(iconPath, "default"), UriKind.Relative));
            }
        }

        private void PART_Text_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Stores the milliseconds since system start at the moment the button is pressed.
            TickCount = Environment.TickCount;
        }

        DesignerItem item;

        /// <summary>
        /// This is separate from the WPF logical Parent: the drag handler moves this item but sets
        /// decorators on the logical parent.
        /// </summary>
        public DesignerItem ParentItem
        {
            get
            {
                return item;
            }
            set
            {
                this.item = value;
            }
        }

        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {

            DesignerItem Parent = this.ParentItem;

            // The item is moved only while AllowDrop is true.
            if (Parent != null && this.AllowDrop)
            {
                Parent.SetControlLocation(Parent, e);
            }
            // Runs even when the move above was skipped, so the decorators still appear during a
            // drag.
            if (this.Parent is DesignerItem)
            {
                DesignerItem item = this.Parent as DesignerItem;
                if (item != null)
                {
                    item.ShowDecorator = true;
                    item.ShowDragDecorator = true;
                }
            }
        }
        /// <summary>
        /// The rawitem argument is ignored; the element is built entirely by FileControlFactory
        /// from this control.
        /// </summary>
        public XElement Save(XElement rawitem)
        {
            return FileControlFactory.SaveFileControl(this);

        }

        /// <summary>
        /// This control can't be rebuilt through IElementControl.Load; it always throws.
        /// </summary>
        public IElementControl Load(XElement item, bool isEdited = false)
        {
            throw new NotSupportedException();
        }

        public void LoadResource()
        {
            FileControlFactory.LoadResource(this);
        }

        private void Drthumb_PreviewMouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
