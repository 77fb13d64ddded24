using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Linq;
using MireRa.DrawingBoard.Model;

namespace MireRa.DrawingBoard.BasicElements.Common
{
    /// <summary>
    /// Text-style helpers of the placeholders and shapes: the font and style models written into
    /// and read from the page file (one attribute per property, as text), and the caret's paragraph
    /// settings copied into a font model.
    /// </summary>
    public static class Utils
    {
        public static XElement SaveFontModel(FontModel fontModel)
        {
            return SaveModel("FontModels", fontModel);
        }

        public static XElement SaveStyleModel(StylesItemModel stylesItemModel)
        {
            return SaveModel("StylesItemModels", stylesItemModel);
        }

        public static FontModel LoadFontModel(XElement element)
        {
            return LoadModel(element, new FontModel());
        }

        public static StylesItemModel LoadStylesItemModel(XElement element)
        {
            return LoadModel(element, new StylesItemModel());
        }

        /// <summary>
        /// Copies the alignment and line height of the paragraph at the caret into the model.
        /// </summary>
        public static void CheckProperyState(RichTextBox richTextBox, FontModel fontModel)
        {
            Paragraph paragraph = richTextBox?.CaretPosition?.Paragraph;
            if (paragraph == null || fontModel == null)
            {
                return;
            }
            fontModel.FontAlign = paragraph.TextAlignment;
            fontModel.FontAligns = paragraph.TextAlignment.ToString();
            if (!double.IsNaN(paragraph.LineHeight))
            {
                fontModel.LineHeight = paragraph.LineHeight;
            }
        }

        /// <summary>
        /// Every public read/write property whose value converts to and from text becomes an
        /// attribute.
        /// </summary>
        private static XElement SaveModel(string name, object model)
        {
            XElement element = new XElement(name);
            if (model == null)
            {
                return element;
            }
            foreach (PropertyInfo property in model.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                object value = property.GetValue(model, null);
                TypeConverter converter = TypeDescriptor.GetConverter(property.PropertyType);
                if (value == null || !converter.CanConvertTo(typeof(string)) || !converter.CanConvertFrom(typeof(string)))
                {
                    continue;
                }
                element.SetAttributeValue(property.Name, converter.ConvertToInvariantString(value));
            }
            return element;
        }

        /// <summary>
        /// Sets each property named by an attribute; a value that does not convert is skipped.
        /// </summary>
        private static T LoadModel<T>(XElement element, T model)
        {
            if (element == null)
            {
                return model;
            }
            foreach (XAttribute attribute in element.Attributes())
            {
                PropertyInfo property = typeof(T).GetProperty(attribute.Name.LocalName, BindingFlags.Public | BindingFlags.Instance);
                if (property == null || !property.CanWrite)
                {
                    continue;
                }
                try
                {
                    TypeConverter converter = TypeDescriptor.GetConverter(property.PropertyType);
                    property.SetValue(model, converter.ConvertFromInvariantString(attribute.Value), null);
                }
                catch (Exception)
                {
                    // A value of another format keeps the model's default.
                }
            }
            return model;
        }
    }
}
