using System.Collections.ObjectModel;
using MireRa.DrawingBoard.Core.Model;

namespace MireRa.DrawingBoard.Model
{
    /// <summary>
    /// Entries of the "more" sub menu (layer and similar commands) that MoreSubMenu binds to.
    /// </summary>
    public class MoreSubModel : ObservableCollection<SubModel>
    {
    }
}
