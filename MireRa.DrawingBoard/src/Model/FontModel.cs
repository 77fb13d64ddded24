using System;
using System.Windows;
using System.Windows.Media;

namespace MireRa.DrawingBoard.Model
{
    /// <summary>
    /// Font and box colours of a text element (shape text, placeholder, rich text). Saved with
    /// XamlWriter and read back with XamlReader, so every value is a public read/write property.
    /// </summary>
    public class FontModel : ObservableObject
    {
        private FontFamily _fontFamily = new FontFamily("微软雅黑");
        private double _fontSize = 24;
        private double _maxFontSize = 24;
        private Brush _fontForeground = Brushes.Black;
        private Brush _textBorderBrush;
        private Brush _textBackgroundBrush;
        private TextAlignment _fontAlign = TextAlignment.Left;
        private string _fontAligns = "Left";
        private double _lineHeight;
        private bool _autoChangeFamily = true;
        private bool _autoChangeFontSize = true;

        public FontFamily FontFamily
        {
            get { return _fontFamily; }
            set
            {
                if (Equals(_fontFamily, value)) return;
                _fontFamily = value;
                OnPropertyChanged("FontFamily");
            }
        }

        public double FontSize
        {
            get { return _fontSize; }
            set
            {
                if (_fontSize == value) return;
                _fontSize = value;
                OnPropertyChanged("FontSize");
            }
        }

        /// <summary>
        /// Largest size the text of a shape may grow to when it is fitted to the shape.
        /// </summary>
        public double MaxFontSize
        {
            get { return _maxFontSize; }
            set
            {
                if (_maxFontSize == value) return;
                _maxFontSize = value;
                OnPropertyChanged("MaxFontSize");
            }
        }

        public Brush FontForeground
        {
            get { return _fontForeground; }
            set
            {
                if (Equals(_fontForeground, value)) return;
                _fontForeground = value;
                OnPropertyChanged("FontForeground");
            }
        }

        public Brush TextBorderBrush
        {
            get { return _textBorderBrush; }
            set
            {
                if (Equals(_textBorderBrush, value)) return;
                _textBorderBrush = value;
                OnPropertyChanged("TextBorderBrush");
            }
        }

        public Brush TextBackgroundBrush
        {
            get { return _textBackgroundBrush; }
            set
            {
                if (Equals(_textBackgroundBrush, value)) return;
                _textBackgroundBrush = value;
                OnPropertyChanged("TextBackgroundBrush");
            }
        }

        public TextAlignment FontAlign
        {
            get { return _fontAlign; }
            set
            {
                if (_fontAlign == value) return;
                _fontAlign = value;
                OnPropertyChanged("FontAlign");
            }
        }

        /// <summary>
        /// FontAlign as text, as the placeholder save code writes it.
        /// </summary>
        public string FontAligns
        {
            get { return _fontAligns; }
            set
            {
                if (string.Equals(_fontAligns, value, StringComparison.Ordinal)) return;
                _fontAligns = value;
                OnPropertyChanged("FontAligns");
            }
        }

        /// <summary>
        /// Line height of the paragraphs; 0 leaves the document's own.
        /// </summary>
        public double LineHeight
        {
            get { return _lineHeight; }
            set
            {
                if (_lineHeight == value) return;
                _lineHeight = value;
                OnPropertyChanged("LineHeight");
            }
        }

        /// <summary>
        /// Whether the family still follows the style preset (cleared once the user picks one).
        /// </summary>
        public bool AutoChangeFamily
        {
            get { return _autoChangeFamily; }
            set
            {
                if (_autoChangeFamily == value) return;
                _autoChangeFamily = value;
                OnPropertyChanged("AutoChangeFamily");
            }
        }

        /// <summary>
        /// Whether the size still follows the style preset (cleared once the user picks one).
        /// </summary>
        public bool AutoChangeFontSize
        {
            get { return _autoChangeFontSize; }
            set
            {
                if (_autoChangeFontSize == value) return;
                _autoChangeFontSize = value;
                OnPropertyChanged("AutoChangeFontSize");
            }
        }
    }
}
