using System;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Threading;
using PRIRORA.ApplicationViewController.AssignerConfig;
using PRIRORA.AssignerGroups;
using PRIRORA.FrontPanel.Broadcast.AssignerConfig;
using PRIRORA.FrontPanel.Shared;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using Xunit;

namespace BroadcastChannelView.Tests
{
    /// <summary>
    /// The channel view's start steps that need no WPF, as its app (ChannelViewApp) runs them: the assigner
    /// ("CreateAssigner"), its RalneRen step with the app's flags ("InitRalneRen"), the soft key and the function and
    /// control groups ("Slave Soft Key Function Groups", "Function and Control Groups": ChannelViewGroups) and the data
    /// root's initial assignments ("Make Initial Assignments"). The data root's children are not built here: the channel
    /// details' insert view (067's effects container) freezes WPF brushes, which Mono has not; nor the window, its
    /// DataContext and the keyboard and status windows.
    /// </summary>
    public class BroadcastChannelViewTests
    {
        [Fact]
        public void TheDataRootsInitialAssignmentsJoinTheGroupsTheAppBuilt()
        {
            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(PRIRORA.TalbeVik.SoftwarePlatform.Windows);
            // The WPF application, whose dispatcher the groups' functions take, on a thread of its own.
            Dispatcher ui = null;
            var ready = new ManualResetEventSlim();
            new Thread(() => { new System.Windows.Application(); ui = Dispatcher.CurrentDispatcher; ready.Set(); Dispatcher.Run(); }) { IsBackground = true }.Start();
            ready.Wait();
            AssignerControlViewModel.SetSurfaceIdProvider(Singleton<SurfaceIdProvider>.Instance);
            var assigner = new ChannelViewAssigner(ComponentType.BCV);
            // The app's "InitRalneRen" step, with the flags ChannelViewApp.ConfigureInitParameters gives it: the status
            // strip's groups read its viewers.
            PRIRORA.RalneRen.Platform.RalneRenInit.Init(PRIRORA.RalneRen.Platform.RalneRenInitFlags.All);

            OnUi(ui, () =>
            {
                new PRIRORA.GraphicsAssignerLib.SoftKeys.SlaveSoftKeyFunctionGroups();
                ChannelViewGroups.ListDomain();
                // The data root's own assignments (its children, which WPF's brushes keep from Mono, not built).
                ((ChannelViewDataRoot)FormatterServices.GetUninitializedObject(typeof(ChannelViewDataRoot))).MakeInitialAssignments();
            });

            Assert.True(Joined(ApplicationViewControllerGroups.RootControlGroupId, ApplicationViewControllerGroups.RootFunctionGroupId));
            Assert.True(Joined(ChannelViewStaticGroups.RootControlGroupId, ChannelViewStaticGroups.RootFunctionGroupId));
            Assert.True(Joined(new ControlGroupId("StatusBarControls", AssignerRegularity.Continuous), new FunctionGroupId("StatusBarFunctions", AssignerRegularity.Monitoring)));
            Assert.True(Joined(new ControlGroupId("StudioMonitorControls", AssignerRegularity.MonitorControllerEvent, 4), new FunctionGroupId("StudioMonitorFunctions", AssignerRegularity.MonitorControllerEvent, 4)));
            Assert.True(Joined(ChannelViewPopoutUserKeysGroup.ControlGroupId, ChannelViewPopoutUserKeysGroup.FunctionGroupId));
            // The details bay's groups, under the ids the channel details (033) assign.
            var bayControls = new ControlGroupId("GlobalBayControls", AssignerRegularity.Regularity2, 1, 0);
            var bayFunctions = new FunctionGroupId("GlobalBayFunctions", AssignerRegularity.Regularity2, 1, 0);
            OnUi(ui, () => Singleton<GroupManager>.Instance.Assign(bayControls, bayFunctions));
            Assert.True(Joined(bayControls, bayFunctions));
            GC.KeepAlive(assigner);
        }

        private static bool Joined(ControlGroupId controls, FunctionGroupId functions)
        {
            var groups = Singleton<GroupManager>.Instance;
            var controlGroup = groups.FindControlGroup(controls);
            return controlGroup != null && ReferenceEquals(controlGroup.GetAssignedFunctionGroup(), groups.FindFunctionGroup(functions));
        }

        /// <summary>Runs the action on the dispatcher's thread and waits for it (Mono's Dispatcher.Invoke never returns).</summary>
        private static void OnUi(Dispatcher ui, Action action)
        {
            var done = new ManualResetEventSlim();
            Exception failure = null;
            ui.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
            {
                try { action(); }
                catch (Exception e) { failure = e; }
                finally { done.Set(); }
            }));
            Assert.True(done.Wait(60000));
            if (failure != null)
                throw new Exception("On the dispatcher's thread", failure);
        }
    }
}
