/*
 * Selectable UI languages; the attributes give each one its resource file name, culture name and
 * display text.
 */
namespace MireRa.Globalization {
    public enum Language {
        [Language]
        Default,
        [Language("en", "en-US", "English")]
        English,
        [Language("zh-CN", "zh-CN", "简体中文")]
        ChineseSimplified,
        [Language("zh-TW", "zh-TW", "繁體中文")]
        ChineseTraditional
    }
}
