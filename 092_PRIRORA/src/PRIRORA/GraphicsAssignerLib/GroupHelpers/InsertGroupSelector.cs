/*
 * Keeps one function group per insert path swapped at a named point, either to an effect group for
 * the path's current rack slot or to a blank group. Two LED functions report whether insert A and
 * insert B are active. When exactly one is on, each path's RackSlotHelper is bound to that
 * insert's rack-slot function; otherwise it is bound to no function. Each helper stores the slot
 * id it receives and passes it to the derived SlotChanged. Derived code calls ApplyGroup once it
 * knows the name GetGroupName should return. All per-path state is keyed by the specifiers given
 * to the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib.GroupHelpers
{
    public abstract class InsertGroupSelector
    {
        private readonly Dictionary<FunctionGroupSpecifier, RackSlotHelper> slotHelpers;
        /// <summary>
        /// Function group for each specifier, or null when GroupManager has none; the loop below
        /// traces null entries, and ApplyGroup skips them.
        /// </summary>
        private readonly Dictionary<FunctionGroupSpecifier, FunctionGroup> functionGroups;
        private readonly FunctionGroupSpecifier[] groupSpecifiers;
        private readonly string swapPoint;
        private readonly FunctionGroupId blankGroup;
        /// <summary>
        /// Insert switch states taken from LED readings; insertBActive stays false when no insert B
        /// function is given.
        /// </summary>
        private bool insertAActive;
        private bool insertBActive;

        public static readonly SeverityTraceSource Trace = new SeverityTraceSource("InsertGroupSelector");

        protected abstract string GetGroupName(FunctionGroupSpecifier pathFunctionGroupSpecifier);

        protected abstract void SlotChanged(FunctionGroupSpecifier insertFunctionGroupSpecifier,
            EffectsRackSlotIdValueEventArgs rackSlotId);

        protected InsertGroupSelector(FunctionGroupSpecifier[] insertGroupSpecifiers, NetworkFunctionId insertAActiveFunctionId,
            NetworkFunctionId insertBActiveFunctionId, string parentGroupName, string swapPoint, FunctionGroupId blankGroup) {

            this.swapPoint = swapPoint;
            this.blankGroup = blankGroup;
            groupSpecifiers = insertGroupSpecifiers;
            // ToDictionary throws on duplicate specifiers, so each path must appear only once in
            // the array.
            slotHelpers = groupSpecifiers.ToDictionary(pathSpec => pathSpec,
                pathSpec => new RackSlotHelper(pathSpec, this));
            functionGroups = groupSpecifiers.ToDictionary(pathSpec => pathSpec,
                pathSpec => Singleton<GroupManager>.Instance.FindFunctionGroup(
                    pathSpec.ToFunctionGroupId(parentGroupName)));

            foreach (KeyValuePair<FunctionGroupSpecifier, FunctionGroup> functionGroup in functionGroups) {
                if (functionGroup.Value == null) {
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                        "Failed to find FunctionGroup {0} for Path {1} {2}.", parentGroupName, functionGroup.Key.Regularity, functionGroup.Key.Regular);
                }
            }

            var insertAActiveCtrl = new AutoEventAssignerControl("InsertGroupSelector.InsertAActiveCtrl", AssignerRegularity.Automatic, 0, 0);
            insertAActiveCtrl.DisplayChanged += OnInsertAActiveChanged;
            // insertAActiveFunctionId must be non-null because its Location is read here; only
            // insert B is optional.
            AssignerLib.Assigner.TheAssigner.AssignById(insertAActiveCtrl, insertAActiveFunctionId,
                insertAActiveFunctionId.Location);

            if (insertBActiveFunctionId != null) {
                var insertBActiveCtrl = new AutoEventAssignerControl("InsertGroupSelector.InsertBActiveCtrl", AssignerRegularity.Automatic, 0, 0);
                insertBActiveCtrl.DisplayChanged += OnInsertBActiveChanged;
                AssignerLib.Assigner.TheAssigner.AssignById(insertBActiveCtrl, insertBActiveFunctionId,
                    insertBActiveFunctionId.Location);
            }
        }

        /// <summary>
        /// With no argument every path is refreshed; with a specifier only that path is, and the
        /// specifier must be one passed to the constructor or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        protected void ApplyGroup(FunctionGroupSpecifier functionGroupSpecifier = null)
        {
            var pathSpecs = functionGroupSpecifier == null ? groupSpecifiers : new[] {functionGroupSpecifier};

            foreach (var pathSpec in pathSpecs) {
                var fgToFill = functionGroups[pathSpec];
                if (fgToFill != null) {
                    EffectsRackSlotIdValueEventArgs rackSlotId = slotHelpers[pathSpec].RackSlotId;
                    // A path swaps to an effect group only when its slot has a non-zero regularity
                    // and the derived class supplies a name; e.g. name "G", slot regularity R and
                    // regular 5 give FunctionGroupId("G", R, 5, 0).
                    if (rackSlotId != null && rackSlotId.Regularity != 0) {
                        var groupName = GetGroupName(pathSpec);
                        if (groupName != null) {
                            fgToFill.Swap(swapPoint,
                                new FunctionGroupId(groupName, rackSlotId.Regularity, rackSlotId.Regular, 0));
                            continue;
                        }
                    }

                    // Every other case, including a null slot id or a null name, falls back to the
                    // blank group, so each visited path gets a swap on every call.
                    fgToFill.Swap(swapPoint, blankGroup);
                }
            }
        }

        private void OnInsertAActiveChanged(object sender, ValueEventArgs e)
        {
            LedValueEventArgs ledArgs = e as LedValueEventArgs;
            // Any value that is not an LED reading counts as off.
            insertAActive = ledArgs != null && ledArgs.LedStatus == LedStatus.On;
            UpdateRackSlotAssignments();
        }

        private void OnInsertBActiveChanged(object sender, ValueEventArgs e)
        {
            LedValueEventArgs ledArgs = e as LedValueEventArgs;
            insertBActive = ledArgs != null && ledArgs.LedStatus == LedStatus.On;
            UpdateRackSlotAssignments();
        }

        private void UpdateRackSlotAssignments()
        {
            foreach (KeyValuePair<FunctionGroupSpecifier,RackSlotHelper> slotHelper in slotHelpers) {
                NetworkFunctionId insertRackSlotId;
                // XOR picks a single active insert: A on with B off binds InsertRackSlotA, A off
                // with B on binds InsertRackSlotB, and both on or both off unbind every helper.
                // With no insert B function, this follows insert A alone.
                if (insertAActive ^ insertBActive) {
                    // The rack-slot function takes the path's own regularity and regular, so each
                    // helper tracks the slot of its own path.
                    insertRackSlotId = new NetworkFunctionId(insertAActive ? "InsertRackSlotA" : "InsertRackSlotB",
                        slotHelper.Key.Regularity, slotHelper.Key.Regular, 0,
                        AssignerFunctionLocation.DeviceFunctionGroups);
                } else {
                    insertRackSlotId = GroupBuilder.NoFunctionId;
                }

                slotHelper.Value.AssignRackSlot(insertRackSlotId);
            }
        }

        /// <summary>
        /// Watches one path's rack-slot function through an automatic control and keeps the latest
        /// slot id received while output was valid.
        /// </summary>
        private class RackSlotHelper
        {
            private readonly InsertGroupSelector owner;
            private readonly FunctionGroupSpecifier specifier;
            private bool outputValid;
            private EffectsRackSlotIdValueEventArgs rackSlotId;
            private readonly AutoEventAssignerControl helperControl;

            public RackSlotHelper(FunctionGroupSpecifier specifier, InsertGroupSelector owner)
            {
                this.owner = owner;
                this.specifier = specifier;
                // Every helper's control gets the same name and numbers; it is bound to a function
                // only through AssignRackSlot.
                helperControl = new AutoEventAssignerControl("InsertGroupSelectorRackSlotHelperCtrl", AssignerRegularity.Automatic, 0, 0);
                helperControl.DisplayChanged += OnDisplayChanged;
                helperControl.PrepareChanged += OnPrepareChanged;
            }

            public EffectsRackSlotIdValueEventArgs RackSlotId {
                get => rackSlotId;
                private set => rackSlotId = value;
            }

            public void AssignRackSlot(NetworkFunctionId functionId)
            {
                AssignerLib.Assigner.TheAssigner.AssignById(helperControl.Id, AssignerControlLocation.DisplayConsole, functionId,
                    functionId.Location);
            }

            private void OnDisplayChanged(object sender, ValueEventArgs e)
            {
                // Before the first valid Prepare, or after an invalid one, display values are
                // dropped.
                if (outputValid) {
                    // A value of any other type becomes null, which the owner treats as an empty
                    // slot.
                    SetRackSlot(e as EffectsRackSlotIdValueEventArgs);
                }
            }

            private void OnPrepareChanged(object sender, PrepareEventArgs e)
            {
                outputValid = e.OutputValid == OutputValidity.Valid;
                if (!outputValid) {
                    // Invalid output clears the slot id and notifies the owner at once.
                    SetRackSlot(null);
                }
            }

            private void SetRackSlot(EffectsRackSlotIdValueEventArgs slotId)
            {
                this.RackSlotId = slotId;
                // The id is stored before SlotChanged runs, so a derived class that reaches
                // ApplyGroup from there reads the new value.
                this.owner.SlotChanged(specifier, slotId);
            }
        }
    }
}
