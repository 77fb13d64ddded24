namespace MireRa.Ink
{
    /// <summary>
    /// 笔的类型. Stored as int in MultiInkCanvas.PenType, DrawingAttributesEx.PenType and CustomStroke.PenType; the
    /// values are the pen codes the older version used as plain numbers (laser 4, wisdom 6, writing 7).
    /// </summary>
    public enum PenStyle
    {
        /// <summary>普通笔</summary>
        NormalPen,

        /// <summary>荧光笔 (half alpha)</summary>
        HighlighterPen,

        /// <summary>书法笔 (narrow tip)</summary>
        CaptionPen,

        /// <summary>圆规</summary>
        CompassPen,

        /// <summary>激光笔 (one fading stroke)</summary>
        LaserPen,

        /// <summary>阴影笔</summary>
        ShadowPen,

        /// <summary>神笔马良 (shape recognition)</summary>
        WisdomPen,

        /// <summary>文字识别笔</summary>
        WritingPen,

        /// <summary>手写笔</summary>
        HwPen,

        /// <summary>纹理笔 (sheared tip)</summary>
        TexturePen
    }
}
