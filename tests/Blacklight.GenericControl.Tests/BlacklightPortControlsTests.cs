using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using PRIRORA.AssignerLib;
using PRIRORA.Blacklight.GenericControl;
using PRIRORA.Blacklight.GenericControl.Functions;
using PRIRORA.Blacklight.GenericControl.Reporting;
using PRIRORA.Blacklight.Tests;
using PRIRORA.BulkIO;
using PRIRORA.BulkIO.GenericControl;
using PRIRORA.BulkIO.GenericControl.Functions;
using PRIRORA.GenericFunctionLib;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.StatusBarLib;
using Xunit;

namespace PRIRORA.Blacklight.GenericControl.Tests
{
    /// <summary>The one assigner a process may hold.</summary>
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();

        public static Control Assign(FunctionId id)
        {
            var control = new Control(id.ToString());
            Instance.AssignById(control, id, AssignerFunctionLocation.Local);
            return control;
        }
    }

    /// <summary>A control that records what its function shows, its last prepare and the messages it is sent.</summary>
    internal sealed class Control : EventAssignerControl, IUserMessageDisplay
    {
        public readonly List<ValueEventArgs> Displays = new List<ValueEventArgs>();
        public readonly List<string> Messages = new List<string>();
        public PrepareEventArgs Prepared;

        public Control(string name) : base(name, AssignerRegularity.Global, 0, 0)
        {
            DisplayChanged += (s, e) => Displays.Add(e);
            PrepareChanged += (s, e) => Prepared = e;
            SetDefaultMessageDisplay(this);
        }

        public ValueEventArgs Shown => Displays[Displays.Count - 1];

        public void DisplayUserMessage(MsgEventArgs m) => Messages.Add(m.Message);
    }

    /// <summary>The show's project: the functions' showfile settings register with it and nothing else is asked.</summary>
    internal sealed class TestProjectClient : IProjectClient
    {
        public void AddProjectItem(IProjectItem projectItem, MementoSerializationScheme defaultSerializationScheme, bool datalessItem = false) { }
        public void AddDataContractLz4Serialization(IProjectItem item, List<Type> knownTypes) { }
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
        public void ClearUnsavedStatusFlag(string projectItemName) => throw new NotSupportedException();
        public bool GetUnsavedStatus(string projectItemName) => throw new NotSupportedException();
        public IEnumerable<ItemStatusData> GetAllProjectItemsStatus(bool mergeRequests) => throw new NotSupportedException();
        public bool WaitForInitialClientRestore(TimeSpan maxWaitTime) => throw new NotSupportedException();
    }

    /// <summary>
    /// 016's Blacklight card (four ports, their drivers and the hardware's reports), the assigner, the status bar
    /// (a control on it receives its messages) and the bulk I/O device manager that the port controllers are given.
    /// </summary>
    public sealed class PortsFixture
    {
        public PortsFixture()
        {
            GC.KeepAlive(TestAssigner.Instance);
            new SystemSettingsViewer();
            new GenericStorageProjectItemDictionary(new TestProjectClient());
            StatusBar.Instance.Initialise("Status Bar", AssignerRegularity.Global, 0);
            StatusBarControl = TestAssigner.Assign(new FunctionId("Status Bar", AssignerRegularity.Global, 0, 0));
            Rig = new BlacklightFixture();
            var container = new CompositionContainer(new TypeCatalog(typeof(DeviceManager)));
            container.ComposeExportedValue<IEnvironment>(new ServerEnvironment());
            DeviceManager = container.GetExportedValue<DeviceManager>();
        }

        public BlacklightFixture Rig { get; }
        public DeviceManager DeviceManager { get; }
        internal Control StatusBarControl { get; }
        public List<string> Messages => StatusBarControl.Messages;
    }

    [CollectionDefinition("Blacklight ports")]
    public sealed class PortsCollection : ICollectionFixture<PortsFixture> { }

    // Each test works on its own Blacklight port: 0 the port controllers, 2 error reporting, 3 MADI status reporting.
    [Collection("Blacklight ports")]
    public class BlacklightPortControlsTests
    {
        private readonly PortsFixture fixture;

        public BlacklightPortControlsTests(PortsFixture fixture)
        {
            this.fixture = fixture;
        }

        private BlacklightFixture Rig => fixture.Rig;

        /// <summary>A port controller of the kind GlobalBlacklightController makes for a driver (PrimaryPortController, SecondaryPortController).</summary>
        private static Controller PortController(string kind, params object[] arguments) =>
            (Controller)Activator.CreateInstance(typeof(GlobalBlacklightController).Assembly.GetType("Blacklight.GenericControl." + kind, true),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, arguments, null);

        private static Control PortFunction(string name, int port, int index) =>
            TestAssigner.Assign(new FunctionId("MainDspCore." + name, AssignerRegularity.BlacklightPort, port, index));

        // A main port's controller and its backup's, made and started as the global Blacklight controller makes
        // them: the main port's device type functions show the configured and the detected device type as they
        // change, a mismatch between them is warned of on the status bar, and the backup port's functions are
        // told apart from the main port's by their index.
        [Fact]
        public void APortControllerShowsThePortsConfiguredAndDetectedDeviceTypes()
        {
            var main = Rig.Main(0);
            PortController("PrimaryPortController", main, fixture.DeviceManager).InitControl();
            PortController("SecondaryPortController", (SecondaryBlacklightPortDriver)Rig.Backup(0)).InitControl();
            var configured = PortFunction("ConfiguredBlacklightDeviceType", 1, 0);
            var detected = PortFunction("BlacklightDeviceType", 1, 0);
            var backupName = PortFunction("PortName", 1, 1);

            Rig.Configuration.Set(1, BlacklightDeviceType.TdmDevice);
            Rig.Hardware.Report(0, 0x8000, HcDeviceType.DanteHcBridge);

            Assert.Equal((int)BlacklightDeviceType.TdmDevice, ((IntValueEventArgs)configured.Shown).IntValue);
            Assert.Equal((int)BlacklightDeviceType.DanteInternal, ((IntValueEventArgs)detected.Shown).IntValue);
            Assert.Equal("Backup port 1", ((TextValueEventArgs)backupName.Shown).TxtValue);
            Assert.Contains("Detected device type (DanteInternal) on " + main.UserFriendlyName +
                " doesn't match configured device type (TdmDevice).", fixture.Messages);
        }

        // The global redundancy switch (as GlobalBlacklightController makes it, on at the start): switched off from
        // a control every Blacklight port leaves its redundant pair, the switch shows off and the status bar says
        // so; an input that is not on or off is ignored; switched on again the ports are paired again.
        [Fact]
        public void TheGlobalRedundancySwitchSetsEveryPortsRedundancy()
        {
            var id = new FunctionId("GlobalRedundancyEnabledState", AssignerRegularity.Global, 0, 0);
            new GlobalRedundancyEnabledStateFunction(id, Rig.Manager, true);
            var control = TestAssigner.Assign(id);
            var ports = Rig.Manager.AllBlacklightPortDrivers;
            try
            {
                control.Send(BoolValueEventArgs.False);
                Assert.False(((BoolValueEventArgs)control.Shown).BoolValue);
                Assert.All(ports, p => Assert.Equal(RedundancyScheme.NotSupported, p.Redundancy.Scheme));
                Assert.Contains("Setting global redundancy state to: Not Enabled", fixture.Messages);

                control.Send(new IntValueEventArgs(1));
                Assert.False(Rig.Manager.IsRedundancyEnabled);

                control.Send(BoolValueEventArgs.True);
                Assert.All(ports, p => Assert.True(p.Redundancy.IsEnabled && p.Redundancy.Scheme == RedundancyScheme.Switched));
            }
            finally
            {
                ((ICanRequestSetRedundancyEnabledState)Rig.Manager).RequestSetRedundancyEnabled(true);
            }
        }

        // A port's error reporter: a detected device on an unconfigured port is a device error, warned of once and
        // cleared silently when the device goes; a configured port that loses lock is a lock error warned of with
        // the configured device named; the lock error clears, with no message, once both ports of the pair lock.
        [Fact]
        public void APortsErrorsAreReportedOnceAndClearedSilently()
        {
            var main = Rig.Main(2);
            var reporter = new BlacklightPortErrorStateReporter(main);
            var locks = Rig.Updates.SignalLockUpdateHandler;
            fixture.Messages.Clear();

            Rig.Hardware.Report(2, 0x8000, HcDeviceType.DanteHcBridge);
            Assert.True(reporter.DeviceErrorState);
            Rig.Hardware.Report(2, 0);
            Assert.False(reporter.DeviceErrorState);

            Rig.Configuration.Set(3, BlacklightDeviceType.TdmDevice);
            locks.ProcessStatusReportedByHardware(4, false, RedundancyRank.Main);
            Assert.True(reporter.LockErrorState);
            locks.ProcessStatusReportedByHardware(4, true, RedundancyRank.Main);
            locks.ProcessStatusReportedByHardware(5, true, RedundancyRank.Main);
            Assert.False(reporter.LockErrorState);

            Assert.Equal(new[]
            {
                "Detected device type (DanteInternal) on " + main.UserFriendlyName + " doesn't match configured device type (NoDevice).",
                main.UserFriendlyName + " has no device locked but configured device is TdmDevice.",
            }, fixture.Messages);
        }

        // The MADI ports of a Blacklight port report their status as the device needs: a device on the primary
        // MADI ports only turns the secondary ports' reporting off, a MADI device reports on all of them, and any
        // other device (a sample rate converter) on none.
        [Fact]
        public void TheDeviceTypeSetsWhichMadiPortsReportTheirStatus()
        {
            var madiOnBlacklight = Rig.Main(3).MadiOnBlacklight;
            var controller = new MadiOnBlacklightController(madiOnBlacklight);
            controller.InitControl();
            Control SignalLock(MadiPortDriver port, string name)
            {
                port.GetAssignerFunctionArguments(out var regularity, out var regular, out var index);
                return TestAssigner.Assign(new FunctionId(port.BuildFunctionNamePrefix() + name, regularity, regular, index));
            }
            var primary = SignalLock(madiOnBlacklight.PrimaryMadiPortDrivers.First(), "MadiPortSignalLock");
            var secondary = SignalLock(madiOnBlacklight.SecondaryMadiPorts.First(), "SecondaryMadiPortSignalLock");
            OutputValidity[] Reporting() => new[] { primary.Prepared.OutputValid, secondary.Prepared.OutputValid };

            controller.ApplyDeviceType(BlacklightDeviceType.Noise4816AX);
            Assert.Equal(new[] { OutputValidity.Valid, OutputValidity.Invalid }, Reporting());
            controller.ApplyDeviceType(BlacklightDeviceType.MadiX32Pro);
            Assert.Equal(new[] { OutputValidity.Valid, OutputValidity.Valid }, Reporting());
            controller.ApplyDeviceType(BlacklightDeviceType.DualSampleRateConverter);
            Assert.Equal(new[] { OutputValidity.Invalid, OutputValidity.Invalid }, Reporting());
        }
    }
}
