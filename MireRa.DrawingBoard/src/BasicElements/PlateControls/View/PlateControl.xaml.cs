/*
 * Saves a plate element on the drawing board to XML and rebuilds it from XML. Save reads the view
 * model's control type and writes a "PlateControl" element that carries the type and copy flag,
 * plus one "PlateProperty" child with sizes, alignments and font data; text kinds also store their
 * rich text document as a XAML string. Load parses the type and passes the element to
 * LoadPlateItem, which creates a new PlateControl with a new view model and builds a text or file
 * control from that child. For text kinds, JudgeVisibilty then chooses between the editable box
 * and the placeholder box. Each embedded XAML string goes through LoadDocumentXaml, which checks
 * every object type against IsAllowedDocumentType before anything is created.
 */
using MireRa.DrawingBoard.Core.Model;
using PageManager = MireRa.DrawingBoard.Core.PageManager;
using MireRa.CommonUtils.Logger;
using MireRa.DrawingBoard.BasicElements.Common;
using MireRa.DrawingBoard.BasicElements.PlateControls.ViewModel;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Interface;
using MireRa.DrawingBoard.Model;
using MireRa.DrawingBoard.Model.PlateControls;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Xml;
using System.Xml.Linq;

namespace MireRa.DrawingBoard.BasicElements.PlateControls.View
{
    /// <summary>
    /// PlateControl.xaml 的交互逻辑
    /// </summary>
    public partial class PlateControl : UserControl, IElementControl
    {
        public PlateControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns a new element and does not read rawitem. DataContext must be a
        /// PlateControlViewModel, because vm is dereferenced before the try block.
        /// </summary>
        public XElement Save(XElement rawitem)
        {
            PlateControlViewModel vm = this.DataContext as PlateControlViewModel;

            XElement item = new XElement("PlateControl");

            XElement contextModel = new XElement("PlateProperty");
            item.SetAttributeValue("PlateControlType", vm.ControlExtendType);
            item.SetAttributeValue("IsPlateControlCopy", vm.PlateControlModel.IsPlateControlCopy);
            try
            {
                PlateControlType type = vm.ControlExtendType;
                switch (type)
                {
                    case PlateControlType.Content:
                    case PlateControlType.Title:
                    case PlateControlType.Mainexplanation:
                        {
                            // Text kinds assume Content is a PlateTextControl whose Grid holds the
                            // placeholder box at index 0 and the editable box at index 1;
                            // LoadPlateItem rebuilds the same layout.
                            Grid grid = ((this.Content as PlateTextControl).Content as Grid);

                            RichTextBox mainRichTextBox = grid.Children[1] as RichTextBox;

                            // The FlowDocument is serialized to a XAML string, and LoadPlateItem
                            // reads it back through LoadDocumentXaml.
                            string xamlassembling = System.Windows.Markup.XamlWriter.Save(mainRichTextBox.Document);

                            // 存储文本块的内容
                            contextModel.Add(new XElement("Content", xamlassembling));
                            contextModel.Add(Utils.SaveFontModel(vm.PlateControlModel.TextFontModel));
                            contextModel.Add(Utils.SaveStyleModel(vm.PlateControlModel.StylesItemModel));
                            // Sizes come from the inner box rather than this control. XAttribute
                            // writes doubles in invariant form, so 320.5 is stored as "320.5" and
                            // matches the invariant parse on load.
                            contextModel.SetAttributeValue("Width", mainRichTextBox.Width);
                            contextModel.SetAttributeValue("Height", mainRichTextBox.Height);
                            contextModel.SetAttributeValue("MinHeight", mainRichTextBox.MinHeight);
                            // Written as the enum name; on load, only the exact value "Hidden"
                            // changes the view model.
                            contextModel.SetAttributeValue("RecVisibility", vm.RecVisibility);
                            contextModel.SetAttributeValue("HorizontalAlignment", mainRichTextBox.HorizontalAlignment);
                            // The "VerticalAlignment" attribute holds VerticalContentAlignment,
                            // and load restores it to the same property.
                            contextModel.SetAttributeValue("VerticalAlignment", mainRichTextBox.VerticalContentAlignment);

                            // Load parses this value as a TextAlignment name, so FontAlign must
                            // format as one.
                            contextModel.SetAttributeValue("TextHorizontalAlignment", vm.PlateControlModel.TextFontModel.FontAlign);
                        }
                        break;
                    case PlateControlType.Example:
                    case PlateControlType.Exercise:
                        {
                            // File-style kinds save this control's own size and their inner
                            // UserControl's alignments. They store no document, MinHeight or
                            // RecVisibility.
                            contextModel.SetAttributeValue("Width", this.Width);
                            contextModel.SetAttributeValue("Height", this.Height);
                            contextModel.SetAttributeValue("HorizontalAlignment", (this.Content as UserControl).HorizontalAlignment);
                            contextModel.SetAttributeValue("VerticalAlignment", (this.Content as UserControl).VerticalAlignment);
                            contextModel.Add(Utils.SaveFontModel(vm.PlateControlModel.TextFontModel));
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged; the PlateProperty built so far is still attached and
                // returned.
                Log.Error("Save PlateControl Property Info Error[{0}].", ex.Message);
            }
            item.Add(contextModel);

            return item;
        }

        public IElementControl Load(XElement item, bool isEdited = false)
        {
            XElement propertyItem = item.FirstNode as XElement;
            // The name must match a PlateControlType member exactly; a missing attribute or
            // unknown name throws here, outside any try.
            PlateControlType plateControlType = (PlateControlType)Enum.Parse(typeof(PlateControlType), item.Attribute("PlateControlType").Value);





            // The result is a new control; this instance is not changed.
            return LoadPlateItem(plateControlType, item);
        }

        public PlateControl LoadPlateItem(PlateControlType plateControlType, XElement item)
        {
            PlateControlViewModel viewModel = new PlateControlViewModel();
            // Supplies each type's placeholder text through controlTextList.
            PlateControlText text = new PlateControlText();

            PlateControl uc = new PlateControl();

            try
            {
                // The first child node must be the PlateProperty element that Save writes.
                XElement propertyItem = item.FirstNode as XElement;

                double width = double.Parse(propertyItem.Attribute("Width").Value, CultureInfo.InvariantCulture);
                double height = double.Parse(propertyItem.Attribute("Height").Value, CultureInfo.InvariantCulture);

                // A missing or unknown value jumps to the catch, so the returned control keeps its
                // default content but still gets the new view model.
                HorizontalAlignment horizontalAlignment = (HorizontalAlignment)Enum.Parse(typeof(HorizontalAlignment), propertyItem.Attribute("HorizontalAlignment").Value);
                VerticalAlignment verticalAlignment = (VerticalAlignment)Enum.Parse(typeof(VerticalAlignment), propertyItem.Attribute("VerticalAlignment").Value);

                switch (plateControlType)
                {
                    case PlateControlType.Content:
                case PlateControlType.Title:
                case PlateControlType.Mainexplanation:
                        {
                            double minHeight = double.Parse(propertyItem.Attribute("MinHeight").Value, CultureInfo.InvariantCulture);

                            viewModel.ControlExtendType = plateControlType;
                            // Any value other than "Hidden" keeps the view model's default.
                            if (propertyItem.Attribute("RecVisibility").Value == "Hidden")
                            {
                                viewModel.RecVisibility = System.Windows.Visibility.Hidden;
                            }

                            //字体样式
                            TextAlignment alignment = (TextAlignment)Enum.Parse(typeof(TextAlignment), propertyItem.Attribute("TextHorizontalAlignment").Value);
                            PlateTextControl newPlateTextControl = new PlateTextControl();
                            // Index 1 is the editable box, as in Save.
                            RichTextBox mainRichTextBox = (newPlateTextControl.Content as Grid).Children[1] as RichTextBox;

                            mainRichTextBox.Width = width;
                            mainRichTextBox.Height = height;
                            mainRichTextBox.MinHeight = minHeight;

                            mainRichTextBox.HorizontalAlignment=horizontalAlignment;
                            mainRichTextBox.VerticalContentAlignment= verticalAlignment;

                            // The alignment is set on the box before the loaded document is
                            // assigned.
                            mainRichTextBox.SetValue(Block.TextAlignmentProperty, alignment);

                            // LoadDocumentXaml screens the string, and the cast throws if the root
                            // is not a FlowDocument; both failures land in the catch below.
                            mainRichTextBox.Document = (FlowDocument)LoadDocumentXaml(propertyItem.Element("Content").Value);

                            // The placeholder path runs only for non-copies that also carry
                            // IsPresent="false". Comparisons are exact strings; Save writes the
                            // bool as lowercase "false". Save does not write IsPresent, so
                            // elements without it take the else branch.
                            if (item.Attribute("IsPlateControlCopy").Value == "false" && item.Attribute("IsPresent") != null && item.Attribute("IsPresent").Value == "false")
                            {
                                RichTextBox richTextBox = (newPlateTextControl.Content as Grid).Children[0] as RichTextBox;
                                // Fills the index 0 box with this type's placeholder text.
                                richTextBox.AppendText(text.controlTextList[plateControlType]);

                                richTextBox.HorizontalAlignment = horizontalAlignment;
                                richTextBox.VerticalContentAlignment = verticalAlignment;

                                richTextBox.SetValue(Block.TextAlignmentProperty, alignment);

                                //设置当前为空时的方法
                                if (plateControlType == PlateControlType.Content)
                                {
                                    // Content placeholders are formatted as a bulleted list.
                                    EditingCommands.ToggleBullets.Execute(null, richTextBox);
                                }
                                // Decides from the loaded document which of the two boxes is
                                // shown.
                                JudgeVisibilty(mainRichTextBox, richTextBox, plateControlType);
                                richTextBox.IsReadOnly = true;
                            }
                            else
                            {
                                // Elements without the placeholder conditions are flagged as
                                // copies, and their editable box is forced visible.
                                viewModel.PlateControlModel.IsPlateControlCopy = true;
                                mainRichTextBox.Visibility = Visibility.Visible;
                            }

                            if (plateControlType == PlateControlType.Content)
                            {
                                var caretPosition = mainRichTextBox.Selection.Start;
                                var paragraph = caretPosition.Paragraph;

                                // When IsPresent is "true" and the text reduced by ReplaceFirstStr
                                // equals "•", the document is emptied. Otherwise, a list holding
                                // the caret paragraph gets disc markers.
                                if (item.Attribute("IsPresent") != null && item.Attribute("IsPresent").Value == "true" && MireRa.CommonUtils.Utils.ReplaceFirstStr(new TextRange(mainRichTextBox.Document.ContentStart, mainRichTextBox.Document.ContentEnd).Text, "\t\r\n") == "•")
                                {
                                    mainRichTextBox.Document.Blocks.Clear();
                                }
                                else
                                {
                                    if (paragraph.Parent is ListItem)
                                    {
                                        ((ListItem)paragraph.Parent).List.MarkerStyle = TextMarkerStyle.Disc;
                                    }
                                }
                            }

                            // "FontModels" is read through Utils; otherwise a "FontModel" XAML
                            // string is parsed, which IsAllowedDocumentType permits for FontModel.
                            if (propertyItem.Element("FontModels") != null)
                            {
                                viewModel.PlateControlModel.TextFontModel = Utils.LoadFontModel(propertyItem.Element("FontModels"));
                            }
                            else
                            {
                                viewModel.PlateControlModel.TextFontModel = (FontModel)LoadDocumentXaml(propertyItem.Element("FontModel").Value);
                            }

                            // Same fallback as the font model: read "StylesItemModels" through
                            // Utils, otherwise parse a "StylesItemModel" XAML string.
                            if (propertyItem.Element("StylesItemModels") != null)
                            {
                                viewModel.PlateControlModel.StylesItemModel = Utils.LoadStylesItemModel(propertyItem.Element("StylesItemModels"));
                            }
                            else
                            {
                                viewModel.PlateControlModel.StylesItemModel = (StylesItemModel)LoadDocumentXaml(propertyItem.Element("StylesItemModel").Value);
                            }

                            // Assigned last, so an exception above leaves the default content in
                            // place.
                            uc.Content = newPlateTextControl;
                        }
                        break;
                    case PlateControlType.Example:
                    case PlateControlType.Exercise:
                        {
                            // The file control is built only when item has no "Content" attribute;
                            // otherwise the control type is not set and the content stays at its
                            // default.
                            if (item.Attribute("Content") == null)
                            {
                                viewModel.ControlExtendType = plateControlType;
                                // The factory receives the type name, for example "Example",
                                // together with its placeholder text.
                                PlateFileControl newPlateFileControl = PlateControlFactory.CreatePlateFileControl(plateControlType.ToString(), text.controlTextList[plateControlType]);

                                if (propertyItem.Element("FontModels") != null)
                                {
                                    viewModel.PlateControlModel.TextFontModel = Utils.LoadFontModel(propertyItem.Element("FontModels"));
                                }
                                else
                                {
                                    viewModel.PlateControlModel.TextFontModel = (FontModel)LoadDocumentXaml(propertyItem.Element("FontModel").Value);
                                }
                                uc.Content = newPlateFileControl;
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged; uc is still returned.
                Log.Error("Laod PlateControl Property Info Error[{0}].", ex.Message);
            }

            // Set even after a failure, so the caller always gets a control with a view model.
            uc.DataContext = viewModel;

            return uc;
        }

        /// <summary>
        /// Reads the whole string into a node list and checks each node. The first StartObject of a
        /// disallowed type, or any x:FactoryMethod member, throws XamlParseException. Malformed XML
        /// throws from the reader.
        /// </summary>
        internal static object LoadDocumentXaml(string xaml)
        {
            using (XmlReader xmlReader = XmlReader.Create(new StringReader(xaml)))
            using (System.Xaml.XamlXmlReader xamlReader = new System.Xaml.XamlXmlReader(xmlReader, XamlReader.GetWpfSchemaContext()))
            {
                // Buffering means no object is created until every node has passed the checks.
                System.Xaml.XamlNodeList nodes = new System.Xaml.XamlNodeList(xamlReader.SchemaContext);
                while (xamlReader.Read())
                {
                    if (xamlReader.NodeType == System.Xaml.XamlNodeType.StartObject && !IsAllowedDocumentType(xamlReader.Type))
                    {
                        throw new XamlParseException("Type not allowed in document content.");
                    }
                    if (xamlReader.NodeType == System.Xaml.XamlNodeType.StartMember && xamlReader.Member == System.Xaml.XamlLanguage.FactoryMethod)
                    {
                        throw new XamlParseException("Directive not allowed in document content.");
                    }
                    nodes.Writer.WriteNode(xamlReader);
                }
                // The writer must be closed before the list can be read back.
                nodes.Writer.Close();
                // Returns an untyped object, and callers cast it to the type they expect.
                return XamlReader.Load(nodes.GetReader());
            }
        }

        /// <summary>
        /// Allows primitives, string, NullExtension, FontModel, StylesItemModel and types in an
        /// approved set of WPF namespaces, and rejects everything else. For example,
        /// System.Windows.Media.Imaging.BitmapImage passes by the "System.Windows.Media." prefix,
        /// while System.Windows.Shapes.Rectangle fails because namespaces match exactly.
        /// </summary>
        private static bool IsAllowedDocumentType(System.Xaml.XamlType xamlType)
        {
            Type t = xamlType == null ? null : xamlType.UnderlyingType;
            // A null XAML type or a type without a namespace is rejected.
            if (t == null || t.Namespace == null)
            {
                return false;
            }
            if (t.IsPrimitive || t == typeof(string) || t == typeof(NullExtension) || t == typeof(FontModel) || t == typeof(StylesItemModel))
            {
                return true;
            }
            if (t.Namespace == "System.Windows")
            {
                // ResourceDictionary is the only type excluded from this namespace.
                return t != typeof(ResourceDictionary);
            }
            if (t.Namespace == "System.Windows.Controls")
            {
                // Frame and WebBrowser are the only excluded control types.
                return t != typeof(Frame) && t != typeof(WebBrowser);
            }
            return t.Namespace == "System.Windows.Documents" || t.Namespace == "System.Windows.Media" || t.Namespace.StartsWith("System.Windows.Media.", StringComparison.Ordinal);
        }

        /// <summary>
        /// 判断
        /// </summary>
        /// <param name="richTextBox"></param>
        /// <param name="textBlock"></param>
        private void JudgeVisibilty(RichTextBox richTextBox, RichTextBox textBlock, PlateControlType plateControlType)
        {
            // Covers the whole editable document, so its full text decides which box is shown.
            var textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
            bool isRichTextBox = false;
            switch (plateControlType)
            {
                case PlateControlType.Title:
                case PlateControlType.Mainexplanation:
                    // Title and explanation kinds count as filled when the text left by
                    // ReplaceFirstStr is not empty.
                    if (textRange != null && MireRa.CommonUtils.Utils.ReplaceFirstStr(textRange.Text, "\r\n") != "")
                    {
                        isRichTextBox = true;
                    }
                    break;
                case PlateControlType.Content:
                    // Content must also not reduce to a lone "•", so a bulleted paragraph with no
                    // text counts as empty. Any other type leaves isRichTextBox false.
                    if (textRange != null && MireRa.CommonUtils.Utils.ReplaceFirstStr(textRange.Text, "\t\r\n") != "•" && MireRa.CommonUtils.Utils.ReplaceFirstStr(textRange.Text, "\r\n") != "")
                    {
                        isRichTextBox = true;
                    }
                    break;
            }

            if (isRichTextBox == true)
            {
                richTextBox.Visibility = Visibility.Visible;
                textBlock.Visibility = Visibility.Collapsed;
            }
            else
            {
                richTextBox.Visibility = Visibility.Collapsed;
                // The placeholder shows only when the current board's canvas is in edit mode, so
                // this needs PageManager.Course.Instance.CurrentBoard to be set during load.
                if (PageManager.Course.Instance.CurrentBoard.DesingerCanvas.DisplayMode == DisplayMode.EDIT)
                {
                    textBlock.Visibility = Visibility.Visible;
                }
                else
                {
                    textBlock.Visibility = Visibility.Collapsed;
                }
            }
        }
    }
}
