/*
 * Event parameter kinds numbered from 1, so the value 0 matches no member.
 */
#region 命名空间
using System.Windows;

#endregion

namespace MireRa.CommonUtils
{
    #region 事件参数定义
    /// <summary>
    /// 事件参数
    /// </summary>
    public enum EventPar
    {
        Thumbnail = 1,
        Remark,
        Property,

        Scale,
        Slider,
        HScale
    }
    #endregion
}
