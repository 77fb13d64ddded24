/*
 * Fills rows 1 to 7 of the static ThemesDefaultValue grid with default plate layouts, eight per
 * row in columns 0 to 7. Each slot gets its own List<ThemePlateModel> of two or three elements,
 * built on the spot from four doubles, a PlateControlType, an integer, a FontFamily, a
 * SolidColorBrush and two more integers. Elements are added in the order the slot keeps them, and
 * each region of code writes its eight lists into one row once they are all built. The grid is the
 * only shared state; it must already exist with room for index [7, 7], and row 0 is never written
 * here. Region order is not row order: the regions headed 第四套主题, 第五套主题 and 第六套主题 write rows 6, 4
 * and 5.
 */
using MireRa.DrawingBoard.Model.PlateControls;
using MireRa.Globalization;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace MireRa.DrawingBoard.Model.Themes
{
    public partial class ThemePlateDefaultValue
    {
        /// <summary>
        /// 初始化内 置模板的默认值
        /// </summary>
        private static void SetThemesDefaultValueOfChinese()
        {
            /// 标题
            ThemePlateModel titleOfTitleContent = new ThemePlateModel(920d, 150d, 50d, 280d, PlateControlType.Title, 60,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 1);
            /// 副标题
            ThemePlateModel subTitleOfTitleContent = new ThemePlateModel(750d, 110d, 135d, 444d, PlateControlType.SubTitle, 45,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 0);
            // The pair built just above sets the pattern for each Title/SubTitle pair in this row.
            // The title gets 60 as the integer after its type and uses 黑体; the subtitle gets 45
            // and uses 宋体; both use RGB 34,34,34. The subtitle's third value, 135, is 85 past the
            // title's 50, and 50 + 920 = 970 = 135 + 750 + 85, so the shorter element sits 85
            // inside the title's range at both ends. Vertically, 280 + 150 = 430 leaves 14 before
            // the subtitle's 444.
            List<ThemePlateModel> plate_1 = new List<ThemePlateModel>();

            // The order of Add calls is the order the slot keeps: index 0 is the title and index 1
            // the subtitle. Both objects, including their FontFamily and brush, were created for
            // this list alone, so no other column shares them, even where the values are equal.
            plate_1.Add(titleOfTitleContent);
            // Nothing later in the method adds to or removes from plate_1, so it reaches
            // ThemesDefaultValue[1, 0] with exactly these two elements.
            plate_1.Add(subTitleOfTitleContent);

            /// 标题
            ThemePlateModel titleOfImageContent = new ThemePlateModel(920d, 150d, 50d, 280d, PlateControlType.Title, 60,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 1);
            /// 副标题
            ThemePlateModel subTitleOfImageContent = new ThemePlateModel(750d, 110d, 135d, 444d, PlateControlType.SubTitle, 45,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 0);
            // plate_2 is built from the same arguments as plate_1: 920/150/50/280 for the title
            // and 750/110/135/444 for the subtitle, with the same integers, fonts, colour and
            // trailing values. Because these are new objects, column 1 of row 1 can be changed
            // without affecting column 0.
            List<ThemePlateModel> plate_2 = new List<ThemePlateModel>();

            // The title again goes in first, so index 0 and index 1 hold the same kinds of element
            // as in plate_1.
            plate_2.Add(titleOfImageContent);
            plate_2.Add(subTitleOfImageContent);

            /// 标题
            ThemePlateModel titleOfTextOneImageContent = new ThemePlateModel(920d, 150d, 50d, 260d, PlateControlType.Title, 60,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 副标题
            ThemePlateModel subTitleOfTextOneImageContent = new ThemePlateModel(750d, 110d, 220d, 454d, PlateControlType.SubTitle, 45,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 2, 0);
            // Here the title's second-to-last argument is 0 and the subtitle's is 2, while the
            // last argument stays 1 for the title and 0 for the subtitle. Across the whole method,
            // the last argument is 1 on each Title element and 0 on every other element. Row 1 is
            // the only row that uses a second-to-last value other than 0. The subtitle starts at
            // 220, so 220 + 750 = 970 ends both ranges at the same value as 50 + 920, instead of
            // insetting the subtitle equally on both sides.
            List<ThemePlateModel> plate_3 = new List<ThemePlateModel>();

            // The order is unchanged even though the two elements now differ in their
            // second-to-last argument. That value belongs to each element, not to the list.
            plate_3.Add(titleOfTextOneImageContent);
            plate_3.Add(subTitleOfTextOneImageContent);

            /// 标题
            ThemePlateModel titleOfTextTwoImageContent = new ThemePlateModel(920d, 150d, 50d, 210d, PlateControlType.Title, 60,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 1);
            /// 副标题
            ThemePlateModel subTitleOfTextTwoImageContent = new ThemePlateModel(750d, 110d, 135d, 374d, PlateControlType.SubTitle, 45,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 0);
            // This slot keeps plate_1's third values (50 for the title, 135 for the subtitle) and
            // lowers both fourth values by 70: 280 becomes 210 and 444 becomes 374. The 14 between
            // the title's end (210 + 150 = 360) and the subtitle's start is unchanged.
            List<ThemePlateModel> plate_4 = new List<ThemePlateModel>();

            plate_4.Add(titleOfTextTwoImageContent);
            plate_4.Add(subTitleOfTextTwoImageContent);

            /// 标题
            ThemePlateModel titleOfTextThreeImageContent = new ThemePlateModel(920d, 150d, 50d, 290d, PlateControlType.Title, 60,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 2, 1);
            /// 副标题
            ThemePlateModel subTitleOfTextThreeImageContent = new ThemePlateModel(750d, 110d, 220d, 454d, PlateControlType.SubTitle, 45,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 2, 0);
            // Both elements carry 2 as the second-to-last argument. The subtitle again starts at
            // 220, so its end (220 + 750 = 970) matches the title's end (50 + 920). The vertical
            // spacing matches plate_1: 290 + 150 = 440, and the subtitle starts at 454.
            List<ThemePlateModel> plate_5 = new List<ThemePlateModel>();

            plate_5.Add(titleOfTextThreeImageContent);
            plate_5.Add(subTitleOfTextThreeImageContent);

            /// 标题
            ThemePlateModel titleOfTextImageContent = new ThemePlateModel(920d, 150d, 50d, 140d, PlateControlType.Title, 60,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 副标题
            ThemePlateModel subTitleOfTextImageContent = new ThemePlateModel(750d, 110d, 50d, 304d, PlateControlType.SubTitle, 45,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // With 0 as the second-to-last argument on both elements, the subtitle's third value
            // drops to 50, the same as the title's. Both ranges therefore begin together, rather
            // than the subtitle being inset or end-matched. Vertically, 140 + 150 = 290 leaves 14
            // before the subtitle's 304.
            List<ThemePlateModel> plate_6 = new List<ThemePlateModel>();

            plate_6.Add(titleOfTextImageContent);
            plate_6.Add(subTitleOfTextImageContent);

            /// 标题
            ThemePlateModel titleOfSloganContent = new ThemePlateModel(740d, 130d, 245d, 175d, PlateControlType.Title, 60,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 2, 1);
            /// 副标题
            ThemePlateModel subTitleOfSloganContent = new ThemePlateModel(530d, 100d, 455d, 317d, PlateControlType.SubTitle, 45,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 2, 0);
            // Both first values are smaller here: the title is 740 from 245 and the subtitle 530
            // from 455, and both end at 985 (245 + 740 and 455 + 530). The second values drop to
            // 130 and 100, and 175 + 130 = 305 leaves 12 before 317. Both elements carry 2 as the
            // second-to-last argument.
            List<ThemePlateModel> plate_7 = new List<ThemePlateModel>();

            plate_7.Add(titleOfSloganContent);
            plate_7.Add(subTitleOfSloganContent);

            /// 标题
            ThemePlateModel titleOfThankContent = new ThemePlateModel(650d, 130d, 324d, 180d, PlateControlType.Title, 56,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 2, 1);
            /// 副标题
            ThemePlateModel subTitleOfThankContent = new ThemePlateModel(650d, 100d, 324d, 324d, PlateControlType.SubTitle, 45,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 2, 0);
            // Both elements of the last pair use 650 as the first value and 324 as the third, so
            // their ranges coincide exactly, from 324 to 974. The title's integer after its type
            // is 56, the only Title in row 1 not at 60. 180 + 130 = 310 leaves 14 before the
            // subtitle's 324.
            List<ThemePlateModel> plate_8 = new List<ThemePlateModel>();

            plate_8.Add(titleOfThankContent);
            // plate_8 completes row 1; all eight lists now exist and are written into the grid
            // together below.
            plate_8.Add(subTitleOfThankContent);

            // Row 1 takes the eight lists in variable order, plate_1 in column 0 through plate_8
            // in column 7. Each assignment replaces the list reference the slot held before. A
            // second call to this method therefore swaps in new lists, while anything that kept an
            // earlier list still sees the old objects.
            ThemesDefaultValue[1, 0] = plate_1;
            ThemesDefaultValue[1, 1] = plate_2;
            ThemesDefaultValue[1, 2] = plate_3;
            ThemesDefaultValue[1, 3] = plate_4;
            ThemesDefaultValue[1, 4] = plate_5;
            ThemesDefaultValue[1, 5] = plate_6;
            ThemesDefaultValue[1, 6] = plate_7;
            // Column 7 is the highest column written anywhere in this method. If
            // ThemesDefaultValue is an array, its second dimension needs at least 8 entries;
            // otherwise this write throws, and rows 2 to 7 are left unset.
            ThemesDefaultValue[1, 7] = plate_8;

            #region 第二套主题

            /// 标题
            ThemePlateModel titleOfTextContent = new ThemePlateModel(924d, 130d, 50d, 56d, PlateControlType.Title, 56,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 文本区域
            ThemePlateModel textOfTextContent = new ThemePlateModel(924d, 465d, 50d, 210d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // From this row on, the second element is PlateControlType.Content instead of
            // SubTitle, with 36 as its integer after the type; the title uses 56. Title
            // 924/130/50/56 and content 924/465/50/210 both start at 50 and end at 974. 56 + 130 =
            // 186 leaves 24 before the content's 210.
            List<ThemePlateModel> plate_9 = new List<ThemePlateModel>();

            // The title comes first and the Content element second, the same two-element shape as
            // row 1 with Content at index 1.
            plate_9.Add(titleOfTextContent);
            plate_9.Add(textOfTextContent);

            /// 标题
            ThemePlateModel titleOfTextImageContent_2 = new ThemePlateModel(920d, 130d, 50d, 56d, PlateControlType.Title, 56,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 文本区域
            ThemePlateModel textOfTextImageContent_2 = new ThemePlateModel(924d, 465d, 50d, 210d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            // plate_10 through plate_15 (columns 1 to 6 of this row) share one layout. Its title
            // has 920 as the first value, 4 less than the 924 used by plate_9's title and by every
            // Content element in the row. All other arguments match plate_9.
            List<ThemePlateModel> plate_10 = new List<ThemePlateModel>();

            plate_10.Add(titleOfTextImageContent_2);
            plate_10.Add(textOfTextImageContent_2);

            /// 标题
            ThemePlateModel titleOfTextImageContent_3 = new ThemePlateModel(920d, 130d, 50d, 56d, PlateControlType.Title, 56,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 文本区域
            ThemePlateModel textOfTextImageContent_3 = new ThemePlateModel(924d, 465d, 50d, 210d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            // plate_11 repeats plate_10 value for value; as a separate list with its own elements,
            // column 2 can be edited on its own.
            List<ThemePlateModel> plate_11 = new List<ThemePlateModel>();

            plate_11.Add(titleOfTextImageContent_3);
            plate_11.Add(textOfTextImageContent_3);

            /// 标题
            ThemePlateModel titleOfTextImageContent_4 = new ThemePlateModel(920d, 130d, 50d, 56d, PlateControlType.Title, 56,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 文本区域
            ThemePlateModel textOfTextImageContent_4 = new ThemePlateModel(924d, 465d, 50d, 210d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            // plate_12 is another copy of the plate_10 layout and goes to column 3.
            List<ThemePlateModel> plate_12 = new List<ThemePlateModel>();

            plate_12.Add(titleOfTextImageContent_4);
            plate_12.Add(textOfTextImageContent_4);

            /// 标题
            ThemePlateModel titleOfTextImageContent_5 = new ThemePlateModel(920d, 130d, 50d, 56d, PlateControlType.Title, 56,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 文本区域
            ThemePlateModel textOfTextImageContent_5 = new ThemePlateModel(924d, 465d, 50d, 210d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            List<ThemePlateModel> plate_13 = new List<ThemePlateModel>();

            plate_13.Add(titleOfTextImageContent_5);
            plate_13.Add(textOfTextImageContent_5);

            /// 标题
            ThemePlateModel titleOfTextImageContent_6 = new ThemePlateModel(920d, 130d, 50d, 56d, PlateControlType.Title, 56,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 文本区域
            ThemePlateModel textOfTextImageContent_6 = new ThemePlateModel(924d, 465d, 50d, 210d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            List<ThemePlateModel> plate_14 = new List<ThemePlateModel>();

            plate_14.Add(titleOfTextImageContent_6);
            plate_14.Add(textOfTextImageContent_6);

            /// 标题
            ThemePlateModel titleOfTextImageContent_7 = new ThemePlateModel(920d, 130d, 50d, 56d, PlateControlType.Title, 56,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 文本区域
            ThemePlateModel textOfTextImageContent_7 = new ThemePlateModel(924d, 465d, 50d, 210d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            // plate_15 is the last of the six equal lists, so columns 1 to 6 of row 2 all start
            // from the same values.
            List<ThemePlateModel> plate_15 = new List<ThemePlateModel>();

            plate_15.Add(titleOfTextImageContent_7);
            plate_15.Add(textOfTextImageContent_7);

            /// 标题
            ThemePlateModel titleOfSloganContent_2 = new ThemePlateModel(833d, 83d, 160d, 32d, PlateControlType.Title, 45,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(255, 255, 255)), 0, 1);
            /// 文本区域
            ThemePlateModel textOfSloganContent_2 = new ThemePlateModel(924d, 553d, 50d, 162d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // Column 7's title differs from the rest of the row. It is white (255,255,255), has 45
            // as its integer after the type, and uses 833/83/160/32. The same title, unchanged, is
            // the first element of plate_24, plate_30 and plate_37. The content grows to 553 on
            // the second value and starts at 162, ending at 162 + 553 = 715 against 210 + 465 =
            // 675 in the other columns. 32 + 83 = 115 leaves 47 before 162.
            List<ThemePlateModel> plate_17 = new List<ThemePlateModel>();

            // The white title still goes in at index 0, so its values set this slot apart, not its
            // position.
            plate_17.Add(titleOfSloganContent_2);
            plate_17.Add(textOfSloganContent_2);

            // Row 2 is filled in the same column order as row 1: plate_9 to plate_15 go to columns
            // 0 to 6 and plate_17 to column 7.
            ThemesDefaultValue[2, 0] = plate_9;
            ThemesDefaultValue[2, 1] = plate_10;
            ThemesDefaultValue[2, 2] = plate_11;
            ThemesDefaultValue[2, 3] = plate_12;
            ThemesDefaultValue[2, 4] = plate_13;
            ThemesDefaultValue[2, 5] = plate_14;
            ThemesDefaultValue[2, 6] = plate_15;
            // After this write, all eight columns of row 2 hold two-element lists.
            ThemesDefaultValue[2, 7] = plate_17;

            #endregion

            #region 第三套主题

            /// 标题
            ThemePlateModel titleOfTextContent_3 = new ThemePlateModel(924d, 130d, 50d, 80d, PlateControlType.Title, 56,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 左边文本区域
            ThemePlateModel textOfTextContent_3 = new ThemePlateModel(450d, 460d, 50d, 234d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_3 = new ThemePlateModel(450d, 460d, 524d, 234d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            // Each slot in this row has three elements. The title is 924/130/50/80. A Content
            // element, 450/460/50/234, and an Image element, 450/460/524/234, sit side by side. 50
            // + 450 = 500 leaves 24 before 524, and 524 + 450 = 974 ends where the title does.
            // Vertically, 80 + 130 = 210 leaves 24 before 234. The Image element still receives a
            // font, brush and the integer 24, like the text elements.
            List<ThemePlateModel> plate_18 = new List<ThemePlateModel>();

            // The insertion order is title, then the Content element at third value 50, then the
            // Image element at 524. Index 2 is the Image element.
            plate_18.Add(titleOfTextContent_3);
            plate_18.Add(textOfTextContent_3);
            // With this third Add, the row's lists hold one element more than those of rows 1 and
            // 2, so the element count per slot depends on the row.
            plate_18.Add(imageOfTextContent_3);

            /// 标题
            ThemePlateModel titleOfTextContent_4 = new ThemePlateModel(924d, 130d, 50d, 80d, PlateControlType.Title, 56,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 左边文本区域
            ThemePlateModel textOfTextContent_4 = new ThemePlateModel(450d, 460d, 50d, 234d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_4 = new ThemePlateModel(450d, 460d, 524d, 234d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            // plate_19 through plate_23_2 are built from exactly plate_18's arguments, each with
            // its own objects, so columns 0 to 6 of row 3 start equal.
            List<ThemePlateModel> plate_19 = new List<ThemePlateModel>();

            plate_19.Add(titleOfTextContent_4);
            plate_19.Add(textOfTextContent_4);
            plate_19.Add(imageOfTextContent_4);

            /// 标题
            ThemePlateModel titleOfTextContent_5 = new ThemePlateModel(924d, 130d, 50d, 80d, PlateControlType.Title, 56,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 左边文本区域
            ThemePlateModel textOfTextContent_5 = new ThemePlateModel(450d, 460d, 50d, 234d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_5 = new ThemePlateModel(450d, 460d, 524d, 234d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            List<ThemePlateModel> plate_20 = new List<ThemePlateModel>();

            plate_20.Add(titleOfTextContent_5);
            plate_20.Add(textOfTextContent_5);
            plate_20.Add(imageOfTextContent_5);

            /// 标题
            ThemePlateModel titleOfTextContent_6 = new ThemePlateModel(924d, 130d, 50d, 80d, PlateControlType.Title, 56,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 左边文本区域
            ThemePlateModel textOfTextContent_6 = new ThemePlateModel(450d, 460d, 50d, 234d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_6 = new ThemePlateModel(450d, 460d, 524d, 234d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            List<ThemePlateModel> plate_21 = new List<ThemePlateModel>();

            plate_21.Add(titleOfTextContent_6);
            plate_21.Add(textOfTextContent_6);
            plate_21.Add(imageOfTextContent_6);

            /// 标题
            ThemePlateModel titleOfTextContent_7 = new ThemePlateModel(924d, 130d, 50d, 80d, PlateControlType.Title, 56,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 左边文本区域
            ThemePlateModel textOfTextContent_7 = new ThemePlateModel(450d, 460d, 50d, 234d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_7 = new ThemePlateModel(450d, 460d, 524d, 234d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            List<ThemePlateModel> plate_22 = new List<ThemePlateModel>();

            plate_22.Add(titleOfTextContent_7);
            plate_22.Add(textOfTextContent_7);
            plate_22.Add(imageOfTextContent_7);

            /// 标题
            ThemePlateModel titleOfTextContent_8 = new ThemePlateModel(924d, 130d, 50d, 80d, PlateControlType.Title, 56,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 左边文本区域
            ThemePlateModel textOfTextContent_8 = new ThemePlateModel(450d, 460d, 50d, 234d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_8 = new ThemePlateModel(450d, 460d, 524d, 234d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            List<ThemePlateModel> plate_23 = new List<ThemePlateModel>();

            plate_23.Add(titleOfTextContent_8);
            plate_23.Add(textOfTextContent_8);
            plate_23.Add(imageOfTextContent_8);

            /// 标题
            ThemePlateModel titleOfTextContent_8_2 = new ThemePlateModel(924d, 130d, 50d, 80d, PlateControlType.Title, 56,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 左边文本区域
            ThemePlateModel textOfTextContent_8_2 = new ThemePlateModel(450d, 460d, 50d, 234d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_8_2 = new ThemePlateModel(450d, 460d, 524d, 234d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            // plate_23_2 fills column 6; its values match plate_18, and only column 7 differs in
            // this row.
            List<ThemePlateModel> plate_23_2 = new List<ThemePlateModel>();

            plate_23_2.Add(titleOfTextContent_8_2);
            plate_23_2.Add(textOfTextContent_8_2);
            plate_23_2.Add(imageOfTextContent_8_2);

            /// 标题
            ThemePlateModel titleOfSloganContent_3 = new ThemePlateModel(833d, 83d, 160d, 32d, PlateControlType.Title, 45,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(255, 255, 255)), 0, 1);
            /// 左边文本区域
            ThemePlateModel textOfSloganContent_3 = new ThemePlateModel(450d, 345d, 50d, 233d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfSloganContent_3 = new ThemePlateModel(460d, 345d, 518d, 233d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            // Column 7 pairs the white 833/83/160/32 title with shorter lower elements, both with
            // 345 as the second value and starting at 233. The Content element is 450 from 50. The
            // Image element is 460 from 518, so 50 + 450 = 500 leaves 18 before it. 32 + 83 = 115
            // leaves 118 before 233.
            List<ThemePlateModel> plate_24 = new List<ThemePlateModel>();

            plate_24.Add(titleOfSloganContent_3);
            plate_24.Add(textOfSloganContent_3);
            plate_24.Add(imageOfSloganContent_3);

            // Row 3 takes plate_18 to plate_23 in columns 0 to 5, plate_23_2 in column 6 and
            // plate_24 in column 7.
            ThemesDefaultValue[3, 0] = plate_18;
            ThemesDefaultValue[3, 1] = plate_19;
            ThemesDefaultValue[3, 2] = plate_20;
            ThemesDefaultValue[3, 3] = plate_21;
            ThemesDefaultValue[3, 4] = plate_22;
            ThemesDefaultValue[3, 5] = plate_23;
            ThemesDefaultValue[3, 6] = plate_23_2;
            ThemesDefaultValue[3, 7] = plate_24;
           
            #endregion

            #region 第四套主题
            /// 标题
            ThemePlateModel titleOfTextContent_9 = new ThemePlateModel(924d, 130d, 50d, 130d, PlateControlType.Title, 56,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 文本区域
            ThemePlateModel textOfTextContent_9 = new ThemePlateModel(450d, 372d, 50d, 284d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 图片文本区域
            ThemePlateModel imageOfTextContent_9 = new ThemePlateModel(450d, 372d, 524d, 284d, PlateControlType.Media, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            // This region's lists go into row 6, not row 4 (see the writes after plate_30). The
            // layout follows row 3, with three changes. The right-hand element is
            // PlateControlType.Media instead of Image. The title starts at 130 instead of 80. Both
            // lower elements use 372 as the second value and start at 284. 130 + 130 = 260 leaves
            // 24 before 284, the same spacing as row 3's 80 + 130 = 210 before 234.
            List<ThemePlateModel> plate_25 = new List<ThemePlateModel>();

            // Title first, then Content at third value 50, then Media at 524, giving the same
            // index positions as row 3 with Media at index 2.
            plate_25.Add(titleOfTextContent_9);
            plate_25.Add(textOfTextContent_9);
            plate_25.Add(imageOfTextContent_9);

            /// 标题
            ThemePlateModel titleOfTextContent_10 = new ThemePlateModel(924d, 130d, 50d, 130d, PlateControlType.Title, 56,
                                                             new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 文本区域
            ThemePlateModel textOfTextContent_10 = new ThemePlateModel(450d, 372d, 50d, 284d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 图片文本区域
            ThemePlateModel imageOfTextContent_10 = new ThemePlateModel(450d, 372d, 524d, 284d, PlateControlType.Media, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            // plate_26 through plate_29_3 repeat plate_25's arguments, so columns 0 to 6 of row 6
            // start equal.
            List<ThemePlateModel> plate_26 = new List<ThemePlateModel>();

            plate_26.Add(titleOfTextContent_10);
            plate_26.Add(textOfTextContent_10);
            plate_26.Add(imageOfTextContent_10);

            /// 标题
            ThemePlateModel titleOfTextContent_11 = new ThemePlateModel(924d, 130d, 50d, 130d, PlateControlType.Title, 56,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 文本区域
            ThemePlateModel textOfTextContent_11 = new ThemePlateModel(450d, 372d, 50d, 284d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 图片文本区域
            ThemePlateModel imageOfTextContent_11 = new ThemePlateModel(450d, 372d, 524d, 284d, PlateControlType.Media, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            List<ThemePlateModel> plate_27 = new List<ThemePlateModel>();

            plate_27.Add(titleOfTextContent_11);
            plate_27.Add(textOfTextContent_11);
            plate_27.Add(imageOfTextContent_11);

            /// 标题
            ThemePlateModel titleOfTextContent_12 = new ThemePlateModel(924d, 130d, 50d, 130d, PlateControlType.Title, 56,
                                                 new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 文本区域
            ThemePlateModel textOfTextContent_12 = new ThemePlateModel(450d, 372d, 50d, 284d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 图片文本区域
            ThemePlateModel imageOfTextContent_12 = new ThemePlateModel(450d, 372d, 524d, 284d, PlateControlType.Media, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            List<ThemePlateModel> plate_28 = new List<ThemePlateModel>();

            plate_28.Add(titleOfTextContent_12);
            plate_28.Add(textOfTextContent_12);
            plate_28.Add(imageOfTextContent_12);

            /// 标题
            ThemePlateModel titleOfTextContent_13 = new ThemePlateModel(924d, 130d, 50d, 130d, PlateControlType.Title, 56,
                                                            new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 文本区域
            ThemePlateModel textOfTextContent_13 = new ThemePlateModel(450d, 372d, 50d, 284d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 图片文本区域
            ThemePlateModel imageOfTextContent_13 = new ThemePlateModel(450d, 372d, 524d, 284d, PlateControlType.Media, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            List<ThemePlateModel> plate_29 = new List<ThemePlateModel>();

            plate_29.Add(titleOfTextContent_13);
            plate_29.Add(textOfTextContent_13);
            plate_29.Add(imageOfTextContent_13);

            /// 标题
            ThemePlateModel titleOfTextContent_13_2 = new ThemePlateModel(924d, 130d, 50d, 130d, PlateControlType.Title, 56,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 文本区域
            ThemePlateModel textOfTextContent_13_2 = new ThemePlateModel(450d, 372d, 50d, 284d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 图片文本区域
            ThemePlateModel imageOfTextContent_13_2 = new ThemePlateModel(450d, 372d, 524d, 284d, PlateControlType.Media, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            List<ThemePlateModel> plate_29_2 = new List<ThemePlateModel>();

            plate_29_2.Add(titleOfTextContent_13_2);
            plate_29_2.Add(textOfTextContent_13_2);
            plate_29_2.Add(imageOfTextContent_13_2);

            /// 标题
            ThemePlateModel titleOfTextContent_13_3 = new ThemePlateModel(924d, 130d, 50d, 130d, PlateControlType.Title, 56,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 文本区域
            ThemePlateModel textOfTextContent_13_3 = new ThemePlateModel(450d, 372d, 50d, 284d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 图片文本区域
            ThemePlateModel imageOfTextContent_13_3 = new ThemePlateModel(450d, 372d, 524d, 284d, PlateControlType.Media, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            List<ThemePlateModel> plate_29_3 = new List<ThemePlateModel>();

            plate_29_3.Add(titleOfTextContent_13_3);
            plate_29_3.Add(textOfTextContent_13_3);
            plate_29_3.Add(imageOfTextContent_13_3);

            /// 标题
            ThemePlateModel titleOfSloganContent_4 = new ThemePlateModel(833d, 83d, 160d, 32d, PlateControlType.Title, 45,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(255, 255, 255)), 0, 1);
            /// 文本区域
            ThemePlateModel textOfSloganContent_4 = new ThemePlateModel(450d, 404d, 50d, 205d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 图片文本区域
            ThemePlateModel imageOfSloganContent_4 = new ThemePlateModel(480d, 404d, 521d, 205d, PlateControlType.Media, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            // Column 7 again starts with the white 833/83/160/32 title. The lower pair uses 404 as
            // the second value from 205. The Content element is 450 from 50. The Media element is
            // 480 from 521, leaving 21 after the content's end at 500. 32 + 83 = 115 leaves 90
            // before 205.
            List<ThemePlateModel> plate_30 = new List<ThemePlateModel>();

            plate_30.Add(titleOfSloganContent_4);
            plate_30.Add(textOfSloganContent_4);
            plate_30.Add(imageOfSloganContent_4);

            // Although this region is headed 第四套主题, its lists go to row 6. Row 4 is filled by the
            // next region and row 5 by the one after it. Moving a region in the source does not
            // change its row; only these indices decide it.
            ThemesDefaultValue[6, 0] = plate_25;
            ThemesDefaultValue[6, 1] = plate_26;
            ThemesDefaultValue[6, 2] = plate_27;
            ThemesDefaultValue[6, 3] = plate_28;
            ThemesDefaultValue[6, 4] = plate_29;
            ThemesDefaultValue[6, 5] = plate_29_2;
            ThemesDefaultValue[6, 6] = plate_29_3;
            // Column 7 gets plate_30, the list with the white title.
            ThemesDefaultValue[6, 7] = plate_30;

            #endregion

            #region 第五套主题

            /// 标题
            ThemePlateModel titleOfTextContent_14 = new ThemePlateModel(924d, 130d, 50d, 40d, PlateControlType.Title, 56,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 图片文本区域
            ThemePlateModel imageOfTextContent_14 = new ThemePlateModel(450d, 500d, 50d, 194d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_15 = new ThemePlateModel(450d, 500d, 524d, 194d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            // This region has no Content element: a title at 924/130/50/40 and two Image elements,
            // each 450/500, at third values 50 and 524. 40 + 130 = 170 leaves 24 before 194, and
            // 50 + 450 = 500 leaves 24 before 524, the same gaps as in rows 3 and 6.
            List<ThemePlateModel> plate_31 = new List<ThemePlateModel>();

            // The title is index 0, then the two Image elements in the order of their third values
            // (50 before 524). That order is the one the slot keeps.
            plate_31.Add(titleOfTextContent_14);
            plate_31.Add(imageOfTextContent_14);
            plate_31.Add(imageOfTextContent_15);

            /// 标题
            ThemePlateModel titleOfTextContent_16 = new ThemePlateModel(924d, 130d, 50d, 40d, PlateControlType.Title, 56,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 图片文本区域
            ThemePlateModel imageOfTextContent_16 = new ThemePlateModel(450d, 500d, 50d, 194d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_17 = new ThemePlateModel(450d, 500d, 524d, 194d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            // plate_32 through plate_36_2 repeat plate_31, so together with it they give seven
            // equal lists for columns 0 to 6.
            List<ThemePlateModel> plate_32 = new List<ThemePlateModel>();

            plate_32.Add(titleOfTextContent_16);
            plate_32.Add(imageOfTextContent_16);
            plate_32.Add(imageOfTextContent_17);

            /// 标题
            ThemePlateModel titleOfTextContent_18 = new ThemePlateModel(924d, 130d, 50d, 40d, PlateControlType.Title, 56,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 图片文本区域
            ThemePlateModel imageOfTextContent_18 = new ThemePlateModel(450d, 500d, 50d, 194d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_19 = new ThemePlateModel(450d, 500d, 524d, 194d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            List<ThemePlateModel> plate_33 = new List<ThemePlateModel>();

            plate_33.Add(titleOfTextContent_18);
            plate_33.Add(imageOfTextContent_18);
            plate_33.Add(imageOfTextContent_19);

            /// 标题
            ThemePlateModel titleOfTextContent_20 = new ThemePlateModel(924d, 130d, 50d, 40d, PlateControlType.Title, 56,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 图片文本区域
            ThemePlateModel imageOfTextContent_20 = new ThemePlateModel(450d, 500d, 50d, 194d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_21 = new ThemePlateModel(450d, 500d, 524d, 194d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            List<ThemePlateModel> plate_34 = new List<ThemePlateModel>();

            plate_34.Add(titleOfTextContent_20);
            plate_34.Add(imageOfTextContent_20);
            plate_34.Add(imageOfTextContent_21);

            /// 标题
            ThemePlateModel titleOfTextContent_22 = new ThemePlateModel(924d, 130d, 50d, 40d, PlateControlType.Title, 56,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 图片文本区域
            ThemePlateModel imageOfTextContent_22 = new ThemePlateModel(450d, 500d, 50d, 194d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_23 = new ThemePlateModel(450d, 500d, 524d, 194d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            List<ThemePlateModel> plate_35 = new List<ThemePlateModel>();

            plate_35.Add(titleOfTextContent_22);
            plate_35.Add(imageOfTextContent_22);
            plate_35.Add(imageOfTextContent_23);

            /// 标题
            ThemePlateModel titleOfTextContent_24 = new ThemePlateModel(924d, 130d, 50d, 40d, PlateControlType.Title, 56,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 图片文本区域
            ThemePlateModel imageOfTextContent_24 = new ThemePlateModel(450d, 500d, 50d, 194d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_25 = new ThemePlateModel(450d, 500d, 524d, 194d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            List<ThemePlateModel> plate_36 = new List<ThemePlateModel>();

            plate_36.Add(titleOfTextContent_24);
            plate_36.Add(imageOfTextContent_24);
            plate_36.Add(imageOfTextContent_25);

            /// 标题
            ThemePlateModel titleOfTextContent_24_2 = new ThemePlateModel(924d, 130d, 50d, 40d, PlateControlType.Title, 56,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            /// 图片文本区域
            ThemePlateModel imageOfTextContent_24_2 = new ThemePlateModel(450d, 500d, 50d, 194d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_25_2 = new ThemePlateModel(450d, 500d, 524d, 194d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            List<ThemePlateModel> plate_36_2 = new List<ThemePlateModel>();

            plate_36_2.Add(titleOfTextContent_24_2);
            plate_36_2.Add(imageOfTextContent_24_2);
            plate_36_2.Add(imageOfTextContent_25_2);

            /// 标题
            ThemePlateModel titleOfSloganContent_5 = new ThemePlateModel(833d, 83d, 160d, 32d, PlateControlType.Title, 45,
                                                                     new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(255, 255, 255)), 0, 1);
            /// 左边图片区域
            ThemePlateModel imageOfSloganContent_5 = new ThemePlateModel(400d, 500d, 105d, 177d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfSloganContent_6 = new ThemePlateModel(400d, 500d, 527d, 177d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            // Column 7 pairs the white 833/83/160/32 title with two Image elements of 400/500 at
            // third values 105 and 527, both at 177. 105 + 400 = 505 leaves 22 before 527. 32 + 83
            // = 115 leaves 62 before 177.
            List<ThemePlateModel> plate_37 = new List<ThemePlateModel>();

            plate_37.Add(titleOfSloganContent_5);
            plate_37.Add(imageOfSloganContent_5);
            plate_37.Add(imageOfSloganContent_6);

            // Headed 第五套主题, this region writes row 4: plate_31 to plate_36 in columns 0 to 5,
            // plate_36_2 in column 6 and plate_37 in column 7.
            ThemesDefaultValue[4, 0] = plate_31;
            ThemesDefaultValue[4, 1] = plate_32;
            ThemesDefaultValue[4, 2] = plate_33;
            ThemesDefaultValue[4, 3] = plate_34;
            ThemesDefaultValue[4, 4] = plate_35;
            ThemesDefaultValue[4, 5] = plate_36;
            ThemesDefaultValue[4, 6] = plate_36_2;
            ThemesDefaultValue[4, 7] = plate_37;
            #endregion

            #region 第六套主题

            /// 图片文本区域
            ThemePlateModel imageOfTextContent_26 = new ThemePlateModel(450d, 540d, 50d, 100d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_27 = new ThemePlateModel(450d, 260d, 524d, 100d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_28 = new ThemePlateModel(450d, 260d, 524d, 380d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            // This region has no Title element; each slot holds three Image elements. The first is
            // 450/540 at 50/100. The other two are 450/260 at 524, with fourth values 100 and 380.
            // 100 + 260 = 360 leaves 20 before 380, and 380 + 260 = 640 equals 100 + 540, so the
            // two stacked elements cover the same range of fourth values as the first.
            List<ThemePlateModel> plate_38 = new List<ThemePlateModel>();

            // The 540 element is added first, then the two 260 elements in the order of their
            // fourth values (100 before 380), so index 0 here is an Image element, not a Title.
            plate_38.Add(imageOfTextContent_26);
            plate_38.Add(imageOfTextContent_27);
            plate_38.Add(imageOfTextContent_28);

            /// 图片文本区域
            ThemePlateModel imageOfTextContent_29 = new ThemePlateModel(450d, 540d, 50d, 100d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_30 = new ThemePlateModel(450d, 260d, 524d, 100d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_31 = new ThemePlateModel(450d, 260d, 524d, 380d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            // plate_39 through plate_45 repeat plate_38, so together they give seven equal lists
            // for columns 0 to 6 of row 5.
            List<ThemePlateModel> plate_39 = new List<ThemePlateModel>();

            plate_39.Add(imageOfTextContent_29);
            plate_39.Add(imageOfTextContent_30);
            plate_39.Add(imageOfTextContent_31);

            /// 图片文本区域
            ThemePlateModel imageOfTextContent_32 = new ThemePlateModel(450d, 540d, 50d, 100d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_33 = new ThemePlateModel(450d, 260d, 524d, 100d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_34 = new ThemePlateModel(450d, 260d, 524d, 380d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            List<ThemePlateModel> plate_40 = new List<ThemePlateModel>();

            plate_40.Add(imageOfTextContent_32);
            plate_40.Add(imageOfTextContent_33);
            plate_40.Add(imageOfTextContent_34);

            /// 图片文本区域
            ThemePlateModel imageOfTextContent_35 = new ThemePlateModel(450d, 540d, 50d, 100d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_36 = new ThemePlateModel(450d, 260d, 524d, 100d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_37 = new ThemePlateModel(450d, 260d, 524d, 380d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            List<ThemePlateModel> plate_41 = new List<ThemePlateModel>();

            plate_41.Add(imageOfTextContent_35);
            plate_41.Add(imageOfTextContent_36);
            plate_41.Add(imageOfTextContent_37);

            /// 图片文本区域
            ThemePlateModel imageOfTextContent_38 = new ThemePlateModel(450d, 540d, 50d, 100d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_39 = new ThemePlateModel(450d, 260d, 524d, 100d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_40 = new ThemePlateModel(450d, 260d, 524d, 380d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            List<ThemePlateModel> plate_42 = new List<ThemePlateModel>();

            plate_42.Add(imageOfTextContent_38);
            plate_42.Add(imageOfTextContent_39);
            plate_42.Add(imageOfTextContent_40);

            /// 图片文本区域
            ThemePlateModel imageOfTextContent_41 = new ThemePlateModel(450d, 540d, 50d, 100d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_42 = new ThemePlateModel(450d, 260d, 524d, 100d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_43 = new ThemePlateModel(450d, 260d, 524d, 380d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            List<ThemePlateModel> plate_43 = new List<ThemePlateModel>();

            plate_43.Add(imageOfTextContent_41);
            plate_43.Add(imageOfTextContent_42);
            plate_43.Add(imageOfTextContent_43);

            /// 图片文本区域
            ThemePlateModel imageOfTextContent_47 = new ThemePlateModel(450d, 540d, 50d, 100d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_48 = new ThemePlateModel(450d, 260d, 524d, 100d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_49 = new ThemePlateModel(450d, 260d, 524d, 380d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            List<ThemePlateModel> plate_45 = new List<ThemePlateModel>();

            plate_45.Add(imageOfTextContent_47);
            plate_45.Add(imageOfTextContent_48);
            plate_45.Add(imageOfTextContent_49);

            /// 图片文本区域
            ThemePlateModel imageOfTextContent_50 = new ThemePlateModel(450d, 540d, 50d, 155d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_51 = new ThemePlateModel(450d, 260d, 528d, 155d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_52 = new ThemePlateModel(450d, 260d, 528d, 439d, PlateControlType.Image, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            // Column 7 keeps the same sizes but shifts positions. The first element starts at 155
            // on the fourth value. The two 260 elements start at third value 528, which leaves 28
            // after the first element's end at 50 + 450 = 500. Their fourth values are 155 and
            // 439: 155 + 260 = 415 leaves 24 before 439.
            List<ThemePlateModel> plate_46 = new List<ThemePlateModel>();

            plate_46.Add(imageOfTextContent_50);
            plate_46.Add(imageOfTextContent_51);
            plate_46.Add(imageOfTextContent_52);

            // Headed 第六套主题, this region fills row 5: plate_38 to plate_43 in columns 0 to 5,
            // plate_45 in column 6 and plate_46 in column 7.
            ThemesDefaultValue[5, 0] = plate_38;
            ThemesDefaultValue[5, 1] = plate_39;
            ThemesDefaultValue[5, 2] = plate_40;
            ThemesDefaultValue[5, 3] = plate_41;
            ThemesDefaultValue[5, 4] = plate_42;
            ThemesDefaultValue[5, 5] = plate_43;
            ThemesDefaultValue[5, 6] = plate_45;
            ThemesDefaultValue[5, 7] = plate_46;
            #endregion

            #region 第七套主题

            /// 图片文本区域
            ThemePlateModel imageOfTextContent_53 = new ThemePlateModel(650d, 522d, 185d, 40d, PlateControlType.Media, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_54 = new ThemePlateModel(924d, 135d, 50d, 584d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            // Each slot here holds a Media element, 650/522 at 185/40, and a Content element,
            // 924/135 at 50/584. 40 + 522 = 562 leaves 22 before the content's 584. The content
            // covers 50 to 974 on the third value, the same range as plate_9's content.
            List<ThemePlateModel> plate_47 = new List<ThemePlateModel>();

            // As in row 5, index 0 is not a Title: the Media element is added first and the
            // Content element second.
            plate_47.Add(imageOfTextContent_53);
            plate_47.Add(imageOfTextContent_54);

            /// 图片文本区域
            ThemePlateModel imageOfTextContent_55 = new ThemePlateModel(650d, 522d, 185d, 40d, PlateControlType.Media, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_56 = new ThemePlateModel(924d, 135d, 50d, 584d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            // plate_48 through plate_52_2 repeat plate_47's arguments, so columns 0 to 6 of row 7
            // start equal.
            List<ThemePlateModel> plate_48 = new List<ThemePlateModel>();

            plate_48.Add(imageOfTextContent_55);
            plate_48.Add(imageOfTextContent_56);

            /// 图片文本区域
            ThemePlateModel imageOfTextContent_57 = new ThemePlateModel(650d, 522d, 185d, 40d, PlateControlType.Media, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_58 = new ThemePlateModel(924d, 135d, 50d, 584d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            List<ThemePlateModel> plate_49 = new List<ThemePlateModel>();

            plate_49.Add(imageOfTextContent_57);
            plate_49.Add(imageOfTextContent_58);

            /// 图片文本区域
            ThemePlateModel imageOfTextContent_59 = new ThemePlateModel(650d, 522d, 185d, 40d, PlateControlType.Media, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_60 = new ThemePlateModel(924d, 135d, 50d, 584d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            List<ThemePlateModel> plate_50 = new List<ThemePlateModel>();

            plate_50.Add(imageOfTextContent_59);
            plate_50.Add(imageOfTextContent_60);

            /// 图片文本区域
            ThemePlateModel imageOfTextContent_61 = new ThemePlateModel(650d, 522d, 185d, 40d, PlateControlType.Media, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_62 = new ThemePlateModel(924d, 135d, 50d, 584d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            List<ThemePlateModel> plate_51 = new List<ThemePlateModel>();

            plate_51.Add(imageOfTextContent_61);
            plate_51.Add(imageOfTextContent_62);

            /// 图片文本区域
            ThemePlateModel imageOfTextContent_63 = new ThemePlateModel(650d, 522d, 185d, 40d, PlateControlType.Media, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_64 = new ThemePlateModel(924d, 135d, 50d, 584d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            List<ThemePlateModel> plate_52 = new List<ThemePlateModel>();

            plate_52.Add(imageOfTextContent_63);
            plate_52.Add(imageOfTextContent_64);

            /// 图片文本区域
            ThemePlateModel imageOfTextContent_63_2 = new ThemePlateModel(650d, 522d, 185d, 40d, PlateControlType.Media, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_64_2 = new ThemePlateModel(924d, 135d, 50d, 584d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);

            List<ThemePlateModel> plate_52_2 = new List<ThemePlateModel>();

            plate_52_2.Add(imageOfTextContent_63_2);
            plate_52_2.Add(imageOfTextContent_64_2);

            /// 图片文本区域
            ThemePlateModel imageOfTextContent_65 = new ThemePlateModel(480d, 404d, 516d, 205d, PlateControlType.Media, 24,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            /// 右边图片区域
            ThemePlateModel imageOfTextContent_66 = new ThemePlateModel(450d, 404d, 42d, 205d, PlateControlType.Content, 36,
                                                                     new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // Column 7 puts the two elements side by side, both 404 on the second value at 205.
            // The Content element is 450 from 42 and ends at 492, leaving 24 before the Media
            // element, which is 480 from 516.
            List<ThemePlateModel> plate_53 = new List<ThemePlateModel>();

            // The Media element is added before the Content element even though its third value is
            // the larger one. Index order in this slot therefore does not follow the order of the
            // third values.
            plate_53.Add(imageOfTextContent_65);
            plate_53.Add(imageOfTextContent_66);

            // Row 7 is the highest row written, so if ThemesDefaultValue is an array its first
            // dimension also needs at least 8 entries. Row 0 keeps whatever it held before the
            // call.
            ThemesDefaultValue[7, 0] = plate_47;
            ThemesDefaultValue[7, 1] = plate_48;
            ThemesDefaultValue[7, 2] = plate_49;
            ThemesDefaultValue[7, 3] = plate_50;
            ThemesDefaultValue[7, 4] = plate_51;
            ThemesDefaultValue[7, 5] = plate_52;
            ThemesDefaultValue[7, 6] = plate_52_2;

            // This is the method's last write. Rows 1 to 7 each now hold eight newly built lists
            // in columns 0 to 7, and nothing is returned.
            ThemesDefaultValue[7, 7] = plate_53;
            #endregion
        }
    }
}
