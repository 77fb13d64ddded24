/*
 * Builds the WPF controls that stand for page plates, either from a theme's plate description or
 * from a designer item. Content, subject and title plates get a PlateTextControl whose two rich
 * text boxes take the plate's alignment, font and placeholder text. Tag and web-site plates get a
 * PlateFileControl showing a tip text and an icon from the assembly's resources. Every plate is
 * wrapped in a PlateControl 6 smaller than its source and given a PlateControlViewModel as data
 * context. The static fields are shared by all calls and overwritten by each build, so they refer
 * only to the parts built last.
 */
using MireRa.DrawingBoard.BasicElements.PlateControls.View;
using MireRa.DrawingBoard.BasicElements.PlateControls.ViewModel;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Model.PlateControls;
using MireRa.DrawingBoard.Model.Themes;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MireRa.DrawingBoard.BasicElements.PlateControls
{
    public class PlateControlFactory
    {
        private static PlateTextControl plateTextControl = null;

        private static PlateFileControl plateFileControl = null;

        private static TextBlock textBlock = null;

        private static RichTextBox textRTB = null;

        private static RichTextBox richTextBox = null;

        private static Image controlImg = null;

        /// <summary>
        /// Source of the placeholder texts keyed by plate type; CreatePlateControl(ThemePlateModel)
        /// reads it without assigning it, so the constructor or the DesignerItem overload must have
        /// set it first.
        /// </summary>
        public static PlateControlText plateControlText = null;

        public PlateControlFactory()
        {
            plateControlText = new PlateControlText();
        }

        /// <summary>
        /// Converts a HorizontalAlignment value to the matching TextAlignment value, whose members
        /// are ordered differently: 0 Left stays 0 Left, 1 Center becomes 2 Center, 2 Right becomes
        /// 1 Right, 3 Stretch stays 3 Justify, and anything outside 0 to 3 falls back to 3 Justify.
        /// </summary>
        public static int HorAlignToTextAlign(int index)
        {
            if (index < 0 || index > 3)
                return 3;

            if (index == 1)
                return 2;

            if (index == 2)
                return 1;

            return index;
        }

        /// <summary>
        /// 构建各类板块控件
        /// </summary>
        /// <param name="themePlateInfo"></param>
        /// <returns></returns>
        public static PlateControl CreatePlateControl(ThemePlateModel themePlateInfo)
        {
            PlateControl plateControl = new PlateControl();

            // A 200 by 100 plate gives a 194 by 94 control.
            plateControl.Width = themePlateInfo.Width - 6;

            plateControl.Height = themePlateInfo.Height - 6;

            PlateControlViewModel plateControlViewModel = new PlateControlViewModel(themePlateInfo);

            switch (themePlateInfo.PlateType)
            {
                case PlateControlType.Content:
                case PlateControlType.Subject:
                case PlateControlType.Title:
                    {
                        plateTextControl = new PlateTextControl();
                        // The text control's content must be a Grid whose first two children are
                        // rich text boxes; the first gets the placeholder text and the second
                        // stays empty, and either cast yields null if the layout differs.
                        textRTB = ((plateTextControl.Content as Grid).Children[0] as RichTextBox);
                        richTextBox = ((plateTextControl.Content as Grid).Children[1] as RichTextBox);

                        richTextBox.Height = richTextBox.MinHeight = themePlateInfo.Height - 6;

                        // HorAlign is cast straight to HorizontalAlignment for layout, but goes
                        // through HorAlignToTextAlign for the paragraph alignment below.
                        textRTB.HorizontalAlignment = richTextBox.HorizontalAlignment = (HorizontalAlignment)themePlateInfo.HorAlign;

                        //设置段落的对齐方式
                        textRTB.Selection.ApplyPropertyValue(Block.TextAlignmentProperty, (TextAlignment)HorAlignToTextAlign(themePlateInfo.HorAlign));

                        //设置文字
                        textRTB.AppendText(plateControlText.controlTextList[themePlateInfo.PlateType]);

                        //设置属性值
                        plateControlViewModel.PlateControlModel.TextFontModel.FontAlign = (TextAlignment)HorAlignToTextAlign(themePlateInfo.HorAlign);

                        //设置第二个文本框的样式
                        TextRange textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
                        // The font size is passed as a string, which ApplyPropertyValue converts
                        // to the property's double type.
                        textRange.ApplyPropertyValue(TextElement.ForegroundProperty, themePlateInfo.TextFont.FontForeground);
                        textRange.ApplyPropertyValue(TextElement.FontSizeProperty, themePlateInfo.TextFont.FontSize.ToString());
                        textRange.ApplyPropertyValue(TextElement.FontFamilyProperty, themePlateInfo.TextFont.FontFamily);

                        //设置第一个文边台的样式
                        TextRange textRTBRange = new TextRange(textRTB.Document.ContentStart, textRTB.Document.ContentEnd);
                        // Styled only after the placeholder text was appended, so the range covers
                        // that text.
                        textRTBRange.ApplyPropertyValue(TextElement.ForegroundProperty, themePlateInfo.TextFont.FontForeground);
                        textRTBRange.ApplyPropertyValue(TextElement.FontSizeProperty, themePlateInfo.TextFont.FontSize.ToString());
                        textRTBRange.ApplyPropertyValue(TextElement.FontFamilyProperty, themePlateInfo.TextFont.FontFamily);

                        // Content plates turn the paragraph of both boxes into a bulleted list;
                        // the placeholder box is made read-only only after its list exists.
                        if (themePlateInfo.PlateType == PlateControlType.Content)
                        {
                            EditingCommands.ToggleBullets.Execute(null, textRTB);
                            EditingCommands.ToggleBullets.Execute(null, richTextBox);
                            textRTB.IsReadOnly = true;

                            // The cast holds only because ToggleBullets has already wrapped the
                            // caret's paragraph in a ListItem; in a fresh document its parent is
                            // the FlowDocument and the cast would throw.
                            ListItem li = (ListItem)richTextBox.Selection.Start.Paragraph.Parent;
                            li.List.MarkerStyle = TextMarkerStyle.Disc;
                        }

                        plateControl.Content = plateTextControl;

                        textRTB.VerticalContentAlignment = richTextBox.VerticalContentAlignment = (VerticalAlignment)themePlateInfo.VerAlign;
                    }
                    break;
                case PlateControlType.Tag:
                case PlateControlType.WebSite:
                    {
                        plateFileControl = CreatePlateFileControl(themePlateInfo.PlateType.ToString(), plateControlText.controlTextList[themePlateInfo.PlateType]);
                        plateControl.Content = plateFileControl;
                    }
                    break;
                // Other plate types get no content but still receive the view model below.
                default:
                    break;
            }

            plateControl.DataContext = plateControlViewModel;

            return plateControl;
        }

        /// <summary>
        /// 构建各类板块控件
        /// </summary>
        /// <param name="designerItem"></param>
        /// <param name="plateControlType"></param>
        /// <returns></returns>
        public static PlateControl CreatePlateControl(DesignerItem designerItem, PlateControlType plateControlType)
        {
            PlateControl plateControl = new PlateControl();

            // Replacing the shared plateControlText here also makes it available to later calls of
            // the ThemePlateModel overload.
            plateControlText = new PlateControlText();
            PlateControlViewModel plateControlViewModel = new PlateControlViewModel();
            plateControlViewModel.ControlExtendType = plateControlType;
            plateControlViewModel.PlateControlModel.TextFontModel.FontSize = 24;

            plateControl.Width = designerItem.Width - 6;
            plateControl.Height = designerItem.Height - 6;

            // The type is not checked here, so any type becomes a PlateFileControl with an icon
            // named after it; the type needs an entry in controlTextList.
            plateFileControl = CreatePlateFileControl(plateControlType.ToString(), plateControlText.controlTextList[plateControlType]);
            plateControl.Content = plateFileControl;

            plateControl.DataContext = plateControlViewModel;
            return plateControl;
        }

        /// <summary>
        /// 创建标签和网站插件控件
        /// </summary>
        /// <param name="ControlType"></param>
        /// <param name="tipText"></param>
        /// <returns></returns>
        public static PlateFileControl CreatePlateFileControl(string ControlType, string tipText)
        {
            plateFileControl = new PlateFileControl();

            // Relies on the file control's content being a Grid holding the tip TextBlock first
            // and the icon Image second.
            textBlock = ((plateFileControl.Content as Grid).Children[0] as TextBlock);

            controlImg = ((plateFileControl.Content as Grid).Children[1] as Image);

            textBlock.Text = tipText;
            BitmapImage imgBitmap = new BitmapImage();
            // UriSource is honoured only between BeginInit and EndInit; the control type names the
            // image, so "Tag" resolves to Images/Plate/Tag.png.
            imgBitmap.BeginInit();
            imgBitmap.UriSource = new Uri(GetApplicationImagePath("Images/Plate/" + ControlType + ".png"));
            imgBitmap.EndInit();
            controlImg.Source = imgBitmap;

            return plateFileControl;
        }

        public static string GetApplicationImagePath(string imgPath)
        {
            // Prefixes the relative path with a pack URI pointing into the BasicElements folder of
            // the MireRa.DrawingBoard assembly's resources.
            return "pack://application:,,,/MireRa.DrawingBoard;component/BasicElements/" + imgPath;
        }
    }
}
