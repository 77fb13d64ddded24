namespace MireRa.Controls.Drawing
{
    /// <summary>
    /// 笔的模式 of MultiInkCanvas: how collected strokes are finished and which live renderer draws.
    /// </summary>
    public enum PenMode
    {
        /// <summary>普通笔: the stroke's tail is tapered.</summary>
        DynamicRenderer,

        /// <summary>荧光笔: strokes kept as collected.</summary>
        HighLight,

        /// <summary>细笔 (a third as wide as tall): strokes kept as collected.</summary>
        Stroke,

        /// <summary>激光笔: one fading stroke at a time.</summary>
        LaserPen,

        /// <summary>毛笔: drawn live by CustomDynamicRenderer, replaced by a CustomStrokeMaobi.</summary>
        CustomDynamicRenderer
    }

    /// <summary>
    /// The pen every MultiInkCanvas draws with (the canvas reads it as GlobalConstantCU.Default.PenType).
    /// </summary>
    public class PenSettings
    {
        public static PenSettings Default { get; } = new PenSettings();

        public PenMode PenType { get; set; }
    }
}
