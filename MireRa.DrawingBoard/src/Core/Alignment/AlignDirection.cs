namespace MireRa.DrawingBoard.Core.Alignment
{
    /// <summary>
    /// Edge or axis the selected items are lined up on, or the axis they are spread along.
    /// </summary>
    public enum AlignDirection
    {
        Left,
        Right,
        HorizontalCenters,
        Top,
        Bottom,
        VerticalCenters,
        DistributeHorizontal,
        DistributeVertical
    }
}
