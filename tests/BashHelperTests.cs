/*
 * Runs real bash commands through BashHelper and DummyHelper.SetSystemTime and records what comes
 * back. The static constructor puts stubs/ first on PATH once for the class. Each instance
 * constructor points the static handlers at two fresh lists, and Dispose clears the handlers
 * again. Because xUnit builds a new instance for every test, each test starts with empty lists.
 * Any line that arrives with a token other than the current field is recorded as "wrong token", so
 * the asserts also check the token.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace eDummy.Common.Tests
{
    // BashHelper's handlers are static: every test that sets them stands in this one class.
    public class BashHelperTests : IDisposable
    {
        private readonly List<string> output = new List<string>();
        private readonly List<string> errors = new List<string>();
        /// <summary>
        /// Tests of helpers that take no token set this to Guid.Empty, so those helpers are
        /// expected to hand Guid.Empty to the handlers.
        /// </summary>
        private Guid token = Guid.NewGuid();

        static BashHelperTests()
        {
            // stubs/ goes first on PATH, so that no test reaches the real systemctl or date -s.
            var stubs = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "stubs"));
            if (!File.Exists(Path.Combine(stubs, "date")) || !File.Exists(Path.Combine(stubs, "systemctl")))
                throw new InvalidOperationException("stubs/ not found at " + stubs);
            // The ":" separator is the Unix PATH form.
            Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        public BashHelperTests()
        {
            // Output and error events can arrive on thread-pool threads, so each list is locked
            // while it is added to.
            BashHelper.DataRecieveHandler = (e, t) => { if (e.Data != null) lock (output) output.Add(t == token ? e.Data : "wrong token"); };
            BashHelper.ErrorRecieveHandler = (e, t) => { if (e.Data != null) lock (errors) errors.Add(t == token ? e.Data : "wrong token"); };
        }

        public void Dispose()
        {
            BashHelper.DataRecieveHandler = null;
            BashHelper.ErrorRecieveHandler = null;
        }

        [Fact]
        public async Task ExecuteCommandHandsOnOutputAndErrorsWithTheTokenAndReturnsTheExitCode()
        {
            // This writes two stdout lines and one stderr line, then exits with 3, which must come
            // back as the result.
            var code = await BashHelper.ExecuteCommand("echo one; echo two; echo bad >&2; exit 3", token);

            Assert.Equal(3, code);
            Assert.Equal(new[] { "one", "two" }, output);
            Assert.Equal(new[] { "bad" }, errors);
        }

        [Fact]
        public async Task ExecuteCommandWithReturnGivesStdoutOrElseStderr()
        {
            Assert.Equal("out\n", BashHelper.ExecuteCommandWithReturn("echo out"));
            // When stderr has text it is returned, even though stdout also printed.
            Assert.Equal("bad\n", BashHelper.ExecuteCommandWithReturn("echo out; echo bad >&2"));

            // More on stderr than its pipe holds, written before stdout closes.
            var full = Task.Run(() => BashHelper.ExecuteCommandWithReturn("printf %100000s bad >&2; echo out"));
            // printf pads "bad" to 100000 characters with no newline, so the length must be exact;
            // the 20-second limit makes a stuck read fail instead of hanging the run.
            Assert.Equal(100000, (await full.WaitAsync(TimeSpan.FromSeconds(20))).Length);
        }

        [Fact]
        public void RestartServiceRestartsTheNamedUnit()
        {
            token = Guid.Empty;
            BashHelper.RestartService("my-unit@1.service");

            // This expects the systemctl found first on PATH to print its arguments as one stdout
            // line.
            Assert.Equal(new[] { "restart my-unit@1.service" }, output);
        }

        [Theory]
        [InlineData("")]
        [InlineData("estation'; echo ran; '")]
        public void RestartServiceRefusesABadUnitNameAndRunsNothing(string service)
        {
            // Both cases must throw before any process starts, so nothing reaches the output list.
            Assert.Throws<ArgumentException>(() => BashHelper.RestartService(service));

            Assert.Empty(output);
        }

        [Fact]
        public void SetSystemTimeHandsTheDateToDate()
        {
            token = Guid.Empty;
            DummyHelper.SetSystemTime(new DateTime(2031, 2, 3, 4, 5, 6));

            // Only pieces of the line are checked, so weekday, zone and day padding in date's
            // output don't matter.
            var line = Assert.Single(output);
            Assert.Contains("Feb", line);
            Assert.Contains("3 04:05:06", line);
            Assert.Contains("2031", line);
        }
    }
}
