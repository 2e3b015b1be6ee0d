using System;
using System.Collections.Generic;
using System.Text;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using Xunit;

namespace TalbeVik.Tests
{
    /// <summary>The start framework: where AddFirst/AddBefore/AddAfter/AddLast put elements and sections, and the order they run in.</summary>
    public class InitTests
    {
        static readonly SeverityTraceSource Trace = new SeverityTraceSource("InitTests", register: false);

        static InitElement Step(List<string> log, string name, Action extra = null)
            => new InitElement(Trace, new InitTimer(), name, p => { log.Add(name); extra?.Invoke(); });

        [Fact]
        public void ElementsAndSectionsRunInTheOrderTheyWereAddedAround()
        {
            var log = new List<string>();
            var app = new InitSection("App");
            var inner = new InitSection("Inner");
            app.AddLast(Step(log, "A"));
            app.AddLast(Step(log, "D"));
            app.AddBefore("D", Step(log, "B"));
            app.AddAfter("B", inner);
            app.AddFirst(Step(log, "Start"));
            inner.AddLast(Step(log, "C1"));
            app.GetInitSection("Inner").AddLast(Step(log, "C2"));
            app.AddFinal(Step(log, "Final"));

            app.PerformInit(new InitParameters());

            Assert.Equal(new[] { "Start", "A", "B", "C1", "C2", "D", "Final" }, log);
            var text = new StringBuilder();
            app.Print(text);
            Assert.Contains("    Inner:" + Environment.NewLine + "        C1", text.ToString());
        }

        [Fact]
        public void FinalEntryRunsWhenAStepFailsAndTheFailureStillReachesTheCaller()
        {
            var log = new List<string>();
            var app = new InitSection("App");
            app.AddLast(Step(log, "Bad", () => throw new InvalidOperationException("boom")));
            app.AddLast(Step(log, "Skipped"));
            app.AddFinal(Step(log, "Final"));

            Assert.Throws<InvalidOperationException>(() => app.PerformInit(new InitParameters()));
            Assert.Equal(new[] { "Bad", "Final" }, log);
        }

        [Fact]
        public void AddAroundAMissingNameAddsNothing()
        {
            var log = new List<string>();
            var app = new InitSection("App");
            app.AddLast(Step(log, "A"));
            app.AddAfter("Nope", Step(log, "X"));
            app.AddBefore("Nope", Step(log, "Y"));

            app.PerformInit(new InitParameters());

            Assert.Equal(new[] { "A" }, log);
        }

        [Fact]
        public void ParametersComeBackOnlyAsTheTypeTheyWereStoredAs()
        {
            var parameters = new InitParameters();
            parameters.AddParameter("Port", 2324);
            parameters.AddParameter("Port", 2325);

            Assert.True(parameters.TryGetParameter("Port", out int port));
            Assert.Equal(2325, port);
            Assert.False(parameters.TryGetParameter("Missing", out string missing));
            Assert.Null(missing);
            Assert.Throws<InvalidCastException>(() => parameters.TryGetParameter("Port", out long _));
            var text = new StringBuilder();
            parameters.Print(text);
            Assert.Equal("Port: (System.Int32) 2325" + Environment.NewLine, text.ToString());
        }
    }
}
