using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.IO.Device;
using DraneNo.IODevice.ViewModels.Tests;
using ViewModel.Tests.IOAndLicence;
using Xunit;

namespace ViewModel.Tests.Recorder
{
    public class RecorderViewModelTests
    {
        // A live recorder on a MADI port: its rehearse switch can be used once the port reports a recorder number for
        // it, and not while it has none.
        [Fact]
        public void ARecordersRehearseIsValidOnlyWhileItHasARecorderNumber()
        {
            TestMenu.Start();
            var host = new PortHost();
            DevicesViewModel devices = null;
            var settings = new ServerFunction(new FunctionId("DevicesSettings", AssignerRegularity.BulkIO, 5, 1));
            TestMenu.OnUi(() =>
            {
                host.Devices = devices = new DevicesViewModel(host, 64);
                devices.LoadInScope(new AssignerScope { Regularity = AssignerRegularity.BulkIO, Regular = 5, Index = 1 });
                PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(devices.Settings.ControlId, AssignerControlLocation.Local, settings.Id, AssignerFunctionLocation.Local);
            });
            Assert.True(TestMenu.Eventually(() => settings.JoinsEnded == 1));

            var recorder = new LiveRecorderSettings { Index = 0, Name = "Recorder", RecorderNumber = 2 };
            TestMenu.OnUi(() => settings.SendToDisplays(new DevicesSettingsValueEventArgs(new DeviceSettings[] { recorder })));
            Assert.True(TestMenu.Eventually(() => devices.DeviceElement is LiveRecorderViewModel));
            var live = (LiveRecorderViewModel)devices.DeviceElement;
            Assert.Equal(InputValidity.Valid, live.Recorder.Rehearse.LocalInputValidity);

            recorder.RecorderNumber = 0;
            TestMenu.OnUi(() => settings.SendToDisplays(new DevicesSettingsValueEventArgs(new DeviceSettings[] { recorder })));
            Assert.True(TestMenu.Eventually(() => devices.DeviceElement is LiveRecorderViewModel other && other != live));
            var unnumbered = (LiveRecorderViewModel)devices.DeviceElement;
            Assert.Equal(0, unnumbered.Recorder.Number.Value);
            Assert.Equal(InputValidity.Invalid, unnumbered.Recorder.Rehearse.LocalInputValidity);
        }
    }
}
