using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIRORA.UtilsLib.Platform;
using PRIRORA.UtilsLib.Platform.Composition;
using Xunit;

namespace PRIRORA.UtilsLib.Platform.Tests
{
    public interface IOrderedBootstrap { }

    public interface ISecondBootstrap { }

    public interface IFailingBootstrap { }

    public interface IStep { }

    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class SharedService { }

    /// <summary>Records the order in which composition builds things.</summary>
    public static class Log
    {
        public static readonly List<string> Entries = new List<string>();
        public static readonly List<SharedService> Services = new List<SharedService>();
    }

    [Export(typeof(IStep))]
    public sealed class FirstStep : ServerBootstrapComponent, IStep
    {
        public FirstStep() { Log.Entries.Add("step"); }
    }

    [Export(typeof(IStep))]
    public sealed class SecondStep : ServerBootstrapComponent, IStep
    {
        public SecondStep() { Log.Entries.Add("step"); }
    }

    /// <summary>An importer exported as a bootstrap component, as the program's parts write them.</summary>
    [Export(typeof(IOrderedBootstrap))]
    public sealed class StepsImporter : InitComponentImporter<IStep>, IOrderedBootstrap
    {
        [ImportingConstructor]
        private StepsImporter(SharedService service) { Log.Services.Add(service); }

        protected override void HandleImportsSatisfied()
        {
            Log.Entries.Add("imports satisfied: " + Components.Count());
        }
    }

    [Export(typeof(ISecondBootstrap))]
    public sealed class SecondBootstrap : ISecondBootstrap
    {
        [ImportingConstructor]
        private SecondBootstrap(SharedService service) { Log.Services.Add(service); }
    }

    [Export(typeof(IFailingBootstrap))]
    public sealed class FailingBootstrap : IFailingBootstrap
    {
        public FailingBootstrap() { throw new InvalidOperationException("boom"); }
    }

    public class CompositionTests
    {
        private static readonly TraceSource s_trace = new TraceSource("UtilsLib.Platform.Tests", SourceLevels.All);

        [Fact]
        public void RunComposesExportsFoundBesideTheExecutableAfterTheirImports()
        {
            BootstrapComposition.Run<IOrderedBootstrap>(s_trace);

            Assert.Equal(new[] { "step", "step", "imports satisfied: 2" }, Log.Entries);
        }

        [Fact]
        public void RunsForDifferentComponentTypesShareOneContainerAndErrorsAreRethrown()
        {
            BootstrapComposition.Run<IOrderedBootstrap>(s_trace);
            BootstrapComposition.Run<ISecondBootstrap>(s_trace);
            Assert.ThrowsAny<CompositionException>(() => BootstrapComposition.Run<IFailingBootstrap>(s_trace));
            BootstrapComposition.Run<ISecondBootstrap>(s_trace);

            // The parts are shared within the one container: each is built once, with one service.
            Assert.Equal(2, Log.Services.Count);
            Assert.Same(Log.Services[0], Log.Services[1]);
        }

        [Fact]
        public void SafeDirectoryCatalogSkipsUnloadableFilesAndRejectsAMissingFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), "SafeDirectoryCatalogTest" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                File.WriteAllText(Path.Combine(dir, "notanassembly.dll"), "not a PE image");
                using (var catalog = new SafeDirectoryCatalog(dir, "*.dll", s_trace))
                {
                    Assert.Empty(catalog.Parts);
                }
                Assert.Throws<InvalidOperationException>(() => new SafeDirectoryCatalog(Path.Combine(dir, "missing")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }

    public class ProcessUtilTests
    {
        [Fact]
        public void GetLinkerTimestampReadsTheSecondsAtThePeHeader()
        {
            var image = new byte[2048];
            BitConverter.GetBytes(0x80).CopyTo(image, 0x3c);
            BitConverter.GetBytes(86400).CopyTo(image, 0x88);
            var file = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(file, image);
                var expected = new DateTime(1970, 1, 2);
                expected = expected.AddHours(TimeZone.CurrentTimeZone.GetUtcOffset(expected).Hours);

                Assert.Equal(expected, ProcessUtil.GetLinkerTimestamp(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void WindowsOnlyChecksAnswerFalseOffWindows()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                return;
            }
            // No Windows product name in the registry: the failed read is caught and false is cached.
            Assert.False(ProcessUtil.IsRunningOnWindowsEmbedded);
            Assert.False(ProcessUtil.IsRunningOnWindows8OrNewer);
            // A WMI query that cannot run is traced, and reads as no results.
            using (var query = new WmiQuery("SELECT * FROM Win32_DiskDrive", new TraceSource("WmiQueryTest")))
            {
                query.Run();
                Assert.Equal(0, query.NumResults);
                Assert.Null(query.Objects);
            }
        }
    }
}
