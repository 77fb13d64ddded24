/*
 * Cancels a horizontal scale on the caret of a text box or password box. It reaches the caret
 * element through non-public members and gives it the inverse scale. Both overloads follow the
 * same path and return true only when the transform is applied.
 */
using System;
using System.Reflection;
using System.Windows.Controls;
using MireRa.CommonUtils.Logger;
using System.Windows;
using System.Windows.Media;

namespace MireRa.Controls
{
    public class TextBoxUtils
    {
        public static bool SetControlScale(TextBox rtb, double scale)
        {
            // A zero scale would make 1 / scale infinite, so it is refused before any lookup.
            if (scale == 0)
            {
                return false;
            }

            try
            {
                // If a member is not found, GetProperty or GetField returns null and the chained
                // call throws. The catch below logs that exception and returns false.
                var selection = rtb.GetType().GetProperty("Selection", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(rtb, null);  //rtb未公开的Selection属性
                if (selection == null)
                {
                    return false;
                }

                var caret_element = selection.GetType().GetProperty("CaretElement", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(selection, null); //Selection下未公开的CaretElement属性
                if (caret_element == null)
                {
                    return false;
                }

                var caret = caret_element.GetType().GetField("_caretElement", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(caret_element) as UIElement;  //CaretElement下去掉缓存(公开方法)，有点存为从私有字段直接获取
                if (caret == null)
                {
                    return false;
                }

                // With scale 2 the caret is squeezed to half its width, so under an outer
                // horizontal scale of 2 it keeps its own width.
                caret.RenderTransform = new ScaleTransform(1 / scale, 1); //设置mark的缩放比
            }
            catch (Exception ex)
            {
                Log.Error(ex);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Uses the same lookup and inverse scale as the TextBox overload, applied to a
        /// PasswordBox.
        /// </summary>
        public static bool SetControlScale(PasswordBox rtb, double scale)
        {
            if (scale == 0)
            {
                return false;
            }

            try
            {
                var selection = rtb.GetType().GetProperty("Selection", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(rtb, null);  //rtb未公开的Selection属性
                if (selection == null)
                {
                    return false;
                }

                var caret_element = selection.GetType().GetProperty("CaretElement", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(selection, null); //Selection下未公开的CaretElement属性
                if (caret_element == null)
                {
                    return false;
                }

                var caret = caret_element.GetType().GetField("_caretElement", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(caret_element) as UIElement;  //CaretElement下去掉缓存(公开方法)，有点存为从私有字段直接获取
                if (caret == null)
                {
                    return false;
                }

                caret.RenderTransform = new ScaleTransform(1 / scale, 1); //设置mark的缩放比
            }
            catch (Exception ex)
            {
                Log.Error(ex);

                return false;
            }

            return true;
        }
    }
}
