/*
 * Holds the student works chosen for side-by-side comparison and works out the grid layout for
 * them. AddWork, RemoveWork and ClearWork change WorkList, then recompute Columns and, through
 * AjustRect, the tile size WorkWidth by WorkHeight from the new count. SendCompareWork turns the
 * chosen works into DisplayImg entries and inserts them into the board window. SaveImgFile writes
 * a rendered bitmap to a dated folder as a JPEG. Each property setter raises its change
 * notifications only when the value actually differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using MireRa.CommonUtils;
using MireRa.CommonUtils.PopWindow;
using MireRa.Model;
using MireRa.Model.WorkShow;
using MireRa.DrawingBoard.Core.Model;
using System.Windows;
using System.Windows.Media.Imaging;
using MireRa.Core;
using System.IO;

namespace MireRa.Modules.WorkShow
{
    public class CompareViewModel : ObservableObject
    {
        private int _columns = 1;
        /// <summary>
        /// Default tile size. AjustRect uses the same pair for one work or an empty list.
        /// </summary>
        private double _workWidth = 274;
        private double _workHeight = 174;

        /// <summary>
        /// Works currently chosen for comparison. AddWork refuses to grow this past six entries.
        /// </summary>
        private ObservableCollection<StudentWritingModel> _workList = new ObservableCollection<StudentWritingModel>();

        public CompareViewModel()
        {
        }

        public int Columns
        {
            get { return _columns; }
            set
            {
                if (_columns != value)
                {
                    _columns = value;
                    this.OnPropertyChanged("Columns");
                    Notify("Columns");
                }
            }
        }

        public double WorkWidth
        {
            get { return _workWidth; }
            set
            {
                if (_workWidth != value)
                {
                    _workWidth = value;
                    this.OnPropertyChanged("WorkWidth");
                    Notify("WorkWidth");
                }
            }
        }

        public double WorkHeight
        {
            get { return _workHeight; }
            set
            {
                if (_workHeight != value)
                {
                    _workHeight = value;
                    this.OnPropertyChanged("WorkHeight");
                    Notify("WorkHeight");
                }
            }
        }

        public ObservableCollection<StudentWritingModel> WorkList
        {
            get { return _workList; }
            set
            {
                if (_workList != value)
                {
                    _workList = value;
                    this.OnPropertyChanged("WorkList");
                    Notify("WorkList");
                }
            }
        }

        /// <summary>
        /// Maps the work count to a tile size: 1 gives 274x174, 2 gives 176x113, 3 or 4 give
        /// 136x88, and 5 or more give 116x75. For example, a count of 3 matches the third branch
        /// and sets 136x88.
        /// </summary>
        public void AjustRect(int count)
        {
            if (count == 1)
            {
                this.WorkWidth = 274;
                this.WorkHeight = 174;
                return;
            }
            if (count == 2)
            {
                this.WorkWidth = 176;
                this.WorkHeight = 113;
                return;
            }
            if (count >= 3 && count <= 4)
            {
                this.WorkWidth = 136;
                this.WorkHeight = 88;
                return;
            }
            if (count >= 5)
            {
                this.WorkWidth = 116;
                this.WorkHeight = 75;
                return;
            }
            // Reached only for zero or negative counts, as after ClearWork, and restores the
            // single-work size.
            this.WorkWidth = 274;
            this.WorkHeight = 174;
        }

        /// <summary>
        /// When six works are already held, it shows a modal notice and clears the work's selection
        /// flag, so that the work does not stay marked as chosen.
        /// </summary>
        public void AddWork(StudentWritingModel work)
        {
            if (this.WorkList.Count >= 6)
            {
                MessageWindowAutoHide messageWindow = new MessageWindowAutoHide("目前最多支持六个学生的作品对比！", EMessageType.Notice);
                messageWindow.ShowDialog();
                work.Writing.Isselect = false;
                return;
            }
            this.WorkList.Add(work);
            // One work uses one column, two to four use two, and five or six use three. For
            // example, adding a fifth work moves from two columns with 136x88 tiles to three
            // columns with 116x75 tiles.
            if (this.WorkList.Count == 1)
            {
                this.Columns = 1;
            }
            else if (this.WorkList.Count >= 2 && this.WorkList.Count <= 4)
            {
                this.Columns = 2;
            }
            else if (this.WorkList.Count >= 5 && this.WorkList.Count <= 6)
            {
                this.Columns = 3;
            }
            this.AjustRect(this.WorkList.Count);
        }

        public void RemoveWork(StudentWritingModel work)
        {
            // Removing a work that is not in the list leaves the count unchanged, and the layout
            // is recomputed from that same count.
            if (this.WorkList.Count <= 0)
            {
                return;
            }
            this.WorkList.Remove(work);
            if (this.WorkList.Count == 1)
            {
                this.Columns = 1;
            }
            else if (this.WorkList.Count >= 2 && this.WorkList.Count <= 4)
            {
                this.Columns = 2;
            }
            else if (this.WorkList.Count >= 5 && this.WorkList.Count <= 6)
            {
                this.Columns = 3;
            }
            this.AjustRect(this.WorkList.Count);
        }

        /// <summary>
        /// Also resets the layout to one column and the single-work size when the list is already
        /// empty.
        /// </summary>
        public void ClearWork()
        {
            if (this.WorkList.Count > 0)
            {
                this.WorkList.Clear();
            }
            this.Columns = 1;
            this.AjustRect(this.WorkList.Count);
        }

        /// <summary>
        /// Adds one entry for each work that has an answer image and a student assigned to a group,
        /// and skips the rest. The label joins the group name and student name with a space, and
        /// the image path fills both Path and PicturePath. Every entry carries the current question
        /// id, and all are inserted in one call.
        /// </summary>
        public void SendCompareWork()
        {
            var workList = new List<DisplayImg>();
            foreach (var item in this.WorkList)
            {
                if (item.Writing.AnswerImage != null && item.Student != null && item.Student.BelongToGroup != null)
                {
                    workList.Add(new DisplayImg()
                    {
                        Path = item.Writing.AnswerImagePath,
                        VideoPath = item.Writing.AnswerVideoPath,
                        Name = item.Student.BelongToGroup.Name + " " + item.Student.Name,
                        BelongStuId = item.Student.Id,
                        StudentTerminalType = item.Writing.StudentTerminalType,
                        QuestionId = WorkControlViewModel.Instance.WorkDataModel.CurrentQuestionId,
                        PicturePath = item.Writing.AnswerImagePath
                    });
                }  
            }
            App.BoardWindow.BoardView.ViewModel.InsertImageList(workList, SourceCategory.cameraupload);
        }

        /// <summary>
        /// Encodes the bitmap as a single-frame JPEG in memory, then saves it under a folder named
        /// for today's date (yyyyMMdd) below the application root, creating that folder if needed.
        /// A fresh GUID file name keeps saves from overwriting each other, and the full path is
        /// returned.
        /// </summary>
        public string SaveImgFile(RenderTargetBitmap rtb)
        {
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(rtb));
            byte[] imageBytes;
            using (MemoryStream ms = new MemoryStream())
            {
                encoder.Save(ms);
                imageBytes = ms.ToArray();
            }
            string sourceFolder = GlobalConstant.ApplicationRootPath + @"\Resources\作品对比\" + System.DateTime.Now.ToString("yyyyMMdd");//资源文件的目标路径
            if (!Directory.Exists(sourceFolder))
            {
                Directory.CreateDirectory(sourceFolder);
            }
            string resourceFileName = sourceFolder + @"\" + Guid.NewGuid().ToString() + ".jpg";
            System.Drawing.Image.FromStream(new MemoryStream(imageBytes)).Save(resourceFileName);
            return resourceFileName;
        }
        
    }
}
