/*
 * Process-wide static settings: fixed folder and file names for lesson data, path fields that
 * start empty and are set while the program runs, and limits and messages for the UI. Paths are
 * rooted at the folder of the executing assembly. Apart from the readonly members, all of these
 * are mutable statics, so a change made anywhere affects the whole process.
 */
using System.Reflection;
using System.IO;
using System.Windows.Controls;

namespace MireRa.Core
{
    /// <summary>
    /// Summary description for GlobalConstants.
    /// </summary>
    public class GlobalConstant
    {

        /// <summary>
        /// 是否显示Assistive_HidWindow
        /// </summary>
        public static bool IsStartup = false;
        

        public static string Homework;

        public static bool IsImporting { get; set; }

        public static string Videos_UserPath = "";

        /// <summary>
        /// Base address for web API calls. It is not readonly, so it can be replaced while the
        /// program runs.
        /// </summary>
        public static string WebApiHost = "http://203.0.113.10:20036/";
        public static string SoftwareVersionCode = "v1.0.1.0";

        /// <summary>
        /// Readonly and computed once when GlobalConstant is first used. RootPath and the user
        /// resource paths all sit under this folder.
        /// </summary>
        public static readonly string ApplicationRootPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);//获取程序集所在目录（不包括文件名）
        /// <summary>
        /// The Intelligent subfolder of the assembly's folder.
        /// </summary>
        public static readonly string RootPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Intelligent");
        public static string FolderName_UnknowUser = "UnknowUser";//未知用户目录名   ，Roothpath\FolderName_UnknowUser--此路径下的所有文件夹
        /// <summary>
        /// Static initializers run in the order they are written, so ApplicationRootPath above is
        /// already set here. ApplicationUserRootPath starts equal to this path but, as it is not
        /// readonly, can be pointed elsewhere.
        /// </summary>
        public static string ApplicationUserResourceRootPath = Path.Combine(ApplicationRootPath, "UserResource");
        public static string ApplicationUserRootPath = ApplicationUserResourceRootPath;
        /// <summary>
        /// Each prefix string has the same value as its field name.
        /// </summary>
        public static string Prefix_TempPicture = "Prefix_TempPicture";
        public static string Prefix_FullScreen = "Prefix_FullScreen";
        public static string Prefix_CutScreen = "Prefix_CutScreen";
        public static string Prefix_HighspeedPhoto = "Prefix_HighspeedPhoto";
        public static string Prefix_HomeworkCompare = "Prefix_HomeworkCompare";
        public static string Prefix_WorkCompare = "Prefix_WorkCompare";
        public static string Prefix_MobilePalatform = "Prefix_MobilePalatform";
        public static string Prefix_VideoPlayerScreen = "Prefix_VideoPlayerScreen";
        public static string Prefix_StudentPlayerScreen = "Prefix_StudentPlayerScreen";
        #region 课件资源目录或者文件名

        /// <summary>
        /// 课堂实录
        /// </summary>
        public static readonly string CourseVideo = "课堂实录";

        public static readonly string CourseMobileVideo = "随堂拍摄";

        /// <summary>
        /// config文件
        /// </summary>
        public static readonly string FolderName_IntelligetClassJson = "MireRa.json";


        /// <summary>
        /// 课堂录像
        /// </summary>

        public static readonly string FolderName_RecordVideo = "Videos";

        /// <summary>
        /// 板书书写内容
        /// </summary>
        public static readonly string FolderName_BoardImages = "BoardWritings";

        /// <summary>
        /// 图片数据目录
        /// </summary>
        public static readonly string FolderName_Pictures = "Pictures";

        /// <summary>
        /// 学生书写
        /// </summary>
        public static readonly string FolderName_StudentWriting = "StudentWritingData";

        /// <summary>
        /// 学生投票
        /// </summary>
        public static readonly string FolderName_StudentVote = "StudentVoteData";

        /// <summary>
        /// html交互习题目录
        /// </summary>
        public static readonly string FolderName_HtmlExercise = "HtmlExercise";
       
        #endregion

       
        /// <summary>
        ///当前课件暂时存放目录
        /// </summary>
        public static string TempPath = string.Empty;

        /// <summary>
        /// 上课数据完整路径
        /// </summary>
        public static string ClassDataPath = string.Empty;

        /// <summary>
        /// 我的课程路径
        /// </summary>
        public static string MyCouserwarePath = string.Empty;

        /// <summary>
        /// 存放文件资源的路径
        /// </summary>
        public static string MyResourcePath = string.Empty;

        /// <summary>
        /// 课堂图片存储目录
        /// </summary>
        public static string TempPicturePath = string.Empty;

        /// <summary>
        /// Starts empty like the other path fields here; code that builds a path from it before it
        /// is set gets only the relative part.
        /// </summary>
        public static string OtherDataPath = string.Empty;
        /// <summary>
        /// 录像数据
        /// </summary>
        public static string ClassData_Videos = string.Empty;

        /// <summary>
        /// 板书写入
        /// </summary>
        public static string ClassData_BoardWritings = string.Empty;

        /// <summary>
        /// 图片数据
        /// </summary>
        public static string ClassData_Pictures = string.Empty;

        /// <summary>
        /// 学生书写数据
        /// </summary>
        public static string ClassData_StudentWritingData = string.Empty;

        /// <summary>
        /// 学生评论
        /// </summary>
        public static string ClassData_StudentVoteData = string.Empty;

        /// <summary>
        /// 互动习题
        /// </summary>
        public static string ClassData_HtmlExerciseData = string.Empty;

        /// <summary>
        /// 当前课程的目录
        /// </summary>
        public static string CurrentCoursewarePath = string.Empty;

        /// <summary>
        /// 最大板书数量
        /// </summary>
        public static int MaxBoardNum = 90;

        public static string BoardNumMsg = string.Format("课程板书已达上限，下课休息之后再继续吧！", MaxBoardNum);

        public static int HomeworkPageSize = 10;

        public static string OnlineTestAnalysicTip = "离线状态无法加载题目解析哦！";

        /// <summary>
        ///弹幕速度
        /// </summary>
        public static double BarrageSpeed = 25;//弹幕速度

        /// <summary>
        /// 提问投屏最大人次
        /// </summary>
        public static double QuesPushMaxCount = 20;
    }
}
