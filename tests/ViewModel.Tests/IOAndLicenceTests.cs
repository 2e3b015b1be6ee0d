using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.IODevice.StageBox;
using PRIRORA.NetworkTypes.LicenceManagerArgs;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.IO;
using PRIRORA.ViewModel.IO.Device;
using PRIRORA.ViewModel.Licence;
using DraneNo.IODevice.ViewModels.Tests;
using Xunit;

namespace ViewModel.Tests.IOAndLicence
{
    /// <summary>A MADI port hosting devices, as far as the devices view model asks its host.</summary>
    internal sealed class PortHost : IHostsDevices
    {
        public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
        public DevicesViewModel Devices { get; set; }
        public LedAssignerControlViewModel Lock => null;
        public RedundancyAssignerControlViewModel Redundancy => null;
        public LedSwitchAssignerControlViewModel RedundancyEnabledState => null;
        public SampleRateAssignerControlViewModel SampleRate => null;
        public SelectableRealAssignerControlData[] AdcGains => Devices.AdcGains;
        public SelectableRealAssignerControlData[] DacGains => Devices.DacGains;
        public BulkIoViewModel[] BulkInputs { get; } = BulkIoViewModel.BuildRange(64);
        public BulkIoViewModel[] BulkOutputs { get; } = BulkIoViewModel.BuildRange(64);
        public LedSwitchAssignerControlViewModel[] AttentionLedsClearers => Devices.AttentionLedsClearers;
    }

    /// <summary>
    /// The menu's settings viewer, made once for every test that needs it, after the licence manager's
    /// "LicensedFeatures" function that its licence viewer joins (a join to a function not there yet never ends).
    /// </summary>
    internal static class SettingsViewerStart
    {
        public static readonly ServerFunction LicensedFeatures = new ServerFunction(new FunctionId("LicensedFeatures", AssignerRegularity.Instance, 0, 0));

        static SettingsViewerStart()
        {
            TestMenu.OnUi(() => new SystemSettingsViewer());
        }

        /// <summary>Makes the viewer; call it from the test's thread, not the dispatcher's.</summary>
        public static void Start() { }
    }

    public class IOAndLicenceTests
    {
        // The MADI port's "DevicesSettings" function lists the devices on the port; the devices view model makes a
        // view model of each device's kind from its settings (two give a daisy chain), and a change of a channel's
        // settings that the console reports reaches that channel.
        [Fact]
        public void TheDevicesViewModelListsTheDevicesItsFunctionShows()
        {
            TestMenu.Start();
            var host = new PortHost();
            DevicesViewModel devices = null;
            var settings = new ServerFunction(new FunctionId("DevicesSettings", AssignerRegularity.BulkIO, 3, 1));
            var changes = new ServerFunction(new FunctionId("ChangeDeviceSettings", AssignerRegularity.BulkIO, 3, 1));
            TestMenu.OnUi(() =>
            {
                host.Devices = devices = new DevicesViewModel(host, 64);
                devices.LoadInScope(new AssignerScope { Regularity = AssignerRegularity.BulkIO, Regular = 3, Index = 1 });
                // The menu's groups join the port's controls to the port's functions.
                PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(devices.Settings.ControlId, AssignerControlLocation.Local, settings.Id, AssignerFunctionLocation.Local);
                PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(devices.ChangeSettings.ControlId, AssignerControlLocation.Local, changes.Id, AssignerFunctionLocation.Local);
            });
            Assert.True(TestMenu.Eventually(() => settings.JoinsEnded == 1 && changes.JoinsEnded == 1));

            var stageBox = new MlI32Settings { Index = 0, Name = "Stage left", Adcs = Enumerable.Range(0, 32).Select(i => new AdcSettings { Name = "Mic " + (i + 1) }).ToArray() };
            TestMenu.OnUi(() => settings.SendToDisplays(new DevicesSettingsValueEventArgs(new DeviceSettings[] { stageBox })));
            Assert.True(TestMenu.Eventually(() => devices.DeviceElement is MlI32ViewModel));
            var box = (MlI32ViewModel)devices.DeviceElement;
            Assert.Equal("Stage left", box.Name.Value);
            Assert.Equal(32, box.Adcs.Count);
            Assert.False(devices.HostsStack);

            TestMenu.OnUi(() => changes.SendToDisplays(new DeviceIOSettingsValueEventArgs { DeviceIndex = 0, SettingsIndex = 4, Settings = new AdcSettings { PhantomPower = true } }));
            Assert.True(TestMenu.Eventually(() => box.Adcs[4].PhantomPower.Value));
            Assert.False(box.Adcs[3].PhantomPower.Value);

            var madiBox = new GenericMadiDeviceSettings { Index = 1, Name = "Recorder feed" };
            TestMenu.OnUi(() => settings.SendToDisplays(new DevicesSettingsValueEventArgs(new DeviceSettings[] { stageBox, madiBox })));
            Assert.True(TestMenu.Eventually(() => devices.HostsStack));
            var stack = (DeviceStackViewModel)devices.DeviceElement;
            Assert.IsType<MlI32ViewModel>(stack.First);
            Assert.Equal("Recorder feed", stack.Second.Name.Value);
        }

        // The licence viewer follows the licence manager's "LicensedFeatures" function; a feature it does not list
        // is unlicensed, and the view model tells its listeners when the list changes.
        [Fact]
        public void TheLicensedFeaturesViewModelShowsAFeatureTheLicenceDoesNotGrantAsUnlicensed()
        {
            TestMenu.Start();
            SettingsViewerStart.Start();
            var licensedFeatures = SettingsViewerStart.LicensedFeatures;
            LicensedFeaturesViewModel features = null;
            TestMenu.OnUi(() => features = LicensedFeaturesViewModel.Instance);
            Assert.True(TestMenu.Eventually(() => licensedFeatures.JoinsEnded == 1));
            var changed = 0;
            features.LicensedFeaturesChanged += (s, e) => Interlocked.Increment(ref changed);

            TestMenu.OnUi(() => licensedFeatures.SendToDisplays(new LicensedFeaturesValueEventArgs()));
            Assert.True(TestMenu.Eventually(() => Volatile.Read(ref changed) > 0));
            Assert.False(features.DynamicAutomationLicenced);
            Assert.False(features.BackupModeCapableLicenced);
        }
    }
}
