/*
 * Checks how CommandLine.Parse pairs names with values and rejects a repeated name.
 */
using System;
using Syromex.ScreenRecorder;
using Xunit;

namespace Syromex.Tests
{
    public class CommandLineTests
    {
        [Fact]
        public void ParsePairsSwitchesAndSkipsStrays()
        {
            CommandArgs parsed = CommandLine.Parse(new[] { "stray", "-L", "ENG", "--S", "-T", "5", "x", "-V" });

            Assert.Equal("ENG", parsed.ArgPairs["L"]);
            // --S is followed by another switch, so it is expected to hold "true"; the trailing -V
            // has nothing after it and is expected to be absent.
            Assert.Equal("true", parsed.ArgPairs["S"]);
            Assert.Equal("5", parsed.ArgPairs["T"]);
            Assert.False(parsed.ArgPairs.ContainsKey("V"));
            Assert.Equal(3, parsed.ArgPairs.Count);
        }

        [Fact]
        public void RepeatedNameThrows()
        {
            Assert.Throws<ArgumentException>(() => CommandLine.Parse(new[] { "-L", "ENG", "-L", "DEU" }));
        }
    }
}
