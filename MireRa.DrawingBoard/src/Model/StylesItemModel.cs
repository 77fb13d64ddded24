/*
 * Holds the bindable state of one style item: sizes, opacity, three brushes, text, a font model
 * and a font family. Each setter stores the value and raises PropertyChanged only when it differs
 * from the current one. The comparison depends on the type, so assigning the same value again
 * triggers no update. DOpacity starts at 1.0, the other numbers start at 0 and the references
 * start at null.
 */
using MireRa.Framework;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MireRa.DrawingBoard.Model
{
    public class StylesItemModel : ObservableObject
    {
        private double _dOpacity = 1.0;
        public double DOpacity
        {
            get { return _dOpacity; }
            set
            {
                // Doubles compare exactly, so any rounding difference counts as a change and
                // raises the event. Assigning NaN raises it every time, because NaN never equals
                // itself.
                if (_dOpacity == value)
                {
                    return;
                }
                _dOpacity = value;
                OnPropertyChanged("DOpacity");
            }
        }

        /// <summary>
        /// GridWidth, GridHeight, BorderWidth and BorderHeight are independent values with no link
        /// or clamp between them. Negative or NaN sizes are stored as given.
        /// </summary>
        private double _gridWidth;
        public double GridWidth
        {
            get { return _gridWidth; }
            set
            {
                if (_gridWidth == value)
                {
                    return;
                }
                _gridWidth = value;
                OnPropertyChanged("GridWidth");
            }
        }
        private double _gridHeight;
        public double GridHeight
        {
            get { return _gridHeight; }
            set
            {
                if (_gridHeight == value)
                {
                    return;
                }
                _gridHeight = value;
                OnPropertyChanged("GridHeight");
            }
        }
        private double _borderWidth;
        public double BorderWidth
        {
            get { return _borderWidth; }
            set
            {
                if (_borderWidth == value)
                {
                    return;
                }
                _borderWidth = value;
                OnPropertyChanged("BorderWidth");
            }
        }
        private double _borderHeight;
        public double BorderHeight
        {
            get { return _borderHeight; }
            set
            {
                if (_borderHeight == value)
                {
                    return;
                }
                _borderHeight = value;
                OnPropertyChanged("BorderHeight");
            }
        }
        private SolidColorBrush _borderBrush;
        public SolidColorBrush BorderBrush
        {
            get { return _borderBrush; }
            set
            {
                // Brushes compare by reference, because WPF's DependencyObject seals Equals to
                // object identity. Assigning a new SolidColorBrush of the same colour still raises
                // BorderBrush, while changing the Color of the brush already held raises nothing
                // from this setter.
                if (Equals(_borderBrush, value))
                {
                    return;
                }
                _borderBrush = value;
                OnPropertyChanged("BorderBrush");
            }
        }
        private SolidColorBrush _backgroundBrush;
        public SolidColorBrush BackgroundBrush
        {
            get { return _backgroundBrush; }
            set
            {
                // Uses the same reference test as BorderBrush, so only replacing the brush object
                // notifies.
                if (Equals(_backgroundBrush, value))
                {
                    return;
                }
                _backgroundBrush = value;
                OnPropertyChanged("BackgroundBrush");
            }
        }

        private SolidColorBrush _textBrush;
        public SolidColorBrush TextBrush
        {
            get { return _textBrush; }
            set
            {
                if (Equals(_textBrush, value))
                {
                    return;
                }
                _textBrush = value;
                OnPropertyChanged("TextBrush");
            }
        }
        /// <summary>
        /// A single double rather than a WPF Thickness, so it holds one value for every side.
        /// </summary>
        private double _borderThickness;
        public double BorderThickness
        {
            get { return _borderThickness; }
            set
            {
                if (_borderThickness == value)
                {
                    return;
                }
                _borderThickness = value;
                OnPropertyChanged("BorderThickness");
            }
        }
        private string _itemText;
        public string ItemText
        {
            get { return _itemText; }
            set
            {
                // Uses an ordinal comparison, so an edit that only changes case still notifies.
                // Null compared with null counts as equal and stays silent.
                if (string.Equals(_itemText, value, StringComparison.Ordinal))
                {
                    return;
                }
                _itemText = value;
                OnPropertyChanged("ItemText");
            }
        }
        private FontModel _itemStylesFontModel;
        public FontModel ItemStylesFontModel
        {
            get { return _itemStylesFontModel; }
            set
            {
                // Whether an equal-looking FontModel counts as unchanged depends on how FontModel
                // defines Equals.
                if (Equals(_itemStylesFontModel, value))
                {
                    return;
                }
                _itemStylesFontModel = value;
                OnPropertyChanged("ItemStylesFontModel");
            }
        }
        private FontFamily _styleFontFamily;
        public FontFamily StyleFontFamily
        {
            get { return _styleFontFamily; }
            set
            {
                // The static object.Equals handles a null on either side before calling
                // FontFamily's Equals. Clearing the family to null raises once, and a second null
                // stays silent.
                if (Equals(_styleFontFamily, value))
                {
                    return;
                }
                _styleFontFamily = value;
                // This setter and IsChangedFontFamily pass their name through PropertyNames instead of a
                // string literal like the other setters. A rename has to keep the two in step with
                // what the bindings listen for.
                OnPropertyChanged(PropertyNames.StyleFontFamily);
            }
        }
        private bool _isChangedFontFamily;
        public bool IsChangedFontFamily
        {
            get
            {
                return _isChangedFontFamily;
            }
            set
            {
                if (_isChangedFontFamily == value)
                {
                    return;
                }
                // Neither this setter nor StyleFontFamily changes the other property, so keeping
                // the flag consistent with the family is left to the caller.
                _isChangedFontFamily = value;
                OnPropertyChanged(PropertyNames.IsChangedFontFamily);
            }
        }
    }
}
