/*
 * Code-behind for a rich text box inside a plate control, whose DataContext is expected to be a
 * PlateControlViewModel. On each text change it copies a title's text to the current board's
 * canvas, grows the designer item to fit the text, and toggles the view model's placeholder
 * visibility. Arrow keys, Ctrl and mouse clicks read the font of the text at the caret into the
 * view model's TextFontModel. Ctrl+V is blocked unless the clipboard holds text.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Core.PageManager;
using MireRa.DrawingBoard.BasicElements.PlateControls.ViewModel;
using MireRa.DrawingBoard.Model.PlateControls;

namespace MireRa.DrawingBoard.BasicElements.PlateControls.View
{
  /// <summary>
  /// 文本控件
  /// </summary>
  public partial class PlateTextControl : UserControl
  {
    private PlateTextControl plateTextControl;
    public PlateTextControl()
    {
      this.plateTextControl = this;
      this.InitializeComponent();
    }
    /// <summary>
    /// 文本框中文本发生改变后，重新设置标题、大小和提示的可见性
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void RichTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
      if (Course.Instance.CurrentBoard == null)
        return;
      RichTextBox Text = sender as RichTextBox;
      // A DataContext of another type makes the as-cast yield null and the member access throw, so
      // only a PlateControlViewModel is supported.
      if (this.DataContext == null || (this.DataContext as PlateControlViewModel).designerItem == null)
        return;
      DesignerItem designerItem = (this.DataContext as PlateControlViewModel).designerItem;
      TextRange textRange = new TextRange(Text.Document.ContentStart, Text.Document.ContentEnd);
      PlateControlViewModel dataContext = this.DataContext as PlateControlViewModel;
      if (dataContext.ControlExtendType == PlateControlType.Title)
        Course.Instance.CurrentBoard.DesingerCanvas.PlateControlInfo.TitleText = textRange.Text.Replace("\r\n", "").Replace("\t", "");
      // Sizing runs only when a MinHeight is set: the text box gets the larger of the measured
      // height and MinHeight, and the item gets 6 more, so a measured 20 with MinHeight 30 gives
      // 30 and 36.
      if (Text.MinHeight != 0.0)
      {
        double textHeight = Math.Max(Utils.CalRichTextBoxHeight(Text), Text.MinHeight);
        designerItem.Height = textHeight + 6.0;
        Text.Height = textHeight;
      }
      switch (dataContext.ControlExtendType)
      {
        case PlateControlType.Title:
        case PlateControlType.Introduction:
          // The placeholder shows only when Utils.ReplaceFirstStr applied with "\r\n" leaves an
          // empty string.
          if (textRange != null && Utils.ReplaceFirstStr(textRange.Text, "\r\n") != "")
          {
            dataContext.RecVisibility = Visibility.Hidden;
            break;
          }
          dataContext.RecVisibility = Visibility.Visible;
          break;
        case PlateControlType.Content:
          // Content also keeps the placeholder visible when the reduced text is a lone "•", so an
          // empty bullet line counts as empty.
          if (textRange != null && Utils.ReplaceFirstStr(textRange.Text, "\t\r\n") != "•" && Utils.ReplaceFirstStr(textRange.Text, "\r\n") != "")
          {
            dataContext.RecVisibility = Visibility.Hidden;
            break;
          }
          dataContext.RecVisibility = Visibility.Visible;
          break;
      }
    }
    /// <summary>
    /// Reads the font family and size of one symbol next to the caret into TextFontModel, clearing
    /// both auto flags first, then lets Common.Utils.CheckProperyState update the box's state; any
    /// error is logged and swallowed.
    /// </summary>
    public void ChangeFontFamily(RichTextBox smRichBox)
    {
      try
      {
        PlateControlViewModel viewModel = this.DataContext as PlateControlViewModel;
        TextRange fontTypeRange = null;
        // At the document start there is nothing behind the caret, so the symbol after it is read.
        if (smRichBox.CaretPosition == smRichBox.Document.ContentStart)
        {
          fontTypeRange = new TextRange(smRichBox.Document.ContentStart, smRichBox.Document.ContentStart.GetPositionAtOffset(1));
        }
        else
        {
          TextPointerContext pointerContext = smRichBox.CaretPosition.GetPointerContext(LogicalDirection.Backward);
          int offset = -1;
          // Right after an element start, the range reaches back three symbols instead of one when
          // that position exists.
          if (pointerContext == TextPointerContext.ElementStart && smRichBox.CaretPosition.GetPositionAtOffset(-3) != null)
            offset = -3;
          if (smRichBox.CaretPosition.GetPositionAtOffset(offset) != null)
            fontTypeRange = new TextRange(smRichBox.CaretPosition, smRichBox.CaretPosition.GetPositionAtOffset(offset));
          else
            fontTypeRange = new TextRange(smRichBox.CaretPosition, smRichBox.CaretPosition);
        }
        viewModel.PlateControlModel.TextFontModel.AutoChangeFamily = false;
        viewModel.PlateControlModel.TextFontModel.AutoChangeFontSize = false;
        viewModel.PlateControlModel.TextFontModel.FontFamily = new FontFamily(fontTypeRange.GetPropertyValue(TextElement.FontFamilyProperty).ToString());
        // The size is truncated by splitting its invariant string at the dot, so 14.67 becomes 14.
        viewModel.PlateControlModel.TextFontModel.FontSize = Convert.ToInt32(((double) fontTypeRange.GetPropertyValue(TextElement.FontSizeProperty)).ToString(CultureInfo.InvariantCulture).Split('.')[0]);
        Common.Utils.CheckProperyState(smRichBox, viewModel.PlateControlModel.TextFontModel);
      }
      catch (Exception ex)
      {
        // Values assigned before the failure stay in the model.
        Log.Error("Read PlateText TextRange Property Info Error[{0}].", new object[1]
        {
          ex.Message
        });
      }
    }
    private void RichTextBox_PreviewKeyUp(object sender, KeyEventArgs e)
    {
      // Other keys return early, so ordinary typing does not re-read the font; any key pressed
      // while Ctrl is held still passes.
      if (e.Key != Key.Left && e.Key != Key.Right && (e.Key != Key.Up && e.Key != Key.Down) && (e.Key != Key.LeftCtrl && e.Key != Key.RightCtrl && (Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control))
        return;
      this.ChangeFontFamily(sender as RichTextBox);
    }
    private void RichTextBox_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
      this.ChangeFontFamily(sender as RichTextBox);
      // The scale applied is the product of the global and course scales, for example 1.0 × 1.5 =
      // 1.5.
      Utils.SetControlScale(sender as RichTextBox, GlobalConstantCU.Scale * Course.Instance.Scale);
    }
    /// <summary>
    /// 按下KeyDown时
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void RichTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key != Key.V || (Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control)
        return;
      // Marking the event handled suppresses the paste when the clipboard has no text.
      if (Clipboard.ContainsText())
        e.Handled = false;
      else
        e.Handled = true;
    }
  }
}
