using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MireRa.DrawingBoard.BasicElements.FileControls;
using MireRa.DrawingBoard.Interface;

namespace MireRa.DrawingBoard.Core.PageManager
{
    /// <summary>
    /// One page of the course: its canvas of items, its ink, its thumbnail and the values the page
    /// file keeps (name, comment, numbers, pen page). Course.BoardList holds the pages in order.
    /// </summary>
    public class CourseBoard : ObservableObject, IDisposable
    {
        private string thumbnailsNumber;
        private string pageName;
        private string pageComment;
        private bool hasMark;
        private string penSerial;
        private BitmapImage thumbnailImage;
        private Brush thumbnailBrush;

        public CourseBoard()
        {
            PageGuid = Guid.NewGuid();
            DesingerCanvas = new DesignerCanvas();
            Strokes = new StrokeCollection();
        }

        /// <summary>
        /// The page's canvas (the name is spelled so by all its users).
        /// </summary>
        public DesignerCanvas DesingerCanvas { get; set; }

        /// <summary>
        /// Identity of the page in exercises, votes and the remote control.
        /// </summary>
        public Guid PageGuid { get; set; }

        /// <summary>
        /// The page's number as used in its file names (page_N.xml, page_N.jpg).
        /// </summary>
        public string ThumbnailsNumber
        {
            get { return thumbnailsNumber; }
            set
            {
                if (string.Equals(thumbnailsNumber, value, StringComparison.Ordinal)) return;
                thumbnailsNumber = value;
                OnPropertyChanged("ThumbnailsNumber");
            }
        }

        public string PageName
        {
            get { return pageName; }
            set
            {
                if (string.Equals(pageName, value, StringComparison.Ordinal)) return;
                pageName = value;
                OnPropertyChanged("PageName");
            }
        }

        public string PageComment
        {
            get { return pageComment; }
            set
            {
                if (string.Equals(pageComment, value, StringComparison.Ordinal)) return;
                pageComment = value;
                OnPropertyChanged("PageComment");
            }
        }

        public int EduIndex { get; set; }

        public int EduPageIndex { get; set; }

        public bool IsChangedBackground { get; set; }

        public string BackgroundImagePath { get; set; }

        /// <summary>
        /// True only on the page shown (Course.CurrentBoard).
        /// </summary>
        public bool HasMark
        {
            get { return hasMark; }
            set
            {
                if (hasMark == value) return;
                hasMark = value;
                OnPropertyChanged("HasMark");
            }
        }

        /// <summary>
        /// Serial of the pen paper the page belongs to. Every assignment is announced, even of the
        /// same value, so that listeners apply the page's pen settings again.
        /// </summary>
        public string PenSerial
        {
            get { return penSerial; }
            set
            {
                penSerial = value;
                OnPropertyChanged("PenSerial");
            }
        }

        public string PenPageAddress { get; set; }

        public string LastUpdateTime { get; set; }

        /// <summary>
        /// Ink of the page, kept while another page is shown.
        /// </summary>
        public StrokeCollection Strokes { get; set; }

        public BitmapImage ThumbnailImage
        {
            get { return thumbnailImage; }
            set
            {
                if (ReferenceEquals(thumbnailImage, value)) return;
                thumbnailImage = value;
                OnPropertyChanged("ThumbnailImage");
            }
        }

        public Brush ThumbnailBrush
        {
            get { return thumbnailBrush; }
            set
            {
                if (ReferenceEquals(thumbnailBrush, value)) return;
                thumbnailBrush = value;
                OnPropertyChanged("ThumbnailBrush");
            }
        }

        /// <summary>
        /// Picture of the whole page sent to the class, with its file, MD5 and change flags.
        /// </summary>
        public byte[] ByteBoard { get; set; }

        public string BoardImgPath { get; set; }

        public string BoardImgMD5 { get; set; }

        public bool IsBoardImgChanged { get; set; }

        public bool HasSave { get; set; }

        /// <summary>
        /// Flash player of the page shown full screen, and the grid it is shown in meanwhile.
        /// </summary>
        public FlashDisplayer FlashDisplayer { get; set; }

        public Grid MainGrid { get; set; }

        /// <summary>
        /// Items on the page, in canvas order.
        /// </summary>
        public List<DesignerItem> DesignerItemList
        {
            get { return DesingerCanvas.Children.OfType<DesignerItem>().ToList(); }
        }

        /// <summary>
        /// Lets every item's content release what it holds and empties the page.
        /// </summary>
        public void Dispose()
        {
            foreach (DesignerItem item in DesignerItemList)
            {
                (item.Content as IDeleteRelease)?.ReleaseObject();
                item.Content = null;
            }
            DesingerCanvas.SelectionService.ClearSelection();
            DesingerCanvas.Children.Clear();
            DesingerCanvas.AnimationService.ListAnimationModel.Clear();
            Strokes.Clear();
            FlashDisplayer = null;
            MainGrid = null;
        }
    }
}
