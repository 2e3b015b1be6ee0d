// Written from its callers in 088 (TileQuickControlScrollSelector, ChanTileAssignment) and the
// function names 026 puts in the tile's "Menu1Group.Default" group (QuickScroller*, regularity 3 = Button).
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.FrontPanel.Shared.TileManagement
{
    /// <summary>The assigner states a tile's quick scroller can call.</summary>
    public enum AssignerStateEnum
    {
        SelectTrackBusInput = 1,
        SelectMasterFader = 2,
        SelectMaster = 3,
        SelectTrackBusPost = 4,
        SelectStem = 5,
        SelectMixMinus = 6,
        SelectAux = 7,
        MixMinusEq = 8,
        MixMinusPanner = 9,
        MixMinusDynamics1 = 10,
        MixMinusDynamics2 = 11,
        MixMinusInsert = 12,
        MixMinusDelay = 13,
        SelectPathEvents = 14,
    }

    /// <summary>
    /// One entry of the quick scroller: its state, the function that calls it, and, for a state
    /// that selects a path type, the function holding the selected path and that path type.
    /// </summary>
    public class AssignerStateLookup
    {
        public AssignerStateLookup(AssignerStateEnum state, string stateFunctionName,
            string selectedFunctionName = null, AssignerRegularity regularity = AssignerRegularity.Global)
        {
            State = state;
            StateFunctionName = stateFunctionName;
            SelectedFunctionName = selectedFunctionName;
            Regularity = regularity;
        }

        public AssignerStateEnum State { get; }

        public string StateFunctionName { get; }

        public string SelectedFunctionName { get; }

        public AssignerRegularity Regularity { get; }
    }

    /// <summary>
    /// The tile's quick scroller: Prev and Next (or their hold versions) step through the entries,
    /// wrapping at the ends; Enter presses the function of the current entry.
    /// </summary>
    public class TileQuickScrollSelector
    {
        private readonly AssignerStateLookup[] entries;
        private readonly EnterControl enterControl = new EnterControl();
        private int current;

        public TileQuickScrollSelector(params AssignerStateLookup[] lookups)
        {
            entries = lookups;
            new StepFunction("QuickScrollerPrev", this, -1);
            new StepFunction("QuickScrollerPrevHold", this, -1);
            new StepFunction("QuickScrollerNext", this, 1);
            new StepFunction("QuickScrollerNextHold", this, 1);
            new EnterFunction(this);
        }

        public AssignerStateLookup Current => entries.Length == 0 ? null : entries[current];

        public IEnumerable<AssignerStateLookup> Entries => entries.AsEnumerable();

        public void Step(int by)
        {
            if (entries.Length == 0)
            {
                return;
            }

            current = ((current + by) % entries.Length + entries.Length) % entries.Length;
        }

        /// <summary>Presses and releases the current entry's state function.</summary>
        public void Enter()
        {
            var entry = Current;
            if (entry == null)
            {
                return;
            }

            AssignerLib.Assigner.TheAssigner.AssignByName(enterControl, entry.StateFunctionName, AssignerRegularity.Global);
            enterControl.Send(SwitchValueEventArgs.Press);
            enterControl.Send(SwitchValueEventArgs.Release);
        }

        private class StepFunction : AssignerFunction
        {
            private readonly TileQuickScrollSelector selector;
            private readonly int by;

            public StepFunction(string name, TileQuickScrollSelector selector, int by)
                : base(name, AssignerRegularity.Button, 0, 0, DisplayAs.Switch, LedValueEventArgs.Off, InputValidity.Valid, OutputValidity.Valid)
            {
                this.selector = selector;
                this.by = by;
            }

            protected override void Input(ValueEventArgs e)
            {
                if (e is SwitchValueEventArgs press && press.SwitchValue == SwitchEventType.Press)
                {
                    selector.Step(by);
                }
            }
        }

        private class EnterFunction : AssignerFunction
        {
            private readonly TileQuickScrollSelector selector;

            public EnterFunction(TileQuickScrollSelector selector)
                : base("QuickScrollerEnter", AssignerRegularity.Button, 0, 0, DisplayAs.Switch, LedValueEventArgs.Off, InputValidity.Valid, OutputValidity.Valid)
            {
                this.selector = selector;
            }

            protected override void Input(ValueEventArgs e)
            {
                if (e is SwitchValueEventArgs press && press.SwitchValue == SwitchEventType.Press)
                {
                    selector.Enter();
                }
            }
        }

        /// <summary>The control through which Enter presses the current entry's function.</summary>
        private class EnterControl : AssignerControl
        {
            public EnterControl() : base("TileQuickScrollSelector.Enter", AssignerRegularity.Global, 0)
            {
            }

            public override void Display(ValueEventArgs e)
            {
            }

            public override void Prepare(PrepareEventArgs e)
            {
            }
        }
    }
}
