using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.FileAssignerArgs.Commands;
using PRIRORA.NetworkTypes.FileAssignerArgs.Display;
using PRIRORA.RalneRen.Brightness;
using PRIRORA.RalneRen.FileSystem;
using PRIRORA.RalneRen.Hibernation;
using PRIRORA.RalneRen.InputMonitor;
using Xunit;

namespace RalneRen.Tests
{
    /// <summary>The one assigner a process may hold, shared by every test.</summary>
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();
    }

    internal sealed class RecordingControl : EventAssignerControl
    {
        public readonly ConcurrentQueue<ValueEventArgs> Displays = new ConcurrentQueue<ValueEventArgs>();
        public readonly ConcurrentQueue<PrepareEventArgs> Prepares = new ConcurrentQueue<PrepareEventArgs>();

        public RecordingControl(string name, FunctionId functionId) : base(name, AssignerRegularity.Global, 0, 0)
        {
            DisplayChanged += (s, e) => Displays.Enqueue(e);
            PrepareChanged += (s, e) => Prepares.Enqueue(e);
            TestAssigner.Instance.AssignById(this, functionId, AssignerFunctionLocation.Local);
        }

        public ValueEventArgs Last => Displays.LastOrDefault();
    }

    internal sealed class RecordingHibernator : IHibernates
    {
        public readonly ConcurrentQueue<HibernationState> States = new ConcurrentQueue<HibernationState>();

        public void SetHibernation(HibernationState hibernationState) => States.Enqueue(hibernationState);
    }

    internal sealed class TestProjectClient : IProjectClient
    {
        public void AddProjectItem(IProjectItem projectItem, MementoSerializationScheme defaultSerializationScheme, bool datalessItem = false) { }
        public void AddDataContractLz4Serialization(IProjectItem item, List<Type> knownTypes) { }

        // The rest of the project link: not used by these tests.
        public IEnumerable<string> GetPermanentProjectItemsNames() => throw new NotSupportedException();
        public void LoadProjectItem(string projectItemName, byte[] projectItemWithData) => throw new NotSupportedException();
        public void WaitForLoadCompletion(string projectItemName) => throw new NotSupportedException();
        public void CheckProjectItemDataVersion(string projectItemName, byte[] dataBytes) => throw new NotSupportedException();
        public void WaitForSafeShutdownCompletion(string projectItemName) => throw new NotSupportedException();
        public byte[] SaveProjectItem(string projectItemName, SaveRequestDataMode mode) => throw new NotSupportedException();
        public void ClearProjectItem(string projectItemName) => throw new NotSupportedException();
        public void SafeShutdownProjectItem(string projectItemName) => throw new NotSupportedException();
        public void NotifyCommandModeChange(CommandMode mode) => throw new NotSupportedException();
        public void SetInteractiveGcMode() => throw new NotSupportedException();
        public void SetLowLatencyGcMode() => throw new NotSupportedException();
        public bool WaitForInitialClientRestore(TimeSpan maxWaitTime) => throw new NotSupportedException();
        public void ClearUnsavedStatusFlag(string projectItemName) => throw new NotSupportedException();
        public bool GetUnsavedStatus(string projectItemName) => throw new NotSupportedException();
        public IEnumerable<ItemStatusData> GetAllProjectItemsStatus(bool mergeRequests) => throw new NotSupportedException();
    }

    internal sealed class RecordingHandler : FileOperationsHandler
    {
        public readonly List<FileOperationRequest> Requests = new List<FileOperationRequest>();

        protected override void DoProcessRequest(FileOperationRequest request) => Requests.Add(request);
    }

    public class RalneRenTests
    {
        static RalneRenTests()
        {
            GC.KeepAlive(TestAssigner.Instance);
            new GenericStorageProjectItemDictionary(new TestProjectClient());
        }

        private static bool WaitFor(Func<bool> condition, int timeoutMs = 15000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.UtcNow > end) return false;
                Thread.Sleep(50);
            }
            return true;
        }

        [Fact]
        public void InactivityHibernatesTheSurfacePartlyThenFullyAndAnActiveSourceWakesIt()
        {
            // The setup side's time-outs, short enough for a test: partial after 1 s, full after 2.5 s.
            new InputTimeFunction("PartialTileHibernationTime", AssignerRegularity.RegularInstance, 0, 0, new[] { "Part" },
                FileStorageFileId.UndefinedConfigFileId, new RealValueEventArgs(1000), 0, 10000);
            new InputTimeFunction("FullTileHibernationTime", AssignerRegularity.RegularInstance, 0, 0, new[] { "Full" },
                FileStorageFileId.UndefinedConfigFileId, new RealValueEventArgs(2500), 0, 10000);

            var manager = new SurfaceHibernationManager();
            var applicator = new HibernationApplicator();
            var hibernator = new RecordingHibernator();
            applicator.RegisterHibernator(hibernator);

            var surface = (HibernationSource)1;
            new HibernationInputMonitor(new InputInactivityCounter(), surface);
            manager.RegisterInputMonitor(new FunctionId("InputMonitor." + surface + ".HibernationState", AssignerRegularity.RegularInstance, 0, 0),
                surface, AssignerFunctionLocation.Local);

            Assert.True(WaitFor(() => hibernator.States.Contains(HibernationState.Full)));
            var seen = hibernator.States.ToList();
            Assert.True(seen.IndexOf(HibernationState.Partial) < seen.IndexOf(HibernationState.Full));
            Assert.DoesNotContain(HibernationState.None, seen.Skip(seen.IndexOf(HibernationState.Partial)));

            // Another source still in use: the least state of all sources wins.
            var other = (HibernationSource)2;
            new ReadonlyEnumAssignerFunction<HibernationState>("InputMonitor." + other + ".HibernationState",
                AssignerRegularity.RegularInstance, 0, 0, HibernationState.None);
            manager.RegisterInputMonitor(new FunctionId("InputMonitor." + other + ".HibernationState", AssignerRegularity.RegularInstance, 0, 0),
                other, AssignerFunctionLocation.Local);
            Assert.Equal(HibernationState.None, hibernator.States.Last());
        }

        [Fact]
        public void TheScreensAreHibernatingLedLightsOnlyWhenFullAndHibernationOnTimeoutIsOn()
        {
            var onTimeout = new SwitchBoolGenericFunction("HibernateScreensOnTimeout", AssignerRegularity.RegularInstance, 0, 0, new[] { "HibS" });
            var function = new ScreensAreHibernatingAssignerFunction("ScreensAreHibernating", AssignerRegularity.Global, 0, 0);
            var led = new RecordingControl("ScreensAreHibernatingLed", function.Id);
            var hibernates = (IHibernates)function;

            hibernates.SetHibernation(HibernationState.Full);
            Assert.Equal(LedStatus.Off, ((LedValueEventArgs)led.Last).LedStatus);

            new RecordingControl("HibernateScreensOnTimeoutSwitch", onTimeout.GenericAssignerFunction.Id).Send(SwitchValueEventArgs.Press);
            Assert.Equal(LedStatus.On, ((LedValueEventArgs)led.Last).LedStatus);

            hibernates.SetHibernation(HibernationState.Partial);
            Assert.Equal(LedStatus.Off, ((LedValueEventArgs)led.Last).LedStatus);
        }

        [Fact]
        public void BrightnessTravelsInPercentAndMapsOntoTheScaledRange()
        {
            var brightness = new BrightnessFunction("TestBrightness", AssignerRegularity.Global, 0, 0, new RealValueEventArgs(50), maxScaledValue: 255);
            var knob = new RecordingControl("TestBrightnessKnob", brightness.GenericAssignerFunction.Id);

            var prepare = Assert.IsType<RealPrepareEventArgs>(knob.Prepares.Last());
            Assert.Equal(new[] { 0.0, 100.0, 0.0, 255.0 }, new[] { prepare.TravelMin, prepare.TravelMax, prepare.ScaledMin, prepare.ScaledMax });

            knob.Send(new RealValueEventArgs(150));
            Assert.Equal(100, ((RealValueEventArgs)knob.Last).RealValue);
        }

        [Fact]
        public void ADirectoryChangeSendsTheWholeListingAndFileRequestsReachTheHandler()
        {
            var dir = Path.Combine(Path.GetTempPath(), "RalneRenTests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                using (var contents = new DirectoryContentsAssignerFunction("TestDirectoryContents", AssignerRegularity.Global, 0, 0))
                {
                    var display = new RecordingControl("TestDirectoryContentsDisplay", contents.Id);
                    contents.SetParentDirectoryPath(dir);
                    Directory.CreateDirectory(Path.Combine(dir, "sub"));
                    File.WriteAllText(Path.Combine(dir, "a.txt"), "a");

                    Assert.True(WaitFor(() => (display.Last as FileSystemEntryListValueEventArgs)?.Entries.Count == 2));
                    var entries = ((FileSystemEntryListValueEventArgs)display.Last).Entries.OrderBy(e => e.Path).ToList();
                    Assert.Equal(new[] { "a.txt", "sub" }, entries.Select(e => Path.GetFileName(e.Path)));
                    Assert.Equal(new[] { false, true }, entries.Select(e => e.IsDirectory));
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }

            var handler = new RecordingHandler();
            var input = new FileOperationInputAssignerFunction("TestFileOperations", AssignerRegularity.Global, 0, 0, handler);
            var sender = new RecordingControl("TestFileOperationsSender", input.Id);
            var request = new GenericFileOperationRequest();
            sender.Send(new FileOperationRequestValueEventArgs(request));
            sender.Send(new RealValueEventArgs(1));
            Assert.Same(request, Assert.Single(handler.Requests));
        }
    }
}
