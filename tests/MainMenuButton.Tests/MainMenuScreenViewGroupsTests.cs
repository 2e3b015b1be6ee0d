using System;
using System.Collections.Generic;
using System.Threading;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.MainMenuButton.AssignerConfig;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using Xunit;

namespace MainMenuButton.Tests
{
    /// <summary>
    /// The one job of MainMenuButton outside WPF (its view models take the WPF dispatcher, which does not run under
    /// Mono): the assigner groups that the menu programs build and that MakeInitialAssignments joins.
    /// </summary>
    public class MainMenuScreenViewGroupsTests
    {
        private sealed class TestAssigner : LocalAssigner
        {
            private TestAssigner() : base(64, 64) { }

            public static readonly TestAssigner Instance = new TestAssigner();
        }

        private sealed class RecordingFunction : AssignerFunction
        {
            public readonly List<ValueEventArgs> Inputs = new List<ValueEventArgs>();

            public RecordingFunction(string name) : base(name, AssignerRegularity.AllScreens, 0, 0, DisplayAs.Switch) { }

            protected override void Input(ValueEventArgs e)
            {
                lock (Inputs)
                    Inputs.Add(e);
            }
        }

        private sealed class RecordingControl : EventAssignerControl
        {
            public RecordingControl(string name) : base(name, AssignerRegularity.AllScreens, 0, 0) { }
        }

        [Fact]
        public void TheInitialAssignmentPutsTheScreenViewSelectFunctionOnTheMenuControl()
        {
            Assert.NotNull(TestAssigner.Instance);
            var function = new RecordingFunction("ApplicationViewSelectFunction");
            var control = new RecordingControl("SelectScreenViewMenuRootItem");
            new MainMenuScreenViewGroups().BuildGroups();

            Singleton<GroupManager>.Instance.Assign(MainMenuScreenViewGroups.RootControlGroupId, MainMenuScreenViewGroups.RootFunctionGroupId);

            // Assignments reach the assigner on the group manager's own thread: press until the function hears it.
            var deadline = DateTime.UtcNow.AddSeconds(30);
            bool reached;
            do
            {
                control.Send(SwitchValueEventArgs.Press);
                lock (function.Inputs)
                    reached = function.Inputs.Count > 0;
                if (!reached)
                    Thread.Sleep(20);
            } while (!reached && DateTime.UtcNow < deadline);
            Assert.True(reached);
        }
    }
}
