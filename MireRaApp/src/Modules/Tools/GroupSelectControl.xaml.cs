/*
 * Rolls random names from its group every 60 ms for 30 ticks, about 1.8 seconds, and the last name
 * left showing is the pick. IsGSSelecting on the group stays true while the names roll.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;

namespace MireRa.Modules.Tools
{
    /// <summary>
    /// 分组挑人中的一个小组：Start 后滚动组内学生姓名，停在随机挑中的学生上。
    /// iswait 为 true 时先等待，分组挑人窗口的计时器逐个放行，使各组依次开始滚动。
    /// DataContext 为小组（GroupModel）。
    /// </summary>
    public partial class GroupSelectControl : UserControl
    {
        /// <summary>
        /// 滚动的次数，每次 60 毫秒
        /// </summary>
        private const int RollTicks = 30;

        /// <summary>
        /// One Random shared by all groups, so controls started together do not draw the same
        /// sequence from equal clock seeds.
        /// </summary>
        private static readonly Random random = new Random();

        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(60) };
        private int ticks;

        /// <summary>
        /// 是否还在等待开始滚动
        /// </summary>
        public bool iswait;

        public GroupSelectControl()
        {
            InitializeComponent();
            timer.Tick += Timer_Tick;
        }

        /// <summary>
        /// 开始挑人；组内没有学生时不动
        /// </summary>
        public void Start()
        {
            var group = DataContext as GroupModel;
            // With no group or no students there is nothing to pick from, and IsGSSelecting is
            // left unset.
            if (group == null || group.Students.Count == 0)
            {
                return;
            }
            group.IsGSSelecting = true;
            ticks = 0;
            timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Waiting ticks are not counted, so each group gets its full 30 rolls after it is
            // released.
            if (iswait)
            {
                return;
            }
            var group = DataContext as GroupModel;
            var students = group.Students.ToList();
            txtName.Text = students[random.Next(students.Count)].Name;
            if (++ticks >= RollTicks)
            {
                timer.Stop();
                group.IsGSSelecting = false;
            }
        }
    }
}
