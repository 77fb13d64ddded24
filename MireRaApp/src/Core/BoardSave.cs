/*
 * Saves and loads a course as a folder of XML files: an imsmanifest file that lists the pages,
 * strokes, edus and course settings, one XML file per page under Pages, JPEG thumbnails under
 * Thumbnails and media under Resources. GetInstance keeps one BoardSave per Course, and the course
 * folders it reads and writes are derived from that course's RootPath and WorkingPath, so changing
 * either moves every derived path. Loading runs loadClassFiles, then LoadBoard for each page, then
 * GetBasicControl for each item, and GroupTheItems finally rebuilds groups. Saving runs SavePages,
 * which calls SaveEachPage for each changed page; SaveEachPage writes items through ToXElement and
 * each control's own Save. The LastRecord values kept at load and save are the baseline
 * CheckChangeStatus compares against to set the IsChanged flags that SavePages checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using MireRa.CommonUtils;
using System.Xml.Linq;
using MireRa.DrawingBoard.BasicElements.FileControls;
using MireRa.DrawingBoard.BasicElements.FileControls.FileInterface;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Core.PageManager;
using MireRa.DrawingBoard.Core.Model;
using MireRa.DrawingBoard.BasicElements.RichEditorBox.View;
using MireRa.DrawingBoard.BasicElements.Shapes.View;
using MireRa.DrawingBoard.BasicElements.Shapes.ViewModel;
using MireRa.DrawingBoard.Model.PlateControls;
using MireRa.DrawingBoard.BasicElements.PlateControls.View;
using MireRa.DrawingBoard.BasicElements.PlateControls.ViewModel;

using MireRa.DrawingBoard.Model;
using MireRa.DrawingBoard.BasicElements.FileControls.View;
using MireRa.DrawingBoard.Model.FileControls;
using MireRa.DrawingBoard.Interface;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Windows.Ink;
using System.Xml.Serialization;
using MireRa.Common;
using System.Windows.Controls;
using MireRa.DrawingBoard.Model.RichEditorBox;

namespace MireRa.Core
{
    /// <summary>
    /// Change notifications come from ObservableObject; in this class they are raised only by the
    /// TheCourse setter, once for each derived path name and once for the course itself.
    /// </summary>
    public class BoardSave : ObservableObject
    {
        #region - 单例模式 -
        /// <summary>
        /// 保存实例
        /// </summary>
        private static Dictionary<DrawingBoard.Core.PageManager.Course, BoardSave> SaveInstances = new Dictionary<DrawingBoard.Core.PageManager.Course, BoardSave>();
        /// <summary>
        /// 当前加载的课件
        /// </summary>
        private DrawingBoard.Core.PageManager.Course course;
        /// <summary>
        /// 加载的课件
        /// </summary>
        public DrawingBoard.Core.PageManager.Course TheCourse
        {
            get { return course; }
            set
            {
                // Assigning the same course again does nothing and raises no notifications;
                // object.Equals also copes with a null old or new value.
                if (object.Equals(this.course, value)) return;
                course = value;

                // Each path property below is recomputed from the course on every read, so
                // bindings must be told to re-read them when the course changes; these strings
                // must match the property names exactly or the notification reaches no binding.
                OnPropertyChanged("curDirectory");
                OnPropertyChanged("manifestpath");
                OnPropertyChanged("pagepath");
                OnPropertyChanged("edupath");
                OnPropertyChanged("thumbpath");
                OnPropertyChanged("resourcepath");
                OnPropertyChanged("BackgroundSource");
                OnPropertyChanged("imsmanifest");
                OnPropertyChanged("strokePath");

                // The auto-save paths share RootPath with the main paths but use the course's
                // AutoSavePath in place of WorkingPath.
                OnPropertyChanged("AutoSaveManifestPath");
                OnPropertyChanged("AutoSavePagePath");
                OnPropertyChanged("AutoSaveThumbPath");
                OnPropertyChanged("AutoSaveResourcePath");
                OnPropertyChanged("AutoSaveImsManifest");

                // workingdir and AutoSavedir are the raw sub-folder names the other paths are
                // built from, so they are notified too.
                OnPropertyChanged("workingdir");
                OnPropertyChanged("AutoSavedir");
                OnPropertyChanged("TheCourse");
            }
        }
        /// <summary>
        /// Filled once in the constructor and reused by SaveDesignerItemProperty as the fixed set
        /// of DesignerItem properties that are written as attributes for each item.
        /// </summary>
        private IEnumerable<PropertyInfo> propertiesforItem;
        /// <summary>
        /// 内部类序列化属性
        /// </summary>
        private string[] designerItemProperties = new string[]
        {
            "ChildTypeExtend",
            "Width",
            "Height",
            "ParentID",
            "IsGroup",
            "ShowDecorator",
            "HideDecoratorAlways",
            "ShowDragDecorator",
            "IsFixScale",
            "ShowCenterResizer",
            "ShowCornerResizer",
            "HideDecoratorAlways",
            "AllowedRotate",
            "AllowDrop",
            "IsPlateControl",
            "ItemName",
            "CanResizeHeight",
            "CanResizeWidth",
            "Frame",
             "CanCopy",
            "IsDragConnectionOver",
            "OriginalAngle",
            "ItemRect",
            "ID"
             

        };


        /// <summary>
        /// 系统背景图片
        /// </summary>
        List<string> BackgroundImages = new List<string>();
        /// <summary>
        /// 不存储 而且不可点击的控件
        /// </summary>
        DrawingBoard.Core.Model.DesignerItemType[] itemtypesfilter = new DrawingBoard.Core.Model.DesignerItemType[] {  DesignerItemType.Or, DesignerItemType.StraightRecliner, DesignerItemType.StraightLine, DesignerItemType.Eraser, DesignerItemType.Angle, DesignerItemType.Paint, DesignerItemType.Circle,};

        /// <summary>
        /// 单例
        /// </summary>
        private BoardSave()
        {
            // The query below keeps a DesignerItem property only if it is a value type or a string
            // and its name appears in designerItemProperties, so a name added to that array is
            // saved only when its type passes the first test; on load, SetPropertybyName restores
            // only the string, Boolean, Guid and Double ones.
            DesignerItem designerItem = new DrawingBoard.Core.DesignerItem();

            //Properties to include while serializing DesignerItems
          propertiesforItem = from x in typeof(DesignerItem).GetProperties()
                     where x.PropertyType.IsValueType || x.PropertyType.Name.ToUpper() == "string".ToUpper()
                     where designerItemProperties.Contains(x.Name)
                     select x;
        }

        /// <summary>
        /// 获得该课件的实例  两个画笔编辑相同课件才会导致错误
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static BoardSave GetInstance(DrawingBoard.Core.PageManager.Course c, bool IsPlay = false)
        {
            // A null course has no instance, so callers get null back instead of an exception.
            if (c == null)
            {
                return null;
            }

            // Instances are cached per course object, so later calls for the same course return
            // the same BoardSave with whatever state it already holds.
            if (SaveInstances.ContainsKey(c))
            {
                // In play mode no folders are created; in edit mode CheckDir runs on every lookup,
                // so course folders deleted in the meantime are created again.
                if (!IsPlay)
                {
                    SaveInstances[c].CheckDir();

                }
                return SaveInstances[c];
            }

            // The object initializer sets TheCourse, which raises the path notifications before
            // the instance is stored in the cache.
            SaveInstances.Add(c, new BoardSave() { TheCourse = c });

            // c is already known to be non-null here, so only IsPlay decides whether folders are
            // created for a new instance.
            if (c != null && !IsPlay)
            {
                SaveInstances[c].CheckDir();
            }
            return SaveInstances[c];
        }
        #endregion

        #region - 课件加载 -

        /// <summary>
        /// 加载课件
        /// </summary>
        /// <param name="dirpath">解压后的课件路径（文件夹路径）</param>
        /// <param name="IsPresenter"></param>
        /// <param name="targetdir">目标目录</param>
        /// <returns></returns>
        public DrawingBoard.Core.PageManager.Course loadClassFiles(string dirpath, bool IsPresenter, string targetdir = null)
        {
            //清除残留文件
            FileControlFactory.ResetCourseFile();

            // The factory's course files are reset first in every case; only a path whose file
            // name is the manifest file is then read, and for any other path TheCourse is returned
            // as it was.
            if (Path.GetFileName(dirpath) == "imsmanifest.xml.manifest")
            {
                XDocument imsdoc = XDocument.Load(dirpath);
                // The manifest's own folder; for C:\a\b\c\d\imsmanifest.xml.manifest this is
                // C:\a\b\c\d.
                string edupath = dirpath.Substring(0, dirpath.LastIndexOf("\\"));

                // Elements are matched by local name so the manifest's default namespace does not
                // matter; First throws if organizations or organization is missing, and that
                // exception leaves this method.
                XElement organization = imsdoc.Root.Elements().First(x => x.Name.LocalName == "organizations").Elements().First(x => x.Name.LocalName == "organization");

                // The title element must exist: FirstOrDefault returns null without it and reading
                // Value then throws.
                TheCourse.CourseName = organization.Elements().FirstOrDefault(x => x.Name.LocalName == "title").Value;
                // configs and its four child elements are looked up by plain name with no
                // namespace, the way SavePages writes them, and each of the four must be present.
                XElement config = organization.Element("configs");
                TheCourse.BackgroundMode = config.Element("backgroundMode").Value;
                string color = config.Element("backgroundColor").Value;
                // The text is the Color's own string form that SavePages wrote, such as #FFFFFFFF,
                // which ColorConverter parses back into a Color.
                TheCourse.BackgroundColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(color);
                TheCourse.WatermarkMode = config.Element("watermarkMode").Value;
                TheCourse.WatermarkPath = config.Element("watermarkPath").Value;

                string videoMode = config.Element("watermarkMode").Value;
                // RootPath is two folders above the manifest folder and WorkingPath is the last
                // two folder names: with the manifest folder C:\a\b\c\d, basedir is C:\a\b\c,
                // RootPath C:\a\b and WorkingPath c\d, so manifestpath (RootPath plus WorkingPath)
                // points back at the folder the manifest was read from. With fewer than three
                // backslashes LastIndexOf returns -1 and Substring throws.
                string basedir = edupath.Substring(0, edupath.LastIndexOf("\\"));
                TheCourse.RootPath = basedir.Substring(0, basedir.LastIndexOf("\\"));

                string[] segmentsOfDir = edupath.Split(new char[] { '\\' });
                int segCount = segmentsOfDir.Length;
                // Only the last two segments are joined; for C:\a\b\c\d they are c and d.
                TheCourse.WorkingPath = segmentsOfDir[segCount - 2] + "\\" + segmentsOfDir[segCount - 1];




                // i counts items from 1, while SavePages numbers stroke elements from 0, hence the
                // stroke + (i - 1) lookups below.
                int i = 1;
                // Existing pages and edu paths are cleared so the loaded manifest fully replaces
                // the course content instead of adding to it.
                TheCourse.BoardList.Clear();
                TheCourse.EduPath.Clear();

                //load strokes
                XElement strokes = organization.Element("strokes");
                // Edu paths are collected before any page is loaded because edu items on a page
                // are rebuilt by LoadBoard from Edu.Instance by index.
                foreach (var edu in organization.Element("edus").Elements().Where(x => x.Name.LocalName == "edu"))
                {
                    TheCourse.EduPath.Add(edu.Attribute("path").Value);
                }
                
                // This loop reads Course.Instance rather than TheCourse, so it sees the values
                // just set only when this BoardSave's course is the shared instance; each edu path
                // goes through PathInside, so an entry resolving outside the course folder throws
                // instead of being imported.
                foreach(var edu in DrawingBoard.Core.PageManager.Course.Instance.EduPath)
                {
                    Edu.Instance.ImprotEdu(PathInside(DrawingBoard.Core.PageManager.Course.Instance.RootPath+"\\"+DrawingBoard.Core.PageManager.Course.Instance.WorkingPath, edu));
                }
                
                // Items are read in document order, which is the board order SavePages wrote, so
                // page order survives a save and load.
                foreach (var item in organization.Elements().Where(x => x.Name.LocalName == "item"))
                {
                    DrawingBoard.Core.PageManager.CourseBoard page = new DrawingBoard.Core.PageManager.CourseBoard();
                    // SavePages writes a stroke element only for boards that have strokes, so a
                    // missing element leaves the new page with its default Strokes; the pen fields
                    // are read only when a stroke element exists.
                    if (strokes.Element("stroke" + (i - 1)) != null)
                    {
                        StrokeCollectionConverter converter = new StrokeCollectionConverter();
                        page.Strokes = converter.ConvertFromString(strokes.Element("stroke" + (i - 1)).Value) as StrokeCollection;
                        // The three pen fields are optional: if one element is missing the
                        // exception is swallowed and the fields read before it are kept.
                        try
                        {
                            page.PenSerial = item.Element("penserial").Value;
                            page.PenPageAddress = item.Element("penpageaddress").Value;
                            page.LastUpdateTime = item.Element("lastupdatetime").Value;
                        }
                        catch
                        {

                        }
                    }
                    // The page is in BoardList before LoadBoard runs, and LoadBoard copies
                    // TheCourse.BoardCount into its ThumbnailsNumber.
                    TheCourse.BoardList.Add(page);

                    i++;
                    // The page file is named by identifierref, so page_3 reads Pages\page_3.xml;
                    // PathInside throws for a reference that resolves outside the Pages folder,
                    // and FirstNode passes the Page root element to LoadBoard.
                    XDocument boarddoc = XDocument.Load(PathInside(pagepath, item.Attribute("identifierref").Value + ".xml"));
                    // Scale factors of 1 are passed, and LoadBoard returns the same page object
                    // with its canvas, items and ThumbnailsNumber set, which then names the
                    // thumbnail files below.
                    page = LoadBoard(boarddoc.FirstNode as XElement, page, 1, 1, IsPresenter);
                    string thumbname = "page_" + page.ThumbnailsNumber + ".jpg";
                    string bthumbname = "page_big_" + page.ThumbnailsNumber + ".jpg";
                    // Presentation mode skips thumbnails; in edit mode the small one is resized to
                    // the ThumbnailImage size, and the large one, if its file exists, is kept as
                    // bytes in ByteBoard, which SavePages later writes back unchanged.
                    if (!IsPresenter)
                    {

                        try
                        {
                            page.ThumbnailImage = LoadImage(thumbpath + "\\" + thumbname);
                            if (File.Exists(thumbpath + "\\" + bthumbname))
                            {

                                page.ByteBoard = Utils.Bitmapimagetobytearray(LoadNormalImage(thumbpath + "\\" + bthumbname));
                            }

                        }
                        catch
                        {
                        }
                    }

                }
                // After loading, the first page is selected; BoardIndex is 1-based.
                TheCourse.BoardIndex = 1;
            }
            return TheCourse;
        }

        /// <summary>
        /// 调整大小
        /// </summary>
        /// <param name="image"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static Bitmap ResizeImage(System.Drawing.Image image, int width, int height)
        {
            // Draws the whole source into a bitmap of exactly width by height, stretching rather
            // than keeping the aspect ratio: 800×600 into 160×90 scales by 5 horizontally and
            // about 6.7 vertically. The caller owns the returned Bitmap.
            Bitmap bmp = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.DrawImage(image, new System.Drawing.Rectangle(0, 0, width, height), new System.Drawing.Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
            }
            return bmp;
        }
        /// <summary>
        /// 按大小缩放
        /// </summary>
        /// <param name="imgFile"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static byte[] ResizeImageBySize(string imgFile, int width, int height)
        {
            // Any failure, such as a missing or unreadable file, returns null instead of throwing;
            // the source bitmap is disposed before encoding, which releases its lock on the file.
            try
            {
                Bitmap bi = new Bitmap(imgFile);
                float scaleRadio = ((float)bi.Width) / ((float)bi.Height);
                Bitmap newBi = ResizeImage(bi, width, height);
                bi.Dispose();
                MemoryStream ms = new MemoryStream();
                string fileName = System.IO.Path.GetTempPath();
                // The result is always JPEG bytes, whatever the source format was.
                newBi.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                byte[] imgData = ms.ToArray();
                ms.Dispose();
                return imgData;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// 加载缩略图
        /// </summary>
        /// <param name="filePath">图片路径</param>
        /// <returns>BitmapImage</returns>
        private BitmapImage LoadImage(string filePath)
        {

            // Resizes to the ThumbnailImage constants and converts the result; any failure yields
            // null, which loadClassFiles stores as the page's ThumbnailImage.
            try
            {
                return Utils.ByteToBitmapImage(ResizeImageBySize(filePath, (int)ThumbnailImage.ThumbnailImageWidth, (int)ThumbnailImage.ThumbnailImageHeight));
            }
            catch (System.Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// 加载原图
        /// </summary>
        /// <param name="filePath">图片路径</param>
        /// <returns>BitmapImage</returns>
        private BitmapImage LoadNormalImage(string filePath)
        {

            try
            {
                // Reads the file bytes and converts them at full size; any failure yields null.
                return Utils.ByteToBitmapImage(Utils.ReadFile(filePath));
            }
            catch (System.Exception e)
            {
                return null;
            }
        }
        #endregion

        #region - 课件解压 -
        /// <summary>
        /// 解压课件压缩包
        /// </summary>
        /// <param name="sourcePath">课件压缩包路径</param>
        /// <param name="targetdir">目标目录</param>
        /// <returns></returns>
        public string UnzipEduPackage(string sourcePath, string targetdir)
        {
            // With no target folder, the package is unpacked into the current manifest folder.
            if (string.IsNullOrEmpty(targetdir))
            {
                targetdir = manifestpath;
            }
            // Setting RootPath moves every derived path, such as manifestpath, pagepath and
            // resourcepath, under targetdir from here on.
            TheCourse.RootPath = targetdir;
            // A failure to create the folder is only logged, and the unzip is still attempted.
            try
            {
                if (!Directory.Exists(targetdir))//创建新路径
                {
                    Directory.CreateDirectory(targetdir);
                }
            }
            catch (Exception ex)
            {

                MireRa.CommonUtils.Logger.Log.Error(ex);
            }
            // Returns the folder the package was extracted to, which is now also the course's
            // RootPath.
            ZiplibHelper.UnZip(sourcePath, targetdir, "");
            return targetdir;

        }
        #endregion

        #region - 课件转换 -

        /// <summary>
        /// Reads the background attributes that SaveBackground wrote. Each is checked on its own,
        /// so if several are present a later one overrides BackgroundImagePath, and the canvas is
        /// painted white only when none is present.
        /// </summary>
        private void SetBackground(DrawingBoard.Core.PageManager.CourseBoard page, DesignerCanvas designer, XElement rootelement)
        {
            try
            {
                // The attribute holds a Color's string form such as #FF00FF00; text that
                // ColorConverter cannot parse throws, is logged, and the attributes after it are
                // then not applied.
                if (rootelement.Attribute("BackgroundColor") != null)//背景为颜色
                {
                    designer.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(rootelement.Attribute("BackgroundColor").Value));
                }
                if (rootelement.Attribute("BackgroundImage") != null)//背景为自定义图片
                {
                    // Only the file name is kept and rebased onto the resource folder, so the
                    // directory part stored in the attribute is ignored.
                    string image = Path.GetFileName(rootelement.Attribute("BackgroundImage").Value);
                    page.BackgroundImagePath = BackgroundSource + "\\" + image;
                    // The image is registered once in ExternFileSources; the Contains check
                    // prevents duplicate entries when several pages use the same image.
                    if (!FileControlFactory.ExternFileSources.Contains(image))
                    {
                        FileControlFactory.ExternFileSources.Add(image);
                    }



                }
                if (rootelement.Attribute("ThemeImage") != null)//背景为系统自带图片
                {
                    // Theme images are looked up in the application's Images\Theme folder, again
                    // by file name only.
                    page.BackgroundImagePath = GlobalConstant.ApplicationRootPath + "\\Images\\Theme\\" + Path.GetFileName(rootelement.Attribute("ThemeImage").Value);
                }
                if (rootelement.Attribute("BackgroundColor") == null && rootelement.Attribute("BackgroundImage") == null && rootelement.Attribute("ThemeImage") == null)//背景默认无背景（无背景图）
                {
                    designer.Background = new SolidColorBrush(Colors.White);

                }
            }
            catch (Exception e)
            {

                MireRa.CommonUtils.Logger.Log.Error(e);
            }

        }



        /// <summary>
        /// 将节点属性设置到一个实体中
        /// </summary>
        /// <param name="entity">实体</param>
        /// <param name="temp">属性节点</param>
        /// <param name="attributes">为null则全设置</param>
        private void SetPropertybyName(object entity, XElement temp, string[] attributes)
        {
            // A null entity does nothing; with a null name list, every attribute on the element is
            // tried as a property name.
            if (entity == null) return;
            if (attributes == null)
            {
                attributes = temp.Attributes().Select(x => x.Name.LocalName).ToArray();
            }
            var properties = entity.GetType().GetProperties().ToList();
            foreach (var name in attributes)
            {
                try
                {
                    // Properties are resolved by exact name; a name the type lacks, or one missing
                    // from the element, is logged at info level and skipped.
                    PropertyInfo propertyInfo = entity.GetType().GetProperty(name);
                    if (propertyInfo != null)
                    {
                        if (temp.Attributes().Count(x => x.Name == name) > 0)
                        {
                            string att = temp.Attribute(name).Value;
                            // Only string, Boolean, Guid and Double properties are written; any
                            // other type, such as the enum ChildTypeExtend, is left as it is,
                            // which is why LoadBoard parses ChildTypeExtend separately.
                            if (propertyInfo.PropertyType.Name.ToUpper() == "string".ToUpper())
                            {
                                propertyInfo.SetValue(entity, att, null);
                            }
                            else if (propertyInfo.PropertyType.Name.ToUpper() == "boolean".ToUpper())
                            {
                                // bool.Parse accepts true or false in any letter case, which
                                // matches the lowercase text XAttribute writes for bool values;
                                // other text throws and is logged for this name only, and the loop
                                // goes on.
                                bool bol = bool.Parse(att);
                                propertyInfo.SetValue(entity, bol, null);
                            }
                            else if (propertyInfo.PropertyType.Name.ToUpper() == "guid".ToUpper())
                            {
                                // ID is never overwritten here because LoadBoard already created
                                // the item with the saved Guid.
                                if (name == "ID") continue;
                                Guid id = Guid.Parse(att);
                                propertyInfo.SetValue(entity, id, null);
                            }
                            else if (propertyInfo.PropertyType.Name.ToUpper() == "double".ToUpper())
                            {
                                // Numeric values such as Width and Height arrive here as text
                                // written by XAttribute and are parsed back to double.
                                double data = double.Parse(att);
                                propertyInfo.SetValue(entity, data, null);
                            }
                        }
                        else
                        {
                            Logger.Log.Info("所选节点不包括此属性:" + name);
                        }

                    }
                    else
                    {
                        Logger.Log.Info("对象无此属性:" + name);
                    }
                }
                catch (Exception e)
                {
                    Logger.Log.Error(e);
                }
            }

        }

        /// <summary>
        /// 设置组件调整位置大小的相关属性
        /// </summary>
        /// <param name="temp"></param>
        /// <param name="item"></param>
        private void SetDesignerItemProperty(XElement temp, DrawingBoard.Core.DesignerItem item)
        {
            // SetPropertybyName already catches errors per property; this catch also keeps any
            // other failure from stopping the item load.
            try
            {
                SetPropertybyName(item, temp, designerItemProperties);
            }
            catch (Exception e)
            {
                Logger.Log.Error("设置item属性失败", e);
            }
        }

        /// <summary>
        /// 加载编辑区数据
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rootNode"></param>
        private void LoadCanvasData(DrawingBoard.Core.PageManager.CourseBoard page, XElement rootNode)
        {
            // These page attributes are read in order, and the first missing required one throws;
            // the error is logged and every field after it on this page stays unset, including the
            // optional IsChangedBackground and ThemeIndex.
            try
            {
                // Enum.Parse takes the enum name that SavePageData wrote for PlateStyleType.
                page.DesingerCanvas.PlateStyleType = (PlateStyleType)Enum.Parse(typeof(PlateStyleType), rootNode.Attribute("PlateStyleType").Value);
                page.PageComment = rootNode.Attribute("PageComment").Value;
                page.PageName = rootNode.Attribute("PageName").Value;
                page.EduIndex = Int32.Parse(rootNode.Attribute("EduIndex").Value);
                page.EduPageIndex = Int32.Parse(rootNode.Attribute("EduPageIndex").Value);

                if(rootNode.Attribute("IsChangedBackground")!=null)
                {
                    page.IsChangedBackground = bool.Parse(rootNode.Attribute("IsChangedBackground").Value);
                }
                //加载动画
                page.DesingerCanvas.AnimationName = rootNode.Attribute("AnimationName").Value;
                //加载背景绘制模式
                page.DesingerCanvas.FillBrushType = rootNode.Attribute("FillBrushType").Value;

                // On a plate page the plate's title follows the page name.
                if (page.DesingerCanvas.PlateControlInfo != null)
                {
                    page.DesingerCanvas.PlateControlInfo.TitleText = page.PageName;
                }

                if (rootNode.Attribute("ThemeIndex") != null)
                {
                    // ThemeIndex belongs to the course but is stored on every page, so the last
                    // page loaded decides its value.
                    TheCourse.ThemeIndex = int.Parse(rootNode.Attribute("ThemeIndex").Value);

                }
            }
            catch (Exception e)
            {
                Logger.Log.Error("加载页面错误", e);
            }
        }

        /// <summary>
        /// 加载排列相关属性
        /// </summary>
        /// <param name="temp"></param>
        /// <param name="item"></param>
        private void SetArrangementModel(XElement temp, DrawingBoard.Core.DesignerItem item)
        {
            // A fresh ArrangementModel is assigned first, so the item has one even on failure.
            // Width and Height are parsed as uint: a value like 120.5 or -3 throws, the fields
            // after it keep their defaults, and only an info line is logged.
            try
            {
                item.ItemArrangementModel = new ArrangementModel();
                item.ItemArrangementModel.RotateAngle = Double.Parse(temp.Attribute("RotateAngle").Value);
                string x = temp.Attribute("LocationX").Value;
                string y = temp.Attribute("LocationY").Value;
                string width = temp.Attribute("Width").Value;
                string height = temp.Attribute("Height").Value;
                string zindex = temp.Attribute("ZIndex").Value;
                item.ItemArrangementModel.LocationX = Double.Parse(x);
                item.ItemArrangementModel.LocationY = Double.Parse(y);
                item.ItemArrangementModel.Width = uint.Parse(width);
                item.ItemArrangementModel.Height = uint.Parse(height);
                item.ItemArrangementModel.ZIndex = Int32.Parse(zindex);
            }
            catch
            {
                Logger.Log.Info("加载排列属性出错");
            }
        }

        /// <summary>
        /// 获得组件内容
        /// </summary>
        /// <param name="designer"></param>
        /// <param name="temp"></param>
        /// <param name="item"></param>
        /// <param name="type"></param>
        public void GetBasicControl(DrawingBoard.Core.DesignerCanvas designer, XElement temp, DrawingBoard.Core.DesignerItem item, string type, bool IsPresent, bool IsCopy)
        {
            // Marks the item as being built from saved data before anything else runs.
            item.IsItemLoad = true;
            try
            {
                // Animations are restored first; a failure is logged and the control is still
                // built.
                LoadAnimation(designer, temp, item, IsPresent, IsCopy);
            }
            catch (Exception e)
            {

                Logger.Log.Error(e);
            }
            // Presentation mode switches the whole canvas to Playing, not just this item.
            if (IsPresent)
            {
                designer.DisplayMode = DisplayMode.Playing;
            }
            // For file-based types PathInside is called only for its check: a Content name
            // resolving outside the Resources folder throws here, before any control is created.
            if (type == "Image" || type == "Flash" || type == "Audio" || type == "Media" || type == "Other"
                || ((type == "PlateImage" || type == "PlateMedia") && (temp.FirstNode as XElement).Attribute("PlateControlType") == null))
            {
                PathInside(resourcepath, (temp.FirstNode as XElement).Attribute("Content").Value);
            }
            // type is the ChildTypeExtend attribute text; a value matching no case leaves
            // item.Content unset.
            switch (type)
            {
                case "Shape":
                
                    // Shape and Line controls rebuild themselves from the first child element, and
                    // their view models are then pointed at the hosting item.
                    CommonShape commonShape = new CommonShape();
                    item.ChildTypeExtend = DesignerItemType.Shape;
                    IElementControl ie = commonShape.Load((XElement)temp.FirstNode);
                    ((ie as CommonShape).DataContext as CommonShapeViewModel).Item = item;
                    item.Content = ie;
                    break;
                case "Line":
                    TwoNodeLine lineControl = new TwoNodeLine();
                    item.ChildTypeExtend = DesignerItemType.Line;
                    IElementControl line = lineControl.Load((XElement)temp.FirstNode);
                    (((line) as TwoNodeLine).DataContext as NodeLineViewModel).Item = item;
                    item.Content = line;
                    break;
                case "Image":

                    // The five file cases Image, Flash, Audio, Media and Other do the same work:
                    // create the control for the full resource path using the ChildTypeExtend that
                    // LoadBoard set, link it to the item, bind a FileModel holding that path, and
                    // pass the bare resource name to the control through IResource.
                    item.Content = FileControlFactory.GetOldControl(resourcepath + "\\" + (temp.FirstNode as XElement).Attribute("Content").Value, item.ChildTypeExtend);
                    FileControlFactory.SetFileParent(item.Content as UIElement, item, item.ChildTypeExtend);
                    FileModel fmodel=new FileModel();
                    fmodel.SourcePath=resourcepath + "\\" + (temp.FirstNode as XElement).Attribute("Content").Value;
                    item.ImagePath = fmodel.SourcePath;
                    Control imgControl=item.Content as Control;
                    if(imgControl!=null)
                    {
                        imgControl.DataContext=fmodel;
                        (imgControl as IResource).ResourceName=(temp.FirstNode as XElement).Attribute("Content").Value;
                    }
                    break;
                case "Flash":
                 
                    item.Content = FileControlFactory.GetOldControl(resourcepath + "\\" + (temp.FirstNode as XElement).Attribute("Content").Value, item.ChildTypeExtend);
                    FileControlFactory.SetFileParent(item.Content as UIElement, item, item.ChildTypeExtend);
                    FileModel fmodel1 = new FileModel();
                    fmodel1.SourcePath = resourcepath + "\\" + (temp.FirstNode as XElement).Attribute("Content").Value;
                    item.ImagePath = fmodel1.SourcePath;
                    Control imgControl1 = item.Content as Control;
                    if (imgControl1 != null)
                    {
                        imgControl1.DataContext = fmodel1;
                        (imgControl1 as IResource).ResourceName = (temp.FirstNode as XElement).Attribute("Content").Value;
                    }

                    break;
                case "Audio":

                    item.Content = FileControlFactory.GetOldControl(resourcepath + "\\" + (temp.FirstNode as XElement).Attribute("Content").Value, item.ChildTypeExtend);
                    FileControlFactory.SetFileParent(item.Content as UIElement, item, item.ChildTypeExtend);

                    FileModel fmodel2 = new FileModel();
                    fmodel2.SourcePath = resourcepath + "\\" + (temp.FirstNode as XElement).Attribute("Content").Value;
                    item.ImagePath = fmodel2.SourcePath;
                    Control imgControl2 = item.Content as Control;
                    if (imgControl2 != null)
                    {
                        imgControl2.DataContext = fmodel2;
                        (imgControl2 as IResource).ResourceName = (temp.FirstNode as XElement).Attribute("Content").Value;
                    }

                    break;
                case "Media":

                    item.Content = FileControlFactory.GetOldControl(resourcepath + "\\" + (temp.FirstNode as XElement).Attribute("Content").Value, item.ChildTypeExtend);
                    FileControlFactory.SetFileParent(item.Content as UIElement, item, item.ChildTypeExtend);

                    FileModel fmodel3 = new FileModel();
                    fmodel3.SourcePath = resourcepath + "\\" + (temp.FirstNode as XElement).Attribute("Content").Value;
                    item.ImagePath = fmodel3.SourcePath;
                    Control imgControl3 = item.Content as Control;
                    if (imgControl3 != null)
                    {
                        imgControl3.DataContext = fmodel3;
                        (imgControl3 as IResource).ResourceName = (temp.FirstNode as XElement).Attribute("Content").Value;
                    }

                    break;
                case "Other":

                    item.Content = FileControlFactory.GetOldControl(resourcepath + "\\" + (temp.FirstNode as XElement).Attribute("Content").Value, item.ChildTypeExtend);
                    FileControlFactory.SetFileParent(item.Content as UIElement, item, item.ChildTypeExtend);

                    FileModel fmodel5 = new FileModel();
                    fmodel5.SourcePath = resourcepath + "\\" + (temp.FirstNode as XElement).Attribute("Content").Value;
                    item.ImagePath = fmodel5.SourcePath;
                    Control imgControl5 = item.Content as Control;
                    if (imgControl5 != null)
                    {
                        imgControl5.DataContext = fmodel5;
                        (imgControl5 as IResource).ResourceName = (temp.FirstNode as XElement).Attribute("Content").Value;
                    }

                    break;
                case "TextEditor":
                    // Text is restored into a new RTBText from the first child element; in
                    // presentation mode its RichTextBox is made read-only so it cannot be typed
                    // into during playback.
                    RTBText rtb = new RTBText(40, 40);
                    item.ChildTypeExtend = DesignerItemType.TextEditor;
                    RTBText richText = rtb.Load((XElement)temp.FirstNode) as RTBText;
                    RichTextBox richTextBox = richText.Content as RichTextBox;
                    if (IsPresent)
                    {
                        richTextBox.IsReadOnly = true;
                    }
                    item.Content = richText;
                    RTBTextDataModel viewModel = new RTBTextDataModel() { };

                    rtb.DataContext = viewModel;
                    // A loaded text item starts out of edit mode.
                    item.IsEditing = false;
                    break;
                case "PlateContent":
                case "PlateImage":
                case "PlateMedia":
                    // All three plate types start from a new PlateControl; it is replaced by the
                    // loaded one in the PlateContent branch and the branch for elements carrying
                    // PlateControlType.
                    PlateControl plateControl = new PlateControl();

                    (temp.FirstNode as XElement).SetAttributeValue("IsPresent", IsPresent);

                    // IsPresent is put on the child element just above so PlateControl.Load can
                    // read it and is removed after the branch, leaving the element as it was; this
                    // matters because LoadBoard keeps the same element as LastRecordProperty.
                    if (type == "PlateContent")
                    {

                        plateControl = plateControl.Load((XElement)temp.FirstNode) as PlateControl;
                        item.Content = plateControl;
                        var plateVM = (plateControl.DataContext as PlateControlViewModel);


                        if (IsPresent)
                        {
                            plateVM.RecVisibility = Visibility.Hidden;
                            // The editable text is expected at index 1 of the Grid inside the
                            // PlateTextControl; in presentation mode it becomes read-only and the
                            // plate's rectangle is hidden.
                            RichTextBox plateContent = ((plateControl.Content as PlateTextControl).Content as Grid).Children[1] as RichTextBox;
                            if (plateContent != null)
                            {
                                plateContent.IsReadOnly = true;
                            }
                        }
                        if ((temp.FirstNode as XElement).Attribute("IsPlateControlCopy").Value == "false")
                        {
                        }
                        plateControl.DataContext = plateVM;

                    }
                    else if ((temp.FirstNode as XElement).Attribute("PlateControlType") == null)
                    {

                        // A PlateImage or PlateMedia element without PlateControlType is loaded
                        // like a file control, and its FileModel also receives the item's
                        // ArrangementModel.
                        string js = (temp.FirstNode as XElement).Attribute("Content").Value;
                        item.Content = FileControlFactory.GetOldControl(resourcepath + "\\" + (temp.FirstNode as XElement).Attribute("Content").Value, item.ChildTypeExtend);
                        FileModel fmodel4 = new FileModel();
                        fmodel4.ArrangeVM = item.ItemArrangementModel;
                        fmodel4.SourcePath = resourcepath + "\\" + js;
                        Control preFormControl = item.Content as Control;
                        if (preFormControl != null)
                        {
                            preFormControl.DataContext = fmodel4;

                        }
                        FileControlFactory.SetFileParent(item.Content as UIElement, item, item.ChildTypeExtend);
                    }
                    else
                    {
                        // Otherwise the plate is rebuilt by PlateControl.Load from the element,
                        // with the rectangle hidden in presentation mode.
                        plateControl = plateControl.Load((XElement)temp.FirstNode) as PlateControl;
                        item.Content = plateControl;
                        var plateVM = (plateControl.DataContext as PlateControlViewModel);

                        if (IsPresent)
                        {
                            plateVM.RecVisibility = Visibility.Hidden;
                        }

                        plateControl.DataContext = plateVM;
                    }




                    (temp.FirstNode as XElement).Attribute("IsPresent").Remove();


                    break;

                case "MathFomulor":
                    item.ChildTypeExtend = DesignerItemType.MathFomulor;
                    // MathLoad is a static hook assigned outside this class; if it is not set,
                    // formula items load with no content.
                    if (MathLoad != null)
                    {
                        item.Content = MathLoad(temp.FirstNode as XElement, IsPresent);
                    }
                    item.IsEditing = false;

                    break;


            }



        }

        /// <summary>
        /// Static, so one loader serves every BoardSave; it receives the formula element and the
        /// presentation flag and returns the content for the item.
        /// </summary>
        public static Func<XElement, bool, object> MathLoad;

        /// <summary>
        /// 拼接课件目录下的路径，并确认结果位于该目录内
        /// </summary>
        /// <param name="baseDir">课件目录</param>
        /// <param name="name">相对路径</param>
        /// <returns></returns>
        private static string PathInside(string baseDir, string name)
        {
            // Joins the two parts, then compares the fully resolved result with the resolved base
            // folder plus a trailing backslash, ignoring case: with base C:\c and name ..\x.xml
            // the full path C:\x.xml does not start with C:\c\, so InvalidDataException is thrown.
            // The trailing backslash keeps a sibling such as C:\c2 from passing. The unresolved
            // joined string is what is returned.
            string combined = baseDir + "\\" + name;
            string root = Path.GetFullPath(baseDir + "\\");
            if (!root.EndsWith("\\"))
            {
                root += "\\";
            }
            string full = Path.GetFullPath(combined);
            if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException("Path outside the package: " + name);
            }
            return combined;
        }



        /// <summary>
        /// 加载动画
        /// </summary>
        /// <param name="designer"></param>
        /// <param name="temp"></param>
        /// <param name="item"></param>
        /// <param name="IsPresent"></param>
        /// <param name="IsCopy"></param>
        private static void LoadAnimation(DrawingBoard.Core.DesignerCanvas designer, XElement temp, DrawingBoard.Core.DesignerItem item, bool IsPresent, bool IsCopy)
        {
            // Works in two modes: without IsCopy it creates animations from the item's existing
            // ItemAnimationNameModel; with IsCopy it rebuilds them from the saved Animations
            // element. LoadBoard always passes true, so loading a page uses the saved element.
            try
            {
                if (IsCopy == false)
                {
                    if (item == null || item.ItemAnimationNameModel == null)
                        return;
                    AnimationModel animationModel = new AnimationModel();
                    // The value 无 marks that no animation of this kind is set.
                    if (item.ItemAnimationNameModel.ShowUpName != "无")
                    {
                        animationModel = new AnimationModel();
                        animationModel.AnimationType = AnimationType.ShowUp;
                        animationModel.AnimationName = item.ItemAnimationNameModel.ShowUpName;
                        animationModel.AnimationItem = item;
                        animationModel.ItemName = item.ItemName;
                        // A show-up animation is numbered one past the AnimationIndex of the last
                        // entry in the canvas list, or 1 if the list is empty; a last index of 4
                        // gives 5.
                        int index = 0;
                        if (designer.AnimationService.ListAnimationModel.Count > 0)
                        {
                            index = designer.AnimationService.ListAnimationModel[designer.AnimationService.ListAnimationModel.Count - 1].AnimationIndex + 1;
                        }
                        else
                        {
                            index = 1;
                        }
                        animationModel.AnimationIndex = index;
                        designer.AnimationService.CreateAnimation(animationModel);
                    }
                    if (item.ItemAnimationNameModel.StressName != "无")
                    {
                        animationModel = new AnimationModel();
                        animationModel.AnimationType = AnimationType.Stress;
                        animationModel.AnimationName = item.ItemAnimationNameModel.StressName;
                        animationModel.AnimationItem = item;
                        animationModel.ItemName = item.ItemName;
                        // Stress and disappear use the same rule, except that an empty list leaves
                        // AnimationIndex at the AnimationModel default.
                        if (designer.AnimationService.ListAnimationModel.Count > 0)
                        {
                            animationModel.AnimationIndex = designer.AnimationService.ListAnimationModel[designer.AnimationService.ListAnimationModel.Count - 1].AnimationIndex + 1;
                        }

                        designer.AnimationService.CreateAnimation(animationModel);
                    }
                    if (item.ItemAnimationNameModel.DisapperName != "无")
                    {
                        animationModel = new AnimationModel();
                        animationModel.AnimationType = AnimationType.Disapper;
                        animationModel.AnimationName = item.ItemAnimationNameModel.DisapperName;
                        animationModel.AnimationItem = item;
                        animationModel.ItemName = item.ItemName;
                        if (designer.AnimationService.ListAnimationModel.Count > 0)
                        {
                            animationModel.AnimationIndex = designer.AnimationService.ListAnimationModel[designer.AnimationService.ListAnimationModel.Count - 1].AnimationIndex + 1;
                        }
                        designer.AnimationService.CreateAnimation(animationModel);
                    }

                }
                else
                {
                    // The name model is replaced first and filled from the saved entries, so an
                    // item without an Animations element ends with an empty model.
                    item.ItemAnimationNameModel = new DrawingBoard.Model.AnimationNameModel() { };

                    if (temp.Nodes().Select(x => x as XElement).Count(x => x.Name == "Animations") > 0)
                    {
                        // Only the last Animations child is read if there are several.
                        foreach (var ylement in temp.Nodes().Select(x => x as XElement).Last(x => x.Name == "Animations").Nodes().Select(x => x as XElement))
                        {
                            string animationType = ylement.Attribute("AnimationType").Value;
                            string animationName = ylement.Attribute("AnimationName").Value;
                            string AnimationIndex = ylement.Attribute("AnimationIndex").Value;
                            string ItemName = "";
                            if (ylement.Attribute("ItemName") != null)
                            {
                                ItemName = ylement.Attribute("ItemName").Value;
                            }
                            // Type names are parsed ignoring case; an unknown name throws, which
                            // stops the remaining entries and is logged.
                            AnimationType theAnimationType = (AnimationType)Enum.Parse(typeof(AnimationType), animationType, true);

                            AnimationModel animationModel
                                = new AnimationModel()
                                {
                                    AnimationName = animationName,
                                    AnimationIndex = Int32.Parse(AnimationIndex),
                                    AnimationType = theAnimationType,
                                    ItemName = ItemName,
                                    AnimationItem = item,
                                };
                            designer.AnimationService.CreateAnimation(animationModel);
                            // ItemName is taken from each entry in turn, so the last one wins, and
                            // an entry without the attribute sets it to empty.
                            item.ItemName = ItemName;
                            switch (theAnimationType)
                            {
                                case AnimationType.ShowUp:
                                    // In presentation mode an item with a show-up animation starts
                                    // hidden so the animation can reveal it.
                                    item.Visibility = IsPresent ? Visibility.Hidden : item.Visibility;

                                    item.ItemAnimationNameModel.ShowUpName = animationName;
                                    break;
                                case AnimationType.Disapper:
                                    item.ItemAnimationNameModel.DisapperName = animationName;

                                    break;
                                case AnimationType.Stress:
                                    item.ItemAnimationNameModel.StressName = animationName;

                                    break;
                                default: break;
                            }
                        }
                    }


                }
            }
            catch (Exception e)
            {
                Logger.Log.Error("LoadAnimation 加载动画错误" + e.Message);
            }

        }

        /// <summary>
        /// 组合子项目
        /// </summary>
        /// <param name="root"></param>
        /// <param name="designer"></param>
        private void GroupTheItems(XElement root, DrawingBoard.Core.DesignerCanvas designer)
        {
            // Picks the elements marked IsGroup="true", the lowercase form XAttribute writes for
            // bool, and rebuilds each as a group; this runs after every item is already on the
            // canvas.
            foreach (var ele in from x in root.Nodes().Select(x => x as XElement) where x.Attribute("IsGroup") != null && x.Attribute("IsGroup").Value == "true" && (x.Attribute("ParentID") != null || (x.Attribute("ParentID").Value == Guid.Empty.ToString())) select x)//groupitem
            {

                DoGroupItems(root, designer, ele);
            }

        }

        /// <summary>
        /// 做组合
        /// </summary>
        /// <param name="xe"></param>
        /// <param name="designer"></param>
        /// <param name="ele"></param>
        private void DoGroupItems(XElement xe, DrawingBoard.Core.DesignerCanvas designer, XElement ele)
        {
            try
            {
                string id = ele.Attribute("ID").Value;
                var children = from z in xe.Nodes().Select(x => x as XElement) where z.Attribute("ParentID") != null && z.Attribute("ParentID").Value == id select z;

                // Finds the loaded item with the group's ID; First throws if there is none, which
                // is logged and ends this group.
                DesignerItem item = designer.Children.OfType<DesignerItem>().First(x => x.ID.ToString() == id);
                item.AllowedRotate = false;
                // The group turns off rotation, keeps its aspect ratio in ItemSacle (200×100 gives
                // 2) and gets an empty Canvas as content.
                item.IsGroup = true;
                item.ItemSacle = item.Width / item.Height;
                item.ChildTypeExtend = DesignerItemType.GroupItem;
                Canvas canvas = new Canvas();
                item.Content = canvas;
                // Children are found on the canvas by their ParentID, not by XML nesting.
                foreach (DesignerItem i in designer.Children.OfType<DesignerItem>().Where(x => x.ParentID.ToString() == id))
                {
                    if (i.IsGroup == false)
                    {
                        if (item.OrgGroupScaleList == null)
                            item.OrgGroupScaleList = new Dictionary<DesignerItem, List<double>>();
                        // Each plain child stores four ratios against the group: width, height,
                        // left offset and top offset; a 50×20 child at (150,75) in a 200×100 group
                        // at (100,50) gives 0.25, 0.2, 0.25 and 0.25. Adding the same child twice
                        // throws and is logged.
                        List<double> p = new List<double>();
                        var k = designer.GetBoundingRectangle(i);
                        // ItemRect is refreshed from the canvas for each child.
                        i.ItemRect = k;
                        p.Add(i.Width / item.Width);
                        p.Add(i.Height / item.Height);
                        p.Add((Canvas.GetLeft(i) + (i.Width - i.Width) / 2 - Canvas.GetLeft(item)) / item.Width);

                        p.Add((Canvas.GetTop(i) + (i.Height - i.Height) / 2 - Canvas.GetTop(item)) / item.Height);
                        item.OrgGroupScaleList.Add(i, p);

                    }
                    else
                    {
                        // A nested group is handled by recursing on its own XML element, found by
                        // matching ID.
                        if (xe.Nodes().Select(X => X as XElement).FirstOrDefault(x => x.Attribute("ID").Value == i.ID.ToString()) != null)
                        {
                            DoGroupItems(xe, designer, xe.Nodes().Select(x => x as XElement).FirstOrDefault(x => x.Attribute("ID").Value == i.ID.ToString()));

                        }


                    }

                }


            }
            catch (Exception e)
            {
                Logger.Log.Error(e);
            }



        }




        /// <summary>
        /// 课件保存物理地址/课件工作目录
        /// </summary>
        string curDirectory => TheCourse.RootPath;
        /// <summary>
        /// 课件工作子目录
        /// </summary>
        string workingdir => TheCourse.WorkingPath;
        /// <summary>
        /// 课件工作目录
        /// </summary>
        string manifestpath => curDirectory + "\\" + workingdir ;
        /// <summary>
        /// 课件页目录
        /// </summary>
        string pagepath =>  manifestpath+ "\\Pages";
        ///课件物理路径下的Edu路径
        string edupath => manifestpath + "\\Edu";
        ///课件物理路径下的缩略图路径
        public string thumbpath => manifestpath + "\\Thumbnails";
        ///课件物理路径下的文件资源
        public string resourcepath => manifestpath + "\\Resources";
        ///课件物理路径下的imsmanifest
        string imsmanifest => manifestpath + "\\imsmanifest.xml.manifest";

        /// <summary>
        /// datapath and themepath depend on the process's current directory, not on the course.
        /// </summary>
        string datapath => Directory.GetCurrentDirectory() + "\\Data";
        string themepath => Directory.GetCurrentDirectory() + "\\Images\\Theme\\";
        /// <summary>
        /// strokePath lies in the same folder as manifestpath.
        /// </summary>
        string strokePath => curDirectory + "\\" + workingdir + "\\strokes.dat";

        /// <summary>
        /// The auto-save paths mirror the main ones under RootPath plus AutoSavePath.
        /// </summary>
        string AutoSavedir => TheCourse.AutoSavePath;
        string AutoSaveManifestPath => curDirectory + "\\" + AutoSavedir;
        string AutoSavePagePath => AutoSaveManifestPath + "\\Pages";
        public string AutoSaveThumbPath => AutoSaveManifestPath + "\\Thumbnails";
        public string AutoSaveResourcePath => AutoSaveManifestPath + "\\Resources";
        string AutoSaveImsManifest => AutoSaveManifestPath + "\\imsmanifest.xml.manifest";

        /// <summary>
        /// 生成imsmanifest文件
        /// </summary>
        /// <returns></returns>
        private string CreateManifestXml()
        {
            // Builds the manifest skeleton as text. SavePages then finds its parts by position, so
            // this order must hold: metadata first, organizations second, resources last, and
            // title as the first child of organization.
            StringBuilder xmlstr = new StringBuilder();
            xmlstr.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone =\"no\"?>");
            xmlstr.AppendLine("<manifest identifier = \"LMSTestPackage_T-01b\" version = \"1.0\"");
            xmlstr.AppendLine("xmlns=\"http://www.imsglobal.org/xsd/imscp_v1p1\"");
            xmlstr.AppendLine("xmlns:adlcp=\"http://www.adlnet.org/xsd/adlcp_v1p3\"");
            xmlstr.AppendLine("xmlns:adlseq=\"http://www.adlnet.org/xsd/adlseq_v1p3\"");
            xmlstr.AppendLine("xmlns:adlnav=\"http://www.adlnet.org/xsd/adlnav_v1p3\"");
            xmlstr.AppendLine("xmlns:imsss=\"http://www.imsglobal.org/xsd/imsss\"");
            xmlstr.AppendLine("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"");
            xmlstr.AppendLine("xsi:schemaLocation=\"http://www.imsglobal.org/xsd/imscp_v1p1 imscp_v1p1.xsd");
            xmlstr.AppendLine("http://www.adlnet.org/xsd/adlcp_v1p3 adlcp_v1p3.xsd");
            xmlstr.AppendLine("http://www.adlnet.org/xsd/adlseq_v1p3 adlseq_v1p3.xsd");
            xmlstr.AppendLine("http://www.adlnet.org/xsd/adlnav_v1p3 adlnav_v1p3.xsd");
            xmlstr.AppendLine("http://www.imsglobal.org/xsd/imsss imsss_v1p0.xsd\">");
            xmlstr.AppendLine("<metadata>");
            xmlstr.AppendLine("<schema>ADL SCORM</schema>");
            xmlstr.AppendLine("<schemaversion>2004 4th Edition</schemaversion>");
            xmlstr.AppendLine("</metadata>");
            xmlstr.AppendLine("<organizations default=\"DMCE\">");
            xmlstr.AppendLine("<organization identifier=\"DMCE\">");
            // The course name is escaped because it goes into raw XML text; A&B becomes A&amp;B.
            xmlstr.AppendLine("<title>" + System.Security.SecurityElement.Escape(TheCourse.CourseName) + "</title>");
            // Records the running assembly's version and the configured software version.
            xmlstr.AppendLine("<AppVersion>" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString() + "</AppVersion>");
            xmlstr.AppendLine("<SoftWareVersion>" + AppConfig.SoftwareVersion + "</SoftWareVersion>");

            xmlstr.AppendLine("<imsss:sequencing>");
            xmlstr.AppendLine("<imsss:controlMode choice=\"true\" choiceExit=\"true\" flow=\"true\" forwardOnly=\"false\"/>");
            xmlstr.AppendLine("</imsss:sequencing>");
            xmlstr.AppendLine("</organization>");
            xmlstr.AppendLine("</organizations>");
            xmlstr.AppendLine("<resources>");
            xmlstr.AppendLine("</resources>");
            xmlstr.AppendLine("</manifest>");
            return xmlstr.ToString();
        }


        /// <summary>
        /// Writes the whole course in order: the manifest, thumbnails of changed pages, the XML of
        /// changed pages, then removal of snap files. It needs the folders from CheckDir and a
        /// BoardIndex that points at an existing page.
        /// </summary>
        public void SavePages()
        {
            // Marking the current page as changed makes sure it is always rewritten, whatever
            // CheckChangeStatus last found.
            this.TheCourse.CurrentBoard.DesingerCanvas.IsChanged = true;
            // The manifest is rebuilt from scratch on each save; a failed delete is only logged.
            if (File.Exists(imsmanifest))
            {
                try
                {
                    File.Delete(imsmanifest);
                }
                catch (Exception e)
                {

                    Logger.Log.Error(e);
                }
            }
            File.AppendAllText(imsmanifest, CreateManifestXml(), Encoding.UTF8);
            XDocument doc = XDocument.Load(imsmanifest);
            // The root's second node is organizations, whose first child is organization; res is
            // resources, the last node.
            XElement xe = ((doc.Root.FirstNode.NextNode as XElement).FirstNode as XElement);
            XElement c1 = xe.Nodes().ElementAt(0) as XElement;
            var res = doc.Root.LastNode as XElement;
            // A null name is stored as empty, since XElement.SetValue throws on null.
            if (TheCourse.CourseName == null)
            {
                TheCourse.CourseName = string.Empty;
            }
            c1.SetValue(TheCourse.CourseName);

            XElement configs = new XElement("configs");
            // These settings come from the shared Course.Instance, not from TheCourse.
            configs.Add(new XElement("backgroundMode", DrawingBoard.Core.PageManager.Course.Instance.BackgroundMode));
            configs.Add(new XElement("backgroundColor", DrawingBoard.Core.PageManager.Course.Instance.BackgroundColor));
            configs.Add(new XElement("watermarkMode", DrawingBoard.Core.PageManager.Course.Instance.WatermarkMode));
            configs.Add(new XElement("watermarkPath", DrawingBoard.Core.PageManager.Course.Instance.WatermarkPath));
            xe.Add(configs);
            //videos
            XElement videos = new XElement("videos");
            foreach (var video in DrawingBoard.Core.PageManager.Course.Instance.VideoList)
            {
                // Each video keeps its path as element text and its duration, index and image path
                // as attributes.
                XElement videonode = new XElement("video", video.VideoPath, new XAttribute("duration", video.Duration), new XAttribute("index", video.Index), new XAttribute("imgPath", video.ImgPath));
                videos.Add(videonode);

            }
            xe.Add(videos);

            XElement edus = new XElement("edus");
            foreach (var edu in DrawingBoard.Core.PageManager.Course.Instance.EduPath)
            {
                XElement edunode = new XElement("edu", new XAttribute("path", edu.ToString()));
                edus.Add(edunode);

            }
            xe.Add(edus);
            //strokes.xml
            int i = 0;
            // Stroke elements are numbered by board position from 0 and written only for boards
            // that have strokes, so numbers can skip; loadClassFiles counts items from the same
            // position to match them.
            XElement strokes = new XElement("strokes");
            xe.Add(strokes);
            foreach (DrawingBoard.Core.PageManager.CourseBoard coursePage in DrawingBoard.Core.PageManager.Course.Instance.BoardList)
            {
                //stroke
                if (coursePage.Strokes.Count > 0)
                {
                    StrokeCollectionConverter converter = new StrokeCollectionConverter();
                    // StrokeCollectionConverter turns the strokes into a string form that
                    // ConvertFromString reads back on load.
                    string strokesText = (string)converter.ConvertTo(coursePage.Strokes, typeof(string));
                    XElement stroke = new XElement("stroke" + i, strokesText);
                    strokes.Add(stroke);
                }

                XNamespace ns = @"http://www.adlnet.org/xsd/adlcp_v1p3";
                // identifierref page_N ties the item to Pages\page_N.xml and to the page_N
                // thumbnail files, N being the board's ThumbnailsNumber.
                XElement ch = new XElement("item",
                    new XAttribute("identifier", "DC-" + coursePage.PageGuid),//objective综合标识
                    new XAttribute("identifierref", "page_" + coursePage.ThumbnailsNumber),
                    new XElement("title", coursePage.PageName),
                    new XElement("penserial", coursePage.PenSerial),
                    new XElement("penpageaddress", coursePage.PenPageAddress),
                    new XElement("lastupdatetime", coursePage.LastUpdateTime));
                xe.Add(ch);

                // One resource per page lists the file-control resources it uses by file name
                // under Resources/.
                XElement r = new XElement("resource",
                              new XAttribute("identifier", "page_" + coursePage.ThumbnailsNumber),
                          new XAttribute(ns + "scormType", "sco"),
                          new XAttribute("type", "webcontent"),
                          new XAttribute((XNamespace)XNamespace.Xmlns + "adlcp", ns));
                //每个页面的资源
                foreach (DrawingBoard.Core.DesignerItem item in (coursePage.DesingerCanvas).Children.OfType<DrawingBoard.Core.DesignerItem>())
                {
                    object content = item.Content;

                    if (content is UserControl && content is IFileControl)
                    {
                        IFileModel vm = (content as UserControl).DataContext as IFileModel;
                        r.Add(
                         new XElement("file",
                            new XAttribute("herf", "Resources/" + Path.GetFileName(vm.SourcePath))));

                    }
                }
                res.Add(r);
                i++;
            }


            doc.Save(imsmanifest);

            // BoardIndex is set to each page in turn (1-based) so it is current while its
            // thumbnail is written, then restored to lastindex, which must be a valid page number.
            int lastindex = TheCourse.BoardIndex;
            for (int index = 0; index < TheCourse.BoardList.Count; index++)
            {

                //生成缩略图
                TheCourse.BoardIndex = index + 1;
                var page = TheCourse.BoardList[index];
                string filepath = thumbpath + "\\page_" + page.ThumbnailsNumber + ".jpg";
                string bfilepath = thumbpath + "\\page_big_" + page.ThumbnailsNumber + ".jpg";
                // Thumbnails are written only for changed pages or when the small file is missing;
                // the small one is the stored ThumbnailImage resized, the big one is the raw
                // ByteBoard bytes, and a failure of either is logged while the loop goes on.
                if (page.DesingerCanvas.IsChanged || !File.Exists(filepath))
                {
                    (page.DesingerCanvas).UpdateLayout();
                    (page.DesingerCanvas).Focus();

                    try
                    {

                        SaveToImage(TheCourse.BoardList[index].ThumbnailImage, filepath, System.Drawing.Imaging.ImageFormat.Jpeg);
                        SaveToBigImage(TheCourse.BoardList[index].ByteBoard, bfilepath);

                    }
                    catch (System.Exception ex)
                    {

                        MireRa.CommonUtils.Logger.Log.Error("保存缩略图失败", ex);
                    }
                }


            }
            DrawingBoard.Core.PageManager.CourseBoard currentboard = TheCourse.BoardList[lastindex - 1];
            TheCourse.BoardIndex = lastindex;
            currentboard.DesingerCanvas.UpdateLayout();
            currentboard.DesingerCanvas.Focus();

            GC.Collect();
            GC.Collect(1);
            GC.Collect(2);



            //     保存完整的页信息 
            for (int pageIndex = 0; pageIndex < TheCourse.BoardList.Count; pageIndex++)
            {
                DrawingBoard.Core.PageManager.CourseBoard page = TheCourse.BoardList[pageIndex];
                string pagename = pagepath + "\\page_" + page.DesingerCanvas.LastRecordIndex.ToString() + "snap.xml";
                // Page files are rewritten only when changed or missing; SaveEachPage clears
                // IsChanged and refreshes the LastRecord values as it goes.
                string pagefile = pagepath + "\\page_" + page.ThumbnailsNumber + ".xml";

                //只有修改后才存
                if (page.DesingerCanvas.IsChanged || !File.Exists(pagefile))
                {
                    if (File.Exists(pagefile))
                    {
                        File.Delete(pagefile);
                    }
                    // Each page file has a Page root holding the page attributes and one
                    // DesignerItem child per saved item.
                    XDocument doc1 = new XDocument(
                  new XDeclaration("1.0", "UTF-8", null),
                  new object[] { new XElement("Page") });
                    XElement root = (doc1.FirstNode as XElement);
                    SaveEachPage(page, root);
                    doc1.Save(pagefile);
                }
            }

            //删除快照
            foreach (var file in Directory.GetFiles(thumbpath))
            {
                // Any file whose name contains snap is removed from Thumbnails, and below from
                // Pages, once the full save is done.
                if (Path.GetFileName(file).Contains("snap"))
                {
                    File.Delete(file);
                }

            }

            //删除快照
            foreach (var file in Directory.GetFiles(pagepath))
            {
                if (Path.GetFileName(file).Contains("snap"))
                {
                    File.Delete(file);
                }

            }


            // LastRecordIndex is reset to the page's ThumbnailsNumber, which must be an integer
            // string; LoadBoard sets it that way.
            foreach (var page in TheCourse.BoardList)
            {
                page.DesingerCanvas.LastRecordIndex = int.Parse(page.ThumbnailsNumber);
            }

        }

        /// <summary>
        /// 清空目录
        /// </summary>
        /// <param name="path"></param>
        private void ClearPath(string path)
        {
            // Deletes the files directly inside path, clearing a read-only flag first; subfolders
            // are left alone, and the first failure is logged and stops the rest.
            try
            {
                if (Directory.Exists(path))
                {
                    foreach (var file in Directory.GetFiles(path))
                    {
                        if (File.Exists(file))
                        {
                            FileInfo fileInfo = new FileInfo(file);
                            if (fileInfo.Attributes.ToString().IndexOf("ReadOnly") != -1)
                            {
                                fileInfo.Attributes = FileAttributes.Normal;
                            }
                            File.Delete(file);
                        }
                    }
                }
            }
            catch (Exception e)
            {

                Logger.Log.Error("清空文件夹失败", e);
            }
        }

        /// <summary>
        /// 背景路径
        /// </summary>
        private string BackgroundSource => resourcepath;

        /// <summary>
        /// 保存每页到xml
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rootNode"></param>
        /// <returns></returns>
        public XElement SaveEachPage(DrawingBoard.Core.PageManager.CourseBoard page, XElement rootNode,bool IsPresenter=false)
        {

            // Page attributes and background go on rootNode before any item. With IsPresenter true
            // the page is written without touching IsChanged or the LastRecord values, so
            // CheckChangeStatus keeps comparing against the last real save.
            SavePageData(page, rootNode);
            SaveBackground(page, rootNode);
            if(!IsPresenter)
            {
                page.DesingerCanvas.IsChanged = false;
                page.DesingerCanvas.LastRecordCount = page.DesingerCanvas.Children.Count;
                page.DesingerCanvas.LastRecordComment = page.PageComment;

            }

            foreach (DrawingBoard.Core.DesignerItem item in (page.DesingerCanvas).Children.OfType<DrawingBoard.Core.DesignerItem>())
            {
                XElement child = new XElement("DesignerItem");
                // ToXElement returns the element it was given, so posiNode is child itself,
                // already holding the arrangement values; with a null ItemArrangementModel it
                // returns null, and adding null to rootNode adds nothing.
                XElement posiNode = ToXElement(item.ItemArrangementModel, child);

                // An item whose content is a UserControl is saved with its control data; if the
                // control's Save returns null, the item is left out of the page.
                object content = (item.Content as UserControl);
                if (content != null)
                {
                    object vm = (item.Content as UserControl).DataContext;
                    if (content is IElementControl)
                    {
                        XElement elemData = (content as IElementControl).Save(child);
                        if (elemData == null) continue;
                        child.Add(elemData);
                    }
                    // Item properties are added after the arrangement values, and ToXElement skips
                    // names already present, so the arrangement's Width and Height are the ones
                    // kept.
                    SaveDesignerItemProperty(item, child);
                    if(!IsPresenter)
                    item.LastRecordProperty = child;

                    rootNode.Add(posiNode);

                }
                else
                {
                    // Groups have no UserControl content, so only their properties and animations
                    // are saved; their children are saved as separate items that point to them
                    // through ParentID.
                    if (item.ChildTypeExtend == DesignerItemType.GroupItem)
                    {
                        SaveDesignerItemProperty(item, child);
                        if(!IsPresenter)
                        item.LastRecordProperty = child;

                        rootNode.Add(posiNode);
                    }
                    else if (item.ChildTypeExtend == DesignerItemType.Eduelement|| item.ChildTypeExtend == DesignerItemType.EduHtmlelement)
                    {
                        // Edu items save only the page's edu indexes and their type, which
                        // LoadBoard uses as 1-based indexes into Edu.Instance; items of any other
                        // type without UserControl content are not saved.
                        child.Add(new XAttribute("NewEduIndex", page.EduIndex));
                        child.Add(new XAttribute("NewEduPageIndex", page.EduPageIndex));


                        child.Add(new XAttribute("ChildTypeExtend", item.ChildTypeExtend));
                        rootNode.Add(child);
                    }



                }
            }


            return rootNode;

        }



        private void SavePageData(DrawingBoard.Core.PageManager.CourseBoard page, XElement rootNode)
        {
            // The attribute names here must match the ones LoadCanvasData reads back.
            rootNode.Add(new XAttribute("PlateStyleType", page.DesingerCanvas.PlateStyleType));
            rootNode.Add(new XAttribute("PageName", page.PageName));
            rootNode.Add(new XAttribute("PageComment", page.PageComment));
            rootNode.Add(new XAttribute("PageStyleType", page.DesingerCanvas.PlateStyleType));
            //存储动画
            rootNode.Add(new XAttribute("AnimationName", page.DesingerCanvas.AnimationName));
            //存储背景绘制模式
            rootNode.Add(new XAttribute("FillBrushType", page.DesingerCanvas.FillBrushType));
            // bool.ToString gives True or False, which bool.Parse accepts on load.
            rootNode.Add(new XAttribute("IsChangedBackground", page.IsChangedBackground.ToString()));

            //存储版块数据，如果不是版块则其值为EduIndex=0,EduPageIndex=0
            rootNode.Add(new XAttribute("EduIndex", page.EduIndex));
            rootNode.Add(new XAttribute("EduPageIndex", page.EduPageIndex));
            //存储主题序列
            rootNode.Add(new XAttribute("ThemeIndex", TheCourse.ThemeIndex));


        }



        /// <summary>
        /// 保存页面背景设置到文件
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rootNode"></param>
        private void SaveBackground(DrawingBoard.Core.PageManager.CourseBoard page, XElement rootNode)
        {
            // Solid colors store the Color's string form; image brushes store BackgroundImagePath,
            // as a theme image when its folder path contains Theme and as a custom image
            // otherwise. Other brushes, a null Background or a null image path store nothing,
            // which SetBackground loads as white.
            System.Windows.Media.Brush bgbursh = page.DesingerCanvas.Background;
            if (bgbursh is SolidColorBrush)
            {
                rootNode.Add(new XAttribute("BackgroundColor", (page.DesingerCanvas.Background as SolidColorBrush).Color));

            }
            if (bgbursh is ImageBrush)
            {
                string value = string.Empty;
                if (page.BackgroundImagePath != null)
                {
                    value = page.BackgroundImagePath;
                    if (!Path.GetDirectoryName(value).Contains("Theme"))//来自定义图片路径
                    {
                        rootNode.Add(new XAttribute("BackgroundImage", value));
                    }
                    else
                    {
                        rootNode.Add(new XAttribute("ThemeImage", value));
                    }
                }

            

            }
        }

        /// <summary>
        /// 将获取的组件属性根节点保存绑定到节点
        /// </summary>
        /// <param name="pageitem"></param>
        /// <param name="xe"></param>
        private void SaveDesignerItemProperty(DesignerItem pageitem, XElement xe)
        {
            // Adds the selected item properties, then an Animations element with every animation
            // in the canvas list whose AnimationItem is this item, but only when there is at least
            // one. The item's visual parent must be a DesignerCanvas, since that canvas supplies
            // the animation list.
            ToXElement(pageitem, xe, propertiesforItem);

            XElement animationNodes = new XElement("Animations");

            DesignerCanvas designerCanvas = System.Windows.Media.VisualTreeHelper.GetParent(pageitem) as DesignerCanvas;
            foreach (AnimationModel animationModel in designerCanvas.AnimationService.ListAnimationModel.Where(x => x.AnimationItem == pageitem))
            {
                XElement animationNode = new XElement("Animation");
                ToXElement(animationModel, animationNode);
                animationNodes.Add(animationNode);
            }
            if (designerCanvas.AnimationService.ListAnimationModel.Count(x => x.AnimationItem == pageitem) > 0)
            {
                xe.Add(animationNodes);
            }
        }


        /// <summary>
        /// Creates the working folder and its Pages, Resources, Thumbnails and Edu subfolders when
        /// missing; the first failure is logged and the later folders are not created.
        /// </summary>
        private void CheckDir()
        {
            try
            {
                if (!Directory.Exists(curDirectory + "\\" + workingdir))
                {

                    Directory.CreateDirectory(curDirectory + "\\" + workingdir);
                }
                if (!Directory.Exists(pagepath))
                {

                    Directory.CreateDirectory(pagepath);
                }
                if (!Directory.Exists(resourcepath))
                {

                    Directory.CreateDirectory(resourcepath);
                }
                if (!Directory.Exists(thumbpath))
                {

                    Directory.CreateDirectory(thumbpath);
                }
                if (!Directory.Exists(edupath))
                {

                    Directory.CreateDirectory(edupath);
                }
            }
            catch (Exception e)
            {

                Logger.Log.Error(e);
            }

        }

        #endregion

        #region - 课件加载 -

        /// <summary>
        /// 加载一课件里的每一个页 
        /// </summary>
        /// <param name="xd">XML材料</param>
        /// <param name="page">依托页</param>
        /// <param name="perwidth">解析后的宽度倍数</param>
        /// <param name="perheight">解析后的高度倍数</param>
        /// <param name="IsPresenter">是否播放</param>
        /// <returns></returns>
        public DrawingBoard.Core.PageManager.CourseBoard LoadBoard(XElement xd, DrawingBoard.Core.PageManager.CourseBoard page, double perwidth, double perheight, bool IsPresenter = true, bool IsCopy = false)
        {
            // Builds a new canvas for the page from one Page element and returns the same page
            // object, or null when a child is not a DesignerItem or any step throws.
            try
            {
                DrawingBoard.Core.DesignerCanvas designer = new DrawingBoard.Core.DesignerCanvas();
                if (IsPresenter)
                {
                    designer.DisplayMode = DisplayMode.Playing;
                }
                // The page gets the new canvas before anything else, since LoadCanvasData writes
                // through page.DesingerCanvas.
                page.DesingerCanvas = designer;
                //根背景加载
                SetBackground(page, designer, xd);

                //加载designcavanvas 
                LoadCanvasData(page, xd);

                // Every child must be a DesignerItem element; the first other element resets the
                // factory's course files and abandons the whole page.
                foreach (XElement temp in xd.Nodes())
                {

                    if (temp.Name == "DesignerItem")//控件元素类型
                    {

                        string type = temp.Attribute("ChildTypeExtend").Value;

                        if (type == "Eduelement" || type == "EduHtmlelement")
                        {
                            // Edu items are rebuilt from the edus imported earlier: NewEduIndex 2
                            // with NewEduPageIndex 3 selects CourseList[1].PageList[2].
                            int edubigindex = Convert.ToInt32(temp.Attribute("NewEduIndex").Value);
                            int edupageindex = Convert.ToInt32(temp.Attribute("NewEduPageIndex").Value);
                            designer.CreateEduDesignerItem(Edu.Instance.CourseList[edubigindex - 1].PageList[edupageindex - 1].DesignerCanvas);
                        }
                        else
                        {

                            // The saved Guid becomes the item's ID, which group children refer to
                            // through ParentID.
                            DrawingBoard.Core.DesignerItem item = new DrawingBoard.Core.DesignerItem(Guid.Parse(temp.Attribute("ID").Value));
                            // The item is on the canvas before its layout, content and properties
                            // are built.
                            designer.Children.Add(item);
                            SetArrangementModel(temp, item);
                            // ChildTypeExtend is set from the type name before GetBasicControl,
                            // which passes it to the file control factory.
                            item.ChildTypeExtend = (DesignerItemType)Enum.Parse(typeof(DesignerItemType), temp.Attribute("ChildTypeExtend").Value, false);
                            // IsCopy true makes LoadAnimation rebuild animations from the saved
                            // Animations element.
                            GetBasicControl(designer, temp, item, type, IsPresenter, true);

                            // Saved item properties are applied after the content exists.
                            SetDesignerItemProperty(temp, item);

                            SetPlay(IsPresenter, item);

                            // The loaded element becomes the baseline CheckChangeStatus compares
                            // against; copies do not get one.
                            if (IsCopy == false)
                                item.LastRecordProperty = temp;
                        }
                    }
                    else
                    {
                        //初始化失败
                        Logger.Log.Warning("未知错误，加载已停止");
                        FileControlFactory.ResetCourseFile();
                        return null;
                    }

                }

                // Groups are rebuilt only once every item is on the canvas, because group children
                // are found among them by ParentID.
                GroupTheItems(xd, designer);

                //保存第一次记录
               page.DesingerCanvas.LastRecordCount = page.DesingerCanvas.Children.Count;
                // The first baseline: child count and comment as loaded.
                page.DesingerCanvas.LastRecordComment = page.PageComment;
                // The background baseline is the image path for an image brush and the brush's
                // string form otherwise, the same forms CheckChangeStatus compares.
                if ((page.DesingerCanvas.Background) is ImageBrush)
                {
                    page.DesingerCanvas.LastRecordBackground = page.BackgroundImagePath;
                }
                else
                {
                    page.DesingerCanvas.LastRecordBackground = page.DesingerCanvas.Background.ToString();
                }

                // ThumbnailsNumber and LastRecordIndex both come from TheCourse.BoardCount at the
                // time this page is loaded.
                page.ThumbnailsNumber = TheCourse.BoardCount.ToString();
                page.DesingerCanvas.LastRecordIndex = TheCourse.BoardCount;
                return page;
            }
            catch (Exception e)
            {
                Logger.Log.Error(e);
                return null;
            }


        }

        /// <summary>
        /// 放映时将放映无效化
        /// </summary>
        /// <param name="IsPresenter"></param>
        /// <param name="item"></param>
        private void SetPlay(bool IsPresenter, DrawingBoard.Core.DesignerItem item)
        {
            // In presentation mode, items whose type is not in itemtypesfilter stop taking hit
            // tests and focus, while the filtered types stay clickable; every item loses rotation,
            // drop and decorators and shows a hand cursor.
            if (IsPresenter)
            {

                if (!itemtypesfilter.Contains(item.ChildTypeExtend))
                {
                    item.IsHitTestVisible = false;
                    item.ShowDecorator = false;

                    item.Focusable = false;
                }
                item.AllowedRotate = false;
                item.AllowDrop = false;
                item.ShowDecorator = false;
                item.HideDecoratorAlways = true;
                item.ShowDragDecorator = false;
                item.Cursor = Cursors.Hand;

            }

        }
        #endregion

        #region 公有方法

        /// <summary>
        /// 类序列化
        /// </summary>
        /// <param name="element"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        private static XElement ToXElement(object entity, XElement element, IEnumerable<PropertyInfo> properties = null)
        {
            // Returns null for a null entity, otherwise the same element after adding attributes
            // to it.
            if (entity == null) return null;
            if (properties == null)
            {
                // By default all public value-type and string properties are written, ordered by
                // name so the attribute order stays the same between runs.
                properties = from x in entity.GetType().GetProperties()
                             where x.PropertyType.IsValueType || x.PropertyType.Name.ToUpper() == "string".ToUpper()
                             orderby x.Name
                             select x;
            }

            XAttribute attatch = null;
            object value = null;

            foreach (PropertyInfo propertyInfo in properties)
            {
                try
                {
                    value = propertyInfo.GetValue(entity, null);
                    // Null values and names already on the element are skipped, so the first
                    // writer of a name wins.
                    if (value == null) continue;
                    if (element.Attribute(propertyInfo.Name) != null) continue;
                    // XAttribute formats the value itself, e.g. bool as lowercase true and Guid in
                    // its hyphenated form; a property whose getter throws is skipped.
                    attatch = new XAttribute(propertyInfo.Name, value);
                    element.Add(attatch);

                }
                catch { }

            }
            return element;
        }
        #endregion


        #region 类序列化 备用

        /// <summary>
        /// 将一个对象序列化为XML字符串
        /// </summary>
        /// <param name="o">要序列化的对象</param>
        /// <param name="encoding">编码方式</param>
        /// <returns>序列化产生的XML字符串</returns>
        private static string XmlSerialize(object o, Encoding encoding)
        {
            // Serializes the object into memory, then reads it back as text with the same
            // encoding.
            using (MemoryStream stream = new MemoryStream())
            {
                XmlSerializeInternal(stream, o, encoding);
                stream.Position = 0;
                using (StreamReader reader = new StreamReader(stream, encoding))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// 序列化对象到流
        /// </summary>
        private static void XmlSerializeInternal(Stream stream, object o, Encoding encoding)
        {
            if (o == null)
                throw new ArgumentNullException("o");
            if (encoding == null)
                throw new ArgumentNullException("encoding");

            // XmlSerializer works from the object's runtime type; output is indented with four
            // spaces and CRLF line breaks.
            XmlSerializer serializer = new XmlSerializer(o.GetType());

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.NewLineChars = "\r\n";
            settings.Encoding = encoding;
            settings.IndentChars = "    ";

            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                serializer.Serialize(writer, o);
                writer.Close();
            }
        }
        #endregion

        #region - 图片截取处理 -

        private static void SaveToImage(System.Windows.FrameworkElement p_FrameworkElement, int p_Width, int p_Height, string p_FileName, System.Drawing.Imaging.ImageFormat imagetype)
        {

            // An element not yet laid out has zero size and produces no file.
            if (p_FrameworkElement.ActualWidth == 0 || p_FrameworkElement.ActualHeight == 0)
            {
                return;
            }
            // Renders the element at 96 DPI, one pixel per device-independent unit, encodes it as
            // BMP in memory and hands it to PicSized, which stretches it to 640×480 and saves it.
            var rtb = new System.Windows.Media.Imaging.RenderTargetBitmap((int)p_FrameworkElement.ActualWidth,
                (int)p_FrameworkElement.ActualHeight, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
            rtb.Render(p_FrameworkElement);


            System.Windows.Media.Imaging.BmpBitmapEncoder bitmapEncoder = new System.Windows.Media.Imaging.BmpBitmapEncoder();
            using (MemoryStream ms = new MemoryStream())
            {
                bitmapEncoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(rtb));
                bitmapEncoder.Save(ms);
                PicSized(new System.Drawing.Bitmap(ms), p_FileName, 640, 480, imagetype);
                ms.Close();
            }
            rtb.Clear();
            rtb = null;
            GC.Collect();
        }

        private static void SaveToImage(System.Windows.Media.Imaging.BitmapImage rtb, string p_FileName, System.Drawing.Imaging.ImageFormat imagetype)
        {

            // A null image is replaced by an empty BitmapImage before encoding.
            if (rtb == null)
                rtb = new BitmapImage();

            System.Windows.Media.Imaging.BmpBitmapEncoder bitmapEncoder = new System.Windows.Media.Imaging.BmpBitmapEncoder();
            using (MemoryStream ms = new MemoryStream())
            {
                bitmapEncoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(rtb));
                bitmapEncoder.Save(ms);
                // The image is stretched to the ThumbnailImage size and saved in the given format.
                PicSized(new System.Drawing.Bitmap(ms), p_FileName, (int)ThumbnailImage.ThumbnailImageWidth, (int)ThumbnailImage.ThumbnailImageHeight, imagetype);
                ms.Close();
            }
            rtb = null;
            GC.Collect();
        }


        private static void SaveToBigImage(byte[] bs, string p_FileName)
        {
            // The bytes are written as they are; in SavePages, a null array or an IO failure is
            // caught by the surrounding try.
            File.WriteAllBytes(p_FileName, bs);
        }

        /// <summary>
        /// 图片大小设置
        /// </summary>
        /// <param name="originBmp"></param>
        /// <param name="reSizePicPath"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="format"></param>
        private static void PicSized(System.Drawing.Bitmap originBmp, string reSizePicPath, int width, int height, System.Drawing.Imaging.ImageFormat format)
        {
            //创建位图   
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height);
            //设置画布   
            System.Drawing.Graphics drawImage = System.Drawing.Graphics.FromImage(bitmap);
            drawImage.InterpolationMode =
             System.Drawing.Drawing2D.InterpolationMode.High;
            // The later SmoothingMode assignment replaces this one.
            drawImage.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            drawImage.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            //高质量
            drawImage.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            // Stretches the whole source over the full target size without keeping the aspect
            // ratio, then saves it.
            drawImage.DrawImage(originBmp, new System.Drawing.Rectangle(0, 0, width, height), new System.Drawing.Rectangle(0, 0, originBmp.Width, originBmp.Height), System.Drawing.GraphicsUnit.Pixel);
            bitmap.Save(reSizePicPath, format);
            drawImage.Dispose();
            bitmap.Dispose();

            // originBmp is disposed here, so callers must not use it afterwards.
            originBmp.Dispose();


        }

        #endregion

        #region - 未保存检查 -

        /// <summary>
        /// 检查当前页是否做了改变
        /// </summary>
        /// <returns></returns>
        public void CheckChangeStatus(DrawingBoard.Core.PageManager.CourseBoard coursePage)
        {
            // This namespace declaration is removed from both strings before comparing, so a
            // difference only in that declaration does not count as a change.
            string good = " xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"";//去掉重复样式
            if (coursePage == null)
            {
                return;
            }
            // Checks run cheapest first and stop at the first difference: comment, child count,
            // background, then each item's serialized form; results go to the current board of
            // Course.Instance, which need not be coursePage.
            if (coursePage.DesingerCanvas.LastRecordComment != coursePage.PageComment)
            {
                DrawingBoard.Core.PageManager.Course.Instance.CurrentBoard.DesingerCanvas.IsChanged = true;
                return;
            }
            if (coursePage.DesingerCanvas.LastRecordCount != coursePage.DesingerCanvas.Children.Count)
            {
                DrawingBoard.Core.PageManager.Course.Instance.CurrentBoard.DesingerCanvas.IsChanged = true;
                return;
            }
            if ((coursePage.DesingerCanvas.Background) is ImageBrush)
            {
                if (coursePage.DesingerCanvas.LastRecordBackground != coursePage.BackgroundImagePath)
                {
                    DrawingBoard.Core.PageManager.Course.Instance.CurrentBoard.DesingerCanvas.IsChanged = true;
                    return;
                }

                // IsChanged is reset to false before each item comparison, so if every item
                // matches the flag ends false, while a canvas with no items keeps its earlier
                // value.
                foreach (DrawingBoard.Core.DesignerItem onedesignitem in DrawingBoard.Core.PageManager.Course.Instance.CurrentBoard.DesingerCanvas.Children.OfType<DrawingBoard.Core.DesignerItem>())
                {
                    DrawingBoard.Core.PageManager.Course.Instance.CurrentBoard.DesingerCanvas.IsChanged = false;

                    // The stored baseline is compared with a fresh serialization of the same item,
                    // so any difference in an attribute or in content data counts.
                    if (onedesignitem.LastRecordProperty.ToString().Replace(good, "") != GetControlProperty(onedesignitem).ToString().Replace(good, ""))
                    {
                        DrawingBoard.Core.PageManager.Course.Instance.CurrentBoard.DesingerCanvas.IsChanged = true;
                        return;
                    }



                }
            }
            else
            {
                // A null non-image background skips the background check.
                if (coursePage.DesingerCanvas.Background != null)
                {
                    if (coursePage.DesingerCanvas.LastRecordBackground != coursePage.DesingerCanvas.Background.ToString())
                    {
                        DrawingBoard.Core.PageManager.Course.Instance.CurrentBoard.DesingerCanvas.IsChanged = true;
                        return;
                    }
                }
                foreach (DrawingBoard.Core.DesignerItem onedesignitem in DrawingBoard.Core.PageManager.Course.Instance.CurrentBoard.DesingerCanvas.Children.OfType<DrawingBoard.Core.DesignerItem>())
                {
                    DrawingBoard.Core.PageManager.Course.Instance.CurrentBoard.DesingerCanvas.IsChanged = false;
                    if (onedesignitem.LastRecordProperty.ToString().Replace(good, "") != GetControlProperty(onedesignitem).ToString().Replace(good, ""))
                    {
                        DrawingBoard.Core.PageManager.Course.Instance.CurrentBoard.DesingerCanvas.IsChanged = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        ///  获得组件属性
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public XElement GetControlProperty(DrawingBoard.Core.DesignerItem item)
        {
            // Builds the same per-item element that SaveEachPage writes, without touching any
            // LastRecord value, for the comparison in CheckChangeStatus; a null Save result adds
            // nothing.
            XElement child = new XElement("DesignerItem");
            XElement posiNode = ToXElement(item.ItemArrangementModel, child);

            object content = (item.Content as UserControl);
            if (content != null)
            {
                object vm = (item.Content as UserControl).DataContext;
                if (content is IElementControl)
                {
                    XElement elemData = (content as IElementControl).Save(child);
                    child.Add(elemData);
                }
            }
         

            SaveDesignerItemProperty(item, child);

            return child;

        }
        #endregion

        public static int GetEdFilePage(string dirpath)
        {
          
            // Counts item elements in the manifest, one per page; any other file name gives 0.
            if (Path.GetFileName(dirpath) == "imsmanifest.xml.manifest")
            {
                XDocument imsdoc = XDocument.Load(dirpath);
                string edupath = dirpath.Substring(0, dirpath.LastIndexOf("\\"));

                XElement organization = imsdoc.Root.Elements().First(x => x.Name.LocalName == "organizations").Elements().First(x => x.Name.LocalName == "organization");

                return organization.Elements().Where(x => x.Name.LocalName == "item").Count();
            }
            return 0;
        }

        public bool HasItemDownloading()
        {
            //判断课件中是否有图片正在下载
            foreach (var coursePage in this.TheCourse.BoardList)
            {
                // Scans every page's items; the first ImageTemp item ends the search with true.
                foreach (var item in (coursePage.DesingerCanvas).Children.OfType<DrawingBoard.Core.DesignerItem>())
                {
                    if (item.ChildTypeExtend == DesignerItemType.ImageTemp)
                    { return true; }
                }
            }
            return false;
        }

    }
}
