/*
 * Drives a bank of hardware select switches: it keeps the function those switches currently carry,
 * has the assigner give each switch that function for the path it sits on, and turns switch
 * presses into single, toggled or ranged selections. A base function is set with SetBaseFuncs;
 * Assign replaces it for a while, and DeAssign brings it back through RestoreBaseFuncs. Each such
 * change reassigns every registered switch group through DoAssign. HandleSwitchEvent reads the
 * current function's mode, and range selection relies on the last pressed switch stored on that
 * function, which reassignment clears. A move from hardware control to command graphics runs the
 * current function's deassign callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using GraphicsAssigner;
using PRIRORA.AssignerLib;
using PRIRORA.GraphicsAssignerLib.Query;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.GraphicsAssignerLib.SelectSwitchManager
{
    using Project = PRIRORA.ProjectLib.Project;
    public abstract class SelectSwitchManager
    {
        // ReSharper disable InconsistentNaming
        public delegate void DeAssignSelectSwitchFn();
        public delegate bool IsInvalidRegularityRegularAssignment(AssignerRegularity regularity, int regular);

        public enum SelectSwitchMode
        {
            SingleSelect = 0,
            MultiSelect,
            MultiSelectWithRange,
            // The overview (132): its base selection (Normal, a single select) and the path link function its switches
            // take while strips are being linked (PathLink: a press toggles the path's link switch, as in MultiSelect).
            Normal = SingleSelect,
            PathLink,
            // The front panel's modes (088): fader setup takes the select switches at once (Immediate), mute grouping
            // setup toggles them (Toggle_Mode), the tile select latch and the path link's temporary hold. Numbered
            // clear of the values above; each takes the base's multi-select handling.
            Immediate = 100,
            SelectLatch = 101,
            Temporary = 102,
            Toggle_Mode = 103,
        }

        private readonly List<ISelectSwitchGroup> switchGroups;

        /// <summary>
        /// Function restored whenever a temporary one is removed; compared by reference with
        /// currentFuncs.
        /// </summary>
        private SelectFunctionInfo baseFuncs;

        /// <summary>
        /// Function the switches carry now; null until SetBaseFuncs or Assign is first called.
        /// </summary>
        private SelectFunctionInfo currentFuncs;
        /// <summary>
        /// The on or off value of the last toggling press, reused for every switch filled in by a
        /// range press so the range follows that press.
        /// </summary>
        private SwitchValueEventArgs lastSwitchValue;

        private IUsesQueryFunctions queryFunctions;
        /// <summary>
        /// When set, base select functions are assigned under a Follow.-prefixed name instead of
        /// the plain one.
        /// </summary>
        private readonly bool shouldFollowSelect;

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("SelectSwitchManager");
        private ValueEventArgs onArgs;
        private readonly SelectIndexFunction nameInfo;

        protected SelectSwitchManager(bool shouldFollowSelect=true)
        {
            this.shouldFollowSelect = shouldFollowSelect;
            switchGroups = new List<ISelectSwitchGroup>();
            nameInfo = new SelectIndexFunction(GetType().Name);


            // Subscribes only if a client exists when the manager is built; a manager built before
            // that gets no command mode changes.
            if (Singleton<Project>.Instance.Client != null)
            {
                Singleton<Project>.Instance.Client.CommandModeChanged += OnCommandModeChanged;
            }
            
        }


        internal List<ISelectSwitchGroup> SwitchGroups { get { return switchGroups; } }
        internal ValueEventArgs OnArgs
        {
            get { return onArgs; }
            private set { onArgs = value; }
        }
        /// <summary>
        /// Reference comparison: a new SelectFunctionInfo with the same values as the base still
        /// counts as not base.
        /// </summary>
        internal bool IsBaseFuncsAssigned { get { return currentFuncs == baseFuncs; } }

        internal SelectIndexFunction SelectedIndexFunction { get { return nameInfo; } }

        
        public void RegisterQueryManager(IUsesQueryFunctions queryFunctions)
        {
            this.queryFunctions = queryFunctions;
        }
        
        private void OnCommandModeChanged(object sender, CommandModeChangedEventArgs e)
        {
            // Only the move from hardware control to command graphics runs the callback; the
            // current function itself stays assigned.
            if (e.OldMode == CommandMode.HardwareControl && e.NewMode == CommandMode.CommandGraphics)
            {
                CallDeAssignFunction();
            }
        }

        private void CallDeAssignFunction()
        {
            var selectFunctionInfo = currentFuncs ;
            if (selectFunctionInfo != null && selectFunctionInfo.DeAssignFunction != null)
            {
                selectFunctionInfo.DeAssignFunction();
            }
        }

        public void SetBaseFuncs(string functionName, int index, bool getSelectFunction, SelectSwitchMode selectMode, AssignerFunctionLocation functionLocation)
        {
            // The fresh object is never the same reference as currentFuncs, so the restore below
            // always reassigns all groups, even when the values match the old base.
            baseFuncs = new SelectFunctionInfo(functionName, index, getSelectFunction, selectMode, functionLocation);
            RestoreBaseFuncs();
        }

        private void RestoreBaseFuncs()
        {
            // Restoring does not run the replaced function's DeAssignFunction, and it clears the
            // arguments given to Assign.
            if (!IsBaseFuncsAssigned)
            {
                currentFuncs = baseFuncs;
                OnArgs = null;
                AssignAllGroups();
            }
        }

        public void Assign(string functionName, int index, bool getSelectFunction, SelectSwitchMode selectMode, AssignerFunctionLocation functionLocation,
                            ValueEventArgs onArgs = null, DeAssignSelectSwitchFn deAssignFunction = null,
                            IsInvalidRegularityRegularAssignment invalidRegularityRegularDelegate = null)
        {
            // The old function's callback runs only when the name changes; a new index or mode
            // under the same name rebuilds without it.
            if (currentFuncs != null && currentFuncs.FunctionName != functionName && currentFuncs.DeAssignFunction != null)
            {
                currentFuncs.DeAssignFunction();
            }

            // Only name, index and mode decide whether to rebuild: a call that differs only in
            // location, getSelectFunction, arguments or callbacks leaves the current function and
            // its last pressed switch as they are.
            if (currentFuncs == null || currentFuncs.FunctionName != functionName || currentFuncs.Index != index || currentFuncs.SelectMode != selectMode)
            {

                currentFuncs = new SelectFunctionInfo(functionName, index, getSelectFunction, selectMode, 
                            functionLocation, deAssignFunction, invalidRegularityRegularDelegate);
                OnArgs = onArgs;

                AssignAllGroups();
            }
        }


        /// <summary>
        /// Gives the switches the function of a name at each path (index 0), in the mode given, as the overview (132)
        /// assigns its path link function; unless replaceExisting, a temporary function already assigned is kept.
        /// </summary>
        public void Assign(string functionName, bool replaceExisting, SelectSwitchMode selectSwitchMode, AssignerFunctionLocation linkLocation)
        {
            if (!replaceExisting && currentFuncs != null && !IsBaseFuncsAssigned)
            {
                return;
            }

            // Index 0 and no select function, so DoAssign assigns the named function to each
            // switch for its path.
            Assign(functionName, 0, false, selectSwitchMode, linkLocation);
        }

        /// <summary>
        /// Removes the function of a name that Assign gave the switches at index 0 (the overview's path link, 132).
        /// </summary>
        public void DeAssign(string functionName)
        {
            DeAssign(functionName, 0);
        }

        public void DeAssign(string functionName, int index)
        {
            if (currentFuncs == null)
            {
                return;
            }

            // A name or index that does not match the current function is ignored, so removing a
            // function that was already replaced leaves the newer one in place.
            if (currentFuncs.FunctionName == functionName && currentFuncs.Index == index)
            {
                RestoreBaseFuncs();
            }
        }


        private void AssignAllGroups() 
        {
            if (SwitchGroups.Count > 0)
            {
                foreach (var switchGroup in SwitchGroups)
                {
                    DoAssign(switchGroup);
                }
            }
        }

        /// <summary>
        /// Pairs the n-th regular of the group with its n-th switch, so the group must hold at
        /// least as many switches as regulars; extra switches are left untouched.
        /// </summary>
        internal void DoAssign(ISelectSwitchGroup switchGroup)
        {
            var switches = switchGroup.Switches;
            var copyActivity = switchGroup.GetRegulars();

            traceSource.TraceEvent(    TraceEventType.Verbose, 0, string.Format("DoAssign called for {0} {1}, count={2}", GetType(), currentFuncs.FunctionName, copyActivity.Count));

            for (var index = 0; index < copyActivity.Count; ++index)
            {
                var regular = copyActivity[index].Regular;
                var regularity = copyActivity[index].Regularity;
                var assignables = switches[index].Control;

                // Paths with an invalid regularity, a negative regular, or that the function's
                // delegate rejects get No Function without a regularity.
                if (regularity == AssignerRegularity.Invalid || regular < 0 || currentFuncs.IsInvalidPath(copyActivity[index]))
                {
                    traceSource.TraceEvent(    TraceEventType.Verbose, 0, "DoAssign (Invalid) assigning \"NoFunction\" to \"" + assignables.Name + "\"");
                    AssignerLib.Assigner.TheAssigner.AssignByName(assignables, "No Function", AssignerRegularity.NoRegularity);
                }
                else if (currentFuncs.GetSelectFunction)
                {
                    // Base function: each switch gets the path's is-selected function from the
                    // master selected path block; with following on, a function named Sel is
                    // assigned as Follow.Sel with the same regularity, regular and index.
                    if (currentFuncs == baseFuncs)
                    {
                        var id = MasterSelectedPathBlock.GetBlock().GetIsSelectedFunction(regularity, regular).Id;
                        var functionId = id;
                        if (shouldFollowSelect)
                        {
                            functionId = new FunctionId("Follow." + id.Name, id.Regularity, id.Regular, id.Index);
                        }

                        traceSource.TraceEvent(TraceEventType.Verbose, 0, string.Format("DoAssign Select Function {0} to \"{1}\"", functionId, assignables.Name));
                        AssignerLib.Assigner.TheAssigner.AssignById(assignables.Id, AssignerControlLocation.Stpd, functionId, AssignerFunctionLocation.Current);
                    } 
                    else if (currentFuncs.FunctionName == "FocusFaderPath" || currentFuncs.FunctionName == "MasterFaderPath")
                    {
                        AssignableFunction selectFunction;
                        // Under the fader path functions, paths with a slave regularity get no
                        // function; the others take the selected function of the focus or master
                        // fader path block.
                        if (AssignerRegularityHelper.IsSlaveRegularity(regularity))
                            selectFunction = AssignerLib.Assigner.TheAssigner.NoFunction;
                        else if (currentFuncs.FunctionName == "FocusFaderPath")
                            selectFunction = Singleton<FocusFaderPathBlock>.Instance.GetSelectedFunction(regularity, regular, false);
                        else
                            selectFunction = Singleton<MasterFaderPathBlock>.Instance.GetSelectedFunction(regularity, regular, false);

                        traceSource.TraceEvent(TraceEventType.Verbose, 0, "DoAssign (Master/Focus fader) assigning Ctrl \"" + assignables.Name +
                                       "\" to Fn \"" + selectFunction.Name + "\" for \"" + currentFuncs.FunctionName + "\"");
                        AssignerLib.Assigner.TheAssigner.Assign(assignables, selectFunction);
                    }
                    else if (currentFuncs.FunctionName == "QuerySelectRouteInFunction()" && queryFunctions != null)
                    {
                        var functionId = queryFunctions.GetMappedQueryRouteIn(regularity, regular); 
                        traceSource.TraceEvent(TraceEventType.Verbose, 0, string.Format("DoAssign (Query) assigning Ctrl \"{0}\" to Fn ID \"{1}\" for \"{2}\"", assignables.Name, functionId, currentFuncs.FunctionName));
                        AssignerLib.Assigner.TheAssigner.AssignById(assignables, functionId, functionId.Location);
                    }
                    else
                    {
                        var selectFunction = FxSlotSelectionBlock.GetSelectedFunction(currentFuncs.FunctionName, regularity, regular, currentFuncs.Index, currentFuncs.FunctionLocation);
                        traceSource.TraceEvent(TraceEventType.Verbose, 0, string.Format("DoAssign (FxSlotSelectionBlock) assigning Ctrl \"{0}\" to Fn ID \"{1}\" for \"{2}\"", assignables.Name, selectFunction, currentFuncs.FunctionName));
                        AssignerLib.Assigner.TheAssigner.Assign(assignables, selectFunction);
                    }
                }
                else
                {
                    traceSource.TraceEvent(    TraceEventType.Verbose, 0, "DoAssign (GetSelectFunction == false) assigning Ctrl \"" + assignables.Name +
                                   "\" to Fn ID \"" + currentFuncs.FunctionName + "\"");

                    AssignerLib.Assigner.TheAssigner.AssignByName(assignables, currentFuncs.FunctionName, regularity, regular, currentFuncs.Index, currentFuncs.FunctionLocation);
                }
            }

            // Clears the range anchor, so after a reassignment the next press in range mode
            // toggles its switch alone.
            currentFuncs.LastSwitchPressed = null;
            
        }


        internal void HandleSwitchEvent(SelectSwitch pressedSwitch, SwitchValueEventArgs switchValue)
        {
            PriroraAssert.Assert(pressedSwitch != null);
            PriroraAssert.Assert(switchValue != null);

            var mode = currentFuncs.SelectMode;
            traceSource.TraceEvent(    TraceEventType.Verbose, 0, string.Format("HandleSwitchEvent called by {0} for {1} Event={2} IsOn={3}",
                                                    GetType(), pressedSwitch.Control.Id, switchValue.SwitchValue, pressedSwitch.IsOn));


            // Single select, also reached through Normal, passes the raw event straight to the
            // switch.
            if (mode == SelectSwitchMode.SingleSelect)
            {
                pressedSwitch.SimulateInput(switchValue);
                return;
            }

            switch (switchValue.SwitchValue)
            {
                case SwitchEventType.SwitchOn:

                    // A range press sets every switch between the anchor and the pressed one,
                    // taken in sorted order across all groups, to lastSwitchValue; the anchor
                    // stays as it is.
                    if (mode == SelectSwitchMode.MultiSelectWithRange && currentFuncs.LastSwitchPressed != null)
                    {
                        var allSwitches = (from switchGroup in SwitchGroups
                                              from theSwitch in switchGroup.Switches 
                                              select theSwitch).ToList();
                        allSwitches.Sort();
                        var newSelectedIndex = allSwitches.FindIndex(0, theSwitch => theSwitch.CompareTo(pressedSwitch) == 0);
                        var lastSelectedIndex = allSwitches.FindIndex(0, theSwitch => theSwitch.CompareTo(currentFuncs.LastSwitchPressed) == 0);

                        int startIndex;
                        int endIndex;
                        // The anchor itself is left out and the pressed switch included: anchor at
                        // 2 and press at 5 set 3 to 5, while anchor at 4 and press at 1 set 1 to
                        // 3.
                        if (newSelectedIndex > lastSelectedIndex)
                        {
                            startIndex = lastSelectedIndex + 1;
                            endIndex = newSelectedIndex;
                        }
                        else
                        {
                            startIndex = newSelectedIndex;
                            endIndex = lastSelectedIndex - 1;
                        }

                        for (var index = startIndex; index <= endIndex; ++index)
                        {
                            allSwitches[index].SimulateInput(lastSwitchValue);
                        }
                    }
                    else
                    {
                        // Toggles: an on switch gets Off, an off one gets On, and that value is
                        // kept for later range presses.
                        lastSwitchValue = pressedSwitch.IsOn ? SwitchValueEventArgs.Off : SwitchValueEventArgs.On;

                        pressedSwitch.SimulateInput(lastSwitchValue);

                        // In range mode this press becomes the anchor for the next one.
                        if (mode == SelectSwitchMode.MultiSelectWithRange)
                        {
                            currentFuncs.LastSwitchPressed = pressedSwitch;
                        }

                    }
                    break;

                case SwitchEventType.SwitchOff:
                    // Releasing the anchor clears it, so a range press works only while the anchor
                    // switch is still held; other releases are ignored.
                    if (mode == SelectSwitchMode.MultiSelectWithRange && currentFuncs.LastSwitchPressed == pressedSwitch)
                    {
                        currentFuncs.LastSwitchPressed = null;
                    }
                    break;
            }
        }
    }
}
