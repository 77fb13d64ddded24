/*
 * Runs classroom tool logic without WPF. It covers vote recording and counting in
 * StudentAnswerManage, the no-repeat random pick of GlobalMethod.GetDifferentNum, and
 * MutualFuncHelper's choice of the running feature. The constructor makes sure AppContext has a
 * host, since a vote publishes an event through its facade. The singletons are shared across
 * tests, so each vote test uses a fresh board Guid.
 */
using System;
using System.Linq;
using MireRa.ClassManager.Model;
using MireRa.Common;
using MireRa.Core;
using MireRa.Framework;
using MireRa.Modules.InterVote;
using BelraTro.MireRa.Communication.Data.Command;
using Xunit;
using AppContext = MireRa.Framework.AppContext;

namespace MireRa.Tests
{
    /// <summary>
    /// The main program's classroom tools through their classes without WPF fields: vote statistics
    /// (StudentAnswerManage), random pick without repeats (GlobalMethod.GetDifferentNum) and the mutual
    /// exclusion of interactive features (MutualFuncHelper).
    /// </summary>
    public class ModulesToolsTests
    {
        /// <summary>
        /// Static, so instances created for parallel tests share one lock and cannot create two
        /// hosts.
        /// </summary>
        private static readonly object HostLock = new object();

        public ModulesToolsTests()
        {
            lock (HostLock)
            {
                if (AppContext.Current == null)
                    AppContext.Current = new AppHost();
            }
        }

        [Fact]
        public void VoteCountsEachStudentOnTheOptionsOfHisLatestAnswer()
        {
            // A fresh Guid keeps this test's votes apart from other boards held in the shared
            // singleton.
            var board = Guid.NewGuid();
            var manage = StudentAnswerManage.Instance;
            string published = null;
            Action<string> onVote = id => published = id;
            AppContext.EventFacade.GetEvent<GetVoteEvent>().Subscribe(onVote);
            // Four options, which read A to D in the assert below.
            manage.AddSingleBoardVote(board, QuestionTypes.MultipleChoiceByLetter, 1, 4);
            var student = new StudentModel { Id = "s1", Name = "Li" };

            // Digits become option letters in order: "31" gives "AC", since 1 is A and 3 is C.
            manage.SetStudentAnswer(student, "31");
            var vote = manage.GetTimeAnswerData(board, 1).StudentVoteModelList.Single();
            Assert.Equal("AC", vote.VoteResult.OriginVoteResult);
            Assert.Equal(board.ToString(), published);

            // A second answer replaces the student's first: only B holds an entry, and the vote
            // object read earlier now shows B, so it is updated in place.
            manage.SetStudentAnswer(student, "2");
            var options = manage.GetBoardAnswerData(board).SingleQuesionAnswerModelList[0].AnswerOptionList;
            Assert.Equal(new[] { "A", "B", "C", "D" }, options.Select(o => o.Number));
            Assert.Equal(new[] { 0, 1, 0, 0 }, options.Select(o => o.ResultDataList.Count));
            Assert.Equal("B", vote.VoteResult.OriginVoteResult);
            AppContext.EventFacade.GetEvent<GetVoteEvent>().Unsubscribe(onVote);
        }

        [Fact]
        public void TrueOrFalseVotesCountFromZeroAndAskingAgainKeepsTheRightAnswer()
        {
            var board = Guid.NewGuid();
            var manage = StudentAnswerManage.Instance;
            manage.AddSingleBoardVote(board, QuestionTypes.TrueOrFalse, 1, 2);
            manage.GetBoardAnswerData(board).SingleQuesionAnswerModelList[0].CorrectAnswer = "对";

            // Asking again on the same board adds a second answer time (AnswerTimes 2) and keeps
            // the "对" set as correct before.
            manage.AddSingleBoardVote(board, QuestionTypes.TrueOrFalse, 1, 2);
            // Here options count from zero, so "0" is the first option, which is 对.
            manage.SetStudentAnswer(new StudentModel { Id = "s2", Name = "Wang" }, "0");

            var data = manage.GetBoardAnswerData(board);
            Assert.Equal(2, data.AnswerTimes);
            Assert.True(data.SingleQuesionAnswerModelList[0].AnswerOptionList[0].IsRight);
            Assert.False(data.SingleQuesionAnswerModelList[0].AnswerOptionList[1].IsRight);
            Assert.Equal("对", manage.GetTimeAnswerData(board, 2).StudentVoteModelList.Single().VoteResult.OriginVoteResult);
        }

        [Fact]
        public void RandomPickNeverRepeatsEitherOfTheLastTwo()
        {
            // -1 marks that no pick has happened yet; it is never a valid index.
            int previous = -1, beforePrevious = -1;
            for (int i = 0; i < 60; i++)
            {
                int index = GlobalMethod.GetDifferentNum(5);
                Assert.InRange(index, 0, 4);
                Assert.NotEqual(previous, index);
                Assert.NotEqual(beforePrevious, index);
                beforePrevious = previous;
                previous = index;
            }

            // The last two picks of five are 0 and 1, then the group has two students online.
            while (previous + beforePrevious != 1)
            {
                beforePrevious = previous;
                previous = GlobalMethod.GetDifferentNum(5);
            }
            // Run with a timeout so a pick that cannot find an allowed number fails instead of
            // hanging; the result asserted is the older of the two previous picks.
            var pick = System.Threading.Tasks.Task.Run(() => GlobalMethod.GetDifferentNum(2));
            Assert.True(pick.Wait(5000));
            Assert.Equal(beforePrevious, pick.Result);
        }

        [Fact]
        public void OnlyAFeatureWithItsNetworkStartedIsTheRunningOne()
        {
            var helper = MutualFuncHelper.Instance;
            // Barrage only has its window open, while StudentAnswer has its network started, and
            // only the latter counts as running.
            helper.UpdateModulWinState(MutualFuncModule.Barrage, true);
            helper.UpdateModulNetState(MutualFuncModule.StudentAnswer, true);

            Assert.Equal(MutualFuncModule.StudentAnswer, helper.GetCurrentNetStartModule().FuncModule);

            // Clears both states so the shared singleton is left empty, and with nothing started
            // the lookup gives null.
            helper.UpdateModulNetState(MutualFuncModule.StudentAnswer, false);
            helper.UpdateModulWinState(MutualFuncModule.Barrage, false);
            Assert.Null(helper.GetCurrentNetStartModule());
        }
    }
}
