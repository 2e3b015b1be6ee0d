using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using Xunit;

namespace Assigner.Tests
{
    /// <summary>The one assigner a process may hold, shared by every test.</summary>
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
            Inputs.Add(e);
        }
    }

    internal sealed class RecordingControl : EventAssignerControl
    {
        public readonly List<ValueEventArgs> Displays = new List<ValueEventArgs>();
        public readonly List<PrepareEventArgs> Prepares = new List<PrepareEventArgs>();

        public RecordingControl(string name) : base(name, AssignerRegularity.Global, 0, 0)
        {
            DisplayChanged += (s, e) => Displays.Add(e);
            PrepareChanged += (s, e) => Prepares.Add(e);
        }
    }

    public class AssignerTests
    {
        private static readonly PRIRORA.AssignerLib.Assigner TheAssigner = TestAssigner.Instance;

        [Fact]
        public void AssignedControlGetsTheFunctionsValuesAndSendsItInput()
        {
            var function = new RecordingFunction("Dispatch");
            var control = new RecordingControl("DispatchControl");

            TheAssigner.AssignById(control, function.Id, AssignerFunctionLocation.Local);
            function.SendToDisplays(LedValueEventArgs.On);
            control.Send(SwitchValueEventArgs.Press);

            Assert.Equal(DisplayAs.Switch, Assert.Single(control.Prepares).DisplayAs);
            Assert.Equal(LedStatus.On, ((LedValueEventArgs)Assert.Single(control.Displays)).LedStatus);
            Assert.Same(SwitchValueEventArgs.Press, Assert.Single(function.Inputs));
            Assert.Equal(1, function.NumControls);
        }

        [Fact]
        public void ATextFunctionIsOfferedAsEditableTextAndGetsTheTypedText()
        {
            string typed = null;
            var function = new TextAssignerFunction("TypedText", AssignerRegularity.Global, 0, 0, new TextValueEventArgs("old"), text => typed = text);
            var control = new RecordingControl("TypedTextControl");

            TheAssigner.AssignById(control, function.Id, AssignerFunctionLocation.Local);
            control.Send(new TextValueEventArgs("new"));

            Assert.Equal(DisplayAs.Text, Assert.Single(control.Prepares).DisplayAs);
            Assert.Equal("new", typed);
        }

        [Fact]
        public void ScrollStepsAreHeldWithinTheFunctionsLimits()
        {
            var function = new ScrollInputRealOutputAssignerFunction("Scroll", AssignerRegularity.Global, 0, 0,
                                                                       DisplayAs.X, 0, 0, 10);
            var control = new RecordingControl("ScrollControl");
            TheAssigner.AssignById(control, function.Id, AssignerFunctionLocation.Local);
            control.Displays.Clear();

            control.Send(new ScrollValueEventArgs(9));
            control.Send(new ScrollValueEventArgs(3));
            control.Send(new ScrollValueEventArgs(-20));

            Assert.Equal(new[] { 9.0, 10.0, 0.0 }, control.Displays.ConvertAll(e => ((RealValueEventArgs)e).RealValue));
        }

        [Fact]
        public void ALateControlIsShownTheLastValueAtOnce()
        {
            var function = new RecordingFunction("LastValue");
            function.SendToDisplays(LedValueEventArgs.Flash);
            var control = new RecordingControl("LastValueControl");

            TheAssigner.AssignByName(control, "LastValue", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.Local);

            Assert.Equal(LedStatus.Flash, ((LedValueEventArgs)Assert.Single(control.Displays)).LedStatus);
        }

        [Fact]
        public void UnassignedControlGetsNoMoreValuesAndItsIdIsFreed()
        {
            var function = new RecordingFunction("Unassign");
            var control = new RecordingControl("UnassignControl");
            TheAssigner.AssignById(control, function.Id, AssignerFunctionLocation.Local);

            control.PrepareForDestroy();
            function.SendToDisplays(LedValueEventArgs.On);

            Assert.Empty(control.Displays);
            Assert.Equal(0, function.NumControls);
            Assert.False(control.FunctionAssigned);
            new RecordingControl("UnassignControl");
        }

        [Fact]
        public void ReassigningMovesTheControlToTheNewFunction()
        {
            var first = new RecordingFunction("ReassignFirst");
            var second = new RecordingFunction("ReassignSecond");
            var control = new RecordingControl("ReassignControl");

            TheAssigner.AssignById(control, first.Id, AssignerFunctionLocation.Local);
            TheAssigner.AssignById(control, second.Id, AssignerFunctionLocation.Local);
            control.Send(SwitchValueEventArgs.Release);

            Assert.Equal(0, first.NumControls);
            Assert.Empty(first.Inputs);
            Assert.Single(second.Inputs);
        }

        [Fact]
        public void DuplicateAndRetiredNamesAreRefused()
        {
            new RecordingFunction("Duplicate");
            Assert.Throws<InvalidOperationException>(() => new RecordingFunction("Duplicate"));

            new RecordingControl("DuplicateControl");
            Assert.Throws<InvalidOperationException>(() => new RecordingControl("DuplicateControl"));

            TheAssigner.DeprecateFunctionName("Retired");
            Assert.Throws<InvalidOperationException>(() => new RecordingFunction("Retired"));
        }

        [Fact]
        public void AnAssignmentMadeBeforeItsFunctionExistsIsMadeWhenStartUpEnds()
        {
            var control = new RecordingControl("DeferredControl");
            TheAssigner.AssignByName(control, "Deferred", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.Local);
            var function = new RecordingFunction("Deferred");
            Assert.False(control.FunctionAssigned);

            LifetimeManagement.InformEndInit();

            Assert.Equal(1, function.NumControls);
        }

        [Fact]
        public void AnInvertSwitchStandsBetweenTheSurfaceAndTheOriginalFunction()
        {
            var original = new RecordingFunction("Inverted");
            original.SendToDisplays(LedValueEventArgs.On);
            var invert = new InvertSwitch(original.Id, "InvertedInvert", new[] { "Inv" }, true, AssignerFunctionLocation.Local);
            var surface = new RecordingControl("InvertedSurface");

            TheAssigner.AssignByName(surface, "InvertedInvert", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.Local);
            surface.Send(SwitchValueEventArgs.Press);

            Assert.Equal(LedStatus.Off, ((LedValueEventArgs)surface.Displays[surface.Displays.Count - 1]).LedStatus);
            Assert.Same(SwitchValueEventArgs.Press, Assert.Single(original.Inputs));
        }

        [Fact]
        public void AnEnumAsARealTakesALowValueAsTheFirstEntryAndShowsALoneEntryAtZero()
        {
            var picked = new List<DayOfWeek>();
            var days = new EventEnumAssignerFunction<DayOfWeek>("Day", AssignerRegularity.Global, 0, 0, DayOfWeek.Monday, picked.Add);
            var dayReal = new EnumToReal<DayOfWeek>(days.Id, "DayReal", AssignerFunctionLocation.Local);
            var surface = new RecordingControl("DayRealSurface");
            TheAssigner.AssignById(surface, dayReal.RealAssignerFunction.Id, AssignerFunctionLocation.Local);

            surface.Send(new RealValueEventArgs(-1.0));
            days.UpdateValidEnumEntriesAndValue(new[] { DayOfWeek.Friday }, DayOfWeek.Friday);

            Assert.Equal(DayOfWeek.Sunday, Assert.Single(picked));
            Assert.Equal(0.0, ((RealValueEventArgs)surface.Displays[surface.Displays.Count - 1]).RealValue);
        }

        [Fact]
        public void ALatchSwitchPassesOnAReleaseBeforeItsOriginalHasShownAnything()
        {
            var original = new RecordingFunction("Latched");
            new MomentaryToLatchSwitch(original.Id, "LatchedLatch", false, new[] { "Lat" }, AssignerFunctionLocation.Local);
            var surface = new RecordingControl("LatchedSurface");
            TheAssigner.AssignByName(surface, "LatchedLatch", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.Local);

            surface.Send(SwitchValueEventArgs.Press);
            surface.Send(SwitchValueEventArgs.Release);

            Assert.Equal(2, original.Inputs.Count);
            Assert.Equal(SwitchEventType.Release, ((SwitchValueEventArgs)original.Inputs[1]).SwitchValue);
        }

        /// <summary>A real function whose input is not valid.</summary>
        private sealed class InvalidSourceFunction : AssignerFunction
        {
            public InvalidSourceFunction(string name)
                : base(name, AssignerRegularity.Global, 0, 0, DisplayAs.X, null, InputValidity.Invalid) { }

            protected override void Input(ValueEventArgs e) { }
        }

        [Fact]
        public void ADisplayOnlySwitchTakesNoInputValidityFromItsRealFunction()
        {
            var real = new InvalidSourceFunction("Level");
            new RealToSwitch(real.Id, "LevelSwitch", new[] { "Lvl" }, 1.0, realFunctionLocation: AssignerFunctionLocation.Local, displayOnly: true);
            new RealToSwitch(real.Id, "LevelPress", new[] { "Lvl" }, 1.0, realFunctionLocation: AssignerFunctionLocation.Local);
            var displayOnly = new RecordingControl("LevelSwitchSurface");
            var pressable = new RecordingControl("LevelPressSurface");
            TheAssigner.AssignByName(displayOnly, "LevelSwitch", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.Local);
            TheAssigner.AssignByName(pressable, "LevelPress", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.Local);

            Assert.Equal(InputValidity.Valid, displayOnly.Prepares[displayOnly.Prepares.Count - 1].InputValid);
            Assert.Equal(InputValidity.Invalid, pressable.Prepares[pressable.Prepares.Count - 1].InputValid);
        }
    }
}
