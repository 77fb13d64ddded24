/*
 * Converts between WPF images, image bytes, image files and rendered UI elements, sizes a
 * RichTextBox from its laid-out text, and supplies file-name, file-size, date, colour, version,
 * validation and browser helpers. The class keeps no state, so each call depends only on its
 * arguments and on the machine: screen size, file system, registry and WMI. Some helpers are built
 * in layers. ToBitmapFile picks its encoder through GetBitmapEncoder. CalRichTextBoxHeight finds
 * the first line through GetMaxFontSizeRect, which calls CalMaxFontSizeRect.
 * GetJpgImagenew(string) reads dimensions with GetImgSize and decodes with PathToBitmapImage.
 * Every GetFixFilePath overload and every tick-path helper ends in the three-argument
 * GetFixFilePath. Many methods catch exceptions and log them through Logger.Log, then return null,
 * an empty value or a default instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Security.Cryptography;
using System.Linq;
using System.Web;
using System.Windows.Media.Effects;
using System.Windows.Controls;
using System.Reflection;
using System.Drawing.Imaging;
using MireRa.Windows;
using System.Windows.Documents;
using System.Management;
using MireRa.Windows.Messaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace MireRa.CommonUtils
{
    /// <summary>
    /// Static and field-free, which the `this byte[]` extension methods below require; nothing here
    /// is cached between calls.
    /// </summary>
    public static class Utils
    {
        #region 图片处理
        /// <summary>
        /// 将位图图像转为字节数组
        /// </summary>
        /// <param name="bmp">BitmapImage</param>
        /// <returns></returns>
        public static byte[] Bitmapimagetobytearray(System.Windows.Media.Imaging.BitmapImage bmp)
        {
            // Returns null in three cases: the image has no StreamSource (for example when it was
            // built from UriSource), the stream is empty, or any exception occurs.
            byte[] byteArray = null;
            try
            {
                Stream smarket = bmp.StreamSource;
                // The position is reset to 0 because decoding may already have moved the stream to
                // its end, and ReadBytes would then return fewer bytes than Length.
                if (smarket != null && smarket.Length > 0)
                {
                    //设置当前位置
                    smarket.Position = 0;
                    // Disposing the BinaryReader also closes the image's StreamSource, so the
                    // bytes of a given image can be read back this way only once; a later call
                    // fails inside the try and returns null.
                    using (BinaryReader br = new BinaryReader(smarket))
                        byteArray = br.ReadBytes((int)smarket.Length);
                }
            }
            catch
            {

            }

            return byteArray;
        }
        /// <summary>
        /// Decodes bytes into a BitmapImage and keeps the MemoryStream as its StreamSource, so
        /// Bitmapimagetobytearray can read the bytes back later. The image is not frozen, so it
        /// stays tied to the creating thread.
        /// </summary>
        public static BitmapImage GetUserLogo(byte[] imgByte)
        {
            BitmapImage bmp = null;
            try
            {
                bmp = new BitmapImage();
                bmp.BeginInit();
                // Null bytes make the MemoryStream constructor throw here, after BeginInit, and
                // the exception is swallowed.
                bmp.StreamSource = new MemoryStream(imgByte);
                bmp.EndInit();
            }
            catch (Exception)
            {
            }
            // After a failure this returns the instance created before the exception, not null, so
            // a null check alone cannot tell a bad input from a good one.
            return bmp;
        }

        /// <summary>
        /// byte[]转bitmapSource
        /// </summary>
        /// <param name="rawData"></param>
        /// <returns></returns>
        public static BitmapSource ToBitmap(this byte[] rawData)
        {
            // Null or empty input returns null without logging. A decode error is logged and also
            // returns null, so null covers both cases.
            try
            {
                if (rawData != null && rawData.Length != 0)
                {
                    // With BitmapCacheOption.None pixel requests go back to the source, so the
                    // MemoryStream is deliberately left undisposed. IgnoreImageCache stops WPF
                    // from reusing an earlier decode.
                    var sourceBitmapFrame = BitmapFrame.Create(new MemoryStream(rawData), BitmapCreateOptions.IgnoreColorProfile | BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.None);
                    return sourceBitmapFrame.Frozen();
                }
                return null;
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Decodes the bytes, optionally resized, and re-encodes them to filepath. Returns filepath
        /// on success, or "" for empty input or any error, so callers can test for an empty string.
        /// </summary>
        public static string ToBitmapFile(this byte[] rawData, int decodePixelWidth, int decodePixelHeight, string filepath)
        {
            try
            {
                // If only one decode dimension is non-zero, WPF scales the other one
                // proportionally. A value of 0 leaves that dimension at the source size. Example:
                // width 200 on a 400×300 image gives 200×150.
                if (rawData != null && rawData.Length != 0)
                {
                    using (MemoryStream ms = new MemoryStream(rawData))
                    {
                        BitmapImage image = new BitmapImage();
                        image.BeginInit();
                        image.StreamSource = ms;
                        // DelayCreation postpones decoding until the encoder pulls the frame
                        // below. That happens inside this using block while the MemoryStream is
                        // still open.
                        image.CreateOptions = BitmapCreateOptions.DelayCreation;
                        image.CacheOption = BitmapCacheOption.None;
                        if (decodePixelWidth != 0)
                        {
                            image.DecodePixelWidth = decodePixelWidth;
                        }
                        if (decodePixelHeight != 0)
                        {
                            image.DecodePixelHeight = decodePixelHeight;
                        }
                        image.EndInit();
                        image.Frozen();

                        // The format follows the target extension, not the format of the source
                        // bytes.
                        BitmapEncoder np = GetBitmapEncoder(filepath);
                        np.Frames.Add(BitmapFrame.Create(image));
                        // FileMode.Create overwrites an existing file of the same name.
                        using (FileStream fs = new FileStream(filepath, FileMode.Create))
                        {
                            np.Save(fs);
                        }
                        return filepath;
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex.ToString());
                return "";
            }
        }

        /// <summary>
        /// 获取转换器
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private static BitmapEncoder GetBitmapEncoder(string filePath)
        {
            // Only a ".png" extension, in any letter case, gives PNG. Every other extension,
            // including ".bmp", ".gif" or none, gets JPEG data. For example "a.PNG" is written as
            // PNG and "a.gif" is written as JPEG bytes.
            if (Path.GetExtension(filePath).ToLower().Equals(".png"))
            {
                return new PngBitmapEncoder();
            }
            return new JpegBitmapEncoder();
        }

        /// <summary>
        /// byte[]转bitmapSource
        /// </summary>
        /// <param name="rawData"></param>
        /// <returns></returns>
        public static BitmapSource ToBitmap(this byte[] rawData, int decodePixelWidth, int decodePixelHeight)
        {
            // Works like ToBitmap(byte[]) but can decode to a smaller size. Null or empty input
            // gives null; errors are logged and give null.
            try
            {
                if (rawData != null && rawData.Length != 0)
                {
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    // The stream stays undisposed because CacheOption None reads pixels from it on
                    // demand for the life of the image.
                    image.StreamSource = new MemoryStream(rawData);
                    image.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                    image.CacheOption = BitmapCacheOption.None;
                    // A dimension of 0 is left unset so WPF keeps the aspect ratio from the other
                    // one. If both are 0, the image decodes at full size.
                    if (decodePixelWidth != 0)
                    {
                        image.DecodePixelWidth = decodePixelWidth;
                    }
                    if (decodePixelHeight != 0)
                    {
                        image.DecodePixelHeight = decodePixelHeight;
                    }
                    image.EndInit();
                    return image.Frozen();
                }
                return null;
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex.ToString());
                return null;
            }
        }
        /// <summary>
        /// byte[]解析成画图[缩略图]
        /// </summary>
        /// <param name="rawData"></param>
        /// <returns></returns>
        public static BitmapSource ByteToThumbnail(byte[] rawData)
        {
            // Null or empty input returns null before any stream is created, so nothing is logged
            // for it.
            if (rawData == null || rawData.Length == 0)
            {
                return null;
            }
            // The stream is disposed in finally. This is possible only because CacheOption OnLoad
            // below copies every pixel during EndInit.
            MemoryStream ms = new MemoryStream(rawData);
            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // Both dimensions are fixed, so the image is forced to exactly 180×120 whatever
                // its aspect ratio. A 400×400 source is stretched, not letterboxed.
                image.DecodePixelWidth = 180;
                image.DecodePixelHeight = 120;
                image.StreamSource = ms;
                // Freeze after OnLoad gives an immutable image that no longer needs the stream and
                // can be used from other threads.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex.ToString());
                return null;
            }
            finally
            {
                ms.Dispose();
            }
        }
        #endregion

        #region 计算富文本框大小
        /// <summary>
        /// 计算富文本框的文字最大字号的高度
        /// </summary>
        /// <param name="inlines"></param>
        /// <param name="startPointer"></param>
        /// <returns></returns>
        private static Rect CalMaxFontSizeRect(InlineCollection inlines, TextPointer startPointer)
        {
            // The result defaults to the character rectangle at startPointer. That default is
            // returned when the inline collection is empty or the loop finds no higher character.
            Rect rect = startPointer.GetCharacterRect(LogicalDirection.Forward);
            if (inlines.FirstInline != null)
            {
                Rect topRect = new Rect();
                Rect currentRect = new Rect();
                TextPointer pointer = startPointer;
                // The first inline's top and bottom are the reference band. A character whose top
                // is below this band's bottom is treated as being on a later line.
                topRect = inlines.FirstInline.ElementStart.GetCharacterRect(LogicalDirection.Forward);//富文本第一行的矩形
                pointer = inlines.FirstInline.ElementStart;//富文本开始的textpointer
                // The three offsets are measured from startPointer, so they are comparable with
                // each other.
                int startInt = startPointer.GetOffsetToPosition(inlines.FirstInline.ElementStart);
                int fEndInt = startPointer.GetOffsetToPosition(inlines.FirstInline.ElementEnd);
                int endInt = startPointer.GetOffsetToPosition(inlines.LastInline.ElementEnd);//富文本结束textpointer行偏移量
                // When the first inline ends where the last inline ends, there is a single inline,
                // and the scan is skipped.
                if (fEndInt != endInt)
                {
                    // The loop steps through positions after the first inline's start and stops
                    // early once text has moved to a later line.
                    for (int i = startInt + 1; i < endInt; i++)
                    {
                        currentRect = pointer.GetPositionAtOffset(i).GetCharacterRect(LogicalDirection.Forward);
                        // A top below the reference bottom means the scan has left the first line.
                        // Later characters cannot affect the first line's height.
                        if (currentRect.Top > topRect.Bottom)
                        {
                            break;
                        }
                        // The reference top is never updated, so the result is the last character
                        // on the first line that rises above the first inline. That character is
                        // not necessarily the tallest one.
                        if (currentRect.Top < topRect.Top)
                        {
                            rect = currentRect;
                        }
                    }
                }
            }
            return rect;
        }

        /// <summary>
        /// 计算富文本框最大字号的矩形
        /// </summary>
        /// <param name="block"></param>
        /// <param name="startPointer"></param>
        /// <returns></returns>
        private static Rect GetMaxFontSizeRect(Block block, TextPointer startPointer)
        {
            // A default Rect (all zeros) is returned for a null block, for block types other than
            // List and Paragraph, and for a list whose first item does not start with a Paragraph.
            Rect rect = new Rect();
            // For a list, only the first paragraph of the first item is measured, because the
            // first visible line comes from there.
            if (block is List) //序列块
            {
                List cblock = block as List;
                // An empty list has no inline to measure, so the position of its content start is
                // used instead.
                if (cblock.ListItems.Count == 0) //序列块为空 返回第一个列表项的textpointer起始位置矩形
                {
                    return cblock.ContentStart.GetCharacterRect(LogicalDirection.Forward);
                }
                Paragraph fItem = cblock.ListItems.FirstListItem.Blocks.FirstBlock as Paragraph;
                if (fItem != null)
                {
                    rect = CalMaxFontSizeRect(fItem.Inlines, startPointer); //获取序列中第一段内容最大字体的矩形
                }
            }
            else if (block is Paragraph) //段落块
            {
                // The null check after `is Paragraph` always passes; the `as` cast cannot fail
                // here.
                Paragraph cblock = block as Paragraph;
                if (cblock != null)
                {
                    rect = CalMaxFontSizeRect(cblock.Inlines, startPointer); //获取第一段内容最大字体的矩形
                }
            }
            return rect;
        }

        /// <summary>
        /// 计算富文本宽度
        /// </summary>
        /// <param name="richTextBox"></param>
        /// <returns></returns>
        public static double CalRichTextBoxWidth(RichTextBox richTextBox, double itemWidth)
        {
            // Returns the widest single-line top-level block. If any block wraps onto another
            // line, it returns itemWidth at once. An empty document returns 0.
            var allBlocks = richTextBox.Document.Blocks.ToList();
            double maxWidth = 0;
            double everyWidth = 0;
            //两端对齐 L2R
            foreach (var item in richTextBox.Document.Blocks.ToList())
            {
                // Start is measured looking backward and end looking forward, so both rectangles
                // sit on the glyphs at the block edges. Their X difference is the laid-out text
                // width.
                var p1 = item.ContentStart.GetCharacterRect(LogicalDirection.Backward);//段落起始位置矩形
                var p2 = item.ContentEnd.GetCharacterRect(LogicalDirection.Forward);//段落结束位置矩形
                //H 高度 W 宽度
                //当Block1的H == Block的H W的差一定是正确的值
                if (Math.Abs((p2.Height - p1.Height)) <= 0.1)
                {
                    // With equal heights, a Y difference above 0.1 means start and end are on
                    // different lines. The block wraps, and the caller's width is used.
                    if (Math.Abs((p1.Y - p2.Y)) <= 0.1)
                    {
                        // Lists get a fixed 70 added to the measured text width. Example: text
                        // spanning X 10 to 110 in a List gives 170.
                        everyWidth = (p2.X - p1.X);
                        if (item is List)
                        {
                            everyWidth += 70;
                        }
                        maxWidth = Math.Max(everyWidth, maxWidth);
                    }
                    else
                    {
                        // Breaking here skips the remaining blocks, so one wrapped block makes the
                        // whole result equal to itemWidth.
                        maxWidth = itemWidth;
                        break;
                    }
                }
                else
                {
                    // With mixed font sizes the tops differ even on one line. The block counts as
                    // single-line while the rounded vertical gap is below the rounded start
                    // height. Example: Y 10 and 14 with start height 16 gives a gap of 4, which is
                    // less than 16, so it is one line; a gap of 30 means it wraps.
                    if (Math.Abs(Math.Round(p1.Y - p2.Y)) < Math.Round(p1.Height))
                    { 
                        everyWidth = (p2.X - p1.X);
                        if (item is List)
                        {
                            everyWidth += 70;
                        }
                        maxWidth = Math.Max(everyWidth, maxWidth);
                    }
                    else
                    {
                        maxWidth = itemWidth;
                        break;
                    }
                }

            }
            // The result is the maximum over all blocks. Each block is measured on its own, so
            // their order does not matter.
            return maxWidth;
        }

        /// <summary>
        /// 计算富文本框高度
        /// </summary>
        /// <param name="richTextBox"></param>
        /// <returns></returns>
        public static double CalRichTextBoxHeight(RichTextBox richTextBox)
        {
            // Estimates the content height from the top of the tallest glyph on the first line to
            // the bottom of the lowest glyph on the last line. The result is then clamped between
            // MinHeight (or the box Height when nothing is measured) and
            // GlobalConstantCU.ViewboxHeight.
            TextPointer startPointer = richTextBox.Document.ContentStart;
            // topRect is a default zero Rect when the first block is not a List or a Paragraph.
            Rect topRect = GetMaxFontSizeRect(richTextBox.Document.Blocks.FirstBlock, startPointer); //第一段内容最大字体的矩形
            // The rectangle at the document end marks the last line. Its Top and Bottom bound the
            // content from below.
            Rect endFontRect = richTextBox.Document.ContentEnd.GetCharacterRect(LogicalDirection.Forward); //富文本结束位置的矩形
            Rect topMaxHeightRect = topRect;
            double richHeight = 0;
            var bkc = richTextBox.Document.Blocks;
            // block is the first block, or null when the document is empty. It is kept so the
            // BlockLineHeight adjustment at the end can reuse it.
            var block = bkc.FirstOrDefault();
            // The end lying above the first-line rectangle is handled on its own path. That path
            // uses the distance from the end's top to the first rectangle's bottom.
            if (endFontRect.Y < topRect.Y)
            {
                richHeight = topRect.Bottom - endFontRect.Top;
                // With LineStackingStrategy.BlockLineHeight, the block's LineHeight is used
                // directly as the height. The value is parsed from its text form in the current
                // culture.
                if (block != null && block.LineStackingStrategy == LineStackingStrategy.BlockLineHeight)
                {
                    //  BlockLineHeight 高度为得到的值
                    richHeight = Double.Parse(block.GetValue(Block.LineHeightProperty).ToString());
                    // Clearing block stops the final adjustment from adding the line-height
                    // difference a second time.
                    block = null;
                }
            }
            else
            {
                // This path refines both edges only for blocks whose text carries no single
                // BaselineAlignment value.
                var firstBlock = richTextBox.Document.Blocks.FirstBlock;
                var lastBlock = richTextBox.Document.Blocks.LastBlock;
                //第一段的矩形高度 左右对齐 要重新计算第一段的实际矩形，统计第一段的range中是否明确定义了上标下标 是按照字符算的
                if (firstBlock != null && new TextRange(firstBlock.ElementStart, firstBlock.ElementEnd).GetPropertyValue(Inline.BaselineAlignmentProperty).Equals(DependencyProperty.UnsetValue))
                {
                    // TextRange.GetPropertyValue returns UnsetValue when a property differs across
                    // the range. So this scan runs only when the first block mixes baseline
                    // alignments, such as superscript next to normal text.
                    int firstEndInt = richTextBox.Document.ContentStart.GetOffsetToPosition(firstBlock.ElementEnd);
                    //从第二个字符开始
                    for (int i = 1; i < firstEndInt; i++)
                    {
                        // Positions start at offset 1 and run to the end of the first block. A
                        // position that cannot be resolved (null) is skipped.
                        TextPointer pointer = richTextBox.Document.ContentStart.GetPositionAtOffset(i);
                        if (pointer != null)
                        {
                            // topRect is reused here as the current character's rectangle; its
                            // first-line value is not needed after this point.
                            topRect = pointer.GetCharacterRect(LogicalDirection.Forward);
                            if (topRect.Y > topMaxHeightRect.Y)
                            {
                                //结束循环 后面字符不用比较了
                                break;
                            }
                            else if (topRect.Y < topMaxHeightRect.Y)
                            {
                                // A smaller Y means a higher glyph, so the highest top seen so far
                                // becomes the upper edge of the content.
                                topMaxHeightRect = topRect;
                            }
                        }
                    }
                }
                //最后一段的矩形高度 左右对齐 要重新计算最后一段的实际矩形，统计最后一段的range中是否明确定义了上标下标 是按照字符算的
                if (lastBlock != null && new TextRange(lastBlock.ElementStart, lastBlock.ElementEnd).GetPropertyValue(Inline.BaselineAlignmentProperty).Equals(DependencyProperty.UnsetValue))
                {
                    // The same idea, walking backward from the end of the last block, finds a
                    // glyph that reaches lower than the end marker.
                    int lastStartInt = richTextBox.Document.ContentStart.GetOffsetToPosition(lastBlock.ElementStart);
                    int lastEndInt = richTextBox.Document.ContentStart.GetOffsetToPosition(lastBlock.ElementEnd);
                    // Offsets count down from the block end towards its start. The loop excludes
                    // lastStartInt itself.
                    for (int i = lastEndInt; i > lastStartInt; i--)
                    {
                        TextPointer pointer = richTextBox.Document.ContentStart.GetPositionAtOffset(i);
                        if (pointer != null)
                        {
                            // Each rectangle is compared with the document-end rectangle found
                            // before the loop.
                            topRect = pointer.GetCharacterRect(LogicalDirection.Forward);
                            // A bottom above the end marker's top means the scan has reached an
                            // earlier line, so it stops.
                            if (topRect.Bottom < endFontRect.Top)
                            {
                                //结束循环 前面字符不用比较了
                                break;
                            }
                            else if (int.Parse(topRect.Bottom.ToString(CultureInfo.InvariantCulture).Split('.')[0]) > int.Parse(endFontRect.Bottom.ToString(CultureInfo.InvariantCulture).Split('.')[0]))
                            {
                                // Bottoms are compared by their integer part, taken from
                                // invariant-culture text. Example: 120.7 becomes 120 and 119.2
                                // becomes 119; since 120 > 119, this glyph becomes the new lower
                                // edge.
                                endFontRect = topRect;
                                break;
                            }

                        }
                    }
                }
                // Example: top 10 and bottom 58 give a content height of 48.
                richHeight = endFontRect.Bottom - topMaxHeightRect.Top;
            }
            // A non-positive height falls back to the box's own Height. A height above
            // GlobalConstantCU.ViewboxHeight is capped at that value.
            double maxHeight;
            if (richHeight <= 0)
            {
                maxHeight = richTextBox.Height;
            }
            else if (richHeight > GlobalConstantCU.ViewboxHeight)
            {
                maxHeight = GlobalConstantCU.ViewboxHeight;
            }
            else
            {
                // Heights below MinHeight become MinHeight with no padding. Other heights get 20
                // added. Example: MinHeight 30 turns 25 into 30 and 50 into 70.
                int f = 20;
                var f1 = richHeight < richTextBox.MinHeight ? richTextBox.MinHeight : richHeight + f;
                if (f1 <= 0)
                {
                    maxHeight = richTextBox.Height;
                }
                else
                {
                    var p1 = bkc.LastOrDefault();
                    // The value is truncated to a whole number, so 70.9 becomes 70.
                    maxHeight = (int)f1;
                    // block is still set only when the first branch was not taken. For
                    // BlockLineHeight the difference between LineHeight and the measured top line
                    // is added. Example: LineHeight 40 minus a 28-high rectangle adds 12.
                    if (block != null && block.LineStackingStrategy == LineStackingStrategy.BlockLineHeight)
                    {
                        //  BlockLineHeight 高度为得到的值
                        double lineHeight = Double.Parse(block.GetValue(Block.LineHeightProperty).ToString());
                        //补足差值
                        maxHeight += lineHeight - topMaxHeightRect.Height;
                    }
                }
            }
            return maxHeight;
        }
        #endregion
        /// <summary>
        /// 使用指定的字符编码把字符串编码为Base64格式
        /// </summary>
        /// <param name="encode">字符编码</param>
        /// <param name="source">待编码的字符串</param>
        /// <returns></returns>
        public static string EncodeBase64(Encoding encode, string source)
        {
            // GetBytes runs outside the try, so a null source or encoding throws to the caller.
            byte[] bytes = encode.GetBytes(source);
            try
            {
                // Example: UTF-8 "ab" gives "YWI=".
                return Convert.ToBase64String(bytes);
            }
            catch
            {
                // The input is returned unchanged only if the conversion itself throws.
                return source;
            }
        }

        /// <summary>
        /// 字节流转图像
        /// </summary>
        /// <param name="bytearray">字符串</param>
        /// <returns></returns>
        public static BitmapImage ByteToBitmapImage(byte[] bytearray)
        {
            // Works like GetUserLogo but returns null on failure and logs the exception.
            BitmapImage bmp = null;
            try
            {
                bmp = new BitmapImage();
                bmp.BeginInit();
                // The stream is kept as StreamSource and not disposed, so the image can still read
                // from it.
                bmp.StreamSource = new MemoryStream(bytearray);
                bmp.EndInit();
            }
            catch (Exception exception)
            {
                Logger.Log.Error("字节流转图像失败", exception);
                bmp = null;
            }
            return bmp;
        }
        /// <summary>
        /// 测量文本宽度
        /// </summary>
        /// <param name="text">文本内容</param>
        /// <param name="fontSize">字号大小</param>
        /// <param name="fontFamily">字体</param>
        /// <returns>文本宽度</returns>
        public static double MeasureTextWidth(string text, double fontSize, string fontFamily)
        {
            // Calling ToString on a string returns it unchanged. The comparison catches callers
            // that passed the text of DependencyProperty.UnsetValue.
            string font = fontFamily.ToString();
            // In that case the width is measured with the 宋体 family.
            if (font == "{DependencyProperty.UnsetValue}")
            {
                font = "宋体";
            }
            // Invariant culture and left-to-right flow are fixed. The brush colour does not affect
            // the measured width.
            FormattedText formatText = new FormattedText(text, System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface(font), fontSize, System.Windows.Media.Brushes.Black);
            // Trailing spaces count, so "ab " measures wider than "ab".
            return formatText.WidthIncludingTrailingWhitespace;
        }
        /// <summary>
        /// 正则替换一个
        /// </summary>
        /// <param name="oldStr"></param>
        /// <param name="repStr"></param>
        /// <returns></returns>
        public static string ReplaceFirstStr(string oldStr, string repStr)
        {
            // repStr is used as a regular expression, not as literal text, so characters such as
            // '.' or '(' have their regex meaning.
            Regex regex = new Regex(repStr);
            // Only the first match is removed (count 1). Example: oldStr "a.b.c" with repStr "."
            // removes the first character, because '.' matches anything, and gives ".b.c".
            return regex.Replace(oldStr, "", 1);
        }

        /// <summary>
        /// 查找父物体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static T FindVisualParent<T>(DependencyObject obj) where T : class
        {
            // Starts with obj itself, so an element that is already a T is returned unchanged.
            // Reaching the root gives null.
            if (obj == null)
            {
                return null;
            }

            if (obj is T)
            {
                return obj as T;
            }
            // VisualTreeHelper.GetParent throws for objects that are neither Visual nor Visual3D,
            // such as flow-document elements, so only visual-tree nodes should be passed.
            return FindVisualParent<T>(VisualTreeHelper.GetParent(obj));
        }
        /// <summary>
        /// Copies an object by serialising it to JSON and back with Newtonsoft.Json. Only what JSON
        /// can carry is copied, and any failure, including a null item or a reference loop, returns
        /// null.
        /// </summary>
        public static T DeepCopy<T>(T item) where T : class
        {
            T result = null;
            try
            {
                // With IgnoreSerializableAttribute set to false, types marked [Serializable] are
                // written field by field, including private fields, instead of through their
                // public properties.
                var settings = new JsonSerializerSettings
                {
                    ContractResolver = new DefaultContractResolver { IgnoreSerializableAttribute = false }
                };
                // Newtonsoft's default reference-loop handling throws on self-referencing graphs.
                // The empty catch turns that into a null result.
                string json = JsonConvert.SerializeObject(item, settings);
                result = JsonConvert.DeserializeObject<T>(json, settings);
            }
            catch
            {
            }
            return result;
        }
        /// <summary>
        /// Reads a whole file into memory. On a missing file or any read error it returns an empty
        /// array, never null, so callers must check Length.
        /// </summary>
        public static byte[] ReadFile(string fileName)
        {
            FileStream fStream = null;
            // The empty array is the result for every failure path.
            byte[] fBytes = new byte[0];
            try
            {
                // Read-only access opens the file with FileShare.Read, so a file held open for
                // writing by another process fails here.
                fStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                var br = new BinaryReader(fStream);
                br.BaseStream.Seek(0, SeekOrigin.Begin);
                // The length is cast to int, which limits this method to files under 2 GB.
                fBytes = br.ReadBytes((int)br.BaseStream.Length);
                return fBytes;
            }
            catch
            {
                // The exception is discarded without logging.
                return fBytes;
            }
            finally
            {
                // Only the FileStream is closed. Closing it releases the file handle even though
                // the BinaryReader is never disposed.
                if (fStream != null)
                {
                    fStream.Close();
                }

            }
        }

        /// <summary>
        /// colorName转color
        /// </summary>
        /// <param name="colorName"></param>
        /// <returns></returns>
        public static System.Windows.Media.Color ToColor(string colorName)
        {
            // Accepts ARGB hex with or without '#'. Invalid hex throws FormatException to the
            // caller, because there is no try here.
            if (colorName.StartsWith("#"))
            {
                // Replace removes every '#', not just the leading one.
                colorName = colorName.Replace("#", string.Empty);
            }
            // Example: "#FF336699" gives A=FF, R=33, G=66, B=99. A six-digit "336699" leaves A at
            // 0, which is a fully transparent colour.
            int v = int.Parse(colorName, NumberStyles.HexNumber);
            // Each channel is an 8-bit slice of the parsed value. Masking with 255 keeps the bytes
            // correct even when the top bit makes the int negative.
            return new System.Windows.Media.Color()
            {
                A = Convert.ToByte((v >> 24) & 255),
                R = Convert.ToByte((v >> 16) & 255),
                G = Convert.ToByte((v >> 8) & 255),
                B = Convert.ToByte((v >> 0) & 255),
            };
        }
        /// <summary>
        /// 日期格式化
        /// </summary>
        /// <param name="dateString"></param>
        /// <returns></returns>
        public static DateTime GetFormatDate(string dateString)
        {
            // Parsing uses the current culture. Unparseable, null or empty input gives the current
            // local time instead of an error.
            DateTime date = DateTime.Now;
            if (!DateTime.TryParse(dateString, out date))
            {
                // TryParse sets date to DateTime.MinValue on failure, so it has to be reset to now
                // here.
                date = DateTime.Now;
            }
            return date;
        }

        /// <summary>
        /// 文件大小格式化
        /// </summary>
        /// <param name="size">B为单位字符串</param>
        /// <returns></returns>
        public static string GetFormatSize(string size)
        {
            // Null or empty gives "", and non-numeric text is returned unchanged, so the result is
            // not always a size.
            if (String.IsNullOrEmpty(size)) return "";

            double d;
            if (!double.TryParse(size, out d)) return size;
            // Each step divides by 1024 and rounds to two places. Example: "1536" gives "1.5KB"
            // and "500" gives "500B". GB is the largest unit, so 2 TB prints as "2048GB". The
            // decimal separator follows the current culture.
            if (d < Math.Pow(1024, 1))
                return Math.Round(d, 2).ToString() + "B";
            else if (d / 1024 < Math.Pow(1024, 1))
                return Math.Round((d / 1024), 2).ToString() + "KB";
            else if (d / Math.Pow(1024, 2) < Math.Pow(1024, 1))
                return Math.Round((d / Math.Pow(1024, 2)), 2).ToString() + "MB";
            else
                return Math.Round((d / Math.Pow(1024, 3)), 2).ToString() + "GB";
        }

        /// <summary>
        /// 清空文件夹
        /// </summary>
        /// <param name="path"></param>
        public static void ClearPath(string path)
        {
            try
            {
                // Deletes the folder itself with all its contents, not only its contents. A
                // missing folder is a no-op.
                if (Directory.Exists(path))
                {
                    // Errors such as locked files are logged and swallowed. The folder may then be
                    // left partly deleted.
                    Directory.Delete(path, true);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error("清空文件夹失败", ex);
            }
        }

        /// <summary>
        /// 得到文件夹大小
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static long GetDictSize(string path)
        {
            // Sums the sizes of all files under path, recursively. A missing folder gives 0.
            // Access errors are not caught and reach the caller.
            if (!Directory.Exists(path))
                return 0;
            // "*.*" with AllDirectories lists every file in every subfolder.
            string[] fileName = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories);
            long dictSize = 0;
            foreach (string fileFullName in fileName)
            {
                // The attributes are read and discarded. The call still fails if the file has
                // vanished since the listing.
                File.GetAttributes(fileFullName);
                FileInfo fi = new FileInfo(fileFullName);
                dictSize += fi.Length;
            }
            return dictSize;
        }
        /// <summary>
        /// 处理clickOnce版本在软件安装路径下工作
        /// </summary>
        public static void SetDataBaseDir()
        {
            // Changes the working directory of the whole process, so later relative paths anywhere
            // in the process resolve against the application base folder.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        }
        /// <summary>
        /// Returns true only when OnlineVersion is strictly newer than LocalVersion. Both are
        /// compared as four dot-separated integers after skipping the first expIndex characters.
        /// </summary>
        public static bool CombineVersion(string LocalVersion, string OnlineVersion, int expIndex)
        {
            try
            {
                string currentVersion = LocalVersion.Substring(expIndex);
                string newestVersion = OnlineVersion.Substring(expIndex);
                string[] cmpcurrentVersion = currentVersion.Split('.');
                string[] cmpnewestVersion = newestVersion.Split('.');
                if (Int32.Parse(cmpnewestVersion[0]) > Int32.Parse(cmpcurrentVersion[0])) return true;
                if (Int32.Parse(cmpnewestVersion[0]) < Int32.Parse(cmpcurrentVersion[0])) return false;
                if (Int32.Parse(cmpnewestVersion[1]) > Int32.Parse(cmpcurrentVersion[1])) return true;
                if (Int32.Parse(cmpnewestVersion[1]) < Int32.Parse(cmpcurrentVersion[1])) return false;
                if (Int32.Parse(cmpnewestVersion[2]) > Int32.Parse(cmpcurrentVersion[2])) return true;
                if (Int32.Parse(cmpnewestVersion[2]) < Int32.Parse(cmpcurrentVersion[2])) return false;
                if (Int32.Parse(cmpnewestVersion[3]) > Int32.Parse(cmpcurrentVersion[3])) return true;
                // Equal versions give false. A version with fewer than four parts throws
                // IndexOutOfRange once its missing part is reached, and that exception becomes
                // false.
                return false;
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex);
                // Parse errors and short versions are logged and reported as "not newer".
                return false;
            }
        }
        /// <summary>
        /// Scales the primary screen against a 1024×768 base, in WPF device-independent units,
        /// using whichever axis limits a 4:3 fit.
        /// </summary>
        public static double GetScale()
        {
            double scale_cu = 1;
            double screePiont_x = System.Windows.SystemParameters.PrimaryScreenWidth;
            double screePiont_y = System.Windows.SystemParameters.PrimaryScreenHeight;
            // The screen is wider than 4:3 when width × 3/4 exceeds height. Example: 1920×1080
            // gives 1440 > 1080.
            if (screePiont_x * 3 / 4 > screePiont_y) //点位置大于
            {
                // For a wide screen, height decides: 1080 / 768 = 1.40625.
                scale_cu = 1.0 * screePiont_y / 768;
            }
            else
            {
                // Otherwise width decides. Example: 1280×1024 gives 960 < 1024, so the scale is
                // 1280 / 1024 = 1.25.
                scale_cu = 1.0 * screePiont_x / 1024;
            }
            return scale_cu;
        }

        /// <summary>
        /// 通过指定市比例修正光标缩放
        /// </summary>
        /// <param name="rtb"></param>
        /// <param name="scale"></param>
        public static void SetControlScale(RichTextBox rtb, double scale)
        {
             // Uses reflection on non-public WPF selection members. This call makes the selection
             // update its caret so the caret element can be read below. The method depends on
             // these member names being present, and it has no try/catch.
             rtb.Selection.GetType().GetMethod("System.Windows.Documents.ITextSelection.UpdateCaretAndHighlight", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(rtb.Selection, null);
            // CaretElement is read from the selection through a non-public property.
            object caretHack = rtb.Selection.GetType().GetProperty("CaretElement", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(rtb.Selection, null);

            // No caret is present when the selection is not showing one, and then nothing is
            // changed.
            if (caretHack == null) return;
            var fieldInfo = (caretHack.GetType().GetField("_caretElement", BindingFlags.NonPublic | BindingFlags.Instance));
            UIElement element = fieldInfo.GetValue(caretHack) as UIElement;
            if (element == null) return;
            // Only the horizontal axis is scaled, by 1/scale. Example: scale 2 draws the caret at
            // half width, which offsets a layout that is stretched twice as wide.
            ScaleTransform st = new ScaleTransform(1 / scale, 1); //将反映器缩小同等倍数
            element.RenderTransform = st;
        }

        /// <summary>
        /// 通过WMI查询获取显示器个数的方法
        /// </summary>
        /// <returns></returns>
        public static int GetScreenCount()
        {
            // Counts the PnP devices whose Service is exactly "monitor", compared
            // case-sensitively.
            try
            {
                // The result is 0 when WMI lists no such device, while a failed query returns 1.
                // Zero and one therefore mean different things.
                int displayCount = 0;
                //通过PnP类获取
                ManagementObjectSearcher desktopMonitors = new ManagementObjectSearcher("select * from Win32_PnPEntity");
                foreach (ManagementObject desktopMonitor in desktopMonitors.Get())
                {
                    // Devices without a Service value are skipped.
                    if (desktopMonitor["Service"] != null && desktopMonitor["Service"].ToString().Equals("monitor"))
                    {
                        displayCount++;
                    }
                }
                return displayCount;
            }
            catch (Exception exception)
            {
                Logger.Log.Error(exception);
                // On WMI errors the method assumes a single screen.
                return 1;
            }
        }

        /// <summary>
        /// Renders an element at its current ActualWidth and ActualHeight, at 96 dpi, and writes
        /// PNG or JPEG to filePath. Errors, including a zero-sized element, are logged and not
        /// thrown.
        /// </summary>
        public static void SaveToImage(FrameworkElement p_FrameworkElement, string filePath)
        {
            double mRootVisualWidth = p_FrameworkElement.ActualWidth;//mRootVisual
            double mRootVisualHeight = p_FrameworkElement.ActualHeight;
            try
            {
                // Fractional sizes are truncated. RenderTargetBitmap rejects a width or height of
                // 0, which lands in the catch.
                RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap((int)mRootVisualWidth, (int)mRootVisualHeight,
                        96d, 96d, PixelFormats.Default);
                // Painting through a VisualBrush at (0,0) captures the element's own content
                // without its offset inside its parent.
                VisualBrush sourceBrush = new VisualBrush(p_FrameworkElement);
                DrawingVisual drawingVisual = new DrawingVisual();
                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    drawingContext.DrawRectangle(sourceBrush, null, new Rect(0, 0, mRootVisualWidth, mRootVisualHeight));
                }

                renderTargetBitmap.Render(drawingVisual);
                // As in GetBitmapEncoder, only ".png" gives PNG; any other extension gets JPEG at
                // quality 60.
                if (Path.GetExtension(filePath).ToLower().Equals(".png"))
                {
                    PngBitmapEncoder pbe = new PngBitmapEncoder();
                    pbe.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
                    // The image is encoded into memory first, then written with FileMode.Create,
                    // which overwrites an existing file.
                    using (MemoryStream m = new MemoryStream())
                    {
                        pbe.Save(m);
                        using (FileStream file = new FileStream(filePath, FileMode.Create))
                        {
                            file.Write(m.ToArray(), 0, (int)m.Length);
                        }
                    }
                }
                else
                {
                    JpegBitmapEncoder pbe = new JpegBitmapEncoder();
                    pbe.QualityLevel = 60;
                    pbe.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
                    using (MemoryStream m = new MemoryStream())
                    {
                        pbe.Save(m);
                        using (FileStream file = new FileStream(filePath, FileMode.Create))
                        {
                            file.Write(m.ToArray(), 0, (int)m.Length);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex.ToString());
            }
        }
        /// <summary>
        /// Renders an element at the primary screen size, with the width capped at 1280, and
        /// returns encoded bytes. Example: a 1920×1080 screen gives 1280×720.
        /// </summary>
        public static byte[] GetJpgImagenew(UIElement targetElement, int quality, double scale = 1)
        {
            //得到手写板截图
            double PrimaryScreenWidth_cu = SystemParameters.PrimaryScreenWidth;
            double PrimaryScreenHeight_cu = SystemParameters.PrimaryScreenHeight;
            // Height is scaled by the same factor as width, so the aspect ratio is kept.
            if (PrimaryScreenWidth_cu > 1280)
            {
                PrimaryScreenWidth_cu = 1280;
                PrimaryScreenHeight_cu = SystemParameters.PrimaryScreenHeight * 1280 / SystemParameters.PrimaryScreenWidth;
            }
            byte[] imgBytes = null;
            try
            {
                // The capture size comes from the screen, not from the element. Parts of the
                // element outside this area are cut off.
                RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap((int)PrimaryScreenWidth_cu, (int)PrimaryScreenHeight_cu, 96d, 96d, PixelFormats.Default);
                VisualBrush sourceBrush = new VisualBrush(targetElement);
                DrawingVisual drawingVisual = new DrawingVisual();
                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    // The scale is applied before the rectangle is drawn. Values above 1 enlarge
                    // the element and crop it, and values below 1 leave empty space.
                    drawingContext.PushTransform(new ScaleTransform(scale, scale));
                    drawingContext.DrawRectangle(sourceBrush, null, new Rect(0, 0,
                        PrimaryScreenWidth_cu,
                        PrimaryScreenHeight_cu));
                }

                renderTargetBitmap.Render(drawingVisual);
                // Quality 100 switches to lossless PNG; every other value is used as the JPEG
                // quality level.
                if (quality == 100)
                {
                    PngBitmapEncoder pbe = new PngBitmapEncoder();
                    pbe.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
                    using (MemoryStream ms = new MemoryStream())
                    {
                        pbe.Save(ms);
                        imgBytes = ms.ToArray();
                    }
                }
                else
                {
                    // The quality level is passed to the JPEG encoder unchanged.
                    JpegBitmapEncoder pbe = new JpegBitmapEncoder();
                    pbe.QualityLevel = quality;
                    pbe.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
                    using (MemoryStream ms = new MemoryStream())
                    {
                        pbe.Save(ms);
                        imgBytes = ms.ToArray();
                    }
                }
            }
            catch
            {
                // The fallback ignores the requested quality and renders at the full-screen client
                // size as JPEG quality 60. It is not inside a try, so its own errors reach the
                // caller.
                RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(
                (int)SystemParameters.FullPrimaryScreenWidth,
                (int)SystemParameters.FullPrimaryScreenHeight, 96d, 96d, PixelFormats.Default);
                VisualBrush sourceBrush = new VisualBrush(targetElement);
                DrawingVisual drawingVisual = new DrawingVisual();
                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    drawingContext.PushTransform(new ScaleTransform(scale, scale));
                    drawingContext.DrawRectangle(sourceBrush, null, new Rect(0, 0,
                        (int)SystemParameters.FullPrimaryScreenWidth,
                        (int)SystemParameters.FullPrimaryScreenHeight));
                }

                renderTargetBitmap.Render(drawingVisual);
                {
                    JpegBitmapEncoder pbe = new JpegBitmapEncoder();
                    pbe.QualityLevel = 60;
                    pbe.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
                    using (MemoryStream ms = new MemoryStream())
                    {
                        pbe.Save(ms);
                        imgBytes = ms.ToArray();
                    }
                }
            }
            return imgBytes;
        }

        /// <summary>
        /// 元素截图为 JPEG：按 scale 缩放，并旋转 angle 度（90 的倍数，侧转时宽高互换）
        /// </summary>
        public static byte[] GetJpgImage(UIElement targetElement, int quality, double scale, int angle)
        {
            // Example: a 200×100 element at scale 1 and angle 90 gives w=200, h=100, and an output
            // of 100×200.
            double w = targetElement.RenderSize.Width * scale, h = targetElement.RenderSize.Height * scale;
            // Any angle that is not a multiple of 180 counts as sideways, including -90 and 45.
            bool sideways = angle % 180 != 0;
            double outW = sideways ? h : w, outH = sideways ? w : h;
            // An output side below 1 pixel returns null instead of creating an invalid bitmap.
            // There is no try, so other errors propagate.
            if (outW < 1 || outH < 1) return null;
            // Pbgra32 is the pixel format RenderTargetBitmap renders into.
            RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap((int)outW, (int)outH, 96d, 96d, PixelFormats.Pbgra32);
            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                // The rotation centre is the centre of the output canvas, so the rotated content
                // stays centred.
                drawingContext.PushTransform(new RotateTransform(angle, outW / 2, outH / 2));
                // The rectangle is placed so its centre matches the canvas centre. In the 90°
                // example it sits at (-50, 50, 200, 100) around (50, 100), and after rotation it
                // fills the 100×200 canvas.
                drawingContext.DrawRectangle(new VisualBrush(targetElement), null, new Rect((outW - w) / 2, (outH - h) / 2, w, h));
            }
            renderTargetBitmap.Render(drawingVisual);
            JpegBitmapEncoder pbe = new JpegBitmapEncoder();
            pbe.QualityLevel = quality;
            pbe.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
            using (MemoryStream ms = new MemoryStream())
            {
                pbe.Save(ms);
                return ms.ToArray();
            }
        }

        public static byte[] GetJpgImagenew(string imagePath, int quality, double scale)
        {
            // A failed size read gives 0×0. PathToBitmapImage then applies its own 768-pixel
            // height rule.
            Size sizeInfo = GetImgSize(imagePath);
            double w = sizeInfo.Width;
            double h = sizeInfo.Height;
            // Wide images are reduced to a width of 1280 with a proportional height. Example:
            // 2560×1440 becomes 1280×720.
            if (w > 1280)
            {
                h = h * 1280 / w;
                w = 1280;
            }

            byte[] imgBytes = null;
            try
            {
                // The computed size is passed to the decoder, so decoding already yields the
                // reduced image.
                var bitm = PathToBitmapImage(imagePath, new Size(width: w, height: h));
                if (bitm != null)
                {
                    JpegBitmapEncoder pbe = new JpegBitmapEncoder();
                    pbe.QualityLevel = quality;
                    pbe.Frames.Add(BitmapFrame.Create(bitm));
                    using (MemoryStream ms = new MemoryStream())
                    {
                        pbe.Save(ms);
                        imgBytes = ms.ToArray();
                    }
                }
            }
            catch
            {
                Logger.Log.Info("GetJpgImagenew,图片加载失败,尝试重新加载");

                // The retry decodes at the full-screen client size with both dimensions set, which
                // can change the aspect ratio. It runs outside any try, so a second failure
                // reaches the caller.
                var bitm = PathToBitmapImage(imagePath, new Size(width: SystemParameters.FullPrimaryScreenWidth, height: SystemParameters.FullPrimaryScreenHeight));
                if (bitm != null)
                {
                    JpegBitmapEncoder pbe = new JpegBitmapEncoder();
                    pbe.QualityLevel = quality;
                    pbe.Frames.Add(BitmapFrame.Create(bitm));
                    using (MemoryStream ms = new MemoryStream())
                    {
                        pbe.Save(ms);
                        imgBytes = ms.ToArray();
                    }
                }
            }
            return imgBytes;
        }

        public static void SaveBoard(UIElement targetElement, int quality, string filepath)
        {
            double PrimaryScreenWidth_cu = SystemParameters.PrimaryScreenWidth;
            double PrimaryScreenHeight_cu = SystemParameters.PrimaryScreenHeight;
            // The width is capped at 1920 with a proportional height. Example: 2560×1440 becomes
            // 1920×1080.
            if (PrimaryScreenWidth_cu > 1920)
            {
                PrimaryScreenWidth_cu = 1920;
                PrimaryScreenHeight_cu = SystemParameters.PrimaryScreenHeight * 1920 / SystemParameters.PrimaryScreenWidth;
            }
            try
            {
                RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(
           (int)PrimaryScreenWidth_cu,
           (int)PrimaryScreenHeight_cu, 96d, 96d, PixelFormats.Default);
                VisualBrush sourceBrush = new VisualBrush(targetElement);
                DrawingVisual drawingVisual = new DrawingVisual();
                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    drawingContext.DrawRectangle(sourceBrush, null, new Rect(0, 0,
                        PrimaryScreenWidth_cu,
                        PrimaryScreenHeight_cu));
                }

                renderTargetBitmap.Render(drawingVisual);
                // The output is always JPEG at the given quality, whatever the extension of
                // filepath.
                JpegBitmapEncoder pbe = new JpegBitmapEncoder();
                pbe.QualityLevel = quality;
                pbe.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
                using (MemoryStream m = new MemoryStream())
                {
                    pbe.Save(m);
                    // FileMode.Create overwrites the file. Errors are logged rather than thrown.
                    using (FileStream file = new FileStream(filepath, FileMode.Create))
                    {
                        file.Write(m.ToArray(), 0, (int)m.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex.ToString());
            }
        }

        public static void SaveBoard(UIElement targetElement, string filepath, double renderWidth, double renderHeight)
        {
            try
            {
                // The caller gives the pixel size, truncated to whole pixels; nothing is taken
                // from the screen.
                RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(
           (int)renderWidth,
           (int)renderHeight, 96d, 96d, PixelFormats.Default);
                VisualBrush sourceBrush = new VisualBrush(targetElement);
                DrawingVisual drawingVisual = new DrawingVisual();
                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    drawingContext.DrawRectangle(sourceBrush, null, new Rect(0, 0,
                        renderWidth,
                        renderHeight));
                }

                renderTargetBitmap.Render(drawingVisual);
                // The output is always PNG, whatever the extension of filepath.
                PngBitmapEncoder pbe = new PngBitmapEncoder();
                pbe.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
                using (MemoryStream m = new MemoryStream())
                {
                    pbe.Save(m);
                    using (FileStream file = new FileStream(filepath, FileMode.Create))
                    {
                        file.Write(m.ToArray(), 0, (int)m.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex.ToString());
            }
        }


        /// <summary>
        /// byte[]解析成画图[缩略图]
        /// </summary>
        /// <param name="rawData"></param>
        /// <returns></returns>
        public static BitmapImage GetThumbnailImage(byte[] rawData, int thumbnailWidth, int thumbnailHeight)
        {
            // Null or empty input returns null. Other failures are logged and also return null.
            if (rawData == null || rawData.Length == 0)
            {
                return null;
            }
            MemoryStream ms = new MemoryStream(rawData);
            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // A value of 0 leaves that dimension unset, so WPF keeps the aspect ratio from the
                // other one. Two non-zero values force an exact size.
                image.DecodePixelWidth = thumbnailWidth;
                image.DecodePixelHeight = thumbnailHeight;
                image.StreamSource = ms;
                // OnLoad copies all pixels during EndInit, which allows the stream to be disposed
                // in finally.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex.ToString());
                return null;
            }
            finally
            {
                // The stream is disposed even after success; the frozen image no longer needs it.
                ms.Dispose();
            }
        }

        public static BitmapImage GetThumbnailImage(string fileName, int thumbnailWidth = 0, int thumbnailHeight = 0)
        {
            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // Decode sizes are applied only when both are non-zero. With just one size given,
                // the image loads at full size.
                if (thumbnailWidth != 0 && thumbnailHeight != 0)
                {
                    image.DecodePixelWidth = thumbnailWidth;
                    image.DecodePixelHeight = thumbnailHeight;
                }
                // RelativeOrAbsolute accepts either form of path string; an unusable path fails in
                // EndInit and is logged.
                image.UriSource = new Uri(fileName, UriKind.RelativeOrAbsolute);
                // OnLoad reads the whole file during EndInit, so the file is not kept open after
                // this method returns.
                image.CacheOption = BitmapCacheOption.OnLoad;
                // IgnoreImageCache makes WPF reread the file instead of reusing an earlier decode
                // of the same URI, so changes on disk are picked up.
                image.CreateOptions = BitmapCreateOptions.IgnoreColorProfile | BitmapCreateOptions.IgnoreImageCache;
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex.ToString());
                return null;
            }
        }
        public static bool CompareImageBytes(byte[] oldBytes, byte[] newBytes)
        {
            // Two nulls count as equal, and exactly one null counts as different.
            if (oldBytes == null && newBytes == null)
            {
                return true;
            }
            if (oldBytes == null || newBytes == null)
            {
                return false;
            }
            // This compares encoded bytes. The same picture saved with other encoder settings
            // counts as different.
            if (oldBytes.Length == newBytes.Length)
            {
                int len = oldBytes.Length;
                for (int i = 0; i < len; i++)
                {
                    if (oldBytes[i] != newBytes[i])
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 格式化文件大小 返回值 eg:12B、2.01KB
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static string GetFileSize(string filepath)
        {
            // A missing file reports "1B" with no space, while sizes of real files have a space
            // before the unit.
            if (!File.Exists(filepath))
            {
                return "1B";
            }
            FileInfo fileInfo = new FileInfo(filepath);

            // The thresholds are strictly greater than, so exactly 1024 bytes prints "1024 B" and
            // exactly 1048576 prints "1024 KB". Example: 1536 bytes gives "1.5 KB".
            if (fileInfo.Length > 1048576)
            {
                return (fileInfo.Length / 1048576.0).ToString("0.##") + " MB";
            }
            else if (fileInfo.Length > 1024)
            {
                return (fileInfo.Length / (double)1024).ToString("0.##") + " KB";
            }
            else
            {
                // "0.##" on a whole byte count prints only the integer.
                return fileInfo.Length.ToString("0.##") + " B";
            }
        }

        /// <summary>
        /// 获取路径目录，如果文件名重复，自动在文件名后添加下划线和序号，序号从0开始依次递增
        /// </summary>
        /// <param name="filepath">欲保存的文件目录</param>
        /// <returns>自动修正后的文件目录</returns>
        public static string GetFixFilePath(string filepath)
        {
            // Splits a path into folder and file name and delegates, so the name is cleaned and
            // de-duplicated as below.
            FileInfo fileinfo = new FileInfo(filepath);
            return GetFixFilePath(Path.GetDirectoryName(fileinfo.FullName), Path.GetFileName(fileinfo.Name));
        }

        /// <summary>
        /// 获取路径目录，如果文件名重复，自动在文件名后添加下划线和序号，序号从0开始依次递增
        /// </summary>
        /// <param name="dir">文件夹</param>
        /// <param name="fileName">文件名</param>
        /// <returns>自动修正后的文件目录</returns>
        public static string GetFixFilePath(string dir, string fileName)
        {
            //扩展名
            string ext = Path.GetExtension(fileName);
            // Names are normalised so that repeated saves do not pile up suffixes.
            string prefix = Path.GetFileNameWithoutExtension(fileName);
            // A trailing "_" followed by one to three digits before the extension is removed
            // first. Example: "report_12.pdf" becomes "report", and the numbering below can then
            // start again.
            prefix = Regex.Replace(prefix + ext, "_[0-9]{1,3}" + ext, "");
            prefix = Path.GetFileNameWithoutExtension(prefix);
            // Each run of characters other than ASCII letters, digits, spaces and the 一-鿿 CJK
            // range becomes one "_". Example: "my-doc(1)" becomes "my_doc_1_". The extension is
            // not cleaned.
            prefix = Regex.Replace(prefix, "[^a-zA-Z0-9一-鿿 ]+", "_");
            //超过30个字符截断
            if (prefix.Length > 30)
                prefix = prefix.Remove(30);
            else if (prefix.Length == 0)
                prefix = "file";
            // Before this call, names longer than 30 characters are cut to 30 and an empty name
            // becomes "file".
            return GetFixFilePath(dir, prefix, ext);
        }

        /// <summary>
        /// 获取路径目录，如果文件名重复，自动在文件名后添加下划线和序号，序号从0开始依次递增
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="prefix"></param>
        /// <param name="ext"></param>
        /// <returns></returns>
        public static string GetFixFilePath(string dir, string prefix, string ext)
        {
            // The plain name is tried first, and numbering starts only when it already exists.
            string filepath = Path.Combine(dir, prefix + ext);
            int i = 0;
            // Only existing files are checked. The file is not created here, so the returned name
            // is just free at the moment of the check.
            while (File.Exists(filepath))
            {
                // Suffixes count up from 0. Example: with "a.txt" and "a_0.txt" present, the
                // result is "a_1.txt".
                filepath = Path.Combine(dir, prefix + "_" + (i++).ToString() + ext);
            }
            return filepath;
        }


        /// <summary>
        /// 根据时间获取路径目录，如果文件名重复，自动在文件名后添加下划线和时间，时间格式月日时分秒
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="prefix"></param>
        /// <param name="ext"></param>
        /// <returns></returns>
        public static string GetTickFilePath(string dir, string prefix, string ext)
        {
            // The stamp has 10 digits in local time: month, day, hour, minute, second. The year is
            // not included, and a collision inside one second falls back to the "_n" suffix.
            return GetFixFilePath(dir, prefix + "_" + DateTime.Now.ToString("MMddHHmmss"), ext);
        }


        /// <summary>
        /// 根据时间获取路径目录，如果文件名重复，自动在文件名后添加下划线和时间，时间格式月日时分秒allFilenameCount 毫秒
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="prefix"></param>
        /// <param name="ext"></param>
        /// <returns></returns>
        public static string Get_MS_TickFilePath(string dir, string prefix, string ext)
        {
            // "ffffff" appends six fractional-second digits, which makes collisions much rarer
            // than with GetTickFilePath.
            return GetFixFilePath(dir, prefix + "_" + DateTime.Now.ToString("MMddHHmmssffffff"), ext);
        }

        /// <summary>
        /// 根据时间获取路径目录，如果文件名重复，自动在文件名后添加下划线和时间，时间格式月日时分秒allFilenameCount 1 毫秒
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="prefix"></param>
        /// <param name="ext"></param>
        /// <returns></returns>
        public static string Get_MS_TickFilePathOne(string dir, string prefix, string ext)
        {
            // Same as Get_MS_TickFilePath with a "_1_" marker between the prefix and the stamp.
            return GetFixFilePath(dir, prefix + "_1_" + DateTime.Now.ToString("MMddHHmmssffffff"), ext);
        }

        /// <summary>
        /// 根据时间获取路径目录，如果文件名重复，自动在文件名后添加下划线和时间，时间格式月日时分秒allFilenameCount 2 毫秒
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="prefix"></param>
        /// <param name="ext"></param>
        /// <returns></returns>
        public static string Get_MS_TickFilePathTwo(string dir, string prefix, string ext)
        {
            // Same stamp format with a "_2_" marker.
            return GetFixFilePath(dir, prefix + "_2_" + DateTime.Now.ToString("MMddHHmmssffffff"), ext);
        }

        /// <summary>
        /// 根据时间获取路径目录，如果文件名重复，自动在文件名后添加下划线和时间，时间格式月日时分秒allFilenameCount 4 毫秒
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="prefix"></param>
        /// <param name="ext"></param>
        /// <returns></returns>
        public static string Get_MS_TickFilePathFour(string dir, string prefix, string ext)
        {
            // Same stamp format with a "_4_" marker.
            return GetFixFilePath(dir, prefix + "_4_" + DateTime.Now.ToString("MMddHHmmssffffff"), ext);
        }


        /// <summary>
        /// 把指定的图片文件转换成图像对象，文件必须存在
        /// </summary>
        /// <param name="filePath">图片文件的完整路径</param>
        /// <returns></returns>
        public static BitmapImage PathToBitmapImage(string filePath, Size sizeCustom = default(Size))
        {
            // Pack URIs skip the existence check because they do not name a file on disk. A
            // missing file is logged and returns null.
            if (!filePath.StartsWith("pack://application:", StringComparison.CurrentCultureIgnoreCase) && !File.Exists(filePath))
            {
                Logger.Log.Error("文件：" + filePath + "不存在，不能创建图片对象！");
                return null;
            }
            BitmapImage bitmapImage = new BitmapImage();
            try
            {
                bitmapImage.BeginInit();
                // This Uri constructor needs an absolute path or URI. A relative path throws here
                // and ends in the catch as null.
                bitmapImage.UriSource = new Uri(filePath);

                // A custom size sets only its non-zero sides, so one side alone keeps the aspect
                // ratio.
                if (sizeCustom.Width != 0 || sizeCustom.Height != 0)
                {
                    if (sizeCustom.Width != 0)
                    {
                        bitmapImage.DecodePixelWidth = (int)sizeCustom.Width;
                    }
                    if (sizeCustom.Height != 0)
                    {
                        bitmapImage.DecodePixelHeight = (int)sizeCustom.Height;
                    }
                }
                else if (GetImgSize(filePath).Height > 768)
                {
                    // With no custom size, images taller than 768 are decoded at height 768 with a
                    // proportional width. Example: 1000×1200 decodes to 640×768. When GetImgSize
                    // fails it returns 0, so there is no cap.
                    bitmapImage.DecodePixelHeight = 768;
                }
                // DelayCreation postpones decoding, but OnLoad forces a full read at EndInit. The
                // frozen result holds no file lock.
                bitmapImage.CreateOptions = BitmapCreateOptions.DelayCreation | BitmapCreateOptions.IgnoreColorProfile;
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                bitmapImage.Freeze();
            }
            catch (Exception ex)
            {
                Logger.Log.Error("创建图片对象异常：" + ex);
                // Any decode error yields null, matching the missing-file case.
                bitmapImage = null;
            }
            return bitmapImage;
        }


        /// <summary>
        /// 获取图片的宽高大小
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static Size GetImgSize(String filePath)
        {
            try
            {
                // GDI+ opens the whole image only to read its dimensions; the result is in pixels.
                System.Drawing.Bitmap image = new System.Drawing.Bitmap(filePath);
                Size result = new Size(image.Width, image.Height);
                image.Dispose();
                return result;
            }
            catch
            {
                // Any failure, including an unreadable or pack-URI path, gives a 0×0 Size. Callers
                // treat that as unknown.
                return default(Size);
            }
        }


        /// <summary>
        /// 是否是图片文件
        /// </summary>
        /// <param name="ext"></param>
        /// <returns></returns>
        public static Boolean IsImageByExt(string ext)
        {
            // The leading dot is optional and case is ignored, so ".JPG" and "png" both match.
            // Null throws.
            string extWithoutDot = ext.TrimStart('.').ToLower();
            if (extWithoutDot == "jpg" ||
                extWithoutDot == "jpeg" ||
                extWithoutDot == "png" ||
                extWithoutDot == "bmp" ||
                extWithoutDot == "gif")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 是否是视频文件
        /// </summary>
        /// <param name="ext"></param>
        /// <returns></returns>
        public static Boolean IsVideoByExt(string ext)
        {
            // Uses the same normalisation as IsImageByExt with a fixed list of video extensions.
            string extWithoutDot = ext.TrimStart('.').ToLower();
            if (extWithoutDot == "mp4" ||
                extWithoutDot == "mov" ||
                extWithoutDot == "avi" ||
                extWithoutDot == "wmv" ||
                extWithoutDot == "mpg" ||
                extWithoutDot == "flv" ||
                extWithoutDot == "rmvb" ||
                extWithoutDot == "3gp" ||
                extWithoutDot == "mkv")
            {
                return true;
            }
            return false;
        }


        public static bool IsIp(string ip)
        {
            if (string.IsNullOrEmpty(ip))
            {
                return false;
            }
            // Anchored dotted-quad IPv4 only. Each part must be 0 to 255 with no leading zero, so
            // a part of "256" or "01" fails.
            Regex reg =
                new Regex(
                    @"^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$");
            // Surrounding whitespace is trimmed before matching.
            if (ip != "" && reg.IsMatch(ip.Trim()))
                return true;
            return false;
        }

        public static bool IsUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }
            // The pattern is not anchored, so any text that merely contains a scheme such as http,
            // https, ftp or file followed by "://" and a body counts as a URL.
            Regex reg = new Regex(@"(?<url>(https?|http?|ftp|file)://([-A-Za-z0-9+&@#/%?=~_|!:,.;]+[-A-Za-z0-9+&@#/%=~_|]))");
            if (url != "" && reg.IsMatch(url.Trim()))
                return true;
            return false;
        }

        public static bool IsEmail(string email)
        {
            if (string.IsNullOrEmpty(email))
            {
                return false;
            }
            // The pattern is not anchored, so a matching substring anywhere is enough. It needs at
            // least one dot in the domain and a letters-only ending.
            Regex reg = new Regex(@"(\w+\.)*\w+@(\w+\.)+[A-Za-z]+");
            if (email != "" && reg.IsMatch(email.Trim()))
                return true;
            return false;
        }

        public static string GetValidUrl(string url)
        {
            // Uses the same pattern as IsUrl. The last character must come from a set without '.',
            // ',', ';', ':', '!' or '?', so trailing sentence punctuation is left out of the
            // result.
            Regex reg = new Regex(@"(?<url>(https?|http?|ftp|file)://([-A-Za-z0-9+&@#/%?=~_|!:,.;]+[-A-Za-z0-9+&@#/%=~_|]))");
            // Only the first URL-like substring is taken. A null url throws ArgumentNullException
            // to the caller.
            Match match = reg.Match(url);
            if (match != null && match.Success)
                return match.Result("${url}");
            // No match gives an empty string rather than null.
            return string.Empty;
        }

        public static bool OpenBrowser(string url)
        {
            try
            {
                // The default command for the http protocol is read from HKEY_CLASSES_ROOT and
                // used to find the browser executable.
                var key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"http\shell\open\command\");
                if (key != null)
                {
                    //获取默认浏览器地址，带参数"%1"（其中包括双引号）
                    string s = key.GetValue("").ToString();
                    //去除双引号和参数，获取浏览器地址
                    string browserPath = null;
                    // For a quoted command, the executable is the text between the first two
                    // quotes.
                    if (s.StartsWith("\""))
                    {
                        // The second quote is searched from index 1, so the opening quote is not
                        // counted.
                        browserPath = s.Substring(1, s.IndexOf('\"', 1) - 1);
                    }
                    else
                    {
                        // For an unquoted command, the executable runs up to the first space.
                        // Without a space, IndexOf returns -1, Substring throws, and the catch
                        // fallback runs.
                        browserPath = s.Substring(0, s.IndexOf(" "));
                    }

                    // The URL is wrapped in quotes and inner quotes become %22, so it reaches the
                    // browser as one argument. Null or empty is passed as is.
                    string arguments = string.IsNullOrEmpty(url) ? url : "\"" + url.Replace("\"", "%22") + "\"";
                    //打开默认浏览器
                    return System.Diagnostics.Process.Start(
                        new System.Diagnostics.ProcessStartInfo(browserPath, arguments)
                        {
                            UseShellExecute = false,
                            CreateNoWindow = true
                        }) != null;
                }
                // With no http handler registered, the shell "Open with" dialog is shown for the
                // URL, and true is still returned.
                System.Diagnostics.Process.Start("rundll32.exe", "shell32,OpenAs_RunDLL " + url);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log.Error("打开路径报错", ex);
                // The same fallback runs after any error. It is outside a try, so an exception
                // here reaches the caller.
                System.Diagnostics.Process.Start("rundll32.exe", "shell32,OpenAs_RunDLL " + url);
                return true;
            }
        }

        public static void SendBehaviorCode(string code)
        {
            // The code is passed to Messenger.Default.Send together with
            // UIElementService.BehaviorCodeProperty. No checks are made, so null or empty codes
            // are sent as given.
            Messenger.Default.Send(code, UIElementService.BehaviorCodeProperty);
        }
    }
}
