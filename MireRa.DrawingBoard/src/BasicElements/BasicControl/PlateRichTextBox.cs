/*
 * Handles typed text by building the formatting itself: any selection is cleared, the text goes
 * into a new Run at the caret, and that Run takes its font family and size from whichever
 * supported model is the DataContext. The base handler is not called, so this Run is the only
 * insertion made.
 */
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using MireRa.DrawingBoard.BasicElements.Shapes.ViewModel;

namespace MireRa.DrawingBoard.BasicElements.BasicControl
{
    public class PlateRichTextBox : RichTextBox
    {
        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            if (!this.Selection.IsEmpty)
            {
                this.Selection.Text = string.Empty;
            }
            var forward = this.CaretPosition.GetInsertionPosition(LogicalDirection.Forward);
            var run = new Run(e.Text, forward);
            if (this.DataContext is Model.RichEditorBox.RTBTextDataModel)
            {
                var model = ((Model.RichEditorBox.RTBTextDataModel)this.DataContext);
                run.FontFamily = model.TextFontModel.FontFamily;
                run.FontSize = model.TextFontModel.FontSize;
                // Moving the caret to the Run's end makes the next keystroke insert after this
                // text rather than before it.
                this.CaretPosition = run.ElementEnd;
            }
            else
            {
                if (this.DataContext is CommonShapeViewModel)
                {
                    var model = ((CommonShapeViewModel)this.DataContext);
                    run.FontFamily = model.ShapeModel.ShapeFont.FontFamily;
                    run.FontSize = model.ShapeModel.ShapeFont.FontSize;
                    this.CaretPosition = run.ElementEnd;
                }
            }
        }
    }
}
