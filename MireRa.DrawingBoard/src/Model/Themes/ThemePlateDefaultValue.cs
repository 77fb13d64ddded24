/*
 * Applies theme default values by picking one of three default-setting routines from the ThemeType
 * code, skipping the work while IsInite is set.
 */
namespace MireRa.DrawingBoard.Model.Themes
{
    public partial class ThemePlateDefaultValue
    {
        #region 暴露给其他工具的属性、字段、方法
        /// <summary>
        /// 设置默认值
        /// </summary>
        public static void SetThemesDefaultValue()
        {
            if (IsInite)
            {
                return;
            }
            // The flag is set before the switch, so a repeated or re-entrant call returns early
            // instead of applying defaults again.
            IsInite = true;
            switch (ThemeType)
            {
                case "21":
                    SetThemesDefaultValueOfMath();
                    break;
                case "22":
                    SetThemesDefaultValueOfChinese();
                    break;
                case "23":
                    SetThemesDefaultValueOfEnglish();
                    break;
                // Any other code, including a null ThemeType, gets the same defaults as "22".
                default:
                    SetThemesDefaultValueOfChinese();
                    break;
            }
        }
        #endregion
    }
}
