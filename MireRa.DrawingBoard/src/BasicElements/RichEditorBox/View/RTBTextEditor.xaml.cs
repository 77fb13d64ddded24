/*
 * Hosts a RichTextBox named rtb inside a designer item, keeps the parent item's height matched to
 * the text, and turns clicks on link runs into OpenBrowserEvent calls that carry a URL read from
 * the run. On Loaded it attaches the text and size handlers and appends Text once. Each text
 * change recomputes the height through Utils.CalRichTextBoxHeight and sets isTextChanged, so the
 * next SizeChanged recomputes it once more. SetText copies another box's document through a XAML
 * round trip, sets HasLink from markers in that XAML, and rescales fonts and line heights to the
 * canvas unless cloning. Hit testing starts off; it is turned on at load for link controls, and
 * UnSelected turns it off only for controls without links.
 */
using PageManager = MireRa.DrawingBoard.Core.PageManager;
using MireRa.CommonUtils;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Interface;
using MireRa.DrawingBoard.Model;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml;

namespace MireRa.DrawingBoard.BasicElements.RichEditorBox.View
{
    /// <summary>
    /// RTBTextEditor.xaml 的交互逻辑
    /// </summary>
    public partial class RTBTextEditor : UserControl, ISelectControl
    {
        /// <summary>
        /// Loaded can fire again when the control re-enters the visual tree, so this flag makes
        /// Text be appended only on the first load rather than once per load.
        /// </summary>
        private bool isLoaded = false;
        /// <summary>
        /// Set by RichTextBox_TextChanged and cleared by rtb_SizeChanged, so only a resize that
        /// follows an edit recomputes the height a second time.
        /// </summary>
        private bool isTextChanged = false;
        /// <summary>
        /// Appended to the box on first load when it is not null or empty.
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// Set by SetText when the document XAML holds "url|#" or "page|#". While true, hit testing
        /// stays on so clicks reach the link handlers, and the box is not focused.
        /// </summary>
        public bool HasLink { get; set; }
        /// <summary>
        /// Base font size and line height used by the scaling methods; while it is null,
        /// SetRichTextBoxScale does nothing.
        /// </summary>
        public FontModel TextFontModel { get; set; }
        public event Action<string> OpenBrowserEvent;
        public DesignerItem ParentItem { get; set; }
        public SolidColorBrush BackgroundBrush { get; set; } = new SolidColorBrush(Colors.Transparent);
        public RTBTextEditor()
        {
            InitializeComponent();
            // With hit testing off, mouse input passes through the editor until something turns it
            // on.
            this.IsHitTestVisible = false;
            // The control is its own data context, so bindings in its XAML resolve against
            // properties such as BackgroundBrush.
            this.DataContext = this;
            this.IsHitTestVisibleChanged += RTBTextEditor_IsHitTestVisibleChanged;
            this.Loaded += RTBTextEditor_Loaded;

        }

