using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MireRa.Common;
using MireRa.CommonUtils;
using MireRa.Core;
using MireRa.DrawingBoard.BasicElements.FileControls;
using MireRa.DrawingBoard.Core.Model;
using MireRa.DrawingBoard.Core.PageManager;
using MireRa.Framework.Events;
using MireRa.Model;
using MireRa.Model.Resource;
using MireRa.Modules.Resource;

namespace MireRa.Modules.Main
{
    /// <summary>
    /// Where AddResourseImg puts a picture.
    /// </summary>
    public enum AddInWhichPage
    {
        /// <summary>On the page shown.</summary>
        Current,
        /// <summary>On a new page added after the page shown.</summary>
        NewPage
    }

    /// <summary>
    /// What the modules put on the board or take from it: pictures of the current page, pictures and
    /// files inserted as items, PPT slides as page backgrounds.
    /// </summary>
    public class BoardMainViewModel : ViewModelBase
    {
        private readonly BoardMainView view;

        public BoardMainViewModel(BoardMainView view)
        {
            this.view = view;
            MireRa.Framework.AppContext.EventFacade.GetEvent<InsertEduxEvent>().Subscribe(InsertEdux, ThreadOption.UIThread);
            MireRa.Framework.AppContext.EventFacade.GetEvent<CapOneShootEvent>().Subscribe(InsertCapImage, ThreadOption.UIThread);
            MireRa.Framework.AppContext.EventFacade.GetEvent<CapCutEvent>().Subscribe(InsertCapCut, ThreadOption.UIThread);
        }

        /// <summary>
        /// A document camera picture (CapOneShootEvent): on a new page unless the page shown is
        /// still blank.
        /// </summary>
        public void InsertCapImage(CupImg img)
        {
            AddResourseImg(new DisplayImg { Path = img.Path }, view.IsCanvasChanged() ? AddInWhichPage.NewPage : AddInWhichPage.Current, null, SourceCategory.cameraupload);
        }

        /// <summary>
        /// A region cut from the document camera view (CapCutEvent), put on the page shown.
        /// </summary>
        public void InsertCapCut(ScreenShotModel model)
        {
            using (var stream = new MemoryStream())
            {
                model.CurrentBitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                string path = ImageTool.GetInstanse().SaveImgFile(stream.ToArray());
                AddResourseImg(new DisplayImg { Path = path }, AddInWhichPage.Current, null, SourceCategory.Cutscreen);
            }
        }

        /// <summary>
        /// Inserts a courseware file (InsertEduxEvent): an .edux is unpacked into the course's Edu
        /// folder and embedded, one page of it per board page; a PPT becomes slide pages; any other
        /// file is an item at the drop point.
        /// </summary>
        public void InsertEdux(BoardAddItemArgs args)
        {
            string ext = (args.Ext ?? string.Empty).TrimStart('.').ToLower();
            if (ext == "edux")
            {
                string eduName = "Edu\\" + Guid.NewGuid().ToString("N");
                string eduPath = Path.Combine(Course.Instance.RootPath, Course.Instance.WorkingPath, eduName);
                ZiplibHelper.UnZip(args.FileName, eduPath, MyCoursewareVM.EduxFileKey);
                Edu.Instance.ImprotEdu(eduPath);
                Course.Instance.EduPath.Add(eduName);
                int eduIndex = Edu.Instance.CourseList.Count;
                bool isNotEmpty = !view.IsCanvasEmpty();
                for (int i = 0; i < Edu.Instance.CourseList[eduIndex - 1].PageList.Count; i++)
                {
                    if (isNotEmpty) view.bottomFuncControl.turnPageControl.AddPage();
                    isNotEmpty = true;
                    CourseBoard board = Course.Instance.CurrentBoard;
                    board.EduIndex = eduIndex;
                    board.EduPageIndex = i + 1;
                    board.DesingerCanvas.CreateEduDesignerItem(Edu.Instance.CourseList[eduIndex - 1].PageList[i].DesignerCanvas);
                }
            }
            else if (ext == "ppt" || ext == "pptx")
            {
                new PPTManage(args.FileName).Exportppt(args.ResId);
            }
            else
            {
                var canvas = args.DropBoard.DesingerCanvas;
                DesignerItemType itemType = DesignerItemType.Other;
                string source = args.FileName;
                string fileName = null;
                UIElement element = FileControlFactory.GetFileControl(args.FileName, ref itemType, ref source, ref fileName, BoardSave.GetInstance(Course.Instance).resourcepath);
                if (element == null) return;
                canvas.designerItemType = itemType;
                var item = canvas.CreateDesignerItem(element, source, SourceCategory.Layer);
                System.Windows.Controls.Canvas.SetLeft(item, args.DropPoint.X);
                System.Windows.Controls.Canvas.SetTop(item, args.DropPoint.Y);
            }
        }

