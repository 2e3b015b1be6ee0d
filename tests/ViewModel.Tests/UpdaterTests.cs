using System;
using PRIRORA.AssignerLib;
using PRIRORA.KvmCard;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.UIFramework.Assigner.Versioning;
using PRIRORA.USBTiles.Broadcast;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel.Versioning;
using DraneNo.IODevice.ViewModels.Tests;
using Xunit;

namespace ViewModel.Tests.Versioning
{
    public class UpdaterTests
    {
        // The update page's tile and KVM card rows join the firmware version and update functions that the control
        // surface's tile manager (162) and KVM card manager (109) register.
        [Fact]
        public void TheUpdatePagesTileAndKvmCardRowsJoinTheTileAndKvmCardManagersFirmwareFunctions()
        {
            TestMenu.Start();
            // As the control surface's start (TempestApp) sets it: the tile manager's files lie under its folders.
            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(PRIRORA.TalbeVik.SoftwarePlatform.Windows);
            // The surface's managers (the KVM card manager follows the app's network mode), and the System > Update
            // page's view model with the one updater the setup menu gives it (151's SystemUpdateViewModel), loaded.
            GC.KeepAlive(new AppNetworkModeSettingsViewer(AssignerFunctionLocation.Local));
            GC.KeepAlive(new BroadcastTileManager(false));
            GC.KeepAlive(Singleton<KvmCardManager>.Instance);
            var page = new UpdateViewModel(new BroadcastUpdater());
            TestMenu.OnUi(page.Load);

            var functions = (IAssignerInternals)PRIRORA.AssignerLib.Assigner.TheAssigner;
            int kvm = AssignerRegularityHelper.Min(AssignerRegularity.UpdateProgress);
            Assert.All(new[]
            {
                functions.FindFunctionLocally("TileFirmwareVersionData", AssignerRegularity.Never, 0, 0),
                functions.FindFunctionLocally("TileFirmwareUpdate", AssignerRegularity.Never, 0, 0),
                functions.FindFunctionLocally("KvmCardFirmwareVersionData", AssignerRegularity.UpdateProgress, kvm, 0),
                functions.FindFunctionLocally("KvmCardFirmwareUpdate", AssignerRegularity.UpdateProgress, kvm, 0),
            }, function => Assert.Equal(1, function.NumControls));
        }
    }
}