        /// <summary>
        /// Acts only after a text change. It clears the flag and then recomputes the parent height,
        /// so resizes with no edit before them leave the item height alone.
        /// </summary>
        private void rtb_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (rtb.Document.Blocks.Count > 0 && isTextChanged == true)
            {
                isTextChanged = false;
                TextRange textRange = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);
                if (ParentItem != null)
                {
                    double height = Utils.CalRichTextBoxHeight(rtb);
                    // The cast to uint drops the fraction, so a computed 57.8 becomes 57.
                    ParentItem.ItemArrangementModel.Height = (uint)height;
                }
            }
        }

        private void RTBTextEditor_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching before attaching stops repeated Loaded events from stacking duplicate
            // handlers.
            rtb.TextChanged -= RichTextBox_TextChanged;
            rtb.TextChanged += RichTextBox_TextChanged;

            this.SizeChanged -= rtb_SizeChanged;
            this.SizeChanged += rtb_SizeChanged;
            if (!string.IsNullOrEmpty(this.Text) && !isLoaded)
            {
                rtb.AppendText(this.Text);
                isLoaded = true;
            }
            // Link controls need hit testing even while unselected, so that their links can be
            // clicked.
            if (HasLink)
            {
                this.IsHitTestVisible = true;
            }
        }

        private void RTBTextEditor_IsHitTestVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When hit testing turns on, the box takes focus for editing, except in link controls,
            // where a click opens a link instead.
            if ((bool)e.NewValue)
            {
                if (!HasLink)
                {
                    rtb.Focus();
                }

            }
        }

        private void RichTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            RichTextBox tb = (sender as RichTextBox);
            if (tb.Document.Blocks.Count > 0)
            {
                isTextChanged = true;
                TextRange textRange = new TextRange(tb.Document.ContentStart, tb.Document.ContentEnd);
                if (ParentItem != null)
                {

                    // The height is set at once here, and once more after the following
                    // SizeChanged.
                    double height = Utils.CalRichTextBoxHeight(tb);

                    ParentItem.ItemArrangementModel.Height = (uint)height;
                }
            }
        }

        private void RichTextBox_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Reapplies the product of the global scale and the course scale to the box after each
            // mouse release.
            Utils.SetControlScale(sender as RichTextBox, GlobalConstantCU.Scale * PageManager.Course.Instance.Scale);
        }
        /// <summary>
        /// The link run under the last left-button press, or null. Pairing the press with the
        /// release means a release opens a link only when the press also landed on a link run.
        /// </summary>
        private Run runLink;
        private void Rtb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            runLink = null;
            Run run = e.Source as Run;
            if (run != null)
            {
                if (!string.IsNullOrEmpty((GetUrl(run))))
                {
                    runLink = run;
                }
            }
        }

        /// <summary>
        /// runLink is not cleared here; the next press resets it.
        /// </summary>
        private void Rtb_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (runLink != null)
            {
                if (this.OpenBrowserEvent != null)
                {
                    OpenBrowserEvent(GetUrl(runLink));
                }
            }
        }

        /// <summary>
        /// Reads the URL stored as the TextBlock.FontFamily attached value on the run's
        /// SolidColorBrush background. It returns "" when the run, the solid brush or the family is
        /// missing.
        /// </summary>
        public static string GetUrl(Run run)
        {
            if (run == null)
            {
                return "";
            }
            SolidColorBrush solidBrush = run.Background as SolidColorBrush;
            if (solidBrush == null)
            {
                return "";
            }
            FontFamily fontFamily = TextBlock.GetFontFamily(solidBrush);
            if (fontFamily == null)
            {
                return "";
            }
            return fontFamily.ToString();
        }

        public void Selected()
        {
        }

        public void UnSelected()
        {
            // Link controls keep hit testing on after deselection, so their links stay clickable.
            if (!HasLink)
            {
                this.IsHitTestVisible = false;
            }
        }

        public void SetParentItem(DesignerItem item)
        {
            this.ParentItem = item;
        }


        /// <summary>
        /// 缩放 RichTextBox
        /// </summary>
        /// <param name="scale">比例</param>
        public void SetRichTextBoxScale(double scale)
        {
            if (this.TextFontModel != null)
            {
                // Starts at the first top-level block; ParseBlocks follows the sibling chain from
                // there.
                Block block = rtb.Document.Blocks.FirstBlock;
                ParseBlocks(block, scale);
            }
        }

        /// <summary>
        /// Walks the sibling blocks through NextBlock and recurses into each list item's blocks.
        /// Blocks that are neither Paragraph nor List are skipped along with their children.
        /// </summary>
        private void ParseBlocks(Block current, double scale)
        {
            while (current != null)
            {
                if (current is Paragraph)
                {
                    Paragraph paragraph = current as Paragraph;
                    // A positive model line height replaces the current one, scaled. Otherwise the
                    // existing line height is multiplied by scale.
                    if (this.TextFontModel.LineHeight > 0)
                    {
                        paragraph.LineHeight = this.TextFontModel.LineHeight * scale;
                    }
                    else
                    {
                        paragraph.LineHeight = paragraph.LineHeight * scale;
                    }
                    foreach (Inline inline in paragraph.Inlines)
                    {
                        double newSize = this.TextFontModel.FontSize;
                        // An inline at the box's default size counts as unstyled and takes the
                        // model size; any other keeps its own size. The result is rounded up.
                        // Example: with box size 12, model 16 and scale 1.5, an inline at 12
                        // becomes 24 and one at 13 becomes ceil(19.5) = 20.
                        double inlineSize = inline.FontSize == this.rtb.FontSize ? newSize : inline.FontSize;
                        inline.FontSize = Math.Ceiling(inlineSize * scale);
                    }
                }
                else if (current is System.Windows.Documents.List)
                {
                    System.Windows.Documents.List list = current as System.Windows.Documents.List;
                    if (this.TextFontModel.LineHeight > 0)
                    {
                        list.LineHeight = this.TextFontModel.LineHeight * scale;
                    }
                    else
                    {
                        list.LineHeight = list.LineHeight * scale;
                    }

                    // The list's own font size follows the same default-size rule as paragraph
                    // inlines.
                    double newSize = this.TextFontModel.FontSize;
                    double listSize = list.FontSize == this.rtb.FontSize ? newSize : list.FontSize;
                    list.FontSize = Math.Ceiling(listSize * scale);

                    foreach (ListItem item in list.ListItems)
                    {
                        Block firstBlock = item.Blocks.FirstBlock;
                        // Each item's blocks are scaled from their first block, which also reaches
                        // nested lists.
                        ParseBlocks(firstBlock, scale);
                    }
                }
                current = current.NextBlock;
            }
        }


        public void SetText(RichTextBox richTextBox, bool isClone = false)
        {
            if (richTextBox == null) return;
            this.rtb.Document.Blocks.Clear();
            // The XAML round trip gives this box its own copy of the document instead of sharing
            // the source's FlowDocument.
            string xamlRichText = XamlWriter.Save(richTextBox.Document);
            this.rtb.Document = (FlowDocument)XamlReader.Load(System.Xml.XmlReader.Create(new StringReader(xamlRichText)));
            HasLink = xamlRichText.Contains("url|#") || xamlRichText.Contains("page|#");
            // Clones keep the source's sizes. Other copies are scaled to the canvas scale computed
            // from the viewbox width and height.
            if (!isClone)
            {
                double scale = DesignerCanvas.GetScale(false, GlobalConstantCU.ViewboxWidth, GlobalConstantCU.ViewboxHeight);
                SetRichTextBoxScale(scale);
            }

        }
    }
}