        /// <summary>
        /// JPEG of the current page as shown (items and ink).
        /// </summary>
        public byte[] GetCurrentBorad()
        {
            return Utils.GetJpgImagenew(view.EditControl, 60);
        }

        /// <summary>
        /// Puts each picture (students' works, homework answers, phone uploads) on the current page
        /// as an item, remembering where it came from.
        /// </summary>
        public void InsertImageList(List<DisplayImg> images, SourceCategory category)
        {
            foreach (var image in images)
            {
                AddResourseImg(image, AddInWhichPage.Current, image.Name, category);
            }
        }

        /// <summary>
        /// Puts a picture on the board as an item; a picture whose file is missing is skipped.
        /// </summary>
        public void AddResourseImg(DisplayImg image, AddInWhichPage page, string name, SourceCategory category)
        {
            if (image == null || string.IsNullOrEmpty(image.Path) || !File.Exists(image.Path))
            {
                Logger.Log.Warning("插入的图片不存在：" + (image == null ? null : image.Path));
                return;
            }
            if (page == AddInWhichPage.NewPage)
            {
                view.bottomFuncControl.turnPageControl.AddPage();
            }
            var canvas = Course.Instance.CurrentBoard.DesingerCanvas;
            DesignerItemType itemType = DesignerItemType.Image;
            string source = image.Path;
            string fileName = name;
            UIElement element = FileControlFactory.GetFileControl(image.Path, ref itemType, ref source, ref fileName, GlobalConstant.ClassData_Pictures);
            if (element == null) return;
            canvas.designerItemType = itemType;
            canvas.CreateDesignerItem(element, source, category);
        }

        /// <summary>
        /// Makes a PPT slide picture the background of the current page. md5 identifies the PPT file
        /// the slide comes from.
        /// </summary>
        public void AddResourseForPPT(string imagePath, string md5 = null)
        {
            var board = Course.Instance.CurrentBoard;
            var picture = new BitmapImage();
            picture.BeginInit();
            picture.CacheOption = BitmapCacheOption.OnLoad;
            picture.UriSource = new Uri(imagePath, UriKind.Absolute);
            picture.EndInit();
            board.DesingerCanvas.Background = new ImageBrush(picture) { Stretch = Stretch.Uniform };
            board.BackgroundImagePath = imagePath;
            board.IsChangedBackground = true;
            board.DesingerCanvas.IsChanged = true;
            Logger.Log.Info("PPT 背景：{0} {1}", imagePath, md5);
        }

        /// <summary>
        /// Saves a picture received from the phone into the temporary picture folder; returns its
        /// path, or an empty string when it could not be saved.
        /// </summary>
        public string Saveimage(byte[] data)
        {
            try
            {
                if (!Directory.Exists(GlobalConstant.TempPicturePath))
                {
                    Directory.CreateDirectory(GlobalConstant.TempPicturePath);
                }
                string path = Path.Combine(GlobalConstant.TempPicturePath, GlobalConstant.Prefix_MobilePalatform + Guid.NewGuid().ToString("N") + ".jpg");
                File.WriteAllBytes(path, data);
                return path;
            }
            catch (Exception ex)
            {
                Logger.Log.Error("保存图片失败", ex);
                return string.Empty;
            }
        }
    }
}
