/*
 * Describes the layout and font of one theme placeholder and tracks which of its aspects differ
 * from another model. CompareInfo raises change flags by comparing this model with a second model
 * of the same placeholder type. CopyChanged then takes those flags and copies only the flagged
 * values, so a layout edit can carry just the altered size, position, font or alignment onto
 * another model, while CopyAll copies every value and flag. Horizontal alignment is stored both as
 * an int and, after mapping by HorAlignToTextAlign, as a WPF TextAlignment in the font.
 */
namespace MireRa.DrawingBoard.Model.Themes {
    using MireRa.DrawingBoard.Model.PlateControls;
    using System.Windows;
    using System.Windows.Media;

    public class ThemePlateModel {
        private PlateControlType plateType;
        private FontModel textFont;

        /// <summary>
        /// Width, height, left and top are plain doubles with no change notification, because this
        /// class does not derive from ObservableObject.
        /// </summary>
        private double width, height, left;
        /// <summary>
        /// Integer alignment codes; horAlign is the value that HorAlignToTextAlign maps to a
        /// TextAlignment.
        /// </summary>
        private int horAlign, verAlign;

        private double top;
        /// <summary>
        /// The seven flags start false, and CompareInfo only ever sets them to true; they fall back
        /// to false only through assignment, for example by CopyAll or CopyChanged.
        /// </summary>
        private bool isSizeChanged;
        private bool isLocationChanged;
        private bool isFontSizeChanged;
        private bool isFontColorChanged;
        private bool isFontFamilyChanged;
        private bool isHorAlignChanged;
        private bool isVerAlignChanged;

        public ThemePlateModel() {
        }

        /// <summary>
        /// The optional font arguments default to 0, null and null, and both alignments to 0; since
        /// 0 maps to TextAlignment.Left, a plate built with the defaults is left aligned.
        /// </summary>
        public ThemePlateModel(double width, double height, double left, double top, MireRa.DrawingBoard.Model.PlateControls.PlateControlType plateType, double fontSize = default(double), System.Windows.Media.FontFamily fontFamily = default(System.Windows.Media.FontFamily), System.Windows.Media.SolidColorBrush fontColor = default(System.Windows.Media.SolidColorBrush), int horizontalAlignment = 0, int verticalAlignment = 0) {
            this.Width = width;
            this.Height = height;
            this.Left = left;
            this.Top = top;
            this.PlateType = plateType;
            // These writes go into the lazily created TextFont, so the model owns its own
            // FontModel instead of sharing one.
            this.TextFont.FontSize = fontSize;
            this.TextFont.FontFamily = fontFamily;
            this.TextFont.FontForeground = fontColor;
            // Example: a horizontalAlignment of 1 maps to 2, which cast to TextAlignment is
            // Center.
            this.TextFont.FontAlign = (TextAlignment)HorAlignToTextAlign(horizontalAlignment);
            this.HorAlign = horizontalAlignment;
            this.VerAlign = verticalAlignment;
        }

        /// <summary>
        /// Copies every value and all seven flags from temp and returns this, so calls can be
        /// chained. The font properties are copied one by one into this model's own FontModel, so
        /// the two models never share a FontModel, though the family and brush objects themselves
        /// are shared references.
        /// </summary>
        public ThemePlateModel CopyAll(ThemePlateModel temp) {
            this.Width = temp.Width;
            this.Height = temp.Height;
            this.Left = temp.Left;
            this.Top = temp.Top;
            this.PlateType = temp.PlateType;
            this.TextFont.FontSize = temp.TextFont.FontSize;
            this.TextFont.FontFamily = temp.TextFont.FontFamily;
            this.TextFont.FontForeground =temp.TextFont.FontForeground;
            this.TextFont.FontAlign = temp.TextFont.FontAlign;
            this.HorAlign = temp.HorAlign;
            this.VerAlign = temp.VerAlign;

            // The flags are copied too, so the copy also inherits which aspects temp had recorded
            // as changed.
            IsSizeChanged = temp.IsSizeChanged;
            IsLocationChanged = temp.IsLocationChanged;
            IsFontSizeChanged = temp.IsFontSizeChanged;
            IsFontColorChanged = temp.IsFontColorChanged;
            IsFontFamilyChanged = temp.IsFontFamilyChanged;
            IsHorAlignChanged = temp.IsHorAlignChanged;
            IsVerAlignChanged = temp.IsVerAlignChanged;
            return this;
        }

