using System.Collections.Generic;
using BelraTro.MireRa.Communication.Data.Command;
using Xunit;

namespace MireRa.Tests
{
    /// <summary>
    /// The main program's target names (BelraTro.MireRa.Communication.Data aliases) against the commands' targeting rule.
    /// </summary>
    public class CommandTargetNamesTests
    {
        [Fact]
        public void WritingCollectToAllTerminalKindsReachesEveryStudent()
        {
            // WritingCollector ORs the terminal kinds together; the result must still mean "everyone".
            var command = new StudentWritingCollectCommand
            {
                CommandTargetType = CommandTargetType.TeacherTerminal | CommandTargetType.StudentTerminal | CommandTargetType.StudentPc
            };

            Assert.True(command.IsNeedToResponseCommand("17"));
        }

        [Fact]
        public void SpecificLockScreenReachesOnlyListedStudents()
        {
            var command = new LockScreenCommand { CommandTargetType = CommandTargetType.Specific, CommandTargetList = new List<string> { "3" } };

            Assert.True(command.IsNeedToResponseCommand("3"));
            Assert.False(command.IsNeedToResponseCommand("4"));
        }
    }
}
