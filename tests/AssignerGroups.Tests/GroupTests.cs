using System;
using System.Collections.Generic;
using System.Threading;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using Xunit;

namespace AssignerGroups.Tests
{
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();
    }

    internal sealed class RecordingFunction : AssignerFunction
    {
        public readonly List<ValueEventArgs> Inputs = new List<ValueEventArgs>();

        public RecordingFunction(string name) : base(name, AssignerRegularity.Global, 0, 0, DisplayAs.Switch) { }

        protected override void Input(ValueEventArgs e)
        {
            lock (Inputs)
                Inputs.Add(e);
        }
    }

    internal sealed class RecordingControl : EventAssignerControl
    {
        public RecordingControl(string name) : base(name, AssignerRegularity.Global, 0, 0) { }
    }

    /// <summary>
    /// Assignments reach the assigner on the group content assigner's own thread, so each check
    /// waits (bounded) for the press to reach the expected function.
    /// </summary>
    public class GroupTests
    {
        private static readonly PRIRORA.AssignerLib.Assigner TheAssigner = TestAssigner.Instance;
        private static GroupManager Groups => Singleton<GroupManager>.Instance;

        /// <summary>Whether a press on the control reaches the function (or stops reaching it) within the time.</summary>
        private static bool Eventually(RecordingControl control, RecordingFunction function, bool reaches = true, double seconds = 5)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            do
            {
                lock (function.Inputs)
                    function.Inputs.Clear();
                control.Send(SwitchValueEventArgs.Press);
                lock (function.Inputs)
                    if ((function.Inputs.Count > 0) == reaches)
                        return true;
                Thread.Sleep(20);
            } while (DateTime.UtcNow < deadline);
            return false;
        }

        private static (ControlGroup, RecordingControl[]) Controls(string name, int count)
        {
            var group = new ControlGroup(name, AssignerRegularity.Global, 0, 0);
            var controls = new RecordingControl[count];
            for (int i = 0; i < count; i++)
            {
                controls[i] = new RecordingControl(name + i);
                group.AddControl(controls[i].Id);
            }
            return (group, controls);
        }

        private static (FunctionGroup, RecordingFunction[]) Functions(string name, int count)
        {
            var group = new FunctionGroup(name, AssignerRegularity.Global, 0, 0);
            var functions = new RecordingFunction[count];
            for (int i = 0; i < count; i++)
            {
                functions[i] = new RecordingFunction(name + i);
                group.AddFunction(functions[i].Id);
            }
            return (group, functions);
        }

        [Fact]
        public void EachControlOfAGroupAndOfItsContainedGroupsReachesTheFunctionAtItsPositionUntilTheGroupIsLeft()
        {
            var (panel, panelControls) = Controls("MemberPanel", 2);
            var (keys, keyControls) = Controls("MemberKeys", 1);
            panel.AddControlGroup(keys.Id);
            var (page, pageFunctions) = Functions("MemberPage", 2);
            var (keyPage, keyFunctions) = Functions("MemberKeyPage", 1);
            page.AddFunctionGroup(keyPage.Id);

            Groups.Assign(panel.Id, page.Id);

            Assert.True(Eventually(panelControls[0], pageFunctions[0]));
            Assert.True(Eventually(panelControls[1], pageFunctions[1]));
            Assert.True(Eventually(keyControls[0], keyFunctions[0]));
            Assert.Contains(panel, page.GetControlGroups());

            Groups.AssignNoFunctions(panel);

            Assert.True(Eventually(panelControls[1], pageFunctions[1], reaches: false));
            Assert.True(Eventually(keyControls[0], keyFunctions[0], reaches: false));
            Assert.Null(panel.GetAssignedFunctionGroup());
            Assert.Empty(page.GetControlGroups());
        }

        [Fact]
        public void ASelectionButtonSwapsTheContainedGroupOnItsControls()
        {
            var (panel, _) = Controls("SwapPanel", 0);
            var (keys, keyControls) = Controls("SwapKeys", 1);
            panel.AddControlGroup(keys.Id);
            var page = new FunctionGroup("SwapPage", AssignerRegularity.Global, 0, 0);
            var (first, firstFunctions) = Functions("SwapFirst", 1);
            var (second, secondFunctions) = Functions("SwapSecond", 1);
            page.AddFunctionGroup(first.Id, "Keys");
            var button = new GroupSelectionFunction("SwapButton", AssignerRegularity.Global, 0, 0, new[] { "Second" }, null);
            button.FunctionGroupSwapper.AddGroup("Keys", page.Id, second.Id);
            var buttonControl = new RecordingControl("SwapButtonControl");
            TheAssigner.AssignById(buttonControl, button.Id, AssignerFunctionLocation.Local);
            Groups.Assign(panel, page);
            Assert.True(Eventually(keyControls[0], firstFunctions[0]));

            buttonControl.Send(SwitchValueEventArgs.On);

            Assert.True(Eventually(keyControls[0], secondFunctions[0]));
            Assert.Empty(first.GetControlGroups());
        }

        [Fact]
        public void AGroupWhoseFunctionsDoNotMatchItsControlsIsNotPutOnThemAndIsThenFrozen()
        {
            var (panel, controls) = Controls("MismatchPanel", 1);
            var (page, functions) = Functions("MismatchPage", 2);

            Groups.Assign(panel, page);
            var late = new RecordingFunction("MismatchLate");
            page.AddFunction(late.Id);

            Assert.False(Eventually(controls[0], functions[0], seconds: 1));
            Assert.Equal(2, page.NumFunctions);
        }

        [Fact]
        public void APressAndReleaseOfAToggleSwitchFlipsItAndTheNextPressFlipsItBack()
        {
            var toggle = new ToggleSwitchFunction("ToggleUnderTest", AssignerRegularity.Global, 0, 0);
            var control = new RecordingControl("ToggleUnderTestControl");
            var shown = new List<LedStatus>();
            control.DisplayChanged += (_, e) => shown.Add(((LedValueEventArgs)e).LedStatus);
            TheAssigner.AssignById(control, toggle.Id, AssignerFunctionLocation.Local);

            control.Send(SwitchValueEventArgs.Press);
            control.Send(SwitchValueEventArgs.Release);
            Assert.Equal(LedStatus.On, shown[shown.Count - 1]);
            control.Send(SwitchValueEventArgs.Press);
            control.Send(SwitchValueEventArgs.Release);
            Assert.Equal(LedStatus.Off, shown[shown.Count - 1]);
        }
    }
}
