/*
 * Draws a path shape that holds a rich text box, and keeps the text area in proportion to the
 * control's rendered size through four coefficients on the view model. Each resize turns those
 * coefficients into the text area's maximum width, maximum height and margin. Each text edit
 * measures the text and clamps TextWidth to that maximum. Save writes the model and the document
 * into XML, mostly as XAML strings, and Load rebuilds a new control from that XML. Caret moves
 * copy the font under the caret into ShapeFont, and the scale methods walk the document blocks to
 * multiply line heights and font sizes.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Documents;
using System.Windows.Input;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Interface;
using MireRa.DrawingBoard.Model;
using MireRa.CommonUtils;

namespace MireRa.DrawingBoard.BasicElements.Shapes.View
{
    public partial class CommonShape : UserControl, IElementControl, IScaleControl, ISelectControl
    {
        /// <summary>
        /// View model the XAML bindings read, set as DataContext in the constructor. Load replaces
        /// it on the new control and points DataContext at it again once every property is set.
        /// </summary>
        public BasicElements.Shapes.ViewModel.CommonShapeViewModel Data;
        public bool IsScaleFixed;
        public CommonShape()
        {
            InitializeComponent();
            Data = new BasicElements.Shapes.ViewModel.CommonShapeViewModel();
            this.DataContext = Data;
            // New shapes get centred text. Clone and Load replace ShapeFont, so their alignment
            // comes from the source font instead.
            Data.ShapeModel.ShapeFont.FontAlign = TextAlignment.Center;
        }
        /// <summary>
        /// Returns a new control carrying the model values and the four text-area coefficients.
        /// Geometry, brushes and the dash array are reference types, so the copy shares them with
        /// this shape. The rich text content is not copied here; SetText with isClone set to true
        /// can copy it.
        /// </summary>
        public CommonShape Clone()
        {
            CommonShape cs = new CommonShape();
            cs.Data.ShapeModel.ShapeGraph = Data.ShapeModel.ShapeGraph;
            cs.Data.ShapeModel.ShapeFill = Data.ShapeModel.ShapeFill;
            // Round-trips the font through XamlWriter and XamlReader to make an independent copy,
            // so font edits on the clone do not reach this shape.
            cs.Data.ShapeModel.ShapeFont = Data.ShapeModel.ShapeFont == null ? null : (FontModel)XamlReader.Load(XmlReader.Create(new StringReader(XamlWriter.Save(Data.ShapeModel.ShapeFont))));
            cs.Data.ShapeModel.ShapeOpacity = Data.ShapeModel.ShapeOpacity;
            cs.Data.ShapeModel.ShapeStroke = Data.ShapeModel.ShapeStroke;
            cs.Data.ShapeModel.ShapeStrokeDashArray = Data.ShapeModel.ShapeStrokeDashArray;
            cs.Data.ShapeModel.ShapeStrokeDashCap = Data.ShapeModel.ShapeStrokeDashCap;
            cs.Data.ShapeModel.ShapeStrokeThickness = Data.ShapeModel.ShapeStrokeThickness;
            cs.Data.ShapeModel.TextMaxWidth = Data.ShapeModel.TextMaxWidth;
            cs.Data.ShapeModel.WritingWidth = Data.ShapeModel.WritingWidth;
            cs.Data.ShapeModel.TextWidth = Data.ShapeModel.TextWidth;
            cs.Data.ShapeModel.TextMaxHeight = Data.ShapeModel.TextMaxHeight;

            cs.Data.WidthCoefficient = Data.WidthCoefficient;
            cs.Data.HeightCoefficient = Data.HeightCoefficient;
            cs.Data.LeftCoefficient = Data.LeftCoefficient;
            cs.Data.TopCoefficient = Data.TopCoefficient;
            
            // Thickness is a struct, so the margin is copied by value. The clone recomputes it,
            // along with the text sizes, on its first render-size change.
            cs.Data.ShapeModel.TextMargn = Data.ShapeModel.TextMargn;
            return cs;
        }
        /// <summary>
        /// Places the text area inside the shape. For example, a 200 by 100 control with Left 0.2,
        /// Width 0.6, Top 0.25 and Height 0.5 gets TextMaxWidth 120 and TextMaxHeight 50. Its
        /// margin is 40 on the left, 25 on top, 200*(1-0.2-0.6)=40 on the right and
        /// 100*(1-0.25-0.5)=25 on the bottom.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            Data.ShapeModel.TextMaxWidth = sizeInfo.NewSize.Width * Data.WidthCoefficient;
            Data.ShapeModel.TextMaxHeight = sizeInfo.NewSize.Height * Data.HeightCoefficient;
            Data.ShapeModel.TextMargn = new Thickness(sizeInfo.NewSize.Width * Data.LeftCoefficient, sizeInfo.NewSize.Height * Data.TopCoefficient, sizeInfo.NewSize.Width * (1 - Data.LeftCoefficient - Data.WidthCoefficient), sizeInfo.NewSize.Height * (1 - Data.TopCoefficient - Data.HeightCoefficient));
            // Text grows with what has been written, but never wider than the area the
            // coefficients allow.
            Data.ShapeModel.TextWidth = Math.Min(Data.ShapeModel.WritingWidth, Data.ShapeModel.TextMaxWidth);
        }
        /// <summary>
        /// 计算文本的长度
        /// </summary>
        /// <param name="text"></param>
        /// <param name="fontSize"></param>
        /// <param name="fontFamily"></param>
        /// <returns></returns>
        public static double MeasureTextWidth(string text, double fontSize, string fontFamily)
        {
            // Measures the text as a single left-to-right line in the invariant culture. Trailing
            // spaces are counted, so typing a space widens the result.
            FormattedText fmText = new FormattedText(
                text,
                System.Globalization.CultureInfo.InvariantCulture,
                FlowDirection.LeftToRight,
                new Typeface(fontFamily.ToString()),
                fontSize,
                Brushes.Black);//条件，弄个FormattedText即可测试
            return fmText.WidthIncludingTrailingWhitespace;
        }
        private void RichTextBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (rtb.Document.Blocks.Count > 0 && new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd) != null)
            {
                // Resizes the box to a height that Utils.CalRichTextBoxHeight computes from its
                // content, and only when the document has at least one block.
                rtb.Height = Utils.CalRichTextBoxHeight(rtb);
            }
        }
        private void RichTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            RichTextBox rich = sender as RichTextBox;
            TextRange range = new TextRange(rich.Document.ContentStart, rich.Document.ContentEnd);
            if (Data != null)
            {
                // Line breaks are removed, so the width is that of all the text on one line,
                // measured at the font's MaxFontSize.
                double fmTextWidth = MeasureTextWidth(range.Text.Replace("\r\n", ""), (DataContext as ViewModel.CommonShapeViewModel).ShapeModel.ShapeFont.MaxFontSize, range.GetPropertyValue(TextElement.FontFamilyProperty).ToString());
                Data.ShapeModel.WritingWidth = fmTextWidth;
                // Pads the measured width. For example, 100 becomes 100*1.4+50 = 190, and
                // TextWidth then becomes the smaller of 190 and TextMaxWidth.
                Data.ShapeModel.WritingWidth *= 1.4;
                Data.ShapeModel.WritingWidth += 50;
                Data.ShapeModel.TextWidth = Math.Min(Data.ShapeModel.WritingWidth, Data.ShapeModel.TextMaxWidth);
            }
            // An empty document hides the box. Save records this state in IsTextVisitble.
            if (range.Text.Replace("\r\n", "").Length == 0)
            {
                rich.Visibility = Visibility.Collapsed;
            }
            else
            {
                rich.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Builds a Shape element holding one ShapeProperty element. The font, margin, document and
        /// dash array are stored as XAML strings, and the fill, stroke and geometry are stored as
        /// their ToString text. A null fill or dash array is replaced on the live model before
        /// saving, so saving also changes this shape.
        /// </summary>
        public XElement Save(XElement rawitem)
        {
            XElement elessen = new XElement("Shape");

            XElement element = new XElement("ShapeProperty");
            // Takes the rich text box as the second child of the root Grid. Load finds it at the
            // same position.
            RichTextBox rtb = ((this.Content as Grid).Children[1] as RichTextBox);
            string fontModelInfo = XamlWriter.Save(Data.ShapeModel.ShapeFont);

            if (Data.ShapeModel.ShapeFill == null)
            {
                // A default SolidColorBrush is transparent, so a shape without a fill saves a
                // colour string that BrushConverter can read back in Load.
                Data.ShapeModel.ShapeFill = new SolidColorBrush();
            }
            string marrgin = XamlWriter.Save(Data.ShapeModel.TextMargn);

            string textContent = XamlWriter.Save(rtb.Document);

            if (Data.ShapeModel.ShapeStrokeDashArray == null)
            {
                // A dash of 2 with a gap of 0 draws a solid line, so this default keeps the stroke
                // looking unchanged.
                Data.ShapeModel.ShapeStrokeDashArray = new DoubleCollection();
                Data.ShapeModel.ShapeStrokeDashArray.Add(2);
                Data.ShapeModel.ShapeStrokeDashArray.Add(0);
            }

            String dashArray = XamlWriter.Save(Data.ShapeModel.ShapeStrokeDashArray);
            string isTextVisitble;
            // Stored as "1" or "0". Load acts only on "1".
            if (rtb.Visibility == Visibility.Visible)
            {
                isTextVisitble = "1";
            }
            else
            {
                isTextVisitble = "0";
            }

            element.Add(new XElement("ShapeOpacity", Data.ShapeModel.ShapeOpacity));
            element.Add(new XElement("ShapeFont", fontModelInfo));
            element.Add(new XElement("WidthCoefficient", Data.WidthCoefficient));
            element.Add(new XElement("HeightCoefficient", Data.HeightCoefficient));
            element.Add(new XElement("LeftCoefficient", Data.LeftCoefficient));
            element.Add(new XElement("TopCoefficient", Data.TopCoefficient));
            element.Add(new XElement("ShapeStrokeDashCap", Data.ShapeModel.ShapeStrokeDashCap));
            // Brushes and geometry are saved as their string forms. Load parses them back with
            // BrushConverter and Geometry.Parse.
            element.Add(new XElement("ShapeFill", Data.ShapeModel.ShapeFill));
            element.Add(new XElement("ShapeStroke", Data.ShapeModel.ShapeStroke));
            element.Add(new XElement("ShapeGraph", Data.ShapeModel.ShapeGraph));
            element.Add(new XElement("TextMaxWidth", Data.ShapeModel.TextMaxWidth));
            element.Add(new XElement("WritingWidth", Data.ShapeModel.WritingWidth));
            element.Add(new XElement("TextWidth", Data.ShapeModel.TextWidth));
            element.Add(new XElement("TextMaxHeight", Data.ShapeModel.TextMaxHeight));
            element.Add(new XElement("TextMargn", marrgin));
            element.Add(new XElement("TextContent", textContent));
            element.Add(new XElement("ShapeStrokeDashArray", dashArray));
            element.Add(new XElement("ShapeStrokeThickness", Data.ShapeModel.ShapeStrokeThickness));
            element.Add(new XElement("IsTextVisitble", isTextVisitble));


            elessen.Add(element);
            return elessen;
        }

        /// <summary>
        /// Does not change this instance; it returns a new control. The item's first child node
        /// must be the ShapeProperty element, which is the case when item is the Shape element that
        /// Save builds.
        /// </summary>
        public IElementControl Load(XElement item, bool isEdited = false)
        {
            XElement ele = item.FirstNode as XElement;
            BasicElements.Shapes.View.CommonShape _shape = new BasicElements.Shapes.View.CommonShape();
            _shape.Data = new ViewModel.CommonShapeViewModel();

            RichTextBox rtb = ((_shape.Content as Grid).Children[1] as RichTextBox);
            // Turns the stored document XAML back into a FlowDocument for the new box.
            rtb.Document = (FlowDocument)PlateControls.View.PlateControl.LoadDocumentXaml(ele.Element("TextContent").Value);

            _shape.Data.ShapeModel.ShapeFont = new FontModel();
            _shape.Data.ShapeModel.ShapeFont = (FontModel)PlateControls.View.PlateControl.LoadDocumentXaml(ele.Element("ShapeFont").Value);
            // The explicit XElement-to-double cast throws if the element is missing or its text is
            // not a number. Every numeric element is therefore required, except the dash cap
            // below.
            _shape.Data.ShapeModel.ShapeOpacity = (double)ele.Element("ShapeOpacity");

            BrushConverter cvt = new BrushConverter();
            _shape.Data.ShapeModel.ShapeFill = (Brush)cvt.ConvertFromString((String)ele.Element("ShapeFill"));

            _shape.Data.ShapeModel.ShapeStroke = (Brush)cvt.ConvertFromString((String)ele.Element("ShapeStroke"));
            _shape.Data.ShapeModel.ShapeGraph = Geometry.Parse(((String)ele.Element("ShapeGraph")));
            _shape.Data.ShapeModel.TextMaxWidth = (double)ele.Element("TextMaxWidth");
            _shape.Data.ShapeModel.WritingWidth = (double)ele.Element("WritingWidth");
            _shape.Data.ShapeModel.TextWidth = (double)ele.Element("TextWidth");
            _shape.Data.ShapeModel.TextMaxHeight = (double)ele.Element("TextMaxHeight");

            _shape.Data.WidthCoefficient = (double)ele.Element("WidthCoefficient");
            _shape.Data.HeightCoefficient = (double)ele.Element("HeightCoefficient");
            _shape.Data.LeftCoefficient = (double)ele.Element("LeftCoefficient");
            _shape.Data.TopCoefficient = (double)ele.Element("TopCoefficient");

            // ShapeStrokeDashCap is optional and falls back to Flat. When present, it is parsed
            // case-sensitively.
            if (ele.Element("ShapeStrokeDashCap") != null)
            {
                _shape.Data.ShapeModel.ShapeStrokeDashCap = (PenLineCap)Enum.Parse(typeof(PenLineCap), (String)ele.Element("ShapeStrokeDashCap"), false);
            }
            else
            {
                _shape.Data.ShapeModel.ShapeStrokeDashCap = PenLineCap.Flat;
            }

            // The margin, dash array and font come back from the XAML strings that Save wrote with
            // XamlWriter.
            _shape.Data.ShapeModel.TextMargn = (Thickness)PlateControls.View.PlateControl.LoadDocumentXaml(ele.Element("TextMargn").Value);
            
            _shape.Data.ShapeModel.ShapeStrokeDashArray = (DoubleCollection)PlateControls.View.PlateControl.LoadDocumentXaml(ele.Element("ShapeStrokeDashArray").Value);
            _shape.Data.ShapeModel.ShapeStrokeThickness = (double)ele.Element("ShapeStrokeThickness");
            _shape.DataContext = _shape.Data;

            string isTextVisitble = (string)ele.Element("IsTextVisitble");
            // Only "1" sets the box visible. Any other value leaves the visibility the control
            // starts with.
            if (isTextVisitble == "1")
            {
                rtb.Visibility = Visibility.Visible;
            }

            return _shape;
        }

        /// <summary>
        /// After arrow keys, a Ctrl key, or any key released while Ctrl is held, the font state is
        /// re-read at the caret.
        /// </summary>
        private void RichTextBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl || (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                ChangeFontFamily(sender as RichTextBox);
            }

        }

        /// <summary>
        /// A click can move the caret, so the font is re-read and the box scale is re-applied from
        /// the global scale times the course scale.
        /// </summary>
        private void RichTextBox_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            ChangeFontFamily(sender as RichTextBox);
            Utils.SetControlScale(sender as RichTextBox, GlobalConstantCU.Scale * Core.PageManager.Course.Instance.Scale);
        }

        /// <summary>
        /// Reads the formatting of one symbol next to the caret and writes its family and size into
        /// ShapeFont. It first turns off the auto family and auto size flags, then passes the box
        /// and font to CheckProperyState. Any failure is logged and not rethrown.
        /// </summary>
        public void ChangeFontFamily(RichTextBox smRichBox)
        {
            try
            {
                ViewModel.CommonShapeViewModel commonShapeViewModel = this.DataContext as ViewModel.CommonShapeViewModel;

                //智能文本设置
                TextRange textRange = null;
                if (smRichBox.CaretPosition == smRichBox.Document.ContentStart)
                {
                    // At the start of the document there is nothing before the caret, so the range
                    // covers one symbol forward.
                    textRange = new TextRange(smRichBox.Document.ContentStart, smRichBox.Document.ContentStart.GetPositionAtOffset(1));
                }
                else
                {
                    TextPointerContext tpc = smRichBox.CaretPosition.GetPointerContext(LogicalDirection.Backward);
                    int direaction = -1;
                    // When the symbol just before the caret is an element start, such as the caret
                    // at the start of a run, the range steps back three symbols to reach text
                    // where possible. Otherwise it steps back one.
                    if (tpc == TextPointerContext.ElementStart)
                    {
                        if (smRichBox.CaretPosition.GetPositionAtOffset(-3) != null)
                        {
                            direaction = -3;
                        }
                    }

                    if (smRichBox.CaretPosition.GetPositionAtOffset(direaction) != null)
                    {
                        textRange = new TextRange(smRichBox.CaretPosition, smRichBox.CaretPosition.GetPositionAtOffset(direaction));
                    }
                    else
                    {
                        // If the backward offset runs past the document, an empty range at the
                        // caret reports the formatting at that point.
                        textRange = new TextRange(smRichBox.CaretPosition, smRichBox.CaretPosition);
                    }
                }
                commonShapeViewModel.ShapeModel.ShapeFont.AutoChangeFamily = false;
                commonShapeViewModel.ShapeModel.ShapeFont.AutoChangeFontSize = false;
                commonShapeViewModel.ShapeModel.ShapeFont.FontFamily = new FontFamily(textRange.GetPropertyValue(TextElement.FontFamilyProperty).ToString());
                // The size is truncated at the decimal point, so "14.6" gives 14.
                commonShapeViewModel.ShapeModel.ShapeFont.FontSize = int.Parse(textRange.GetPropertyValue(TextElement.FontSizeProperty).ToString().Split('.')[0]);

                BasicElements.Common.Utils.CheckProperyState(smRichBox, commonShapeViewModel.ShapeModel.ShapeFont);
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Read CommonShape TextRange Property Info Error[{0}].", ex.Message);
            }

        }
        private void RichTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //页面设置，禁止ctrl+v
            if (e.Key == Key.V && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                // Ctrl+V goes through only when the clipboard holds text. Other clipboard content,
                // such as an image, is swallowed.
                if (Clipboard.ContainsText())
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }
            }
        }

        public void SetRichTextBoxScale()
        {
            MireRa.CommonUtils.Utils.SetControlScale((this.Content as Grid).Children[1] as RichTextBox, MireRa.CommonUtils.GlobalConstantCU.Scale * Core.PageManager.Course.Instance.Scale);
        }

        /// <summary>
        /// Scales the document's line heights and font sizes by scale, but only when the shape has
        /// a font model.
        /// </summary>
        public void SetRichTextBoxScale(double scale)
        {
            if (Data.ShapeModel.ShapeFont != null)
            {
                Block currentBlock = rtb.Document.Blocks.FirstBlock as Block;
                ParseBlocks(currentBlock, scale);
            }
        }

        /// <summary>
        /// Walks a chain of sibling blocks. Paragraphs and lists are scaled, list items are walked
        /// recursively, and other block types are passed over.
        /// </summary>
        private void ParseBlocks(Block current, double scale)
        {
            FontModel fontModel = Data.ShapeModel.ShapeFont;
            while (current != null)
            {
                if (current is Paragraph)
                {
                    Paragraph para = current as Paragraph;
                    // A positive LineHeight on the model is used as the base. Otherwise the
                    // current line height is multiplied, and an Auto value (NaN) stays Auto.
                    if (fontModel.LineHeight > 0)
                    {
                        para.LineHeight = fontModel.LineHeight * scale;
                    }
                    else
                    {
                        para.LineHeight = para.LineHeight * scale;
                    }

                    foreach (Inline inline in para.Inlines)
                    {
                        double fontsize = fontModel.FontSize;
                        // An inline whose size differs from the box's font size keeps its own size
                        // as the base; otherwise the model's FontSize is used. With scale 1.5, a
                        // model size of 16 gives 24, and an inline of 13 gives ceil(19.5) = 20.
                        double newfontsize = inline.FontSize != rtb.FontSize ? inline.FontSize : fontsize;
                        inline.FontSize = Math.Ceiling(newfontsize * scale);
                    }
                }
                else if (current is List)
                {
                    List list = current as List;
                    if (fontModel.LineHeight > 0)
                    {
                        list.LineHeight = fontModel.LineHeight * scale;
                    }
                    else
                    {
                        list.LineHeight = list.LineHeight * scale;
                    }

                    double fontsize = fontModel.FontSize;
                    // The same base rule applies to the list as a whole, before its items are
                    // walked.
                    double newfontsize = list.FontSize != rtb.FontSize ? list.FontSize : fontsize;
                    list.FontSize = Math.Ceiling(newfontsize * scale);
                    foreach (ListItem item in list.ListItems)
                    {
                        Block block = item.Blocks.FirstBlock;
                        ParseBlocks(block, scale);
                    }
                }
                current = current.NextBlock;
            }
        }

        /// <summary>
        /// Selection causes no visual change on this control.
        /// </summary>
        public void Selected()
        {
        }

        public void UnSelected()
        {
        }
        /// <summary>
        /// Returns the bounds of the path after a rotation by angle about the centre of width by
        /// height, widened by the stroke's pen. UpdateLayout comes first so that RenderedGeometry
        /// carries the current stretch transform, which is combined with the rotation.
        /// </summary>
        public Rect ComputeRect(double width, double height, double angle)
        {
            UpdateLayout();
            Matrix matrix = this.path.RenderedGeometry.Clone().Transform.Value;
            matrix.RotateAt(angle, width / 2, height / 2);
            Geometry geo = this.path.Data.Clone();
            geo.Transform = new MatrixTransform(matrix);
            return geo.GetWidenedPathGeometry(new Pen(this.path.Stroke, this.path.StrokeThickness)).Bounds;
        }

        /// <summary>
        /// Replaces this box's document with a XAML copy of the given box's document. A null box
        /// leaves the text unchanged.
        /// </summary>
        public void SetText(RichTextBox richTextBox, bool isClone = false)
        {
            if (richTextBox == null)
            {
                return;
            }

            rtb.Document.Blocks.Clear();
            string savestr = XamlWriter.Save(richTextBox.Document);
            rtb.Document = (FlowDocument)XamlReader.Load(XmlReader.Create(new StringReader(savestr)));

            // Unless the text is for a clone, the copy is rescaled to the canvas scale from
            // DesignerCanvas.GetScale. A clone skips this, keeping the copied sizes as they are.
            if (!isClone)
            {
                double scale = DesignerCanvas.GetScale(false, GlobalConstantCU.ViewboxWidth, GlobalConstantCU.ViewboxHeight);
                SetRichTextBoxScale(scale);
            }
        }
    }
}
