/*
 * Hosts a rich text box used as an editable text element on the design surface, and keeps its
 * DesignerItem sized and centred around the text. An edit marks the text as changed, widens the
 * parent item to the measured text width plus 30 and centres it horizontally. The next size change
 * then sets the parent's height to the measured text height plus the bottom strip and centres it
 * vertically. Save and Load round-trip the document as XAML; Load returns a new instance.
 */
using MireRa.CommonUtils;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Interface;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Xml;
using System.Xml.Linq;

namespace MireRa.DrawingBoard.BasicElements.RichEditorBox.View
{
    /// <summary>
    /// RTBText.xaml 的交互逻辑
    /// </summary>
    public partial class RTBText : System.Windows.Controls.UserControl, IElementControl
    {
        public string Text { get; set; }

        /// <summary>
        /// 48 when the bottom strip is visible, otherwise 0.
        /// </summary>
        private double bottomHeight = 0;

        /// <summary>
        /// Makes sure Text is appended only on the first Loaded event, since Loaded can fire again
        /// when the control is re-added to the tree.
        /// </summary>
        private bool isLoaded = false;

        /// <summary>
        /// Set by an edit and cleared by the next size change, so only size changes after an edit
        /// resize the parent's height.
        /// </summary>
        private bool isTextChanged = false;

        public DesignerItem ParentItem { get; set; }

        public RTBText()
        {
            InitializeComponent();
            this.Loaded += RTBText2_Loaded;
        }

        /// <summary>
        /// A text item of the page: the rich text box alone (no bottom strip) is the content, at
        /// least <paramref name="minWidth"/> x <paramref name="minHeight"/>.
        /// </summary>
        public RTBText(double minWidth, double minHeight) : this()
        {
            (Content as Grid).Children.Remove(rtb);
            bottom.Visibility = Visibility.Collapsed;
            // rtb must leave the Grid before it becomes Content, because a WPF element can have
            // only one logical parent; the collapsed strip keeps bottomHeight at 0.
            Content = rtb;
            rtb.MinWidth = minWidth;
            rtb.MinHeight = minHeight;
        }

        /// <summary>
        /// The text as a TextEditor element of the page file (the document as XAML).
        /// </summary>
        public XElement Save(XElement rawitem)
        {
            // rawitem is not read; XamlWriter serializes the document and XElement stores it as
            // escaped text.
            return new XElement("TextEditor", new XElement("TextContent", XamlWriter.Save(rtb.Document)));
        }

        /// <summary>
        /// A new text item of this one's minimum size holding the text saved in <paramref name="item"/>.
        /// </summary>
        public IElementControl Load(XElement item, bool isEdited = false)
        {
            RTBText text = new RTBText(rtb.MinWidth, rtb.MinHeight);
            // Throws if item has no TextContent child, since Element returns null.
            text.rtb.Document = (FlowDocument)PlateControls.View.PlateControl.LoadDocumentXaml(item.Element("TextContent").Value);
            return text;
        }

        private void rtb_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            if (rtb.Document.Blocks.Count > 0 && isTextChanged)
            {
                isTextChanged = false;
                TextRange textRange = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);

                if (ParentItem != null)
                {
                    double height = CommonUtils.Utils.CalRichTextBoxHeight(rtb);
                    // The uint cast drops fractions; a text height of 100 with the strip (48) and
                    // a ViewboxHeight of 600 gives an item 148 high at LocationY 226.
                    ParentItem.ItemArrangementModel.Height = (uint)(height + bottomHeight);
                    ParentItem.ItemArrangementModel.LocationY = (CommonUtils.GlobalConstantCU.ViewboxHeight - (height + bottomHeight)) / 2;
                }
            }
        }

        private void RTBText2_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Removing before adding keeps one subscription per handler when Loaded fires more
            // than once.
            rtb.TextChanged -= RichTextBox_TextChanged;
            rtb.TextChanged += RichTextBox_TextChanged;

            this.SizeChanged -= rtb_SizeChanged;
            this.SizeChanged += rtb_SizeChanged;

            if (bottom.Visibility == System.Windows.Visibility.Visible)
            {
                this.bottomHeight = 48;

                rtb.MinWidth = 300;
                rtb.MinHeight = 152;
            }
            if (!string.IsNullOrEmpty(this.Text) && !isLoaded)
            {
                rtb.AppendText(this.Text);
                isLoaded = true;
            }
        }

        private void RichTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            RichTextBox richTextBox = sender as RichTextBox;
            if (richTextBox.Document.Blocks.Count > 0)
            {
                isTextChanged = true;
                TextRange textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);

                if (ParentItem != null)
                {
                    double width = CommonUtils.Utils.CalRichTextBoxWidth(richTextBox, ParentItem.ActualWidth);

                    // A text width of 370 with a ViewboxWidth of 1000 gives an item 400 wide at
                    // LocationX 300.
                    ParentItem.ItemArrangementModel.Width = (uint)(width + 30);
                    ParentItem.ItemArrangementModel.LocationX = (GlobalConstantCU.ViewboxWidth - (width + 30)) / 2;
                }
            }
        }

        public void ChangeEditState(bool isEdited)
        {
            // With hit testing off, the control receives no mouse input while not being edited.
            this.IsHitTestVisible = isEdited;
        }

        public void SetParentItem(DesignerItem item)
        {
            this.ParentItem = item;
        }
    }
}
