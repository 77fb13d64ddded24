using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using MireRa.DrawingBoard.Core.PageManager;
using MireRa.Model;
using Newtonsoft.Json.Linq;

namespace MireRa.Modules.FuncMenu
{
    /// <summary>
    /// Keeps the HTML exercises sent from the board pages of this lesson, one per page, with the
    /// answers of the class. Also holds the tables the result charts use.
    /// </summary>
    public class InterCoursewareManage
    {
        private static readonly InterCoursewareManage instance = new InterCoursewareManage();

        /// <summary>
        /// Top values a result chart's Y axis can take, ascending: 5, 10, ... 500.
        /// GlobalMethod.BinarySearch picks the first one not below the largest count.
        /// </summary>
        public static readonly List<int> DicYAxis = Enumerable.Range(1, 100).Select(i => i * 5).ToList();

        /// <summary>
        /// Option letters by option index: "A", "B", ...
        /// </summary>
        public static readonly List<string> DicLetters = Enumerable.Range(0, 26).Select(i => ((char)('A' + i)).ToString()).ToList();

        /// <summary>
        /// Exercise data of the package, in the "data" folder beside its index page.
        /// </summary>
        private const string DataFileName = "data\\main.json";

        private readonly Dictionary<Guid, SingleBoardTestModel> boardTests = new Dictionary<Guid, SingleBoardTestModel>();
        private readonly object sync = new object();

        public static InterCoursewareManage Instance
        {
            get { return instance; }
        }

        private InterCoursewareManage()
        {
        }

        /// <summary>
        /// The exercise sent from the page, or null when none was sent from it.
        /// </summary>
        public SingleBoardTestModel GetBoardTestData(Guid pageGuid)
        {
            lock (sync)
            {
                SingleBoardTestModel model;
                boardTests.TryGetValue(pageGuid, out model);
                return model;
            }
        }

        /// <summary>
        /// Starts a new sending of the page's exercise: a fresh result for every student of the
        /// current class, the online ones marked active. A page sent again starts over.
        /// </summary>
        public void AddSingleBoardTest(Guid pageGuid)
        {
            ClassModel currentClass = ClassModel.CurrentClass;
            SingleBoardTestModel model = new SingleBoardTestModel
            {
                Id = pageGuid.ToString(),
                PageGuid = pageGuid,
                CurrentTestState = TestState.Testing,
                OnLineCount = currentClass.OnlineCount,
                IsMakeByTAuthor = Course.Instance.CurrentBoard.DesingerCanvas.H5IsMakeByTAuthor
            };
            foreach (StudentModel student in currentClass.StudentCollectionModel.StudentInfo)
            {
                model.TestAnswerResult.Add(new TestAnswerResult(student) { IsActive = student.IsActived });
            }
            lock (sync)
            {
                boardTests[pageGuid] = model;
            }
        }

        /// <summary>
        /// Question type of the exercise package whose index page is <paramref name="examPath"/>:
        /// the Tir name its package description gives.
        /// </summary>
        public string GetQuestionType(string examPath)
        {
            if (string.IsNullOrEmpty(examPath))
            {
                return string.Empty;
            }
            TirModel tir = TirManager.Instance.GetResToolType(Path.GetDirectoryName(examPath));
            return tir == null ? string.Empty : tir.TirName;
        }

        /// <summary>
        /// Reads the question type, right answer and option count of the current page's exercise
        /// from its package ("rightAnswer" and "optionNum" of data\main.json). A right answer given
        /// as option indexes ("0,2") becomes letters ("AC").
        /// </summary>
        public void GetHtml5Info()
        {
            SingleBoardTestModel model = GetBoardTestData(Course.Instance.CurrentBoard.PageGuid);
            if (model == null || string.IsNullOrEmpty(model.HtmlPath))
            {
                return;
            }
            model.QuestionType = GetQuestionType(model.HtmlPath);
            string dataFile = Path.Combine(Path.GetDirectoryName(model.HtmlPath), DataFileName);
            if (!File.Exists(dataFile))
            {
                return;
            }
            try
            {
                JObject data = JObject.Parse(File.ReadAllText(dataFile, Encoding.UTF8));
                string original = (string)data["rightAnswer"] ?? string.Empty;
                model.OriginalRightAnswer = original;
                model.RightAnswer = ToLetters(original);
                int optionCount;
                if (int.TryParse((string)data["optionNum"], out optionCount))
                {
                    model.OptionCount = optionCount;
                }
            }
            catch (Exception ex)
            {
                Log.Warning("读取H5习题信息失败：" + dataFile + " " + ex);
            }
        }

        /// <summary>
        /// "0,2" gives "AC"; letters are upper-cased and kept.
        /// </summary>
        internal static string ToLetters(string answer)
        {
            string[] parts = answer.Split(new[] { ',', '|', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int index;
            if (parts.Length > 0 && parts.All(p => int.TryParse(p, out index) && index >= 0 && index < DicLetters.Count))
            {
                return string.Concat(parts.Select(p => DicLetters[int.Parse(p)]));
            }
            return answer.Replace(",", string.Empty).ToUpperInvariant();
        }
    }
}
