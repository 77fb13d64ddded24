using System.Windows;
using System.Windows.Controls;

using MireRa.Core;
using MireRa.Controls.Trees;
using MireRa.Model;
using MireRa.TaskService.ClassroomTask;

using ClassUser = MireRa.Model.User;

namespace MireRa.Modules.Teaching
{
    /// <summary>
    /// 章节树
    /// </summary>
    public class TeachingChapterTree : ObjTreeView<TeachingChapter>
    {
       
    }
}
