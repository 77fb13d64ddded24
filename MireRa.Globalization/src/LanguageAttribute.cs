/*
 * Metadata attached to each Language field: Name picks the Resources/{Name}.xaml file, CultureName
 * holds a culture identifier and Description the display text. Localizer reads these once by
 * reflection into its cache.
 */
using System;

namespace MireRa.Globalization {
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    internal sealed class LanguageAttribute : Attribute {
        public string Name { get; private set; }
        public string CultureName { get; private set; }
        public string Description { get; private set; }

        /// <summary>
        /// The parameterless form, used on Default, leaves Name and CultureName null, so no culture
        /// lookup can ever match it.
        /// </summary>
        public LanguageAttribute() {
            Description = "默认";
        }

        public LanguageAttribute(string name, string cultureName, string description) {
            Name = name;
            CultureName = cultureName;
            Description = description;
        }

        public override string ToString() {
            return string.Format("Name: {0}, CultureName: {1}, Description: {2}", Name, CultureName, Description);
        }
    }
}
