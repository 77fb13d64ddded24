namespace MireRa.DrawingBoard.Model.PlateControls
{
    /// <summary>
    /// Kind of a theme placeholder ("plate") on a page.
    /// </summary>
    public enum PlateControlType
    {
        Title,
        SubTitle,
        Content,
        Image,
        Media,
        Example,
        Exercise,
        Introduction,
        Mainexplanation,
        Subject,
        Tag,
        WebSite
    }

    /// <summary>
    /// Layout of a themed page: the first index of ThemePlateDefaultValue.ThemesDefaultValue.
    /// Row 0 (None) has no placeholders.
    /// </summary>
    public enum PlateStyleType
    {
        None,
        TitleSubTitle,
        TitleContent,
        TitleContentImage,
        TitleTwoImages,
        ThreeImages,
        TitleContentMedia,
        MediaContent
    }
}
