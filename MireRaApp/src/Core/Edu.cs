using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MireRa.Common;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Core.PageManager;
using MireRa.Model.Resource;
using AppContext = MireRa.Framework.AppContext;

namespace MireRa.Core
{
    /// <summary>
    /// One edux course embedded in the open courseware (a folder under its "Edu" folder).
    /// </summary>
    public class EduCourse
    {
        public EduCourse()
        {
            PageList = new List<EduPage>();
        }

        /// <summary>
        /// Folder the course was imported from.
        /// </summary>
        public string Path { get; set; }

        public List<EduPage> PageList { get; private set; }
    }

    /// <summary>
    /// One page of an embedded edux course.
    /// </summary>
    public class EduPage
    {
        public DesignerCanvas DesignerCanvas { get; set; }
    }

    /// <summary>
    /// Edux courseware: opens a courseware file on the board and keeps the edux courses embedded
    /// in the open courseware, whose pages the board's Edu items show (BoardSave indexes them
    /// one-based: CourseList[course - 1].PageList[page - 1]).
    /// </summary>
    public class Edu
    {
        private const string ManifestName = "imsmanifest.xml.manifest";
        private static readonly Edu instance = new Edu();

        private Edu()
        {
            CourseList = new List<EduCourse>();
        }

        public static Edu Instance
        {
            get { return instance; }
        }

        public List<EduCourse> CourseList { get; private set; }

        /// <summary>
        /// Opens a courseware file (.edux, .ppt, .pptx) on the board: the board inserts it as it
        /// inserts a courseware dropped on it.
        /// </summary>
        public void OpenEdu(string filePath)
        {
            BoardAddItemArgs args = new BoardAddItemArgs();
            args.FileName = filePath;
            args.Ext = Path.GetExtension(filePath);
            args.BoardId = string.Empty;
            AppContext.EventFacade.GetEvent<InsertEduxEvent>().Publish(args);
        }

        /// <summary>
        /// Imports the unpacked edux course in <paramref name="eduPath"/> (its manifest and Pages
        /// folder) as the next entry of CourseList, loading each page for presenting.
        /// </summary>
        public void ImprotEdu(string eduPath)
        {
            string manifest = System.IO.Path.Combine(eduPath, ManifestName);
            EduCourse eduCourse = new EduCourse { Path = eduPath };
            XDocument doc = XDocument.Load(manifest);
            XElement organization = doc.Root.Elements().First(x => x.Name.LocalName == "organizations")
                                       .Elements().First(x => x.Name.LocalName == "organization");

            // As for the main courseware, the course's RootPath is two folders above its own
            // folder and WorkingPath the last two folder names, so its resources resolve inside it.
            Course course = new Course();
            string fullPath = System.IO.Path.GetFullPath(eduPath).TrimEnd('\\');
            string parent = fullPath.Substring(0, fullPath.LastIndexOf('\\'));
            course.RootPath = parent.Substring(0, parent.LastIndexOf('\\'));
            string[] segments = fullPath.Split('\\');
            course.WorkingPath = segments[segments.Length - 2] + "\\" + segments[segments.Length - 1];
            BoardSave saver = BoardSave.GetInstance(course, true);

            string pagePath = System.IO.Path.Combine(eduPath, "Pages");
            foreach (XElement item in organization.Elements().Where(x => x.Name.LocalName == "item"))
            {
                string pageFile = System.IO.Path.Combine(pagePath, item.Attribute("identifierref").Value + ".xml");
                if (!System.IO.Path.GetFullPath(pageFile).StartsWith(System.IO.Path.GetFullPath(pagePath), System.StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidDataException("Path outside the package: " + pageFile);
                }
                XDocument pageDoc = XDocument.Load(pageFile);
                CourseBoard page = saver.LoadBoard(pageDoc.FirstNode as XElement, new CourseBoard(), 1, 1, true);
                eduCourse.PageList.Add(new EduPage { DesignerCanvas = page.DesingerCanvas });
            }
            CourseList.Add(eduCourse);
        }
    }
}
