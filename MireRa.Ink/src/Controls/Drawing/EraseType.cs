namespace MireRa.Controls.Drawing
{
    /// <summary>
    /// 橡皮类型 of MultiInkCanvas.
    /// </summary>
    public enum EraseType
    {
        /// <summary>擦笔迹: erases the area under the eraser.</summary>
        Partial,

        /// <summary>擦对象: erases whole strokes.</summary>
        Whole
    }
}
