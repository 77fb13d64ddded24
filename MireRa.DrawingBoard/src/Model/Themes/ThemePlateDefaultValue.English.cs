/*
 * Fills the shared two-dimensional ThemesDefaultValue table with preset plate lists. One private
 * static method builds a ThemePlateModel for each plate and stores a new list of two or three of
 * them under a [row, column] pair. It writes rows 1 through 7, each for columns 0 through 7, which
 * makes 56 cells; row 0 is not written here. The table is declared in another part of this partial
 * class, and this method only writes to it. Within a row, columns 0 to 6 mostly repeat the same
 * numbers, while column 7 uses its own numbers.
 */
using MireRa.DrawingBoard.Model.PlateControls;
using System.Collections.Generic;
using System.Windows.Media;

namespace MireRa.DrawingBoard.Model.Themes
{
    /// <summary>
    /// 主题某类型下每个版块的默认属性值
    /// </summary>
    public partial class ThemePlateDefaultValue
    {
        /// <summary>
        /// Fills each cell with a plain indexer write, so a second call replaces the stored lists
        /// with new ones rather than appending to them. The rows are filled in the order 1, 2, 3,
        /// 6, 4, 5, 7, and that order has no effect because no cell is written twice. Each plate
        /// gets its own new FontFamily and SolidColorBrush, so no two plates in the table share
        /// those objects. In every row, Title plates use the 黑体 family and pass 1 as the last
        /// argument; all other plate types use 宋体 and pass 0.
        /// </summary>
        private static void SetThemesDefaultValueOfEnglish()
        {
            // Row 1 pairs a Title plate with a SubTitle plate; the double after the plate type is
            // 60.0 for the Title and 45.0 for the SubTitle. The SubTitle's fourth argument is
            // derived from the Title's: 194 + 130 + 12 = 336, which is the Title's fourth
            // argument, plus its second, plus 12. Columns 2, 3 and 5 keep the same total step of
            // 142 between the two fourth arguments.
            var i0 = new ThemePlateModel(920.0, 130, 50, 194, PlateControlType.Title, 60.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 1);
            // In columns 0 to 5 of this row, the ninth argument is 1 for both plates. Column 6
            // changes it to 0 and column 7 to 2.
            var i1 = new ThemePlateModel(920.0, 100, 50, 336, PlateControlType.SubTitle, 45.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 0);

            // The list keeps construction order, with the Title at index 0 and the SubTitle at
            // index 1. Rows 2, 3, 4 and 6 also put their Title first.
            ThemesDefaultValue[1, 0] = new List<ThemePlateModel>() { i0, i1 };

            // Column 1 repeats column 0's arguments exactly but builds new objects, so changing a
            // plate in one cell later leaves the other cell's plates as they were.
            var c0 = new ThemePlateModel(920.0, 130, 50, 194, PlateControlType.Title, 60.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 1);
            var c1 = new ThemePlateModel(920.0, 100, 50, 336, PlateControlType.SubTitle, 45.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 0);
            ThemesDefaultValue[1, 1] = new List<ThemePlateModel>() { c0, c1 };

            // Column 2 reduces both fourth arguments by 3 compared with column 0 and keeps the 142
            // step: 191 + 130 + 12 = 333.
            var m0 = new ThemePlateModel(920.0, 130, 50, 191, PlateControlType.Title, 60.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 1);
            var m1 = new ThemePlateModel(920.0, 100, 50, 333, PlateControlType.SubTitle, 45.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 0);
            ThemesDefaultValue[1, 2] = new List<ThemePlateModel>() { m0, m1 };

            // Column 3 raises both fourth arguments by 30 compared with column 0: 224 + 130 + 12 =
            // 366.
            var x0 = new ThemePlateModel(920.0, 130, 50, 224, PlateControlType.Title, 60.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 1);
            var x1 = new ThemePlateModel(920.0, 100, 50, 366, PlateControlType.SubTitle, 45.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 0);
            ThemesDefaultValue[1, 3] = new List<ThemePlateModel>() { x0, x1 };

            // Column 4 uses the same arguments as columns 0 and 1.
            var d0 = new ThemePlateModel(920.0, 130, 50, 194, PlateControlType.Title, 60.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 1);
            var d1 = new ThemePlateModel(920.0, 100, 50, 336, PlateControlType.SubTitle, 45.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 0);
            ThemesDefaultValue[1, 4] = new List<ThemePlateModel>() { d0, d1 };

            // Column 5 lowers both fourth arguments by 20 compared with column 0: 174 + 130 + 12 =
            // 316.
            var n0 = new ThemePlateModel(920.0, 130, 50, 174, PlateControlType.Title, 60.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 1);
            var n1 = new ThemePlateModel(920.0, 100, 50, 316, PlateControlType.SubTitle, 45.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 1, 0);
            ThemesDefaultValue[1, 5] = new List<ThemePlateModel>() { n0, n1 };

            // Column 6 differs in three ways: the ninth argument is 0 for both plates, the
            // SubTitle's first argument drops from 920.0 to 530.0, and the fourth arguments are
            // 202 and 344 (202 + 142 = 344).
            var e0 = new ThemePlateModel(920.0, 130, 50, 202, PlateControlType.Title, 60.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            var e1 = new ThemePlateModel(530.0, 100, 50, 344, PlateControlType.SubTitle, 45.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[1, 6] = new List<ThemePlateModel>() { e0, e1 };

            // Column 7 has first argument 650 and third argument 324 for both plates, and the
            // Title's double drops to 56.0. The step between fourth arguments is 144 here (180 +
            // 130 + 14 = 324). The SubTitle's third and fourth arguments are both 324.
            var f0 = new ThemePlateModel(650, 130, 324, 180, PlateControlType.Title, 56.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 2, 1);
            var f1 = new ThemePlateModel(650, 100, 324, 324, PlateControlType.SubTitle, 45.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 2, 0);
            ThemesDefaultValue[1, 7] = new List<ThemePlateModel>() { f0, f1 };

            // Row 2 pairs a Title with a Content plate, using 56.0 and 36.0 for the doubles. The
            // Content's fourth argument is 56 + 130 + 24 = 210. Only column 0 gives the Title a
            // first argument of 924.0; columns 1 to 6 use 920.0, while the Content keeps 924.0 in
            // every column.
            var title20 = new ThemePlateModel(924.0, 130, 50, 56, PlateControlType.Title, 56.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            var content20 = new ThemePlateModel(924.0, 465, 50, 210, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // Column 0 of row 2 is filled directly. The other columns of this row follow the same
            // Title-then-Content order.
            ThemesDefaultValue[2, 0] = new List<ThemePlateModel>() { title20, content20 };

            // Columns 1 through 6 of row 2 carry identical arguments to one another. Each still
            // gets fresh ThemePlateModel, FontFamily and SolidColorBrush instances.
            var title21 = new ThemePlateModel(920.0, 130, 50, 56, PlateControlType.Title, 56.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            var content21 = new ThemePlateModel(924.0, 465, 50, 210, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[2, 1] = new List<ThemePlateModel>() { title21, content21 };

            var title22 = new ThemePlateModel(920.0, 130, 50, 56, PlateControlType.Title, 56.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            var content22 = new ThemePlateModel(924.0, 465, 50, 210, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[2, 2] = new List<ThemePlateModel>() { title22, content22 };

            var title23 = new ThemePlateModel(920.0, 130, 50, 56, PlateControlType.Title, 56.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            var content23 = new ThemePlateModel(924.0, 465, 50, 210, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[2, 3] = new List<ThemePlateModel>() { title23, content23 };

            var title24 = new ThemePlateModel(920.0, 130, 50, 56, PlateControlType.Title, 56.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            var content24 = new ThemePlateModel(924.0, 465, 50, 210, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // Column 4 of row 2 keeps the 210 fourth argument derived from 56 + 130 + 24.
            ThemesDefaultValue[2, 4] = new List<ThemePlateModel>() { title24, content24 };

            var title25 = new ThemePlateModel(920.0, 130, 50, 56, PlateControlType.Title, 56.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            var content25 = new ThemePlateModel(924.0, 465, 50, 210, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[2, 5] = new List<ThemePlateModel>() { title25, content25 };

            var title26 = new ThemePlateModel(920.0, 130, 50, 56, PlateControlType.Title, 56.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            var content26 = new ThemePlateModel(924.0, 465, 50, 210, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[2, 6] = new List<ThemePlateModel>() { title26, content26 };

            // Column 7 of row 2 gives the Title a white brush, RGB 255,255,255, where other cells
            // use 34,34,34. Its arguments are also changed to 833.0, 83, 160, 32 with a 45.0
            // double. The Content's second argument grows from 465 to 553 and its fourth falls
            // from 210 to 162. The Content's second plus fourth is 553 + 162 = 715, against 465 +
            // 210 = 675 in the other columns.
            var title27 = new ThemePlateModel(833.0, 83, 160, 32, PlateControlType.Title, 45.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(255, 255, 255)), 0, 1);
            var content27 = new ThemePlateModel(924.0, 553, 50, 162, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[2, 7] = new List<ThemePlateModel>() { title27, content27 };

            // Row 3 holds three plates: a Title, a Content and an Image. The Content and Image
            // share a second argument of 460 and a fourth of 234, where 80 + 130 + 24 = 234. The
            // Image's third argument is the Content's third plus its first plus 24: 50 + 450 + 24
            // = 524. The Image still receives a 24.0 double, a 宋体 family and a brush like the text
            // plates.
            var title30 = new ThemePlateModel(924.0, 130, 50, 80, PlateControlType.Title, 56.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            var content30 = new ThemePlateModel(450.0, 460, 50, 234, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var image30 = new ThemePlateModel(450.0, 460, 524, 234, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[3, 0] = new List<ThemePlateModel>() { title30, content30, image30 };

            // Columns 1 through 6 of row 3 repeat column 0's arguments with new objects.
            var title31 = new ThemePlateModel(924.0, 130, 50, 80, PlateControlType.Title, 56.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            var content31 = new ThemePlateModel(450.0, 460, 50, 234, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var image31 = new ThemePlateModel(450.0, 460, 524, 234, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[3, 1] = new List<ThemePlateModel>() { title31, content31, image31 };

            var title32 = new ThemePlateModel(924.0, 130, 50, 80, PlateControlType.Title, 56.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            var content32 = new ThemePlateModel(450.0, 460, 50, 234, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var image32 = new ThemePlateModel(450.0, 460, 524, 234, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[3, 2] = new List<ThemePlateModel>() { title32, content32, image32 };

            var title33 = new ThemePlateModel(924.0, 130, 50, 80, PlateControlType.Title, 56.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            var content33 = new ThemePlateModel(450.0, 460, 50, 234, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var image33 = new ThemePlateModel(450.0, 460, 524, 234, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[3, 3] = new List<ThemePlateModel>() { title33, content33, image33 };

            var title34 = new ThemePlateModel(924.0, 130, 50, 80, PlateControlType.Title, 56.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            var content34 = new ThemePlateModel(450.0, 460, 50, 234, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var image34 = new ThemePlateModel(450.0, 460, 524, 234, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // Column 4 of row 3 keeps the 524 = 50 + 450 + 24 relation between the Content and
            // Image third arguments.
            ThemesDefaultValue[3, 4] = new List<ThemePlateModel>() { title34, content34, image34 };

            var title35 = new ThemePlateModel(924.0, 130, 50, 80, PlateControlType.Title, 56.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            var content35 = new ThemePlateModel(450.0, 460, 50, 234, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var image35 = new ThemePlateModel(450.0, 460, 524, 234, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[3, 5] = new List<ThemePlateModel>() { title35, content35, image35 };

            var title36 = new ThemePlateModel(924.0, 130, 50, 80, PlateControlType.Title, 56.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            var content36 = new ThemePlateModel(450.0, 460, 50, 234, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var image36 = new ThemePlateModel(450.0, 460, 524, 234, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[3, 6] = new List<ThemePlateModel>() { title36, content36, image36 };

            // Column 7 of row 3 uses the same white Title as column 7 of rows 2, 4 and 6. The
            // Content and Image share a second argument of 345 and a fourth of 233. The Image's
            // first argument widens to 460.0, and its third is 50 + 450 + 18 = 518, so the added
            // gap is 18 instead of 24.
            var title37 = new ThemePlateModel(833.0, 83, 160, 32, PlateControlType.Title, 45.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(255, 255, 255)), 0, 1);
            var content37 = new ThemePlateModel(450.0, 345, 50, 233, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var image37 = new ThemePlateModel(460.0, 345, 518, 233, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[3, 7] = new List<ThemePlateModel>() { title37, content37, image37 };

            // Row 6 has the same Title-Content-X shape as row 3, with a Media plate in place of
            // the Image. The Title's fourth argument is 130, and the lower pair starts at 130 +
            // 130 + 24 = 284 with a second argument of 372. The Media's third argument again comes
            // from 50 + 450 + 24 = 524.
            var title60 = new ThemePlateModel(924.0, 130, 50, 130, PlateControlType.Title, 56.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            var content60 = new ThemePlateModel(450.0, 372, 50, 284, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var media60 = new ThemePlateModel(450.0, 372, 524, 284, PlateControlType.Media, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[6, 0] = new List<ThemePlateModel>() { title60, content60, media60 };

            // Column 1 of row 6 copies column 0; columns 2 through 6 do the same.
            var title61 = new ThemePlateModel(924.0, 130, 50, 130, PlateControlType.Title, 56.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            var content61 = new ThemePlateModel(450.0, 372, 50, 284, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var media61 = new ThemePlateModel(450.0, 372, 524, 284, PlateControlType.Media, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[6, 1] = new List<ThemePlateModel>() { title61, content61, media61 };

            var title62 = new ThemePlateModel(924.0, 130, 50, 130, PlateControlType.Title, 56.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            var content62 = new ThemePlateModel(450.0, 372, 50, 284, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var media62 = new ThemePlateModel(450.0, 372, 524, 284, PlateControlType.Media, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[6, 2] = new List<ThemePlateModel>() { title62, content62, media62 };

            var title63 = new ThemePlateModel(924.0, 130, 50, 130, PlateControlType.Title, 56.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            var content63 = new ThemePlateModel(450.0, 372, 50, 284, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var media63 = new ThemePlateModel(450.0, 372, 524, 284, PlateControlType.Media, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[6, 3] = new List<ThemePlateModel>() { title63, content63, media63 };

            var title64 = new ThemePlateModel(924.0, 130, 50, 130, PlateControlType.Title, 56.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            var content64 = new ThemePlateModel(450.0, 372, 50, 284, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var media64 = new ThemePlateModel(450.0, 372, 524, 284, PlateControlType.Media, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // Column 4 of row 6, like columns 0 to 6, uses a 372 second argument for both lower
            // plates.
            ThemesDefaultValue[6, 4] = new List<ThemePlateModel>() { title64, content64, media64 };

            var title65 = new ThemePlateModel(924.0, 130, 50, 130, PlateControlType.Title, 56.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            var content65 = new ThemePlateModel(450.0, 372, 50, 284, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var media65 = new ThemePlateModel(450.0, 372, 524, 284, PlateControlType.Media, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[6, 5] = new List<ThemePlateModel>() { title65, content65, media65 };

            var title66 = new ThemePlateModel(924.0, 130, 50, 130, PlateControlType.Title, 56.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            var content66 = new ThemePlateModel(450.0, 372, 50, 284, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var media66 = new ThemePlateModel(450.0, 372, 524, 284, PlateControlType.Media, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[6, 6] = new List<ThemePlateModel>() { title66, content66, media66 };

            // Column 7 of row 6 uses the white 833.0/83/160/32 Title. The Content and Media share
            // a second argument of 404 and a fourth of 205. The Media's first argument is 480.0
            // and its third is 50 + 450 + 21 = 521.
            var title67 = new ThemePlateModel(833.0, 83, 160, 32, PlateControlType.Title, 45.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(255, 255, 255)), 0, 1);
            var content67 = new ThemePlateModel(450.0, 404, 50, 205, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var media67 = new ThemePlateModel(480.0, 404, 521, 205, PlateControlType.Media, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[6, 7] = new List<ThemePlateModel>() { title67, content67, media67 };

            // Row 4 pairs a Title with two Image plates that share a second argument of 500 and a
            // fourth of 40 + 130 + 24 = 194. The right Image's third argument is 50 + 450 + 24 =
            // 524, the same relation used in rows 3 and 6.
            var title40 = new ThemePlateModel(924.0, 130, 50, 40, PlateControlType.Title, 56.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            var leftImage40 = new ThemePlateModel(450.0, 500, 50, 194, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var rightImage40 = new ThemePlateModel(450.0, 500, 524, 194, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[4, 0] = new List<ThemePlateModel>() { title40, leftImage40, rightImage40 };

            // Columns 1 through 6 of row 4 repeat column 0's numbers.
            var title41 = new ThemePlateModel(924.0, 130, 50, 40, PlateControlType.Title, 56.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            var leftImage41 = new ThemePlateModel(450.0, 500, 50, 194, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var rightImage41 = new ThemePlateModel(450.0, 500, 524, 194, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[4, 1] = new List<ThemePlateModel>() { title41, leftImage41, rightImage41 };

            var title42 = new ThemePlateModel(924.0, 130, 50, 40, PlateControlType.Title, 56.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            var leftImage42 = new ThemePlateModel(450.0, 500, 50, 194, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var rightImage42 = new ThemePlateModel(450.0, 500, 524, 194, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[4, 2] = new List<ThemePlateModel>() { title42, leftImage42, rightImage42 };

            var title43 = new ThemePlateModel(924.0, 130, 50, 40, PlateControlType.Title, 56.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            var leftImage43 = new ThemePlateModel(450.0, 500, 50, 194, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var rightImage43 = new ThemePlateModel(450.0, 500, 524, 194, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[4, 3] = new List<ThemePlateModel>() { title43, leftImage43, rightImage43 };

            var title44 = new ThemePlateModel(924.0, 130, 50, 40, PlateControlType.Title, 56.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            var leftImage44 = new ThemePlateModel(450.0, 500, 50, 194, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var rightImage44 = new ThemePlateModel(450.0, 500, 524, 194, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // Column 4 of row 4 keeps the left and right Image plates at third arguments 50 and
            // 524.
            ThemesDefaultValue[4, 4] = new List<ThemePlateModel>() { title44, leftImage44, rightImage44 };

            var title45 = new ThemePlateModel(924.0, 130, 50, 40, PlateControlType.Title, 56.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            var leftImage45 = new ThemePlateModel(450.0, 500, 50, 194, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var rightImage45 = new ThemePlateModel(450.0, 500, 524, 194, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[4, 5] = new List<ThemePlateModel>() { title45, leftImage45, rightImage45 };

            var title46 = new ThemePlateModel(924.0, 130, 50, 40, PlateControlType.Title, 56.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 1);
            var leftImage46 = new ThemePlateModel(450.0, 500, 50, 194, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var rightImage46 = new ThemePlateModel(450.0, 500, 524, 194, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[4, 6] = new List<ThemePlateModel>() { title46, leftImage46, rightImage46 };

            // Column 7 of row 4 gives both Images a first argument of 400.0 and a fourth of 177.
            // Their third arguments are 105 and 105 + 400 + 22 = 527, and the Title is the white
            // variant used in column 7 of rows 2, 3 and 6.
            var title47 = new ThemePlateModel(833.0, 83, 160, 32, PlateControlType.Title, 45.0, new FontFamily("黑体"), new SolidColorBrush(Color.FromRgb(255, 255, 255)), 0, 1);
            var leftImage47 = new ThemePlateModel(400.0, 500, 105, 177, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var rightImage47 = new ThemePlateModel(400.0, 500, 527, 177, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[4, 7] = new List<ThemePlateModel>() { title47, leftImage47, rightImage47 };

            // Row 5 has no Title. Its list starts with an Image and holds three Image plates, so
            // none of them carries the final 1 used for Titles. The top and bottom Images share a
            // third argument of 524 and a second of 260. The bottom one's fourth argument is 100 +
            // 260 + 20 = 380. The bottom Image's fourth plus second, 380 + 260 = 640, equals the
            // main Image's 100 + 540.
            var mainImage50 = new ThemePlateModel(450.0, 540, 50, 100, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var topImage50 = new ThemePlateModel(450.0, 260, 524, 100, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var bottomImage50 = new ThemePlateModel(450.0, 260, 524, 380, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[5, 0] = new List<ThemePlateModel>() { mainImage50, topImage50, bottomImage50 };

            // Columns 1 through 6 of row 5 copy column 0's three Image plates with new objects.
            var mainImage51 = new ThemePlateModel(450.0, 540, 50, 100, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var topImage51 = new ThemePlateModel(450.0, 260, 524, 100, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var bottomImage51 = new ThemePlateModel(450.0, 260, 524, 380, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[5, 1] = new List<ThemePlateModel>() { mainImage51, topImage51, bottomImage51 };

            var mainImage52 = new ThemePlateModel(450.0, 540, 50, 100, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var topImage52 = new ThemePlateModel(450.0, 260, 524, 100, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var bottomImage52 = new ThemePlateModel(450.0, 260, 524, 380, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[5, 2] = new List<ThemePlateModel>() { mainImage52, topImage52, bottomImage52 };

            var mainImage53 = new ThemePlateModel(450.0, 540, 50, 100, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var topImage53 = new ThemePlateModel(450.0, 260, 524, 100, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var bottomImage53 = new ThemePlateModel(450.0, 260, 524, 380, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[5, 3] = new List<ThemePlateModel>() { mainImage53, topImage53, bottomImage53 };

            var mainImage54 = new ThemePlateModel(450.0, 540, 50, 100, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var topImage54 = new ThemePlateModel(450.0, 260, 524, 100, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var bottomImage54 = new ThemePlateModel(450.0, 260, 524, 380, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // Column 4 of row 5 keeps the 100/380 fourth arguments for the top and bottom Images.
            ThemesDefaultValue[5, 4] = new List<ThemePlateModel>() { mainImage54, topImage54, bottomImage54 };

            var mainImage55 = new ThemePlateModel(450.0, 540, 50, 100, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var topImage55 = new ThemePlateModel(450.0, 260, 524, 100, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var bottomImage55 = new ThemePlateModel(450.0, 260, 524, 380, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[5, 5] = new List<ThemePlateModel>() { mainImage55, topImage55, bottomImage55 };

            var mainImage56 = new ThemePlateModel(450.0, 540, 50, 100, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var topImage56 = new ThemePlateModel(450.0, 260, 524, 100, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var bottomImage56 = new ThemePlateModel(450.0, 260, 524, 380, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[5, 6] = new List<ThemePlateModel>() { mainImage56, topImage56, bottomImage56 };

            // Column 7 of row 5 raises the fourth arguments to 155 and moves the right-hand third
            // argument to 528. The bottom Image's fourth argument is 155 + 260 + 24 = 439. Here
            // the bottom Image gives 439 + 260 = 699, while the main Image gives 155 + 540 = 695,
            // so the two no longer match as they do in columns 0 to 6.
            var mainImage57 = new ThemePlateModel(450.0, 540, 50, 155, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var topImage57 = new ThemePlateModel(450.0, 260, 528, 155, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var bottomImage57 = new ThemePlateModel(450.0, 260, 528, 439, PlateControlType.Image, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[5, 7] = new List<ThemePlateModel>() { mainImage57, topImage57, bottomImage57 };

            // Row 7 lists a Media plate before a Content plate and has no Title. The Content's
            // fourth argument follows the Media's: 40 + 522 + 22 = 584. The Media's first argument
            // is 650.0 with a third of 185. The Content's first argument is 924.0 with a third of
            // 50.
            var media70 = new ThemePlateModel(650.0, 522, 185, 40, PlateControlType.Media, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var content70 = new ThemePlateModel(924.0, 135, 50, 584, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[7, 0] = new List<ThemePlateModel>() { media70, content70 };

            // Columns 1 through 6 of row 7 repeat column 0's Media and Content numbers.
            var media71 = new ThemePlateModel(650.0, 522, 185, 40, PlateControlType.Media, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var content71 = new ThemePlateModel(924.0, 135, 50, 584, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[7, 1] = new List<ThemePlateModel>() { media71, content71 };

            var media72 = new ThemePlateModel(650.0, 522, 185, 40, PlateControlType.Media, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var content72 = new ThemePlateModel(924.0, 135, 50, 584, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[7, 2] = new List<ThemePlateModel>() { media72, content72 };

            var media73 = new ThemePlateModel(650.0, 522, 185, 40, PlateControlType.Media, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var content73 = new ThemePlateModel(924.0, 135, 50, 584, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[7, 3] = new List<ThemePlateModel>() { media73, content73 };

            var media74 = new ThemePlateModel(650.0, 522, 185, 40, PlateControlType.Media, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var content74 = new ThemePlateModel(924.0, 135, 50, 584, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // Column 4 of row 7 uses the same 584 Content fourth argument derived from 40 + 522 +
            // 22.
            ThemesDefaultValue[7, 4] = new List<ThemePlateModel>() { media74, content74 };

            var media75 = new ThemePlateModel(650.0, 522, 185, 40, PlateControlType.Media, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var content75 = new ThemePlateModel(924.0, 135, 50, 584, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[7, 5] = new List<ThemePlateModel>() { media75, content75 };

            var media76 = new ThemePlateModel(650.0, 522, 185, 40, PlateControlType.Media, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var content76 = new ThemePlateModel(924.0, 135, 50, 584, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            ThemesDefaultValue[7, 6] = new List<ThemePlateModel>() { media76, content76 };

            // Column 7 of row 7 places the two plates side by side with a shared second argument
            // of 404 and fourth of 205, the same pair used by column 7 of row 6. The Content's
            // third argument is 42, and the Media's is 42 + 450 + 24 = 516. The Media stays first
            // in the list even though its third argument is the larger one.
            var media77 = new ThemePlateModel(480.0, 404, 516, 205, PlateControlType.Media, 24.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            var content77 = new ThemePlateModel(450.0, 404, 42, 205, PlateControlType.Content, 36.0, new FontFamily("宋体"), new SolidColorBrush(Color.FromRgb(34, 34, 34)), 0, 0);
            // This is the last cell written. Once it is stored, rows 1 through 7 each hold lists
            // for columns 0 through 7, and no other cells have changed.
            ThemesDefaultValue[7, 7] = new List<ThemePlateModel>() { media77, content77 };
        }
    }
}
