/*
 * Supplies fixed option lists and visibility converters for board layout settings. ColorTypes and
 * WatermarkTypes hold the mode strings that the two converters switch on, so a selected mode makes
 * at most one matching selector visible. MicroPhoneList is a fixed two-item list and FontTypeList
 * fills from SystemFontsHelper. Lists and converters must use identical strings, since switch
 * matching is exact and ordinal. BoardLayoutModel has no members beyond a constructor.
 */
using MireRa.CommonUtils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;

namespace MireRa.DrawingBoard.Model.BoardLayout
{
    /// <summary>
    /// Maps a fill mode string to the visibility of the selector named by the converter parameter.
    /// For the second ColorTypes entry with parameter colorSelector it returns Visible; with
    /// picSelector it returns Collapsed.
    /// </summary>
    public class ColorModeToVisibilityConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility visibility = Visibility.Collapsed;
            // A non-string value throws InvalidCastException, while null falls to default and
            // yields Collapsed.
            string colorMode = (string)value;
            string type = (string)parameter;
            switch (colorMode)
            {
                case "无":
                    visibility = Visibility.Collapsed;
                    break;
                case "颜色填充":
                    if (type == "colorSelector")
                    {
                        visibility = Visibility.Visible;
                    }
                    break;
                case "图片填充":
                    if (type == "picSelector")
                    {
                        visibility = Visibility.Visible;
                    }
                    break;
                default:
                    visibility = Visibility.Collapsed;
                    break;
            }
            return visibility;
        }

        /// <summary>
        /// Bindings using this converter must be one-way, since ConvertBack throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Same scheme as ColorModeToVisibilityConverter, using the WatermarkTypes strings with the
    /// parameters textWatermarkSelector and picWatermarkSelector.
    /// </summary>
    public class WatermarkModeToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility visibility = Visibility.Collapsed;
            string colorMode = (string)value;
            string type = (string)parameter;
            switch (colorMode)
            {
                case "无":
                    visibility = Visibility.Collapsed;
                    break;
                case "文字水印":
                    if (type == "textWatermarkSelector")
                    {
                        visibility = Visibility.Visible;
                    }
                    break;
                case "图片水印":
                    if (type == "picWatermarkSelector")
                    {
                        visibility = Visibility.Visible;
                    }
                    break;
                default:
                    visibility = Visibility.Collapsed;
                    break;
            }
            return visibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class MicroPhoneList : List<string>
    {
        public MicroPhoneList()
        {
            // Entries are added in the constructor, so each new instance starts with the same
            // items in this order.
            this.Add("无");
            this.Add("麦克风");
        }
    }

    public class ColorTypes : List<string>
    {
        public ColorTypes()
        {
            this.Add("无");
            this.Add("颜色填充");
            // These strings must stay identical to the case labels in
            // ColorModeToVisibilityConverter.
            this.Add("图片填充");
        }
    }

    public class WatermarkTypes : List<string>
    {
        public WatermarkTypes()
        {
            this.Add("无");
            this.Add("文字水印");
            // Must match the case labels in WatermarkModeToVisibilityConverter.
            this.Add("图片水印");
        }
    }

    /// <summary>
    /// 系统字体  
    /// </summary>
    public class FontTypeList : ObservableCollection<string>
    {
        public FontTypeList()
        {
            // The helper's list is copied in order once, at construction; a null return would
            // throw in the loop.
            List<string> fonts =SystemFontsHelper. AddFontFamilies();

            foreach (var font in fonts)
            {
                this.Add(font);
            }
        }
    }

    public class BoardLayoutModel
    {
        public BoardLayoutModel()
        {

        }
    }

}
