namespace MireRa.DrawingBoard.Model
{
    /// <summary>
    /// The animations chosen for one item, by name: "无" where it has none of that kind.
    /// </summary>
    public class AnimationNameModel
    {
        public string ShowUpName { get; set; } = "无";

        public string StressName { get; set; } = "无";

        public string DisapperName { get; set; } = "无";
    }
}
