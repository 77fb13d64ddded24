/*
 * Turns a file path inserted onto the drawing board into a display control. The three
 * GetFileControl variants clean the file name and pick a free name in resourcePath. They may copy
 * the file there, then pass the resulting path to a SelectDisplayer variant, which maps the
 * extension to a control and reports the item kind through the ref itemType. Tir and tirx packages
 * are first extracted by UnZipTir to a temp folder and shown as HTML. The other members save a
 * control's resource name as an XML element, release content when its designer item is deleted,
 * stop playing media, and read the Windows Media Player version from the registry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MireRa.DrawingBoard.Core.Model;
using MireRa.DrawingBoard.Interface;
using System.Xml;
using MireRa.DrawingBoard.Core;
using System.Xml.Linq;
using Microsoft.Win32;
using MireRa.CommonUtils;
using MireRa.Globalization;
using MireRa.DrawingBoard.Model.FileControls;
using MireRa.DrawingBoard.BasicElements.FileControls.View;
using MireRa.DrawingBoard.BasicElements.FileControls.View.FFmpegVideo;
using MireRa.CommonUtils.ManageFileFolder;
using MireRa.CommonUtils.PopWindow;
using MireRa.DrawingBoard.BasicElements.FileControls.FileInterface;

namespace MireRa.DrawingBoard.BasicElements.FileControls
{
    /// <summary>
    /// FileControlFactory 用于加载，删除，复制，打开文件
    /// </summary>
    public class FileControlFactory
    {
        public static List<string> ExternFileSources = new List<string>();

        /// <summary>
        /// 检查Window Media的支持版本
        /// </summary>
        public static void CheckWMPVersion()
        {
            #region 监测所安装的WindowsMediaPlayer版本是否能正常播放视频；若不能则提示用户
            // The key is read from the local machine hive; when it is absent only an info line is
            // logged and no tip is shown.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\MediaPlayer\PlayerUpgrade");
            if (key != null)
            {
                string value = key.GetValue("PlayerVersion").ToString();
                int wmpVersion = 0;
                // A dotted version string such as "12.0.1" fails int.TryParse, so the tip appears
                // only for a plain integer below 10.
                if (int.TryParse(value, out wmpVersion))
                {
                    if (wmpVersion < 10)
                    {
                        MessageWindowAutoHide msgWindow = new MessageWindowAutoHide(R.Get("Board_Tip6"), 0);
                        msgWindow.Show();
                    }
                }
            }
            else
            {
                Logger.Log.Info("未找到合适的Window Media Player");
            }
            #endregion
        }


        /// <summary>
        /// 获取相应的显示控件
        /// </summary>
        /// <param name="path"></param>
        /// <param name="itemType"></param>
        /// <returns></returns>
        public static UIElement GetFileControlForTA(string path, ref DesignerItemType itemType, ref string source, ref string filename, string resourcePath)
        {
            // The ref outputs are set before anything can fail, so on a null return the caller
            // still holds the original path and the raw, unsanitized name.
            source = path;
            filename = Path.GetFileNameWithoutExtension(path);
            string fileNoExt = GetFileNameWithoutExt(path);
            string exampleExt = GetFileExt(path);
            string fileName;
            UserControl displayControl;

            try
            {
                // Each run of characters outside ASCII letters, digits, the CJK range 4E00–9FFF
                // and space becomes one underscore; for example "a.b--c" becomes "a_b_c".
                fileNoExt = System.Text.RegularExpressions.Regex.Replace(fileNoExt, "[^a-zA-Z0-9\u4e00-\u9fff ]+", "_");
                // The 30-character cut happens before the collision suffix is added, so a final
                // name can be longer than 30 characters.
                if (fileNoExt.Length > 30)
                {
                    fileNoExt = fileNoExt.Remove(30);
                }

                // Suffixes are probed from 1 upward until a name is free; if photo.png and
                // photo1.png already exist, the file is stored as photo2.png.
                if (File.Exists(resourcePath + "\\" + fileNoExt + exampleExt))
                {
                    int i = 1;
                    while (File.Exists(resourcePath + "\\" + fileNoExt + i.ToString() + exampleExt))
                    {
                        i++;
                    }
                    fileNoExt = fileNoExt + i.ToString();
                }

                // File.Exists on a missing folder returns false, so a fresh folder gets no suffix;
                // the folder is created here, just before the copy needs it.
                if (!Directory.Exists(resourcePath))
                {
                    Directory.CreateDirectory(resourcePath);
                }

                File.Copy(source, resourcePath + "\\" + fileNoExt + exampleExt, true);
                fileName = fileNoExt + exampleExt;
            }
            catch (Exception e)
            {
                // Any failure while cleaning the name, probing or copying ends here with null, so
                // callers must handle a null control.
                Logger.Log.Error("文件插入失败", e);
                return null;
            }

            // For swf the copy is still made, but the control is given the original path; every
            // other type points at the copy in resourcePath.
            if (!(exampleExt.Trim('.').ToLower() == "swf"))
            {
                source = resourcePath + "\\" + fileName;
            }
            else
            {
                source = path;
            }

            // Passing true makes audio use MiniSoundPlayer and sets Isedu on the Flash control.
            displayControl = SelectDisplayerForTA(source, ref itemType, true);
            // ResourceName gets the name relative to resourcePath, e.g. "photo2.png", which
            // SaveFileControl later writes out.
            if (displayControl is IResource)
                (displayControl as IResource).ResourceName = fileName;

            return displayControl;
        }
        /// <summary>
        /// Chooses a control from the extension alone and reports the matching DesignerItemType
        /// through itemType; FileName only feeds the default case.
        /// </summary>
        public static UserControl SelectDisplayer(string filepath, ref DesignerItemType itemType, string FileName = null)
        {
            // The text after the last dot is taken and lowercased, so "C:\a\clip.MP4" gives "mp4".
            // A path with no dot yields the whole path, which falls to the default case.
            string ext = filepath.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Last().ToLower();
            switch (ext)
            {
                case "rm":
                case "rmvb":
                case "flv":
                case "avi":
                case "mkv":
                case "wmv":
                case "mp4":
                case "f4v":
                case "mpg":
                case "asf":
                case "webm":
                case "mov":
                case "3gp":
                    {
                        // The version check only shows a tip; the video player is created whatever
                        // the result.
                        CheckWMPVersion();
                        itemType = DesignerItemType.Media;
                        return new FFmVideoPlayer(MediaType.Video, new Uri(filepath));
                    }
                case "mp3":
                case "wav":
                case "wma":
                case "m4a":
                    {
                        itemType = DesignerItemType.Audio;
                        return new SoundDisplayer(new Uri(filepath));
                    }
                case "jpg":
                case "jpeg":
                case "bmp":
                case "png":
                case "ico":
                case "gif":
                    {

                        itemType = DesignerItemType.Image;
                        // ImageDisplayer is built with no path here, unlike the other cases.
                        return new ImageDisplayer();
                    }
                case "swf":
                    itemType = DesignerItemType.Flash;
                    return new FlashDisplayerNew() { mPath = filepath };
                case "tir":
                case "tirx":
                    itemType = DesignerItemType.TirResType;
                    // UnZipTir returns the path of index.html inside a fresh temp folder, or an
                    // empty string on failure, and that value is passed on as it is.
                    string indexPath = UnZipTir(filepath);
                    // The resource type is looked up from the extracted folder; CheckIsOpenInForm
                    // decides between the mini and the full HTML displayer.
                    TirModel resourceType = TirManager.Instance.GetResToolType(Path.GetDirectoryName(indexPath));
                    if (TirManager.Instance.CheckIsOpenInForm(resourceType))
                    {
                        return new MiniHtmlDisplayer(indexPath);
                    }

                    return new HtmlDisplayer(indexPath);
                case "html":
                    itemType = DesignerItemType.BroswerType;
                    return new BroswerDisplay(filepath);
                default:
                    // A null FileName becomes an empty string for OtherSourceDisplay.
                    string fileName = string.Empty;
                    if (FileName != null)
                    {  
                        fileName = FileName;
                    }

                    itemType = DesignerItemType.Other;
                    return new OtherSourceDisplay() { FileName = fileName, mPath = filepath };
            }
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="filepath"></param>
        /// <param name="itemType"></param>
        /// <returns></returns>
        public static UserControl SelectDisplayerForTA(string filepath, ref DesignerItemType itemType, bool isForTA)
        {
            // The extension is parsed the same way as in SelectDisplayer; the cases differ in
            // audio, images and Flash.
            string ext = filepath.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Last().ToLower();
            switch (ext)
            {
                case "rm":
                case "rmvb":
                case "flv":
                case "avi":
                case "mkv":
                case "wmv":
                case "mp4":
                case "f4v":
                case "mpg":
                case "asf":
                case "webm":
                case "mov":
                case "3gp":
                    {
                        CheckWMPVersion();
                        itemType = DesignerItemType.Media;
                        return new FFmVideoPlayer(MediaType.Video, new Uri(filepath));
                    }
                case "mp3":
                case "wav":
                case "wma":
                case "m4a":
                    {
                        // isForTA picks the smaller MiniSoundPlayer; both branches report Audio.
                        if (isForTA)
                        {
                            itemType = DesignerItemType.Audio;
                            return new MiniSoundPlayer(new Uri(filepath));
                        }
                        else
                        {
                            itemType = DesignerItemType.Audio;
                            return new SoundDisplayer(new Uri(filepath));
                        }
                    }
                // ico is not listed here, unlike in SelectDisplayer, so an .ico file reaches the
                // default case and becomes OtherSourceDisplay.
                case "jpg":
                case "jpeg":
                case "bmp":
                case "png":
                case "gif":
                    {
                        itemType = DesignerItemType.Image;
                        return new ImageDisplayer();
                    }
                case "swf":
                    itemType = DesignerItemType.Flash;
                    // Isedu is set to true only in this variant.
                    return new FlashDisplayerNew() { mPath = filepath, Isedu = true };
                case "tir":
                case "tirx":
                    itemType = DesignerItemType.TirResType;
                    string indexPath = UnZipTir(filepath);
                    TirModel resourceType = TirManager.Instance.GetResToolType(Path.GetDirectoryName(indexPath));
                    if (TirManager.Instance.CheckIsOpenInForm(resourceType))
                    {
                        return new MiniHtmlDisplayer(indexPath);
                    }

                    return new HtmlDisplayer(indexPath);
                case "html":
                    itemType = DesignerItemType.BroswerType;
                    return new BroswerDisplay(filepath);
                default:
                    // This variant has no FileName parameter, so the default control always gets
                    // an empty FileName.
                    string fileName = string.Empty;
                    itemType = DesignerItemType.Other;
                    return new OtherSourceDisplay() { FileName = fileName, mPath = filepath };
            }
        }


        public static string UnZipTir(string tirPath, string tirname = "index.html")
        {
            try
            {
                // The target is <temp>\MireRa\H5UnZip\<name>_<guid>; the new GUID gives every
                // extraction its own folder, so opening "lesson.tirx" twice gives two separate
                // folders.
                string tirSourcePath = System.IO.Path.Combine(MireRa.CommonUtils.ManageFileFolder.FileOperateHelper.GetTempPath(),
                        "MireRa", "H5UnZip", System.IO.Path.GetFileNameWithoutExtension(tirPath) + "_" + System.Guid.NewGuid().ToString());
                // The extension check is case-insensitive and accepts only tir and tirx; any other
                // file is logged and gives an empty string with nothing extracted.
                if (!Path.GetFileName(tirPath).Split('.').Last().ToLower().Equals("tir") && !Path.GetFileName(tirPath).Split('.').Last().ToLower().Equals("tirx"))
                {
                    Logger.Log.Error("文件格式有误.tir(tirx)格式");
                    return string.Empty;
                }

                // The archive is opened with the password constant from GlobalConstantCU.
                MireRa.CommonUtils.ZiplibHelper.UnZipFile(tirPath, tirSourcePath, GlobalConstantCU.ZipTirPwd);
                // The returned path joins the folder and tirname (index.html by default); whether
                // that file exists is not checked here.
                return System.IO.Path.Combine(tirSourcePath, tirname);
            }
            catch (Exception e)
            {
                // Every exception becomes an empty return value, so callers see "" rather than an
                // exception.
                Logger.Log.Error("解压Tir失败：" + e);
                return string.Empty;
            }
        }
        /// <summary>
        /// 保存文件控件为Xml片段
        /// </summary>
        /// <param name="uc"></param>
        /// <returns></returns>
        public static XElement SaveFileControl(UserControl uc)
        {
            // The element is always named File; the Content attribute is added only when one of
            // the two paths below finds a name.
            XElement Content = new XElement("File");

            try
            {
                // A null uc skips everything and returns a bare File element. A uc that is not an
                // IResource makes the cast yield null; dereferencing it throws, which sends
                // control to the catch fallback.
                if (uc != null && (uc as IResource).ResourceName != null)
                {
                    // A FlashDisplayer is told it is unselected before its name is saved.
                    if (uc is FlashDisplayer)
                        (uc as FlashDisplayer).UnSelected();

                    if (uc is IResource)
                    {
                        Content.Add(new XAttribute("Content", (uc as IResource).ResourceName));
                    }
                }
            }
            catch (Exception e)
            {
                // The fallback reads SourceName from the control's IFileModel DataContext; if uc
                // is not an IFileControl, or has no such model, the element stays without Content.
                Logger.Log.Error("在保存文件控件时出错，试图用另外一种方法保存", e);

                if (uc is IFileControl)
                {
                    IFileModel fileModel = uc.DataContext as IFileModel;
                    if (fileModel != null)
                    {
                        Content.Add(new XAttribute("Content", fileModel.SourceName));
                    }
                }
            }

            return Content;
        }

        /// <summary>
        /// MainWindow重新打开时比较计算机文件是否被改动
        /// </summary>
        /// <param name="source"></param>
        ///  <param name="xn"></param>
        private static bool CheckSource(string source, XmlNode xn)
        {
            // Returns false as soon as any child's "source" attribute equals source, and true when
            // none match or there are no children. GetAttribute gives an empty string for a
            // missing attribute.
            foreach (object o in xn.ChildNodes)
            {
                if ((o as XmlElement).GetAttribute("source").ToString() == source)
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// 从路径中获得文件名(包含后缀名)
        /// </summary>
        /// <param name="path">资源的完整路径</param>
        public static string GetFileNameWithExt(string path)
        {
            return Path.GetFileName(path);
        }


        /// <summary>
        /// 从路径中获得文件名(不包含后缀名)
        /// </summary>
        /// <param name="path">资源的完整路径</param>
        public static string GetFileNameWithoutExt(string path)
        {
            return Path.GetFileNameWithoutExtension(path);
        }


        /// <summary>
        /// 从路径中获得文件后缀名
        /// </summary>
        /// <param name="path">路径信息</param>
        public static string GetFileExt(string path)
        {
            // Path.GetExtension keeps the leading dot, e.g. ".png". Callers therefore append it
            // directly to a name and trim the dot before comparing.
            return Path.GetExtension(path);
        }

        /// <summary>
        /// 不可复制的文件,若被删除触发删除事件
        /// </summary>
        /// <param name="ui"></param>
        /// <param name="di"></param>
        /// <param name="dit"></param>
        public static void SetFileParent(UIElement ui, DesignerItem di, DesignerItemType dit)
        {
            // The handler is static, so this factory keeps no reference to the item; the item
            // holds the delegate until di_Deleted removes it.
            di.Deleted += new EventHandler(di_Deleted);
            IFileControl ifc = ui as IFileControl;
            if (ifc != null)
            {
                // Only IFileControl content learns its parent item; other elements are just hooked
                // for deletion.
                ifc.ParentItem = di;
            }
            // Items passed through here cannot be copied.
            di.CanCopy = false;
        }

        static void di_Deleted(object sender, EventArgs e)
        {
            DesignerItem designerItem = sender as DesignerItem;
            // Removing with a new delegate instance works because delegates compare equal by
            // target and method; this keeps a later Deleted raise from releasing the content
            // again.
            designerItem.Deleted -= new EventHandler(di_Deleted);
            // Only content implementing IDeleteRelease frees anything when its item is deleted.
            if (designerItem.Content is IDeleteRelease)
            {
                ((IDeleteRelease)designerItem.Content).ReleaseObject();
            };
        }

        /// <summary>
        /// 根据filepath获得匹配的文件控件
        /// </summary>
        /// <param name="filepath"></param>
        /// <param name="itemType"></param>
        /// <returns></returns>
        public static IElementControl GetOldControl(string filepath, DesignerItemType itemType)
        {
            // itemType is passed by value, so the type SelectDisplayer picks is discarded. The
            // result is null when the control is not an IElementControl.
            return SelectDisplayer(filepath, ref itemType) as IElementControl;
        }

        /// <summary>
        /// 重置课件
        /// </summary>
        public static void ResetCourseFile()
        {
        }

        public static void ClearResources()
        {
            // GC.Collect() already collects every generation; the second call runs another forced
            // generation-2 collection.
            GC.Collect();
            GC.Collect(2);
        }

        /// <summary>
        /// As an async void method it cannot be awaited, so the caller continues while videos are
        /// still stopping.
        /// </summary>
        public static async void StopAllMedias(IEnumerable<DesignerItem> dilist)
        {
            foreach (DesignerItem control in dilist)
            {
                IPlayStop media = control.Content as IPlayStop;
                if (media != null)
                {
                    // Media flagged IsOverPage is left playing; only the rest is stopped.
                    if (media.IsOverPage == false)
                    {
                        if(control.Content is FFmVideoPlayer)
                        {
                            // Each video is awaited to stop and then disposed before the loop
                            // moves on, so videos stop one after another. Other media use the
                            // synchronous StopAtPlayMode.
                            await (control.Content as FFmVideoPlayer).StopPlayerMedia();
                            (control.Content as FFmVideoPlayer).DisposeMedia();
                        }
                        else
                        {
                            media.StopAtPlayMode();
                        }
                    }
                }
            }
        }

        public static void LoadResource(UserControl uc)
        {
        }

        /// <summary>
        /// 获取备课包文件
        /// </summary>
        /// <param name="path"></param>
        /// <param name="itemType"></param>
        /// <returns></returns>
        public static UIElement GetFileControlByJXB(string path, ref DesignerItemType itemType, ref string source, ref string filename, string resourcePath)
        {
            // Same name cleaning and collision probing as GetFileControlForTA, but no file is
            // copied here.
            source = path;
            filename = System.IO.Path.GetFileNameWithoutExtension(path);
            string fileNoExt = GetFileNameWithoutExt(path);
            string exampleExt = GetFileExt(path);
            string fileName;
            UserControl displayControl;

            try
            {
                fileNoExt = System.Text.RegularExpressions.Regex.Replace(fileNoExt, "[^a-zA-Z0-9\u4e00-\u9fff ]+", "_");
                if (fileNoExt.Length > 30)
                {
                    fileNoExt = fileNoExt.Remove(30);
                }

                if (File.Exists(resourcePath + "\\" + fileNoExt + exampleExt))
                {
                    int i = 1;
                    while (File.Exists(resourcePath + "\\" + fileNoExt + i.ToString() + exampleExt))
                    {
                        i++;
                    }
                    fileNoExt = fileNoExt + i.ToString();
                }

                if (!Directory.Exists(resourcePath))
                {
                    Directory.CreateDirectory(resourcePath);
                }

                // fileName is the free name chosen in resourcePath, even though nothing is written
                // under it by this method.
                fileName = fileNoExt + exampleExt;

            }
            catch (Exception e)
            {
                Logger.Log.Error("文件插入失败", e);
                return null;
            }

            // source now points at resourcePath\fileName, a location this method did not fill.
            source = resourcePath + "\\" + fileName;

            // Every file here goes to SelectDisplayerByJXB, whatever its extension.
            displayControl = SelectDisplayerByJXB(source, ref itemType);
            if (displayControl is IResource)
                (displayControl as IResource).ResourceName = fileName;

            return displayControl;
        }

        /// <summary>
        /// 备课包外的资源预览
        /// </summary>
        /// <param name="filepath"></param>
        /// <param name="itemType"></param>
        /// <returns></returns>
        public static UserControl SelectDisplayerByJXB(string filepath, ref DesignerItemType itemType, string FileName = null)
        {
            #region 不支持预览备课包地址外,直接显示为cloudResourceControl

            // The extension is ignored: every path becomes a ResourceDisplay with the ResourceType
            // kind, and a null FileName becomes empty.
            string fileName = string.Empty;
            if (FileName != null)
            {
                fileName = FileName;
            }

            itemType = DesignerItemType.ResourceType;
            return new ResourceDisplay() { FileName = fileName, mPath = filepath };

            #endregion
        }

        /// <summary>
        /// 根据URL获取UrlDisplayer实体对象
        /// </summary>
        /// <param name="path"></param>
        /// <param name="itemType"></param>
        /// <returns></returns>
        public static UIElement GetFileControlForUrl(string path, ref DesignerItemType itemType)
        {
            // GetValidUrl picks the URL out of path. Any text in front of it becomes the title,
            // and when the URL starts at index 0 the title is empty and the URL itself is shown.
            string temp = MireRa.CommonUtils.Utils.GetValidUrl(path);
            int index = path.IndexOf(temp);
            string title = path.Substring(0, index);
            // itemType is not assigned here, so the caller's value is left as it was.
            return new UrlDisplayer() { Url = temp, Title = string.IsNullOrEmpty(title) ? temp : title };
        }

        /// <summary>
        /// 获取相应的显示控件
        /// </summary>
        /// <param name="path"></param>
        /// <param name="itemType"></param>
        /// <returns></returns>
        public static UIElement GetFileControl(string path, ref DesignerItemType itemType, ref string source, ref string filename, string resourcePath)
        {
            
            // Unlike the TA variant, the copy here happens after the try block, and video files
            // are not copied at all.
            source = path;
            filename = System.IO.Path.GetFileNameWithoutExtension(path);
            string fileNoExt = GetFileNameWithoutExt(path);
            string exampleExt = GetFileExt(path);
            string fileName;
            UserControl displayControl;

            try
            {
                fileNoExt = System.Text.RegularExpressions.Regex.Replace(fileNoExt, "[^a-zA-Z0-9\u4e00-\u9fff ]+", "_");
                if (fileNoExt.Length > 30)
                {
                    fileNoExt = fileNoExt.Remove(30);
                }

                if (File.Exists(resourcePath + "\\" + fileNoExt + exampleExt))
                {
                    int i = 1;
                    while (File.Exists(resourcePath + "\\" + fileNoExt + i.ToString() + exampleExt))
                    {
                        i++;
                    }
                    fileNoExt = fileNoExt + i.ToString();
                }

                if (!Directory.Exists(resourcePath))
                {
                    Directory.CreateDirectory(resourcePath);
                }

            }
            catch (Exception e)
            {
                Logger.Log.Error("文件插入失败", e);
                return null;
            }

            fileName = fileNoExt + exampleExt;

            // IsVideo trims the dot itself, so the Trim here only repeats it.
            if (!IsVideo(exampleExt.Trim('.')))
            {
                // This copy lies outside the try, so a copy failure reaches the caller as an
                // exception rather than as null.
                File.Copy(source, resourcePath + "\\" + fileNoExt + exampleExt, true);
                source = resourcePath + "\\" + fileName;
            }
            else
            {
                // Videos keep their original path, so the player reads the source file and no copy
                // is placed in resourcePath.
                source = path;
            }

            // No FileName is passed, so an unknown type gets an empty FileName in
            // OtherSourceDisplay.
            displayControl = SelectDisplayer(source, ref itemType);
            if (displayControl is IResource)
                (displayControl as IResource).ResourceName = fileName;

            return displayControl;
        }

        /// <summary>
        /// 根据文件后缀判断是否video文件
        /// </summary>
        public static bool IsVideo(string ext)
        {
            // Trimming dots and lowercasing lets ".MP4", "mp4" and "MP4" all match. The list
            // equals the video cases in both SelectDisplayer methods, so changing one of them
            // means changing all three.
            string extension = ext.Trim('.').ToLower();
            switch (extension)
            {
                case "rm":
                    return true;
                case "rmvb":
                    return true;
                case "flv":
                    return true;
                case "avi":
                    return true;
                case "mkv":
                    return true;
                case "wmv":
                    return true;
                case "mp4":
                    return true;
                case "f4v":
                    return true;
                case "mpg":
                    return true;
                case "asf":
                    return true;
                case "webm":
                    return true;
                case "mov":
                    return true;
                case "3gp":
                    return true;

                default:
                    return false;
            }
        }
    }
}
