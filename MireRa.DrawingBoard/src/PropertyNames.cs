/*
 * Gives the models one string constant for each property name they announce in a change
 * notification, so a name is written once instead of as a loose literal at every call. Each value
 * is exactly its own identifier, so a constant matches its property only while the two names stay
 * the same; renaming a property means renaming its constant too. Being internal, the constants can
 * be used only inside this assembly.
 */
namespace MireRa.DrawingBoard
{
    /// <summary>
    /// Property names raised by the models of this library (each constant is its own name).
    /// </summary>
    internal static class PropertyNames
    {
        public const string AuthorName = "AuthorName";
        public const string AutoSavePath = "AutoSavePath";
        public const string BoardList = "BoardList";
        public const string CanSave = "CanSave";
        public const string Count = "Count";
        public const string CourseID = "CourseID";
        public const string CoursewareDescribe = "CoursewareDescribe";
        public const string CoursewareId = "CoursewareId";
        public const string CoursewareName = "CoursewareName";
        /// <summary>
        /// The lower-case p belongs to the name: WPF bindings compare property names letter for
        /// letter, case included, so this text must match the property exactly for a binding to
        /// refresh.
        /// </summary>
        public const string Currentpage = "Currentpage";
        public const string DownloadNumber = "DownloadNumber";
        public const string ExitFullScreenCommand = "ExitFullScreenCommand";
        public const string FileModel = "FileModel";
        public const string FileSize = "FileSize";
        public const string FileSizeValue = "FileSizeValue";
        public const string FirstPageUrl = "FirstPageUrl";
        public const string FullScreenCommand = "FullScreenCommand";
        public const string GradeVersionChapter = "GradeVersionChapter";
        public const string IsChangedFontFamily = "IsChangedFontFamily";
        public const string IsFullScreenTip = "IsFullScreenTip";
        public const string IsMaxScreenForNormal = "IsMaxScreenForNormal";
        public const string NodeList = "NodeList";
        public const string NormalScreenHeight = "NormalScreenHeight";
        public const string NormalScreenLocationX = "NormalScreenLocationX";
        public const string NormalScreenLocationY = "NormalScreenLocationY";
        public const string NormalScreenParent = "NormalScreenParent";
        public const string NormalScreenWidth = "NormalScreenWidth";
        public const string PageSize = "PageSize";
        public const string RootPath = "RootPath";
        public const string SlideType = "SlideType";
        public const string SrcFilePath = "SrcFilePath";
        public const string SrcSource = "SrcSource";
        public const string StyleFontFamily = "StyleFontFamily";
        public const string UpdateDate = "UpdateDate";
        public const string ViewNumber = "ViewNumber";
        public const string WorkingPath = "WorkingPath";
    }
}
