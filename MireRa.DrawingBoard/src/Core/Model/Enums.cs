namespace MireRa.DrawingBoard.Core.Model
{
    /// <summary>
    /// Kind of element a DesignerItem holds on a page (the factories and the page save code set it,
    /// selection, undo and the menus branch on it).
    /// </summary>
    public enum DesignerItemType
    {
        Other,
        Shape,
        Line,
        Image,
        ImageTemp,
        Media,
        Video,
        Audio,
        Sound,
        Flash,
        Group,
        GroupItem,
        Table,
        TextEditor,
        MathFomulor,
        TirResType,
        BroswerType,
        ResourceType,
        Eduelement,
        EduHtmlelement,
        Or,
        StraightRecliner,
        StraightLine,
        Eraser,
        Angle,
        Paint,
        Circle
    }

    /// <summary>
    /// One undoable edit on a page (see UndoRedo and ChangeRepresentationObject).
    /// </summary>
    public enum ActionType
    {
        None,
        Insert,
        Delete,
        Move,
        Resize,
        Rotate,
        Group,
        UnGroup,
        ChangeStyle,
        PlateChange,
        PlateControlChange
    }

    /// <summary>
    /// State of a media player; Play/Pause are the older names of Playing/Paused.
    /// </summary>
    public enum PlayerStatus
    {
        Stopped,
        Playing,
        Paused,
        Closed,
        Play = Playing,
        Pause = Paused
    }

    /// <summary>
    /// Entrance/emphasis/exit kind of an item animation (AnimationService.CaseAnimation).
    /// </summary>
    public enum AnimationType
    {
        None,
        ShowUp,
        Stress,
        Disappear,
        Disapper = Disappear
    }

    /// <summary>
    /// Where the shown course pages come from.
    /// </summary>
    public enum CourseSlideType
    {
        Local
    }

    /// <summary>
    /// How the board is scaled to the window.
    /// </summary>
    public enum ScaleType
    {
        None
    }

    /// <summary>
    /// Editing or presenting a page; 预览模式 is the preview of a page.
    /// </summary>
    public enum DisplayMode
    {
        EDIT,
        Play,
        Playing = Play,
        预览模式
    }

    /// <summary>
    /// What a media player plays.
    /// </summary>
    public enum MediaType
    {
        Video,
        Audio
    }

    /// <summary>
    /// Where a picture placed on the board came from.
    /// </summary>
    public enum SourceCategory
    {
        Layer,
        Cutscreen,
        Homework,
        Mobile,
        StudentWork,
        cameraupload
    }

    /// <summary>
    /// Tool chosen on a board's tool bar.
    /// </summary>
    public enum BoardEditingMode
    {
        Select,
        Pen,
        Eraser,
        EraserCustom
    }

    /// <summary>
    /// Where a new page is put: after the current one or at the end.
    /// </summary>
    public enum AddPageWhere
    {
        Current,
        Last
    }
}
