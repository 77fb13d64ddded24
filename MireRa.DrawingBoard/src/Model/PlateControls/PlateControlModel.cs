/*
 * Observable settings for one placeholder control: a copy flag, its text font and its shared style
 * object. The font and style are created on first read, so callers can set their properties
 * without null checks; the setters raise a change only when a different instance is assigned.
 */
using System;
namespace MireRa.DrawingBoard.Model.PlateControls {
    using MireRa.DrawingBoard.Model.RichEditorBox;

    public class PlateControlModel : ObservableObject {
        /// <summary>
        /// False by default; its setter names the change with nameof, which yields the same string
        /// as the literal names used by the other setters.
        /// </summary>
        private bool _isPlateControlCopy;
        private FontModel _textFontModel;
        private StylesItemModel _stylesItemModel;

        public bool IsPlateControlCopy {
            get {
                return this._isPlateControlCopy;
            }
            set {
                if (this._isPlateControlCopy == value) {
                    return;
                }
                this._isPlateControlCopy = value;
                this.OnPropertyChanged(nameof(this.IsPlateControlCopy));
            }
        }

        /// <summary>
        ///     字体样式
        /// </summary>
        public FontModel TextFontModel {
            get {
                // Lazy creation happens in the getter without a notification, so after null is
                // assigned the next read silently returns a brand-new FontModel.
                if (this._textFontModel == null) {
                    this._textFontModel = new FontModel();
                }
                return this._textFontModel;
            }
            set {
                if (Equals(this._textFontModel, value)) {
                    return;
                }
                this._textFontModel = value;
                this.OnPropertyChanged("TextFontModel");
            }
        }

        /// <summary>
        ///     样式（包含字体和线条）
        /// </summary>
        public StylesItemModel StylesItemModel {
            get {
                if (this._stylesItemModel == null) {
                    this._stylesItemModel = new StylesItemModel();
                }
                return this._stylesItemModel;
            }
            set {
                if (Equals(this._stylesItemModel, value)) {
                    return;
                }
                this._stylesItemModel = value;
                this.OnPropertyChanged("StylesItemModel");
            }
        }
    }
}
