/*
 * Observable holder for a rich-text box's font and its style object, which covers both font and
 * line settings. Both objects are built on first read, so the getters never return null. A setter
 * raises its change only when it is handed a different instance from the one held; assigning null
 * makes the next read create a new object without any notification.
 */
using System;
namespace MireRa.DrawingBoard.Model.RichEditorBox {
    public class RTBTextDataModel : ObservableObject {
        private FontModel _textFontModel;
        private StylesItemModel _stylesItemModel;

        public FontModel TextFontModel {
            get {
                if (_textFontModel == null) {
                    _textFontModel = new FontModel();
                }
                return _textFontModel;
            }
            set {
                if (Equals(_textFontModel, value)) {
                    return;
                }
                _textFontModel = value;
                OnPropertyChanged("TextFontModel");
            }
        }

        /// <summary>
        ///     样式（包含字体和线条）
        /// </summary>
        public StylesItemModel StylesItemModel {
            get {
                if (_stylesItemModel == null) {
                    _stylesItemModel = new StylesItemModel();
                }
                return _stylesItemModel;
            }
            set {
                if (Equals(_stylesItemModel, value)) {
                    return;
                }
                _stylesItemModel = value;
                OnPropertyChanged("StylesItemModel");
            }
        }
    }
}
