/*
 * Resource dictionary that loads the current language's XAML at construction; its Source is
 * read-only here, so Localizer resets it through the base type.
 */
using System;
using System.Windows;

namespace MireRa.Globalization {
    public sealed class DynamicResourceDictionary : ResourceDictionary  {
        public new Uri Source {
            get { return base.Source; }
        }
        public DynamicResourceDictionary() {
            base.Source = Localizer.GetSource();
        }
    }
}
