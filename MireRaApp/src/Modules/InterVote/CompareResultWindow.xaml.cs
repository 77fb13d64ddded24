/*
 * Fills a list with one row per answering round on a board page. Each row gives, for every option,
 * how many students' answers included it. The options come from the page's first question, and the
 * counts come from each round's stored votes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace MireRa.Modules.InterVote
{
    /// <summary>
    /// 答题对比：一页白板上各轮答题中每个选项的人数，一轮一行。
    /// </summary>
    public partial class CompareResultWindow : Window
    {
        public CompareResultWindow(Guid pageGuid)
        {
            InitializeComponent();
            var board = StudentAnswerManage.Instance.GetBoardAnswerData(pageGuid);
            // With no data for the page, the list stays empty.
            if (board == null || board.SingleQuesionAnswerModelList.Count == 0)
            {
                return;
            }
            var numbers = board.SingleQuesionAnswerModelList[0].AnswerOptionList.Select(o => o.Number).ToList();
            var rows = new List<object>();
            foreach (var round in board.SingleTimeVoteDataModelList)
            {
                // For example, a round 2 in which five answers contain "A" gives the title 第2次 and
                // the entry A：5人.
                rows.Add(new
                {
                    Title = string.Format("第{0}次", round.AnswerTimes),
                    Options = numbers.Select(n => string.Format("{0}：{1}人", n, round.StudentVoteModelList.Count(v => v.VoteResult.OriginVoteResult.Contains(n)))).ToList()
                });
            }
            listRounds.ItemsSource = rows;
        }

        /// <summary>
        /// 关闭对比窗口（移动讲台也可要求关闭）
        /// </summary>
        public void CloseWin()
        {
            Close();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseWin();
        }
    }
}