        /// <summary>
        /// 将权威的对齐方式转为Word文本的形式
        /// </summary>
        public static int HorAlignToTextAlign(int index) {
            // Swaps 1 and 2 and keeps 0 and 3, giving TextAlignment Left for 0, Center for 1,
            // Right for 2 and Justify for 3. Any value below 0 or above 3, such as -1 or 7, falls
            // back to 3, which is Justify.
            if (index < 0 || index > 3){
                return 3; // 默认两头对齐
            }else if(index == 1){
                return 2;
            }else if(index == 2){
                return 1;
            }
            return index;
        }

        /// <summary>
        /// 比较算法：每个控件是会继承母板值和样式的，如果只改变界面和排版方式时，只会影响界面不会影响模板
        /// </summary>
        /// <param name="temp"></param>
        public ThemePlateModel CompareInfo(ThemePlateModel temp) {
            // Temp must be the same placeholder type as this model; otherwise the method returns
            // null without touching any flag. Flags are only ever raised here, never cleared, so
            // repeated calls accumulate changes across comparisons, and the method returns this
            // rather than temp.
            if (temp.PlateType != plateType)
            {
                return null;
            }
            // Font and horizontal alignment are compared only for title, subtitle and content
            // plates; image and media plates get just the position and size checks below.
            if( PlateType == PlateControlType.Content ||
                PlateType == PlateControlType.SubTitle ||
                PlateType == PlateControlType.Title)
            {
                // Values are compared by their string forms, so two SolidColorBrush objects of the
                // same colour, or two FontFamily objects with the same name, count as equal. Both
                // models' font family and foreground must be non-null here, because each one is
                // dereferenced.
                if (temp.TextFont.FontFamily.ToString() != this.TextFont.FontFamily.ToString())
                {
                    IsFontFamilyChanged = true;
                }

                if (temp.TextFont.FontForeground.ToString() != this.TextFont.FontForeground.ToString())
                {
                    IsFontColorChanged = true;
                }

                if (temp.TextFont.FontSize.ToString() != this.TextFont.FontSize.ToString())
                {
                    IsFontSizeChanged = true;
                }

                // This check uses the TextAlignment stored in the font, not HorAlign. Vertical
                // alignment is never compared, so IsVerAlignChanged is set only through the copy
                // methods or its setter.
                if (temp.TextFont.FontAlign.ToString() != this.TextFont.FontAlign.ToString())
                {
                    IsHorAlignChanged = true;
                }
            }

            // The comparison is exact: moving Left from 10 to 10.5 sets IsLocationChanged, while a
            // move that leaves both coordinates unchanged does not.
            if(temp.Left != this.Left || temp.Top != this.Top)
            {
                IsLocationChanged = true;
            }
            if (temp.Width != this.Width || temp.Height != this.Height)
            {
                IsSizeChanged = true;
            }
            return this;
        }

