using System.Collections.Generic;
using System.Linq;
using DraneNo.IODevice.ViewModels.Tests;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.SoftKeysAssignerArgs;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Options;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Options.SurfaceToEngineConfig;
using PRIRORA.UIFramework.Assigner;
using Xunit;

namespace SetupMenu.ViewModels.Broadcast.Tests
{
    /// <summary>
    /// The options page's groups as the page joins them: each loaded, then loaded in the page's scope (the options page
    /// hands every group the scope it is loaded in), their controls joined to stand-ins for the console's functions.
    /// </summary>
    internal static class OptionsPage
    {
        public static readonly AssignerScope Scope = new AssignerScope { Regularity = AssignerRegularity.NonRegular };

        public static T Load<T>(T group) where T : ContainerViewModel
        {
            TestMenu.Start();
            TestMenu.OnUi(() =>
            {
                group.Load();
                (group as ILoadsInAssignerScope)?.LoadInScope(Scope);
            });
            return group;
        }

        public static FunctionId Function(string name) => new FunctionId(name, AssignerRegularity.Global, 0, 0);

        /// <summary>Joins a control of the page (named in its scope) to a function, as the setup groups assign them.</summary>
        public static void Join(string control, AssignableFunction function) => TestMenu.OnUi(() =>
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(new ControlId(control, Scope.Regularity, Scope.Regular, Scope.Index),
                AssignerControlLocation.Local, function.Id, AssignerFunctionLocation.Local));

        public static int Presses(RecordingFunction function) =>
            function.Received.OfType<SwitchValueEventArgs>().Count(e => e.SwitchValue == SwitchEventType.Press);
    }

    public class OptionsTests
    {
        // The options page applying an option: the channel name options page holds one switch per name option, in
        // priority order, each joined to the option's setting control; a press on the User Label switch goes to that
        // option's setting function, and the setting the function shows lights that switch only.
        [Fact]
        public void AChannelNameOptionPressedGoesToItsSettingAndShowsIt()
        {
            TestMenu.Start();
            ChannelNameOptionsViewModel options = null;
            TestMenu.OnUi(() => options = new ChannelNameOptionsViewModel());
            OptionsPage.Load(options);
            Assert.Equal(ChannelNameOptionHelper.PriorityOrder.Length, options.ChannelNameOptionsCtrls.Count);
            var userLabel = new RecordingFunction(OptionsPage.Function("ChannelNameOptionUserLabel"));
            OptionsPage.Join("ChannelNameOptionUserLabelCtrl", userLabel);
            Assert.True(TestMenu.Eventually(() => userLabel.Joined));

            options.ChannelNameOptionsCtrls[0].SendPress();
            Assert.True(TestMenu.Eventually(() => OptionsPage.Presses(userLabel) == 1));
            Assert.True(TestMenu.Eventually(() =>
            {
                // What a function shows a control on joining is lost under Mono (TestMenu): shown again here.
                TestMenu.OnUi(() => userLabel.SendToDisplays(LedValueEventArgs.On));
                return options.ChannelNameOptionsCtrls[0].BoolLedState;
            }));
            Assert.DoesNotContain(true, options.ChannelNameOptionsCtrls.Skip(1).Select(option => option.BoolLedState));
        }

