/*
 * Codes the kind of material inserted on the board for the mobile lectern; 0 is none.
 */
namespace MireRa.Model
{
    /// <summary>
    /// 画板附加内容（插入的素材）类型，推送给移动讲台
    /// </summary>
    public enum BoardAdditionalContentType
    {
        None = 0,
        Image = 1,
        Media = 2,
        Flash = 3,
        Audio = 4,
        Word = 5,
        PPT = 6,
        Html = 7
    }
}