        /// <summary>
        /// 只有改动大小和位置,不改动其他样式的时候，更改计算出来涉及改动的样式
        /// </summary>
        /// <param name="temp"></param>
        public ThemePlateModel CopyChanged(ThemePlateModel temp) {
            // Takes temp's flags first and then copies from temp only the values whose flag is
            // set. The flags must be copied before the checks, because the checks read this
            // model's own flags; PlateType is always copied.
            this.IsSizeChanged = temp.IsSizeChanged;
            this.IsLocationChanged = temp.IsLocationChanged;
            this.IsFontSizeChanged = temp.IsFontSizeChanged;
            this.IsFontColorChanged = temp.IsFontColorChanged;
            this.IsFontFamilyChanged = temp.IsFontFamilyChanged;
            this.IsHorAlignChanged = temp.IsHorAlignChanged;
            this.IsVerAlignChanged = temp.IsVerAlignChanged;

            this.PlateType = temp.PlateType;

            /* 更改大小 */
            if (this.IsSizeChanged) {
                // Example: with only IsSizeChanged set, Width and Height come from temp, while
                // Left, Top and every font value stay as they were.
                this.Width = temp.Width;
                this.Height = temp.Height;
            }

            /* 尺寸和位置 */
            if (this.IsLocationChanged) {
                this.Left = temp.Left;
                this.Top = temp.Top;
            }

            /* 字体大小 */
            if (this.IsFontSizeChanged) {
                this.TextFont.FontSize = temp.TextFont.FontSize;
            }

            /* 字体类型 */
            if (this.IsFontFamilyChanged) {
                this.TextFont.FontFamily = temp.TextFont.FontFamily;
            }

            /* 字体颜色 */
            if (this.IsFontColorChanged) {
                this.TextFont.FontForeground = temp.TextFont.FontForeground;
            }

            /* 水平对齐方式 */
            if (this.IsHorAlignChanged) {
                this.HorAlign = temp.HorAlign;
                // The font alignment is recomputed from temp.HorAlign instead of being copied from
                // temp's font, so it always agrees with the new HorAlign.
                this.TextFont.FontAlign = (TextAlignment)HorAlignToTextAlign(temp.HorAlign);
            }

            /* 垂直对齐方式 */
            if (this.IsVerAlignChanged) {
                this.VerAlign = temp.VerAlign;
            }
            return this;
        }


        public PlateControlType PlateType {
            get {
                return this.plateType;
            }
            set {
                this.plateType = value;
            }
        }

        public FontModel TextFont {
            get {
                // Created on first read, so TextFont never returns null and the constructor and
                // copy methods can write into it directly; assigning null makes the next read
                // create a fresh FontModel.
                if (this.textFont == null) {
                    this.textFont = new FontModel();
                }
                return this.textFont;
            }
            set {
                this.textFont = value;
            }
        }

        public double Width {
            get {
                return width;
            }

            set {
                width = value;
            }
        }

        public double Height {
            get {
                return height;
            }

            set {
                height = value;
            }
        }

        public double Left {
            get {
                return left;
            }

            set {
                left = value;
            }
        }

        public int HorAlign {
            get {
                return horAlign;
            }

            set {
                horAlign = value;
            }
        }

        public int VerAlign {
            get {
                return verAlign;
            }

            set {
                verAlign = value;
            }
        }

        public double Top {
            get {
                return top;
            }

            set {
                top = value;
            }
        }

        public bool IsSizeChanged {
            get {
                return isSizeChanged;
            }

            set {
                isSizeChanged = value;
            }
        }

        public bool IsLocationChanged {
            get {
                return isLocationChanged;
            }

            set {
                isLocationChanged = value;
            }
        }

        public bool IsFontSizeChanged {
            get {
                return isFontSizeChanged;
            }

            set {
                isFontSizeChanged = value;
            }
        }

        public bool IsFontColorChanged {
            get {
                return isFontColorChanged;
            }

            set {
                isFontColorChanged = value;
            }
        }

        public bool IsFontFamilyChanged {
            get {
                return isFontFamilyChanged;
            }

            set {
                isFontFamilyChanged = value;
            }
        }

        public bool IsHorAlignChanged {
            get {
                return isHorAlignChanged;
            }

            set {
                isHorAlignChanged = value;
            }
        }

        public bool IsVerAlignChanged {
            get {
                return isVerAlignChanged;
            }

            set {
                isVerAlignChanged = value;
            }
        }
    }
}
