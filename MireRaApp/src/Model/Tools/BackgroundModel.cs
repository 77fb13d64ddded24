using MireRa.CommonUtils;
using System.Collections.ObjectModel;

namespace MireRa.Model.Tools
{
    /// <summary>
    /// 背景模型
    /// </summary>
    public class BackgroundModel : ObservableCollection<ThumbModel>
    {
    }

}
