/*
 * Tests the system manager's command-line entry point and its argument parser. The firewall test
 * copies the main program's exe into a temp folder whose name contains a space and passes the
 * percent-escaped path to Main twice. It then expects exactly one enabled rule for the unescaped
 * path, so the second call must not add a duplicate. The parser tests fix how switches, values,
 * separators and loose words are read.
 */
using System;
using System.IO;
using MireRa.SystemManager;
using Xunit;

namespace MireRa.Tests
{
    public class SystemManagerTests
    {
        [Fact]
        public void FireWallAdd_AddsOneRuleForTheUnescapedPath()
        {
            // The main program's file (its description blank, as the build writes it) gets the rule name ClearNetFwRule looks for.
            string dir = Path.Combine(Path.GetTempPath(), "sysmgr-" + Guid.NewGuid().ToString("N"), "with space");
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "MireRaApp.exe");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MireRaApp.exe"), path);
            // EscapeDataString turns the space into %20, so Main must unescape the argument before
            // the rule can match the real path.
            string[] args = { "-fireWallAdd", Uri.EscapeDataString(path) };

            Assert.Equal(0, Program.Main(args));
            Assert.Equal(0, Program.Main(args));

            var rule = FireWallHelper.NetFwSearchAd(path);
            Assert.NotNull(rule);
            Assert.True(rule.Enabled);
            Assert.Equal("互动课堂", rule.Name);
            Assert.Equal(1, FireWallHelper.NetFwRuleCount(path));
            Directory.Delete(Path.GetDirectoryName(dir), true);
        }

        [Fact]
        public void Parse_ReadsEveryArgumentForm()
        {
            // Traced by the assertions: "-a=b=c" splits at the first '=' giving b=c; "-d e" pairs;
            // "\f" followed by a switch becomes "true"; a lone "=" between "-g" and "h" is
            // skipped; only "loose" lands in Params.
            var result = CommandLine.Parse(new[] { "-a=b=c", "loose", "-d", "e", "\\f", "-g", "=", "h", " " });

            Assert.Equal("b=c", result.ArgPairs["a"]);
            Assert.Equal("e", result.ArgPairs["d"]);
            Assert.Equal("true", result.ArgPairs["f"]);
            Assert.Equal("h", result.ArgPairs["g"]);
            Assert.Equal(new[] { "loose" }, result.Params);
        }

        [Fact]
        public void Parse_KeepsTrailingSwitchAndRepeatedSwitch()
        {
            // A repeated switch keeps its last value, and a switch at the end with nothing after
            // it becomes "true".
            var result = CommandLine.Parse(new[] { "-a", "1", "-a", "2", "-b" });

            Assert.Equal("2", result.ArgPairs["a"]);
            Assert.Equal("true", result.ArgPairs["b"]);
        }
    }
}
