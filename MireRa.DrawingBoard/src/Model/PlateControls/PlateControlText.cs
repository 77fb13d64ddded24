/*
 * Builds a fresh table of default prompt texts for empty placeholders, one for each type: title,
 * subtitle, content, image and media, each reading like "click here to add …".
 */
namespace MireRa.DrawingBoard.Model.PlateControls {

    public class PlateControlText {
        /// <summary>
        /// Public and mutable; each PlateControlText instance owns its own dictionary, so editing
        /// one instance's prompts does not affect another's.
        /// </summary>
        public System.Collections.Generic.Dictionary<PlateControlType, string> controlTextList;

        public PlateControlText() {
            controlTextList = new System.Collections.Generic.Dictionary<PlateControlType, string>();
            controlTextList.Add(PlateControlType.Title, "单击此处添加标题文本");
            controlTextList.Add(PlateControlType.SubTitle, "单击此处添加副标题文本");
            controlTextList.Add(PlateControlType.Content, "单击此处添加文本");
            controlTextList.Add(PlateControlType.Image, "单击此处添加图片");
            controlTextList.Add(PlateControlType.Media, "单击此处添加视频");
        }
    }
}
