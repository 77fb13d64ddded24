/*
 * Keeps the class's quick-answer (vote) results for a lesson in one shared instance, grouped by
 * board page and by round. AddSingleBoardVote opens a new round on a page and makes that page
 * current. SetStudentAnswer then records each incoming answer against the current page's latest
 * round, maps its digits to option labels and updates the per-option student lists.
 * NotifyMobileCommand reports the answering stage to the mobile controller. The model classes
 * above hold the page, round, question and option data that this manager fills in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MireRa.Common;
using MireRa.CommonUtils;
using MireRa.Model.InterVote;
using MireRa.RemoteControl;
using BelraTro.MireRa.Communication.Data.Command;
using AppContext = MireRa.Framework.AppContext;

namespace MireRa.Modules.InterVote
{
    /// <summary>
    /// 学生答题的阶段
    /// </summary>
    public enum AnswerState
    {
        BeforeAnswer,
        Answering,
        AfterAnswer
    }

    /// <summary>
    /// 一页白板上的答题：答了几轮、题目与选项统计、每轮的学生投票
    /// </summary>
    public class SingleBoardAnswerModel
    {
        /// <summary>
        /// 白板页的 PageGuid
        /// </summary>
        public string BoardId { get; set; }

        /// <summary>
        /// 已答题的轮数（最多 3 轮）
        /// </summary>
        public int AnswerTimes { get; set; }

        /// <summary>
        /// 本页的题目，选项统计为最近一轮的
        /// </summary>
        public List<SingleQuesionAnswerModel> SingleQuesionAnswerModelList { get; set; } = new List<SingleQuesionAnswerModel>();

        /// <summary>
        /// 每轮的投票，第 n 轮在下标 n-1
        /// </summary>
        public List<SingleTimeAnswerModel> SingleTimeVoteDataModelList { get; set; } = new List<SingleTimeAnswerModel>();
    }

    /// <summary>
    /// 一轮答题：题型和全班学生的投票
    /// </summary>
    public class SingleTimeAnswerModel
    {
        public int AnswerTimes { get; set; }

        public QuestionTypes VoteQuestionType { get; set; }

        public List<StudentVoteModel> StudentVoteModelList { get; set; } = new List<StudentVoteModel>();

        /// <summary>
        /// 答对的学生占全班的比例（0～1）
        /// </summary>
        public double AvgPercent { get; set; }
    }

    /// <summary>
    /// 一道题：选项与正确答案（选项编号排好序连成的串）
    /// </summary>
    public class SingleQuesionAnswerModel
    {
        public List<AnswerOption> AnswerOptionList { get; set; } = new List<AnswerOption>();

        public string CorrectAnswer { get; set; } = string.Empty;
    }

    /// <summary>
    /// 一个选项：编号、是否正确答案、选它的学生、统计图中柱子的高度
    /// </summary>
    public class AnswerOption : ObservableObject
    {
        public string Number { get; set; }

        private bool isRight;
        public bool IsRight
        {
            get { return isRight; }
            set
            {
                if (isRight == value) return;
                isRight = value;
                OnPropertyChanged("IsRight");
            }
        }

        public List<StudentModel> ResultDataList { get; set; } = new List<StudentModel>();

        private int itemHeight;
        public int ItemHeight
        {
            get { return itemHeight; }
            set
            {
                if (itemHeight == value) return;
                itemHeight = value;
                OnPropertyChanged("ItemHeight");
            }
        }
    }

    /// <summary>
    /// 答题列表中选中的一次答题
    /// </summary>
    public class AnswerTimeResult
    {
    }

    /// <summary>
    /// 全班快速答题（投票）的数据：按白板页记下每轮每个学生的答案并统计各选项。
    /// </summary>
    public class StudentAnswerManage
    {
        /// <summary>
        /// This is the single shared instance, and the private constructor keeps others from being
        /// created.
        /// </summary>
        public static readonly StudentAnswerManage Instance = new StudentAnswerManage();

        private StudentAnswerManage()
        {
        }

        /// <summary>
        /// 本节课各页的答题
        /// </summary>
        public List<SingleBoardAnswerModel> SingleBoardAnswerModelList { get; private set; } = new List<SingleBoardAnswerModel>();

        public AnswerState CurrentAnswerState { get; set; }

        public int CurrentAnswerTimes { get; set; }

        public int CurrentQuesOptionNum { get; set; }

        public QuestionTypes CurrentQuestionType { get; set; }

        /// <summary>
        /// 发给学生的白板编号
        /// </summary>
        public int CurrentRelevantBoardID { get; set; }

        /// <summary>
        /// 正在答题的白板页
        /// </summary>
        public string CurrentVoteId { get; private set; }

        public bool ExistVote(string boardId)
        {
            var board = GetBoardAnswerData(boardId);
            // A page counts as having a vote only once at least one round has been started on it.
            return board != null && board.AnswerTimes > 0;
        }

        public SingleBoardAnswerModel GetBoardAnswerData(string boardId)
        {
            return SingleBoardAnswerModelList.FirstOrDefault(b => b.BoardId == boardId);
        }

        public SingleBoardAnswerModel GetBoardAnswerData(Guid boardId)
        {
            // Guid.ToString gives the same text that AddSingleBoardVote stores as BoardId, so both
            // overloads find the same page.
            return GetBoardAnswerData(boardId.ToString());
        }

        /// <summary>
        /// 某页第 answerTimes 轮的投票，没有时为 null
        /// </summary>
        public SingleTimeAnswerModel GetTimeAnswerData(string boardId, int answerTimes)
        {
            var board = GetBoardAnswerData(boardId);
            // Matches on the round number itself, not on the list position.
            return board == null ? null : board.SingleTimeVoteDataModelList.FirstOrDefault(t => t.AnswerTimes == answerTimes);
        }

        public SingleTimeAnswerModel GetTimeAnswerData(Guid boardId, int answerTimes)
        {
            return GetTimeAnswerData(boardId.ToString(), answerTimes);
        }

        /// <summary>
        /// 在某页开始新一轮答题：全班学生各一条空投票，题目的选项按题型编号（字母、数字或“对/错”），
        /// 选项统计清零，已设的正确答案保留。
        /// </summary>
        public void AddSingleBoardVote(Guid pageGuid, QuestionTypes type, int questionNum, int optionNum)
        {
            var boardId = pageGuid.ToString();
            var board = GetBoardAnswerData(boardId);
            if (board == null)
            {
                board = new SingleBoardAnswerModel { BoardId = boardId };
                SingleBoardAnswerModelList.Add(board);
            }
            // Rounds are numbered from 1 on each page, so the first call on a page gives round 1.
            board.AnswerTimes++;

            var round = new SingleTimeAnswerModel { AnswerTimes = board.AnswerTimes, VoteQuestionType = type };
            // Every student of the current class gets an empty vote up front; with no current
            // class, the round starts with no votes.
            var students = ClassModel.CurrentClass == null ? Enumerable.Empty<StudentModel>() : ClassModel.CurrentClass.StudentCollectionModel.StudentInfo;
            foreach (var student in students)
            {
                round.StudentVoteModelList.Add(new StudentVoteModel { Student = student });
            }
            board.SingleTimeVoteDataModelList.Add(round);

            var numbers = GetOptionNumbers(type, optionNum);
            var questions = new List<SingleQuesionAnswerModel>();
            for (int i = 0; i < questionNum; i++)
            {
                // Each question's correct answer is carried over by position from the previous
                // round, so it survives a new round; questions beyond the old count start with
                // none.
                var correct = i < board.SingleQuesionAnswerModelList.Count ? board.SingleQuesionAnswerModelList[i].CorrectAnswer : string.Empty;
                // Options whose label occurs in the correct answer are marked right; with the
                // correct answer "AC" and four options, A and C are right.
                questions.Add(new SingleQuesionAnswerModel
                {
                    CorrectAnswer = correct,
                    AnswerOptionList = numbers.Select(n => new AnswerOption { Number = n, IsRight = !string.IsNullOrEmpty(correct) && correct.Contains(n) }).ToList()
                });
            }
            // The question list is replaced, so the per-option student lists start empty for the
            // new round.
            board.SingleQuesionAnswerModelList = questions;

            // These fields make this page and round the target of later SetStudentAnswer calls.
            CurrentVoteId = boardId;
            CurrentAnswerTimes = board.AnswerTimes;
            CurrentQuestionType = type;
            CurrentQuesOptionNum = optionNum;
        }

        /// <summary>
        /// 记下学生在当前一轮的答案（后交的覆盖先交的），更新各选项的学生，并发出 GetVoteEvent。
        /// 答案中的数字是选项序号：判断题从 0 起，其余从 1 起。
        /// </summary>
        public void SetStudentAnswer(StudentModel student, string voteResult)
        {
            var board = GetBoardAnswerData(CurrentVoteId);
            if (board == null || board.SingleQuesionAnswerModelList.Count == 0)
            {
                return;
            }
            // Only the page's latest round receives answers.
            var round = board.SingleTimeVoteDataModelList.FirstOrDefault(t => t.AnswerTimes == board.AnswerTimes);
            if (round == null)
            {
                return;
            }
            var vote = round.StudentVoteModelList.FirstOrDefault(v => v.Student != null && v.Student.Id == student.Id);
            // A student who is missing from the round's list is added rather than ignored.
            if (vote == null)
            {
                vote = new StudentVoteModel { Student = student };
                round.StudentVoteModelList.Add(vote);
            }

            // Digits are read against the first question's options only.
            var options = board.SingleQuesionAnswerModelList[0].AnswerOptionList;
            var answer = new StringBuilder();
            foreach (var c in voteResult ?? string.Empty)
            {
                // For a choice question, "13" maps '1' to index 0 and '3' to index 2, giving "AC"
                // with letter options; for true-or-false, '0' gives 对 and '1' gives 错. Characters
                // that are not digits, or that fall outside the options, are kept unchanged.
                int index = char.IsDigit(c) ? (round.VoteQuestionType == QuestionTypes.TrueOrFalse ? c - '0' : c - '1') : -1;
                answer.Append(index >= 0 && index < options.Count ? options[index].Number : c.ToString());
            }
            // VoteResult keeps the raw text as received, while OriginVoteResult holds the mapped
            // labels after Utility.OrderString.
            vote.VoteResult.VoteResult = voteResult ?? string.Empty;
            vote.VoteResult.OriginVoteResult = Utility.OrderString(answer.ToString());

            foreach (var option in options)
            {
                // Removing the student from every option first means a resubmission moves them to
                // their new options instead of counting them twice.
                option.ResultDataList.RemoveAll(s => s.Id == student.Id);
                if (vote.VoteResult.OriginVoteResult.Contains(option.Number))
                {
                    option.ResultDataList.Add(student);
                }
            }

            // The event carries the current page id.
            AppContext.EventFacade.GetEvent<GetVoteEvent>().Publish(CurrentVoteId);
        }

        /// <summary>
        /// 把答题阶段告诉移动讲台
        /// </summary>
        public void NotifyMobileCommand(AnswerState state)
        {
            // The recorder flag is on only while students are answering.
            ClassStatusInfoRecorder.CurrentRecorder.IsInteractiveVote = state == AnswerState.Answering;
            var data = new TeacherNotifyCommandData
            {
                Command = TeacherNotifyOperType.NotifyStudentAnswerState,
                CommandParams = new { AnswerState = (int)state, AnswerTimes = CurrentAnswerTimes }
            };
            // The command travels as the UTF-8 bytes of its JSON, with the state as its integer
            // value and the current round number.
            MobilePlatformController.Instance.NotifyRemoteController(Encoding.UTF8.GetBytes(JsonHelper.Serialize(data)), true);
        }

        /// <summary>
        /// 选项编号：判断题为“对”“错”，按数字作答的为 1、2…，其余为 A、B…
        /// </summary>
        private static List<string> GetOptionNumbers(QuestionTypes type, int optionNum)
        {
            if (type == QuestionTypes.TrueOrFalse)
            {
                // True-or-false always has two options, whatever optionNum says.
                return new List<string> { "对", "错" };
            }
            bool byNumber = type == QuestionTypes.ChoiceByNumber || type == QuestionTypes.MultipleChoiceByNumber;
            // For example, optionNum 4 gives 1, 2, 3, 4 for the numbered types and A, B, C, D
            // otherwise; optionNum 0 gives no options.
            return Enumerable.Range(0, optionNum).Select(i => byNumber ? (i + 1).ToString() : ((char)('A' + i)).ToString()).ToList();
        }
    }
}
