/*
 * Keeps the page's fill brush as an observable property. It starts null; assigning the same brush
 * instance does nothing, while any other instance, even of the same colour, raises FillBrush.
 */
using System;
namespace MireRa.DrawingBoard.Model.PageLayout {
    using System.Windows.Media;

    public class PageLayoutModel : ObservableObject {
        private Brush _fillBrush;

        public Brush FillBrush {
            get {
                return this._fillBrush;
            }
            set {
                if (Equals(this._fillBrush, value)) {
                    return;
                }
                this._fillBrush = value;
                this.OnPropertyChanged("FillBrush");
            }
        }
    }
}
