/*
 * Resolves the UI language and looks up localized resources from the running WPF application. The
 * language comes from the "Language" appSettings entry or, failing that, from the current UI
 * culture, and both routes go through an attribute cache built once in the static constructor.
 * Setting the language first repoints the merged DynamicResourceDictionary at the matching XAML
 * file, then saves the choice to the exe config. String lookups turn escaped line-break markers
 * into real control characters, and lookups or switches need Application.Current.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml;

namespace MireRa.Globalization {
    public static class Localizer {
        private const string APP_SETTINGS_KEY = "Language";
        internal const string URI_FORMAT = "pack://application:,,,/MireRa.Globalization;component/Resources/{0}.xaml";

        /// <summary>
        /// Matches, case-insensitively, the entity forms &amp;#x0A; &amp;#x0D; &amp;#x10;
        /// &amp;#x13; and the two-character text sequences backslash-r and backslash-n.
        /// </summary>
        private static readonly Regex Regex_NewLine;

        private static readonly Dictionary<Language, LanguageAttribute> cache;

        public static Language Language {
            get { return GetLanguage(); }
            set { SetLanguage(value); }
        }
        /// <summary>
        /// Each read of Name or CultureName re-runs GetLanguage, which opens the config file again.
        /// </summary>
        public static string Name {
            get { return cache[GetLanguage()].Name; }
        }
        public static string CultureName {
            get { return cache[GetLanguage()].CultureName; }
        }

        static Localizer() {
            const RegexOptions options = RegexOptions.Compiled | RegexOptions.IgnoreCase;
            const string pattern = @"(?:(?:&#x(?:0A|0D|10|13);)|(?:\\(?:r|n)))";
            Regex_NewLine = new Regex(pattern, options);
            cache = new Dictionary<Language, LanguageAttribute>();
            var type1 = typeof(Language);
            var type2 = typeof(LanguageAttribute);
            // Skip(1) drops Default, the first declared member, so the cache holds only English,
            // ChineseSimplified and ChineseTraditional; a member without the attribute would be
            // stored as null, which GetLanguage filters out.
            foreach (var entity in Enum.GetValues(type1).OfType<Language>().Skip(1)) {
                cache.Add(entity, Attribute.GetCustomAttribute(type1.GetField(entity.ToString()), type2, false)
                          as LanguageAttribute);
            }
        }

        public static T Get<T>(object resourceKey) {
            if (Application.Current == null) {
                throw new InvalidOperationException();
            }
            var value = Application.Current.TryFindResource(resourceKey);
            // A missing key gives default(T), while a resource of another type makes the cast
            // throw InvalidCastException.
            return value == null ? default(T) : (T)value;
        }

        public static string Get(object resourceKey) {
            var value = Get<string>(resourceKey);
            // Example: the text "A\nB" with a literal backslash becomes "A", a real line feed,
            // then "B"; &#x0A; maps to carriage return and &#x0D; to line feed.
            return value == null ? value : Regex_NewLine.Replace(value, match => {
                switch (match.Value.ToLowerInvariant()) {
                    case "\\r":
                    case "&#x10;":
                    case "&#x0a;":
                        return "\r";
                    case "\\n":
                    case "&#x13;":
                    case "&#x0d;":
                        return "\n";
                    default:
                        return Environment.NewLine;
                }
            });
        }
        public static string Get(object resourceKey, params object[] args) {
            // If the key is missing, Get returns null and string.Format throws
            // ArgumentNullException.
            return string.Format(Get(resourceKey), args);
        }

        internal static Uri GetSource() {
            return new Uri(string.Format(URI_FORMAT, Name, UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// A stored setting wins; otherwise the UI culture picks the language, and English comes
        /// back when no entry matches, as for "vi" (as GetMainAPPLanguage falls back).
        /// </summary>
        private static Language GetLanguage() {
            Language language;
            var value = GetSetting(APP_SETTINGS_KEY);
            // Enum.TryParse here is case-sensitive and fails on a null setting, which falls
            // through to the culture lookup.
            if (Enum.TryParse(value, out language)) {
                return language;
            }
            var item = GetResourceDictionaryName();
            // Example: UI culture zh-HK gives "zh", the inner switch maps it to "zh-CN", and
            // ChineseSimplified is returned; en-GB gives "en" and English.
            return cache.Where(entity => entity.Value != null && entity.Value.Name == item)
                        .Select(entity => entity.Key)
                        .DefaultIfEmpty(Language.English).First();
        }
        private static void SetLanguage(Language value) {
            // Default has no cache entry, so passing it throws KeyNotFoundException before
            // anything changes.
            var item = cache[value];
            // The dictionary is switched before the setting is saved, so if no application or
            // dictionary exists, the exception leaves the stored choice unchanged.
            SwitchResourceDictionary(item.Name);
            SetSetting(value.ToString());
        }

        private static string GetSetting(string key) {
            var setting = GetConfiguration().AppSettings.Settings[key];
            return setting == null ? null : setting.Value;
        }
        private static void SetSetting(string value) {
            var configuration = GetConfiguration();
            var settings = configuration.AppSettings.Settings;
            if (settings[APP_SETTINGS_KEY] == null) {
                settings.Add(APP_SETTINGS_KEY, value);
            } else {
                settings[APP_SETTINGS_KEY].Value = value;
            }
            // Modified mode writes only changed entries; RefreshSection makes later
            // ConfigurationManager.AppSettings reads see the new value instead of a cached one.
            configuration.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }
        private static Configuration GetConfiguration() {
            // Under a debugger the config is opened by the entry assembly's module file name,
            // otherwise the running executable's own config is opened.
            return Debugger.IsAttached
                ? ConfigurationManager.OpenExeConfiguration(Assembly.GetEntryAssembly().ManifestModule.Name)
                : ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        }

        private static string GetResourceDictionaryName() {
            var cultureInfo = CultureInfo.CurrentUICulture;
            var name = cultureInfo.TwoLetterISOLanguageName.ToLowerInvariant();
            // Only Chinese needs the full culture name, because the resource files are zh-CN and
            // zh-TW; any other zh culture, such as zh-SG, falls back to zh-CN.
            switch (name) {
                case "en":
                case "vi":
                    return name;
                case "zh":
                    var cultureName = cultureInfo.Name;
                    switch (cultureName) {
                        case "zh-CN":
                            return "zh-CN";
                        case "zh-TW":
                            return "zh-TW";
                        default:
                            return "zh-CN";
                    }
                default:
                    return name;
            }
        }
        private static void SwitchResourceDictionary(string name) {
            if (Application.Current == null) {
                throw new InvalidOperationException();
            }
            var resourceDictionary = Application.Current.Resources.MergedDictionaries
                                                .FirstOrDefault(predicate => predicate is DynamicResourceDictionary);
            if (resourceDictionary == null) {
                throw new InvalidOperationException();
            }
            // The assignment goes through the ResourceDictionary setter and reloads the content,
            // so DynamicResource references pick up the new strings; for example "zh-TW" loads
            // Resources/zh-TW.xaml.
            resourceDictionary.Source = new Uri(string.Format(URI_FORMAT, name, UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// Reads the Language key straight from MireRaApp.exe.config in the base
        /// directory; a missing file, key or unknown value returns English.
        /// </summary>
        public static Language GetMainAPPLanguage() {
            try {
                var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
                var path = Path.Combine(baseDirectory, "MireRaApp.exe.config");
                var xmlDocument = new XmlDocument();
                // A null resolver keeps the loader from fetching external resources that the
                // document refers to.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(path);
                var selectSingleNode = xmlDocument.SelectSingleNode("//configuration/appSettings/add[@key='Language']");
                // A missing node makes this throw, and the catch below turns that into English; a
                // stored "Default" parses to Language.Default.
                var value = selectSingleNode.Attributes["value"].Value;
                return (Language)Enum.Parse(typeof(Language), value);
            } catch {
                return Language.English;
            }
        }
    }
}
