/*
 * Fills rows 1 to 7 of the two-index store ThemesDefaultValue with default plate layouts. Each row
 * gets eight slot lists, indexed 0 to 7, and each list holds two or three freshly built
 * ThemePlateModel objects. Every object is made from literal numbers, a PlateControlType, a font
 * size, a FontFamily, a SolidColorBrush and two trailing integers. Rows differ in which plate
 * types they combine: Title with SubTitle, Title with Content, Title with Content and Image, Title
 * with two Images, three Images, Title with Content and Media, or Media with Content. Slots 0 to 6
 * of a row mostly repeat one layout, while slot 7 uses its own numbers. Each slot is assigned
 * exactly once and row 0 is never touched, so the order of the regions does not change the result.
 */
using MireRa.DrawingBoard.Model.PlateControls;
using System.Collections.Generic;
using System.Windows.Media;

namespace MireRa.DrawingBoard.Model.Themes
{
    /// <summary>
    /// 主题编辑板块的数据值
    /// </summary>
    public partial class ThemePlateDefaultValue
    {
        /// <summary>
        /// 设置学科的默认值
        /// </summary>
        private static void SetThemesDefaultValueOfMath()
        {
            #region 第一页样式
            //第一页
            ThemePlateModel themePlateModel1 = new ThemePlateModel(920, 130, 50, 190,
                PlateControlType.Title, 60, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 1);
            // The subtitle keeps the title's first and third arguments (920, 50). Its fourth
            // argument is derived from the title's: 190 + 130 + 14 = 334, that is the title's
            // fourth plus its second plus 14. It uses size 45 and "宋体" where the title uses 60 and
            // "黑体". The last integer is 1 on every Title in this method and 0 on every other plate
            // type.
            ThemePlateModel themePlateModel2 = new ThemePlateModel(920, 100, 50, 334,
                PlateControlType.SubTitle, 45, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 0);
            // Each slot gets its own new List and its own new model and brush objects, even where
            // the values match another slot. Changing a plate in one slot therefore leaves every
            // other slot as it was.
            List<ThemePlateModel> themeFirstPagePlateModels_First = new List<ThemePlateModel>();
            // A List keeps the order of Add calls, so index 0 of this slot is the Title and index
            // 1 is the SubTitle.
            themeFirstPagePlateModels_First.Add(themePlateModel1);
            // Only two plates go into row 1 lists; no Content, Image or Media plate appears
            // anywhere in this row.
            themeFirstPagePlateModels_First.Add(themePlateModel2);
            //第二页
            ThemePlateModel themePlateModel3 = new ThemePlateModel(655, 130, 320, 190,
                 PlateControlType.Title, 60, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 2, 1);
            // Page two narrows both plates from 920 to 655 and moves the third argument from 50 to
            // 320. First plus third is 655 + 320 = 975 here, against 920 + 50 = 970 on page one.
            // The fourth arguments are unchanged: 190 + 130 + 14 = 334. The second-to-last integer
            // is 2 on both plates, where pages one and three to seven use 1.
            ThemePlateModel themePlateModel4 = new ThemePlateModel(655, 100, 320, 334,
                PlateControlType.SubTitle, 45, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 2, 0);
            // Built like the first slot's list, with the Title added before the SubTitle.
            List<ThemePlateModel> themeFirstPagePlateModels_Second = new List<ThemePlateModel>();
            themeFirstPagePlateModels_Second.Add(themePlateModel3);
            themeFirstPagePlateModels_Second.Add(themePlateModel4);
            //第三页
            ThemePlateModel themePlateModel5 = new ThemePlateModel(920, 130, 50, 190,
                PlateControlType.Title, 60, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 1);
            // Pages three to six repeat page one's values argument for argument. Each call still
            // builds new objects, so the four slots share no instances.
            ThemePlateModel themePlateModel6 = new ThemePlateModel(920, 100, 50, 334,
                PlateControlType.SubTitle, 45, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 0);
            // Same two-plate list shape as the earlier slots, Title first.
            List<ThemePlateModel> themeFirstPagePlateModels_Third = new List<ThemePlateModel>();
            themeFirstPagePlateModels_Third.Add(themePlateModel5);
            themeFirstPagePlateModels_Third.Add(themePlateModel6);
            //第四页
            ThemePlateModel themePlateModel7 = new ThemePlateModel(920, 130, 50, 190,
                PlateControlType.Title, 60, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 1);
            // Identical to page one's subtitle: 920 wide on the first argument, third 50, fourth
            // 334 = 190 + 130 + 14.
            ThemePlateModel themePlateModel8 = new ThemePlateModel(920, 100, 50, 334,
                PlateControlType.SubTitle, 45, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 0);
            List<ThemePlateModel> themeFirstPagePlateModels_Fourth = new List<ThemePlateModel>();
            themeFirstPagePlateModels_Fourth.Add(themePlateModel7);
            themeFirstPagePlateModels_Fourth.Add(themePlateModel8);
            //第五页
            ThemePlateModel themePlateModel9 = new ThemePlateModel(920, 130, 50, 190,
                PlateControlType.Title, 60, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 1);
            // Same values as page one. Editing this line changes only slot 4 of row 1, because
            // nothing here is shared with the other pages.
            ThemePlateModel themePlateModel10 = new ThemePlateModel(920, 100, 50, 334,
                PlateControlType.SubTitle, 45, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 0);
            List<ThemePlateModel> themeFirstPagePlateModels_Fifth = new List<ThemePlateModel>();
            themeFirstPagePlateModels_Fifth.Add(themePlateModel9);
            themeFirstPagePlateModels_Fifth.Add(themePlateModel10);
            //第六页
            ThemePlateModel themePlateModel11 = new ThemePlateModel(920, 130, 50, 190,
                PlateControlType.Title, 60, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 1);
            // Same values as page one, built anew for slot 5.
            ThemePlateModel themePlateModel12 = new ThemePlateModel(920, 100, 50, 334,
                PlateControlType.SubTitle, 45, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 0);
            List<ThemePlateModel> themeFirstPagePlateModels_Sixth = new List<ThemePlateModel>();
            themeFirstPagePlateModels_Sixth.Add(themePlateModel11);
            themeFirstPagePlateModels_Sixth.Add(themePlateModel12);
            //第七页
            ThemePlateModel themePlateModel15 = new ThemePlateModel(920, 130, 50, 240,
                PlateControlType.Title, 60, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 1);
            // Page seven shifts both plates down by 50 on the fourth argument, from 190 to 240 and
            // from 334 to 384. The gap is kept: 384 - 240 = 144 = 130 + 14.
            ThemePlateModel themePlateModel16 = new ThemePlateModel(920, 100, 50, 384,
                PlateControlType.SubTitle, 45, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 0);
            List<ThemePlateModel> themeFirstPagePlateModels_Seventh = new List<ThemePlateModel>();
            themeFirstPagePlateModels_Seventh.Add(themePlateModel15);
            themeFirstPagePlateModels_Seventh.Add(themePlateModel16);
            //第八页
            ThemePlateModel themePlateModel17 = new ThemePlateModel(650, 130, 324, 180,
                PlateControlType.Title, 56, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 2, 1);
            // Page eight uses first argument 650 and third 324, so 324 + 650 = 974. The title
            // shrinks to size 56 with fourth argument 180. The subtitle's fourth is 180 + 130 + 14
            // = 324, which happens to equal its own third argument. Both plates carry 2 as the
            // second-to-last integer, like page two.
            ThemePlateModel themePlateModel18 = new ThemePlateModel(650, 100, 324, 324,
                PlateControlType.SubTitle, 45, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 2, 0);
            List<ThemePlateModel> themeFirstPagePlateModels_Eighth = new List<ThemePlateModel>();
            themeFirstPagePlateModels_Eighth.Add(themePlateModel17);
            themeFirstPagePlateModels_Eighth.Add(themePlateModel18);

            // The second index is the page position, so First to Eighth map to 0 to 7. Assignment
            // replaces whatever the slot held. If the method runs again, every slot gets a new
            // list, and a list fetched earlier from the store is no longer the one the store
            // returns.
            ThemesDefaultValue[1, 0] = themeFirstPagePlateModels_First;
            ThemesDefaultValue[1, 1] = themeFirstPagePlateModels_Second;
            ThemesDefaultValue[1, 2] = themeFirstPagePlateModels_Third;
            ThemesDefaultValue[1, 3] = themeFirstPagePlateModels_Fourth;
            ThemesDefaultValue[1, 4] = themeFirstPagePlateModels_Fifth;
            ThemesDefaultValue[1, 5] = themeFirstPagePlateModels_Sixth;
            ThemesDefaultValue[1, 6] = themeFirstPagePlateModels_Seventh;
            // This completes row 1, which holds eight lists of two plates each.
            ThemesDefaultValue[1, 7] = themeFirstPagePlateModels_Eighth;
            #endregion
            #region 第二页样式
            //第一页
            ThemePlateModel themePlateModel19 = new ThemePlateModel(924, 130, 50, 56,
                PlateControlType.Title, 56, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            // The Content plate starts below the title by the same rule used throughout: 56 + 130
            // + 24 = 210, the title's fourth plus its second plus 24. Its first argument is 924
            // and its third 50, so 50 + 924 = 974. The content is size 36 in "宋体"; the title above
            // is size 56 in "黑体".
            ThemePlateModel themePlateModel20 = new ThemePlateModel(924, 465, 50, 210,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeSecondPagePlateModels_First = new List<ThemePlateModel>();
            // The Title is added first, so index 0 of every row 2 list is the Title and index 1 is
            // the Content.
            themeSecondPagePlateModels_First.Add(themePlateModel19);
            themeSecondPagePlateModels_First.Add(themePlateModel20);
            //第二页
            ThemePlateModel themePlateModel21 = new ThemePlateModel(920, 130, 50, 56,
                PlateControlType.Title, 56, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            // Page two's title has first argument 920, against 924 on page one. The content plate
            // stays at 924, 465, 50, 210, as on every page from one to seven.
            ThemePlateModel themePlateModel22 = new ThemePlateModel(924, 465, 50, 210,
              PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeSecondPagePlateModels_Second = new List<ThemePlateModel>();
            themeSecondPagePlateModels_Second.Add(themePlateModel21);
            themeSecondPagePlateModels_Second.Add(themePlateModel22);
            //第三页
            ThemePlateModel themePlateModel23 = new ThemePlateModel(920, 130, 50, 56,
                PlateControlType.Title, 56, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            // Pages two to seven of row 2 repeat the same pair of values: a title at 920, 130, 50,
            // 56 and a content plate at 924, 465, 50, 210.
            ThemePlateModel themePlateModel24 = new ThemePlateModel(924, 465, 50, 210,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeSecondPagePlateModels_Third = new List<ThemePlateModel>();
            themeSecondPagePlateModels_Third.Add(themePlateModel23);
            themeSecondPagePlateModels_Third.Add(themePlateModel24);
            //第四页
            ThemePlateModel themePlateModel25 = new ThemePlateModel(920, 130, 50, 56,
                PlateControlType.Title, 56, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            // Same content values as the neighbouring pages, built as a separate object for slot
            // 3.
            ThemePlateModel themePlateModel26 = new ThemePlateModel(924, 465, 50, 210,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeSecondPagePlateModels_Fourth = new List<ThemePlateModel>();
            themeSecondPagePlateModels_Fourth.Add(themePlateModel25);
            themeSecondPagePlateModels_Fourth.Add(themePlateModel26);
            //第五页
            ThemePlateModel themePlateModel27 = new ThemePlateModel(920, 130, 50, 56,
                PlateControlType.Title, 56, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            // Same content values, built as a separate object for slot 4.
            ThemePlateModel themePlateModel28 = new ThemePlateModel(924, 465, 50, 210,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeSecondPagePlateModels_Fifth = new List<ThemePlateModel>();
            themeSecondPagePlateModels_Fifth.Add(themePlateModel27);
            themeSecondPagePlateModels_Fifth.Add(themePlateModel28);
            //第六页
            ThemePlateModel themePlateModel29 = new ThemePlateModel(920, 130, 50, 56,
                PlateControlType.Title, 56, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            // Same content values, built as a separate object for slot 5.
            ThemePlateModel themePlateModel30 = new ThemePlateModel(924, 465, 50, 210,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeSecondPagePlateModels_Sixth = new List<ThemePlateModel>();
            themeSecondPagePlateModels_Sixth.Add(themePlateModel29);
            themeSecondPagePlateModels_Sixth.Add(themePlateModel30);
            //第七页
            ThemePlateModel themePlateModel31 = new ThemePlateModel(920, 130, 50, 56,
                PlateControlType.Title, 56, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            // Same content values, built as a separate object for slot 6.
            ThemePlateModel themePlateModel32 = new ThemePlateModel(924, 465, 50, 210,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeSecondPagePlateModels_Seventh = new List<ThemePlateModel>();
            themeSecondPagePlateModels_Seventh.Add(themePlateModel31);
            themeSecondPagePlateModels_Seventh.Add(themePlateModel32);
            //第八页
            ThemePlateModel themePlateModel33 = new ThemePlateModel(833, 83, 160, 32,
                PlateControlType.Title, 45, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(255, 255, 255)), 0, 1);
            // Page eight differs from pages one to seven. The title is smaller (833, 83, 160, 32),
            // uses size 45 and is white (255, 255, 255) where all other text here is (34, 34, 34).
            // The content starts at 32 + 83 + 47 = 162 and has second argument 553, so 162 + 553 =
            // 715, against 210 + 465 = 675 on the other pages.
            ThemePlateModel themePlateModel34 = new ThemePlateModel(924, 553, 50, 162,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeSecondPagePlateModels_Eighth = new List<ThemePlateModel>();
            themeSecondPagePlateModels_Eighth.Add(themePlateModel33);
            themeSecondPagePlateModels_Eighth.Add(themePlateModel34);

            // Row 2 is filled in page order, and slot 7 receives the white-title variant.
            ThemesDefaultValue[2, 0] = themeSecondPagePlateModels_First;
            ThemesDefaultValue[2, 1] = themeSecondPagePlateModels_Second;
            ThemesDefaultValue[2, 2] = themeSecondPagePlateModels_Third;
            ThemesDefaultValue[2, 3] = themeSecondPagePlateModels_Fourth;
            ThemesDefaultValue[2, 4] = themeSecondPagePlateModels_Fifth;
            ThemesDefaultValue[2, 5] = themeSecondPagePlateModels_Sixth;
            ThemesDefaultValue[2, 6] = themeSecondPagePlateModels_Seventh;
            ThemesDefaultValue[2, 7] = themeSecondPagePlateModels_Eighth;
            #endregion

            #region 第三页样式
            //第一页
            ThemePlateModel themePlateModel35 = new ThemePlateModel(924, 130, 50, 80,
                PlateControlType.Title, 56, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            // The Content plate takes the left half: first argument 450 at third 50. Its fourth
            // argument follows the title: 80 + 130 + 24 = 234.
            ThemePlateModel themePlateModel36 = new ThemePlateModel(450, 460, 50, 234,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // The Image plate sits to the right of the content: 50 + 450 + 24 = 524, and 524 + 450
            // = 974. That matches the title's 50 + 924, so the two plates together span the
            // title's range on the first and third arguments. The image still gets size 24, "宋体"
            // and a brush, because the constructor takes them for every plate type.
            ThemePlateModel themePlateModel37 = new ThemePlateModel(450, 460, 524, 234,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // Three plates per list in row 3, added in the order Title, Content, Image. Index 2 is
            // always the Image.
            List<ThemePlateModel> themeThirdPagePlateModels_First = new List<ThemePlateModel>();
            themeThirdPagePlateModels_First.Add(themePlateModel35);
            themeThirdPagePlateModels_First.Add(themePlateModel36);
            themeThirdPagePlateModels_First.Add(themePlateModel37);
            //第二页
            ThemePlateModel themePlateModel38 = new ThemePlateModel(924, 130, 50, 80,
                PlateControlType.Title, 56, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            // Pages two to seven of row 3 repeat page one's three plates exactly, each built anew.
            ThemePlateModel themePlateModel39 = new ThemePlateModel(450, 460, 50, 234,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemePlateModel themePlateModel40 = new ThemePlateModel(450, 460, 524, 234,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeThirdPagePlateModels_Second = new List<ThemePlateModel>();
            themeThirdPagePlateModels_Second.Add(themePlateModel38);
            themeThirdPagePlateModels_Second.Add(themePlateModel39);
            themeThirdPagePlateModels_Second.Add(themePlateModel40);
            //第三页
            ThemePlateModel themePlateModel41 = new ThemePlateModel(924, 130, 50, 80,
                PlateControlType.Title, 56, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            ThemePlateModel themePlateModel42 = new ThemePlateModel(450, 460, 50, 234,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemePlateModel themePlateModel43 = new ThemePlateModel(450, 460, 524, 234,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeThirdPagePlateModels_Third = new List<ThemePlateModel>();
            themeThirdPagePlateModels_Third.Add(themePlateModel41);
            themeThirdPagePlateModels_Third.Add(themePlateModel42);
            themeThirdPagePlateModels_Third.Add(themePlateModel43);
            //第四页
            ThemePlateModel themePlateModel44 = new ThemePlateModel(924, 130, 50, 80,
                PlateControlType.Title, 56, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            // Same left Content plate as page one (450, 460, 50, 234), built separately for slot
            // 3.
            ThemePlateModel themePlateModel45 = new ThemePlateModel(450, 460, 50, 234,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemePlateModel themePlateModel46 = new ThemePlateModel(450, 460, 524, 234,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeThirdPagePlateModels_Fourth = new List<ThemePlateModel>();
            themeThirdPagePlateModels_Fourth.Add(themePlateModel44);
            themeThirdPagePlateModels_Fourth.Add(themePlateModel45);
            themeThirdPagePlateModels_Fourth.Add(themePlateModel46);
            //第五页
            ThemePlateModel themePlateModel47 = new ThemePlateModel(924, 130, 50, 80,
                PlateControlType.Title, 56, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            ThemePlateModel themePlateModel48 = new ThemePlateModel(450, 460, 50, 234,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // Same right Image plate (450, 460, 524, 234), built separately for slot 4.
            ThemePlateModel themePlateModel49 = new ThemePlateModel(450, 460, 524, 234,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeThirdPagePlateModels_Fifth = new List<ThemePlateModel>();
            themeThirdPagePlateModels_Fifth.Add(themePlateModel47);
            themeThirdPagePlateModels_Fifth.Add(themePlateModel48);
            themeThirdPagePlateModels_Fifth.Add(themePlateModel49);
            //第六页
            ThemePlateModel themePlateModel50 = new ThemePlateModel(924, 130, 50, 80,
               PlateControlType.Title, 56, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            ThemePlateModel themePlateModel51 = new ThemePlateModel(450, 460, 50, 234,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // Same right Image plate, built separately for slot 5.
            ThemePlateModel themePlateModel52 = new ThemePlateModel(450, 460, 524, 234,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeThirdPagePlateModels_Sixth = new List<ThemePlateModel>();
            themeThirdPagePlateModels_Sixth.Add(themePlateModel50);
            themeThirdPagePlateModels_Sixth.Add(themePlateModel51);
            themeThirdPagePlateModels_Sixth.Add(themePlateModel52);
            //第七页
            ThemePlateModel themePlateModel53 = new ThemePlateModel(924, 130, 50, 80,
                PlateControlType.Title, 56, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            ThemePlateModel themePlateModel54 = new ThemePlateModel(450, 460, 50, 234,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // Same right Image plate, built separately for slot 6.
            ThemePlateModel themePlateModel55 = new ThemePlateModel(450, 460, 524, 234,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeThirdPagePlateModels_Seventh = new List<ThemePlateModel>();
            themeThirdPagePlateModels_Seventh.Add(themePlateModel53);
            themeThirdPagePlateModels_Seventh.Add(themePlateModel54);
            themeThirdPagePlateModels_Seventh.Add(themePlateModel55);
            //第八页
            ThemePlateModel themePlateModel56 = new ThemePlateModel(833, 83, 160, 32,
                PlateControlType.Title, 45, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(255, 255, 255)), 0, 1);
            // Page eight pairs the white 833, 83, 160, 32 title with a shorter content plate:
            // second argument 345 at fourth 233. Here 32 + 83 + 118 = 233, so the gap below the
            // title is wider than on pages one to seven.
            ThemePlateModel themePlateModel57 = new ThemePlateModel(450, 345, 50, 233,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // The image is 460 wide at 518, and 50 + 450 + 18 = 518. Its right end is 518 + 460 =
            // 978, against 974 on the earlier pages.
            ThemePlateModel themePlateModel58 = new ThemePlateModel(460, 345, 518, 233,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeThirdPagePlateModels_Eighth = new List<ThemePlateModel>();
            themeThirdPagePlateModels_Eighth.Add(themePlateModel56);
            themeThirdPagePlateModels_Eighth.Add(themePlateModel57);
            themeThirdPagePlateModels_Eighth.Add(themePlateModel58);

            // Row 3 is filled from the region labelled 第三页样式, slot by slot in page order.
            ThemesDefaultValue[3, 0] = themeThirdPagePlateModels_First;
            ThemesDefaultValue[3, 1] = themeThirdPagePlateModels_Second;
            ThemesDefaultValue[3, 2] = themeThirdPagePlateModels_Third;
            ThemesDefaultValue[3, 3] = themeThirdPagePlateModels_Fourth;
            ThemesDefaultValue[3, 4] = themeThirdPagePlateModels_Fifth;
            ThemesDefaultValue[3, 5] = themeThirdPagePlateModels_Sixth;
            ThemesDefaultValue[3, 6] = themeThirdPagePlateModels_Seventh;
            ThemesDefaultValue[3, 7] = themeThirdPagePlateModels_Eighth;
            #endregion

            #region 第六页样式
        
            //第一页
            ThemePlateModel themePlateModel71 = new ThemePlateModel(924, 130, 50, 130,
                PlateControlType.Title, 56, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            // The region labelled 第六页样式 moves the title down to fourth argument 130. The content
            // below starts at 130 + 130 + 24 = 284, and its second argument is 372.
            ThemePlateModel themePlateModel72 = new ThemePlateModel(450, 372, 50, 284,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // A Media plate replaces the Image of row 3 in the same right-hand spot: 50 + 450 + 24
            // = 524. Like the image plates, it takes size 24, "宋体" and a dark brush.
            ThemePlateModel themePlateModel73 = new ThemePlateModel(450, 372, 524, 284,
                PlateControlType.Media, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // The lists are built in the order Title, Content, Media, so the Media plate is always
            // at index 2.
            List<ThemePlateModel> themeSixthPagePlateModels_First = new List<ThemePlateModel>();
            themeSixthPagePlateModels_First.Add(themePlateModel71);
            themeSixthPagePlateModels_First.Add(themePlateModel72);
            themeSixthPagePlateModels_First.Add(themePlateModel73);
            //第二页
            ThemePlateModel themePlateModel74 = new ThemePlateModel(924, 130, 50, 130,
                PlateControlType.Title, 56, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            // Pages two to seven of this region repeat page one: a title at 924, 130, 50, 130,
            // content at 450, 372, 50, 284 and media at 450, 372, 524, 284.
            ThemePlateModel themePlateModel75 = new ThemePlateModel(450, 372, 50, 284,
                 PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemePlateModel themePlateModel76 = new ThemePlateModel(450, 372, 524, 284,
                PlateControlType.Media, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeSixthPagePlateModels_Second = new List<ThemePlateModel>();
            themeSixthPagePlateModels_Second.Add(themePlateModel74);
            themeSixthPagePlateModels_Second.Add(themePlateModel75);
            themeSixthPagePlateModels_Second.Add(themePlateModel76);
            //第三页
            ThemePlateModel themePlateModel77 = new ThemePlateModel(924, 130, 50, 130,
                PlateControlType.Title, 56, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            ThemePlateModel themePlateModel78 = new ThemePlateModel(450, 372, 50, 284,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemePlateModel themePlateModel79 = new ThemePlateModel(450, 372, 524, 284,
                PlateControlType.Media, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeSixthPagePlateModels_Third = new List<ThemePlateModel>();
            themeSixthPagePlateModels_Third.Add(themePlateModel77);
            themeSixthPagePlateModels_Third.Add(themePlateModel78);
            themeSixthPagePlateModels_Third.Add(themePlateModel79);
            //第四页
            ThemePlateModel themePlateModel80 = new ThemePlateModel(924, 130, 50, 130,
                PlateControlType.Title, 56, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            ThemePlateModel themePlateModel81 = new ThemePlateModel(450, 372, 50, 284,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // Same right-hand Media plate, built separately for slot 3.
            ThemePlateModel themePlateModel82 = new ThemePlateModel(450, 372, 524, 284,
                PlateControlType.Media, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeSixthPagePlateModels_Fourth = new List<ThemePlateModel>();
            themeSixthPagePlateModels_Fourth.Add(themePlateModel80);
            themeSixthPagePlateModels_Fourth.Add(themePlateModel81);
            themeSixthPagePlateModels_Fourth.Add(themePlateModel82);
            //第五页
            ThemePlateModel themePlateModel83 = new ThemePlateModel(924, 130, 50, 130,
                PlateControlType.Title, 56, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            ThemePlateModel themePlateModel84 = new ThemePlateModel(450, 372, 50, 284,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemePlateModel themePlateModel85 = new ThemePlateModel(450, 372, 524, 284,
                PlateControlType.Media, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeSixthPagePlateModels_Fifth = new List<ThemePlateModel>();
            themeSixthPagePlateModels_Fifth.Add(themePlateModel83);
            themeSixthPagePlateModels_Fifth.Add(themePlateModel84);
            themeSixthPagePlateModels_Fifth.Add(themePlateModel85);
            //第六页
            ThemePlateModel themePlateModel86 = new ThemePlateModel(924, 130, 50, 130,
                PlateControlType.Title, 56, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            ThemePlateModel themePlateModel87 = new ThemePlateModel(450, 372, 50, 284,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // Same right-hand Media plate, built separately for slot 5.
            ThemePlateModel themePlateModel88 = new ThemePlateModel(450, 372, 524, 284,
                PlateControlType.Media, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeSixthPagePlateModels_Sixth = new List<ThemePlateModel>();
            themeSixthPagePlateModels_Sixth.Add(themePlateModel86);
            themeSixthPagePlateModels_Sixth.Add(themePlateModel87);
            themeSixthPagePlateModels_Sixth.Add(themePlateModel88);
            //第七页
            ThemePlateModel themePlateModel89 = new ThemePlateModel(924, 130, 50, 130,
                PlateControlType.Title, 56, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            ThemePlateModel themePlateModel90 = new ThemePlateModel(450, 372, 50, 284,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemePlateModel themePlateModel91 = new ThemePlateModel(450, 372, 524, 284,
                PlateControlType.Media, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeSixthPagePlateModels_Seventh = new List<ThemePlateModel>();
            themeSixthPagePlateModels_Seventh.Add(themePlateModel89);
            themeSixthPagePlateModels_Seventh.Add(themePlateModel90);
            themeSixthPagePlateModels_Seventh.Add(themePlateModel91);
            //第八页
            ThemePlateModel themePlateModel92 = new ThemePlateModel(833, 83, 160, 32,
                PlateControlType.Title, 45, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(255, 255, 255)), 0, 1);
            // Page eight uses the white 833, 83, 160, 32 title. Content and media start at 32 + 83
            // + 90 = 205 with second argument 404, so 205 + 404 = 609.
            ThemePlateModel themePlateModel93 = new ThemePlateModel(450, 404, 50, 205,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // The media plate is 480 wide at 521. That gives 50 + 450 + 21 = 521 and a right end
            // of 521 + 480 = 1001, wider than the 974 span of pages one to seven.
            ThemePlateModel themePlateModel94 = new ThemePlateModel(480, 404, 521, 205,
                PlateControlType.Media, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeSixthPagePlateModels_Eighth = new List<ThemePlateModel>();
            themeSixthPagePlateModels_Eighth.Add(themePlateModel92);
            themeSixthPagePlateModels_Eighth.Add(themePlateModel93);
            themeSixthPagePlateModels_Eighth.Add(themePlateModel94);

            // This region writes row 6, not row 5. It runs before the region that writes row 4,
            // but every slot is written exactly once, so the order leaves the same final content.
            ThemesDefaultValue[6, 0] = themeSixthPagePlateModels_First;
            ThemesDefaultValue[6, 1] = themeSixthPagePlateModels_Second;
            ThemesDefaultValue[6, 2] = themeSixthPagePlateModels_Third;
            ThemesDefaultValue[6, 3] = themeSixthPagePlateModels_Fourth;
            ThemesDefaultValue[6, 4] = themeSixthPagePlateModels_Fifth;
            ThemesDefaultValue[6, 5] = themeSixthPagePlateModels_Sixth;
            ThemesDefaultValue[6, 6] = themeSixthPagePlateModels_Seventh;
            ThemesDefaultValue[6, 7] = themeSixthPagePlateModels_Eighth;

            #endregion

            #region 第五页样式
      
            //第一页
            ThemePlateModel themePlateModel59 = new ThemePlateModel(924, 130, 50, 40,
                PlateControlType.Title, 56, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            // The region labelled 第五页样式 pairs the title with two Image plates and no text body.
            // The title sits at fourth argument 40, and the images start at 40 + 130 + 24 = 194
            // with second argument 500.
            ThemePlateModel themePlateModel60 = new ThemePlateModel(450, 500, 50, 194,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // The second image mirrors the first at 50 + 450 + 24 = 524, ending at 524 + 450 =
            // 974, the same end as the title's 50 + 924.
            ThemePlateModel themePlateModel61 = new ThemePlateModel(450, 500, 524, 194,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // Both images are the same type. Only their position in the list (index 1 left, index
            // 2 right) and their third argument tell them apart.
            List<ThemePlateModel> themeFifthPagePlateModels_First = new List<ThemePlateModel>();
            themeFifthPagePlateModels_First.Add(themePlateModel59);
            themeFifthPagePlateModels_First.Add(themePlateModel60);
            themeFifthPagePlateModels_First.Add(themePlateModel61);
            //第二页
            ThemePlateModel themePlateModel62 = new ThemePlateModel(924, 130, 50, 40,
                PlateControlType.Title, 56, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            // Pages two to seven repeat page one's three plates with the same values, each as
            // separate objects.
            ThemePlateModel themePlateModel63 = new ThemePlateModel(450, 500, 50, 194,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemePlateModel themePlateModel64 = new ThemePlateModel(450, 500, 524, 194,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeFifthPagePlateModels_Second = new List<ThemePlateModel>();
            themeFifthPagePlateModels_Second.Add(themePlateModel62);
            themeFifthPagePlateModels_Second.Add(themePlateModel63);
            themeFifthPagePlateModels_Second.Add(themePlateModel64);
            //第三页
            ThemePlateModel themePlateModel65 = new ThemePlateModel(924, 130, 50, 40,
                PlateControlType.Title, 56, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            ThemePlateModel themePlateModel66 = new ThemePlateModel(450, 500, 50, 194,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemePlateModel themePlateModel67 = new ThemePlateModel(450, 500, 524, 194,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeFifthPagePlateModels_Third = new List<ThemePlateModel>();
            themeFifthPagePlateModels_Third.Add(themePlateModel65);
            themeFifthPagePlateModels_Third.Add(themePlateModel66);
            themeFifthPagePlateModels_Third.Add(themePlateModel67);
            //第四页
            ThemePlateModel themePlateModel68 = new ThemePlateModel(924, 130, 50, 40,
                PlateControlType.Title, 56, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            ThemePlateModel themePlateModel69 = new ThemePlateModel(450, 500, 50, 194,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemePlateModel themePlateModel70 = new ThemePlateModel(450, 500, 524, 194,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeFifthPagePlateModels_Fourth = new List<ThemePlateModel>();
            themeFifthPagePlateModels_Fourth.Add(themePlateModel68);
            themeFifthPagePlateModels_Fourth.Add(themePlateModel69);
            themeFifthPagePlateModels_Fourth.Add(themePlateModel70);
            //第五页
            ThemePlateModel themePlateModel95 = new ThemePlateModel(924, 130, 50, 40,
                PlateControlType.Title, 56, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            // Same left image (450, 500, 50, 194), built separately for slot 4.
            ThemePlateModel themePlateModel96 = new ThemePlateModel(450, 500, 50, 194,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemePlateModel themePlateModel97 = new ThemePlateModel(450, 500, 524, 194,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeFifthPagePlateModels_Fifth = new List<ThemePlateModel>();
            themeFifthPagePlateModels_Fifth.Add(themePlateModel95);
            themeFifthPagePlateModels_Fifth.Add(themePlateModel96);
            themeFifthPagePlateModels_Fifth.Add(themePlateModel97);
            //第六页
            ThemePlateModel themePlateModel98 = new ThemePlateModel(924, 130, 50, 40,
                PlateControlType.Title, 56, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            ThemePlateModel themePlateModel99 = new ThemePlateModel(450, 500, 50, 194,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemePlateModel themePlateModel100 = new ThemePlateModel(450, 500, 524, 194,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeFifthPagePlateModels_Sixth = new List<ThemePlateModel>();
            themeFifthPagePlateModels_Sixth.Add(themePlateModel98);
            themeFifthPagePlateModels_Sixth.Add(themePlateModel99);
            themeFifthPagePlateModels_Sixth.Add(themePlateModel100);
            //第七页
            ThemePlateModel themePlateModel101 = new ThemePlateModel(924, 130, 50, 40,
                PlateControlType.Title, 56, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            // Same left image, built separately for slot 6.
            ThemePlateModel themePlateModel102 = new ThemePlateModel(450, 500, 50, 194,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemePlateModel themePlateModel103 = new ThemePlateModel(450, 500, 524, 194,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeFifthPagePlateModels_Seventh = new List<ThemePlateModel>();
            themeFifthPagePlateModels_Seventh.Add(themePlateModel101);
            themeFifthPagePlateModels_Seventh.Add(themePlateModel102);
            themeFifthPagePlateModels_Seventh.Add(themePlateModel103);
            //第八页
            ThemePlateModel themePlateModel104 = new ThemePlateModel(833, 83, 160, 32,
                PlateControlType.Title, 45, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(255, 255, 255)), 0, 1);
            // Page eight narrows both images to 400, starting at fourth argument 177 below the
            // white title: 32 + 83 + 62 = 177. The left image sits at 105, so 105 + 400 = 505.
            ThemePlateModel themePlateModel105 = new ThemePlateModel(400, 500, 105, 177,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // The right image starts at 505 + 22 = 527 and ends at 527 + 400 = 927.
            ThemePlateModel themePlateModel106 = new ThemePlateModel(400, 500, 527, 177,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeFifthPagePlateModels_Eighth = new List<ThemePlateModel>();
            themeFifthPagePlateModels_Eighth.Add(themePlateModel104);
            themeFifthPagePlateModels_Eighth.Add(themePlateModel105);
            themeFifthPagePlateModels_Eighth.Add(themePlateModel106);

            // This region writes row 4 even though its label reads 第五页样式. The row index, not the
            // region label, decides where these layouts are stored.
            ThemesDefaultValue[4, 0] = themeFifthPagePlateModels_First;
            ThemesDefaultValue[4, 1] = themeFifthPagePlateModels_Second;
            ThemesDefaultValue[4, 2] = themeFifthPagePlateModels_Third;
            ThemesDefaultValue[4, 3] = themeFifthPagePlateModels_Fourth;
            ThemesDefaultValue[4, 4] = themeFifthPagePlateModels_Fifth;
            ThemesDefaultValue[4, 5] = themeFifthPagePlateModels_Sixth;
            ThemesDefaultValue[4, 6] = themeFifthPagePlateModels_Seventh;
            ThemesDefaultValue[4, 7] = themeFifthPagePlateModels_Eighth;
            #endregion

            #region 第七页样式
          
            //第一页
            ThemePlateModel themePlateModel107 = new ThemePlateModel(450, 540, 50, 100,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // The two right images stack on the fourth argument. The first is at 100; the second
            // at 100 + 260 + 20 = 380. The stack ends at 380 + 260 = 640, equal to the left
            // image's 100 + 540.
            ThemePlateModel themePlateModel108 = new ThemePlateModel(450, 260, 524, 100,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemePlateModel themePlateModel109 = new ThemePlateModel(450, 260, 524, 380,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // Each list holds three Image plates, added in the order left, top right, bottom
            // right.
            List<ThemePlateModel> themeSeventhPagePlateModels_First = new List<ThemePlateModel>();
            themeSeventhPagePlateModels_First.Add(themePlateModel107);
            themeSeventhPagePlateModels_First.Add(themePlateModel108);
            themeSeventhPagePlateModels_First.Add(themePlateModel109);
            //第二页
            ThemePlateModel themePlateModel110 = new ThemePlateModel(450, 540, 50, 100,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemePlateModel themePlateModel111 = new ThemePlateModel(450, 260, 524, 100,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemePlateModel themePlateModel112 = new ThemePlateModel(450, 260, 524, 380,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeSeventhPagePlateModels_Second = new List<ThemePlateModel>();
            themeSeventhPagePlateModels_Second.Add(themePlateModel110);
            themeSeventhPagePlateModels_Second.Add(themePlateModel111);
            themeSeventhPagePlateModels_Second.Add(themePlateModel112);
            //第三页
            ThemePlateModel themePlateModel113 = new ThemePlateModel(450, 540, 50, 100,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // Pages two to seven repeat the same three images, each built as separate objects.
            ThemePlateModel themePlateModel114 = new ThemePlateModel(450, 260, 524, 100,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemePlateModel themePlateModel115 = new ThemePlateModel(450, 260, 524, 380,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeSeventhPagePlateModels_Third = new List<ThemePlateModel>();
            themeSeventhPagePlateModels_Third.Add(themePlateModel113);
            themeSeventhPagePlateModels_Third.Add(themePlateModel114);
            themeSeventhPagePlateModels_Third.Add(themePlateModel115);
            //第四页
            ThemePlateModel themePlateModel116 = new ThemePlateModel(450, 540, 50, 100,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemePlateModel themePlateModel117 = new ThemePlateModel(450, 260, 524, 100,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemePlateModel themePlateModel118 = new ThemePlateModel(450, 260, 524, 380,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeSeventhPagePlateModels_Fourth = new List<ThemePlateModel>();
            themeSeventhPagePlateModels_Fourth.Add(themePlateModel116);
            themeSeventhPagePlateModels_Fourth.Add(themePlateModel117);
            themeSeventhPagePlateModels_Fourth.Add(themePlateModel118);
            //第五页
            ThemePlateModel themePlateModel119 = new ThemePlateModel(450, 540, 50, 100,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemePlateModel themePlateModel120 = new ThemePlateModel(450, 260, 524, 100,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // Same bottom-right image (450, 260, 524, 380), built separately for slot 4.
            ThemePlateModel themePlateModel121 = new ThemePlateModel(450, 260, 524, 380,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeSeventhPagePlateModels_Fifth = new List<ThemePlateModel>();
            themeSeventhPagePlateModels_Fifth.Add(themePlateModel119);
            themeSeventhPagePlateModels_Fifth.Add(themePlateModel120);
            themeSeventhPagePlateModels_Fifth.Add(themePlateModel121);
            //第六页
            ThemePlateModel themePlateModel122 = new ThemePlateModel(450, 540, 50, 100,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemePlateModel themePlateModel123 = new ThemePlateModel(450, 260, 524, 100,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemePlateModel themePlateModel124 = new ThemePlateModel(450, 260, 524, 380,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeSeventhPagePlateModels_Sixth = new List<ThemePlateModel>();
            themeSeventhPagePlateModels_Sixth.Add(themePlateModel122);
            themeSeventhPagePlateModels_Sixth.Add(themePlateModel123);
            themeSeventhPagePlateModels_Sixth.Add(themePlateModel124);
            //第七页
            ThemePlateModel themePlateModel125 = new ThemePlateModel(450, 540, 50, 100,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemePlateModel themePlateModel126 = new ThemePlateModel(450, 260, 524, 100,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // Same bottom-right image, built separately for slot 6.
            ThemePlateModel themePlateModel127 = new ThemePlateModel(450, 260, 524, 380,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeSeventhPagePlateModels_Seventh = new List<ThemePlateModel>();
            themeSeventhPagePlateModels_Seventh.Add(themePlateModel125);
            themeSeventhPagePlateModels_Seventh.Add(themePlateModel126);
            themeSeventhPagePlateModels_Seventh.Add(themePlateModel127);
            //第八页
            ThemePlateModel themePlateModel128 = new ThemePlateModel(450, 540, 50, 155,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // The right column moves to 528 (50 + 450 + 28) instead of 524.
            ThemePlateModel themePlateModel129 = new ThemePlateModel(450, 260, 528, 155,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // The lower right image starts at 155 + 260 + 24 = 439 and ends at 439 + 260 = 699,
            // four past the left image's 695. On pages one to seven the two columns end at the
            // same 640.
            ThemePlateModel themePlateModel130 = new ThemePlateModel(450, 260, 528, 439,
                PlateControlType.Image, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeSeventhPagePlateModels_Eighth = new List<ThemePlateModel>();
            themeSeventhPagePlateModels_Eighth.Add(themePlateModel128);
            themeSeventhPagePlateModels_Eighth.Add(themePlateModel129);
            themeSeventhPagePlateModels_Eighth.Add(themePlateModel130);

            // This region writes row 5, although its label reads 第七页样式.
            ThemesDefaultValue[5, 0] = themeSeventhPagePlateModels_First;
            ThemesDefaultValue[5, 1] = themeSeventhPagePlateModels_Second;
            ThemesDefaultValue[5, 2] = themeSeventhPagePlateModels_Third;
            ThemesDefaultValue[5, 3] = themeSeventhPagePlateModels_Fourth;
            ThemesDefaultValue[5, 4] = themeSeventhPagePlateModels_Fifth;
            ThemesDefaultValue[5, 5] = themeSeventhPagePlateModels_Sixth;
            ThemesDefaultValue[5, 6] = themeSeventhPagePlateModels_Seventh;
            ThemesDefaultValue[5, 7] = themeSeventhPagePlateModels_Eighth;
            #endregion

            #region 第八页样式
           
            //第一页
            ThemePlateModel themePlateModel131 = new ThemePlateModel(650, 522, 185, 40,
                PlateControlType.Media, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // The content strip below starts at 40 + 522 + 22 = 584 and spans 50 to 974 on the
            // first axis, like the full-width titles elsewhere.
            ThemePlateModel themePlateModel132 = new ThemePlateModel(924, 135, 50, 584,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // Lists in this row hold two plates, Media at index 0 and Content at index 1. Code
            // that takes index 0 of a list as its title would get the Media plate here.
            List<ThemePlateModel> themeEighthPagePlateModels_First = new List<ThemePlateModel>();
            themeEighthPagePlateModels_First.Add(themePlateModel131);
            themeEighthPagePlateModels_First.Add(themePlateModel132);
            //第二页
            ThemePlateModel themePlateModel133 = new ThemePlateModel(650, 522, 185, 40,
                PlateControlType.Media, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // Pages two to seven repeat page one's Media and Content values, each as separate
            // objects.
            ThemePlateModel themePlateModel134 = new ThemePlateModel(924, 135, 50, 584,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeEighthPagePlateModels_Second = new List<ThemePlateModel>();
            themeEighthPagePlateModels_Second.Add(themePlateModel133);
            themeEighthPagePlateModels_Second.Add(themePlateModel134);
            //第三页
            ThemePlateModel themePlateModel135 = new ThemePlateModel(650, 522, 185, 40,
                PlateControlType.Media, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemePlateModel themePlateModel136 = new ThemePlateModel(924, 135, 50, 584,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeEighthPagePlateModels_Third = new List<ThemePlateModel>();
            themeEighthPagePlateModels_Third.Add(themePlateModel135);
            themeEighthPagePlateModels_Third.Add(themePlateModel136);
            //第四页
            ThemePlateModel themePlateModel137 = new ThemePlateModel(650, 522, 185, 40,
                PlateControlType.Media, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemePlateModel themePlateModel138 = new ThemePlateModel(924, 135, 50, 584,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeEighthPagePlateModels_Fourth = new List<ThemePlateModel>();
            themeEighthPagePlateModels_Fourth.Add(themePlateModel137);
            themeEighthPagePlateModels_Fourth.Add(themePlateModel138);
            //第五页
            ThemePlateModel themePlateModel140 = new ThemePlateModel(650, 522, 185, 40,
                PlateControlType.Media, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // Same content strip (924, 135, 50, 584), built separately for slot 4.
            ThemePlateModel themePlateModel141 = new ThemePlateModel(924, 135, 50, 584,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeEighthPagePlateModels_Fifth = new List<ThemePlateModel>();
            themeEighthPagePlateModels_Fifth.Add(themePlateModel140);
            themeEighthPagePlateModels_Fifth.Add(themePlateModel141);
            //第六页
            ThemePlateModel themePlateModel142 = new ThemePlateModel(650, 522, 185, 40,
                PlateControlType.Media, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemePlateModel themePlateModel143 = new ThemePlateModel(924, 135, 50, 584,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeEighthPagePlateModels_Sixth = new List<ThemePlateModel>();
            themeEighthPagePlateModels_Sixth.Add(themePlateModel142);
            themeEighthPagePlateModels_Sixth.Add(themePlateModel143);
            //第七页
            ThemePlateModel themePlateModel147 = new ThemePlateModel(650, 522, 185, 40,
                PlateControlType.Media, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // Same content strip, built separately for slot 6.
            ThemePlateModel themePlateModel148 = new ThemePlateModel(924, 135, 50, 584,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeEighthPagePlateModels_Seventh = new List<ThemePlateModel>();
            themeEighthPagePlateModels_Seventh.Add(themePlateModel147);
            themeEighthPagePlateModels_Seventh.Add(themePlateModel148);
            //第八页
            ThemePlateModel themePlateModel149 = new ThemePlateModel(480, 404, 516, 205,
                PlateControlType.Media, 24, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // The Content plate is 450 by 404 at 42, 205, ending at 42 + 450 = 492, which leaves a
            // 24 gap to the media at 516. It is still added second, so list order here does not
            // follow the third argument.
            ThemePlateModel themePlateModel150 = new ThemePlateModel(450, 404, 42, 205,
                PlateControlType.Content, 36, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            List<ThemePlateModel> themeEighthPagePlateModels_Eighth = new List<ThemePlateModel>();
            themeEighthPagePlateModels_Eighth.Add(themePlateModel149);
            themeEighthPagePlateModels_Eighth.Add(themePlateModel150);

            // Row 7 is filled last. After this, rows 1 to 7 hold 7 × 8 = 56 new lists. Row 0 and
            // any other index the store may have are not written by this method.
            ThemesDefaultValue[7, 0] = themeEighthPagePlateModels_First;
            ThemesDefaultValue[7, 1] = themeEighthPagePlateModels_Second;
            ThemesDefaultValue[7, 2] = themeEighthPagePlateModels_Third;
            ThemesDefaultValue[7, 3] = themeEighthPagePlateModels_Fourth;
            ThemesDefaultValue[7, 4] = themeEighthPagePlateModels_Fifth;
            ThemesDefaultValue[7, 5] = themeEighthPagePlateModels_Sixth;
            ThemesDefaultValue[7, 6] = themeEighthPagePlateModels_Seventh;
            ThemesDefaultValue[7, 7] = themeEighthPagePlateModels_Eighth;
            #endregion
        }


    }
}