        // The soft keys page: renaming a key sends the soft key renamer the key's group, its slot and the new name; the
        // assignments the replacements tally shows give each key its own slot's function, none for a slot not listed,
        // and what is not an assignment list leaves them as they were.
        [Fact]
        public void TheSoftKeysPageRenamesAKeyAndShowsItsAssignedFunction()
        {
            TestMenu.Start();
            var renamer = new RecordingFunction(OptionsPage.Function("SoftKeyRenamer"));
            var tally = new ServerFunction(OptionsPage.Function("CurrentSoftKeyFunctionReplacements"));
            SoftKeysViewModel softKeys = null;
            TestMenu.OnUi(() => softKeys = new SoftKeysViewModel());
            OptionsPage.Load(softKeys);
            Assert.True(TestMenu.Eventually(() => renamer.Joined && tally.JoinsEnded == 1));
            var keys = softKeys.ControlSoftKeyAssignments.SelectedFunctions;

            keys[1].DisplayName = "Mix";
            Assert.True(TestMenu.Eventually(() => renamer.Received.OfType<SoftKeyRequestRenameValueEventArgs>().Any()));
            var rename = renamer.Received.OfType<SoftKeyRequestRenameValueEventArgs>().Single();
            Assert.Equal((SoftKeyGroupId.Control512GroupId, 2, "Mix"), (rename.Group, rename.Index, rename.NewName));

            var talkback = new NetworkFunctionId("Talkback", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.Local);
            var assignments = new Dictionary<SoftKeyGroupId, Dictionary<int, NetworkFunctionId>>
            {
                { SoftKeyGroupId.Control512GroupId, new Dictionary<int, NetworkFunctionId> { { 2, talkback } } },
            };
            TestMenu.OnUi(() => tally.SendToDisplays(new SoftKeyFunctionAssignmentsValueEventArgs(assignments)));
            Assert.True(TestMenu.Eventually(() => Equals(keys[1].CurrentAssignedFunctionId, talkback)));
            Assert.Null(keys[2].CurrentAssignedFunctionId);
            Assert.Null(softKeys.MasterSoftKeyAssignments.SelectedFunctions[1].CurrentAssignedFunctionId);

            TestMenu.OnUi(() => tally.SendToDisplays(new IntValueEventArgs(0)));
            Assert.Equal(talkback, keys[1].CurrentAssignedFunctionId);
        }

        // The backup surface page: a surface shows the real take-active control only while its select switch is lit, and
        // the stand-in otherwise; both surfaces selected show the same real control.
        [Fact]
        public void ASurfaceShowsTheTakeActiveControlOnlyWhileSelected()
        {
            TestMenu.Start();
            var selectMain = new ServerFunction(OptionsPage.Function("SelectMainSurface"));
            var selectBackup = new ServerFunction(OptionsPage.Function("SelectBackupSurface"));
            TEngineBackupSurfaceConfigViewModel page = null;
            TestMenu.OnUi(() => page = new TEngineBackupSurfaceConfigViewModel());
            OptionsPage.Load(page);
            OptionsPage.Join("SelectMainSurface", selectMain);
            OptionsPage.Join("SelectBackupSurface", selectBackup);
            var standIn = page.MainSurfaceTakeActiveControl;
            Assert.Same(standIn, page.BackupSurfaceTakeActiveControl);

            Assert.True(TestMenu.Eventually(() =>
            {
                TestMenu.OnUi(() => selectMain.SendToDisplays(LedValueEventArgs.On));
                return page.MainSurfaceTakeActiveControl != standIn;
            }));
            Assert.Same(standIn, page.BackupSurfaceTakeActiveControl);

            Assert.True(TestMenu.Eventually(() =>
            {
                TestMenu.OnUi(() => selectBackup.SendToDisplays(LedValueEventArgs.On));
                return page.BackupSurfaceTakeActiveControl != standIn;
            }));
            Assert.Same(page.MainSurfaceTakeActiveControl, page.BackupSurfaceTakeActiveControl);

            TestMenu.OnUi(() => selectMain.SendToDisplays(LedValueEventArgs.Off));
            Assert.True(TestMenu.Eventually(() => page.MainSurfaceTakeActiveControl == standIn));
        }

        // The system clock page's requested input: an OCP source shows its input number; a video source whose format is
        // not (yet) among the valid ones leaves the label as it was; any other source clears it.
        [Fact]
        public void TheClockLabelFollowsTheRequestedSource()
        {
            TestMenu.Start();
            ClockSetupViewModel clock = null;
            TestMenu.OnUi(() => clock = new ClockSetupViewModel());

            clock.SetRequestedInputLabel(SyncSource.Ocp, 3, default(VideoFormat));
            Assert.Equal("3", clock.RequestedInputLabel);
            clock.SetRequestedInputLabel(SyncSource.Video, 0, default(VideoFormat));
            Assert.Equal("3", clock.RequestedInputLabel);
            clock.SetRequestedInputLabel(SyncSource.AES, 3, default(VideoFormat));
            Assert.Equal(string.Empty, clock.RequestedInputLabel);
        }
    }
}
