using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using Xunit;

namespace PRIRORA.Severity.Tests
{
    public class SeverityTests
    {
        [Fact]
        public void LinesBelowTheSourceLevelAreFilteredAndTheRestGoToConsoleAndLogFile()
        {
            var dir = Path.Combine(Path.GetTempPath(), "severity-" + Guid.NewGuid());
            var baseDir = Path.Combine(dir, "base");
            var currentDir = Path.Combine(dir, "current");
            Directory.CreateDirectory(currentDir);
            var earlier = Path.Combine(currentDir, Process.GetCurrentProcess().ProcessName + "_x_20200101.log");
            File.WriteAllText(earlier, "earlier run");
            string archivable = null;
            var setter = Singleton<SeveritySetter>.Instance;
            setter.FileAvailableForArchiving += (s, e) => archivable = e.Path;
            var console = new StringWriter();

            setter.EarlyInit(baseDir, currentDir, "x");
            setter.LateInit(console);
            var trace = new SeverityTraceSource("Mixer", SourceLevels.Warning);
            trace.TraceEvent(TraceEventType.Information, 0, "hidden {0}", 1);
            trace.TraceEvent(TraceEventType.Error, 0, "fader {0} failed", 7);

            Assert.Equal(Path.Combine(baseDir, Path.GetFileName(earlier)), archivable);
            Assert.DoesNotContain("hidden", console.ToString());
            Assert.Contains("Error Mixer: fader 7 failed", console.ToString());
            var logFile = Assert.Single(Directory.GetFiles(currentDir));
            using (var reader = new StreamReader(new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                Assert.Contains("fader 7 failed", reader.ReadToEnd());
        }

        [Fact]
        public void UnregisteredSourceWritesNothing()
        {
            var console = new StringWriter();
            Singleton<SeveritySetter>.Instance.LateInit(console);
            new SeverityTraceSource("Designer", SourceLevels.All, false).TraceEvent(TraceEventType.Error, 0, "x");
            Assert.Equal("", console.ToString());
        }
    }
}
