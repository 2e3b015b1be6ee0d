/*
 * Picks which effect-specific function group is swapped in for each insert path, based on the
 * effect type loaded in the rack slot that the base selector tracks. When the base reports a slot
 * change, SlotChanged binds that path's SlotMonitorControl to the slot's content function. The
 * monitor's Prepare and Display callbacks then record the effect type and call back through
 * ApplySlotGroup into the base ApplyGroup. ApplyGroup asks GetGroupName, which maps the recorded
 * type through effectTypeGroups to a group name. Monitors and base helpers are keyed by the same
 * specifiers, one of each per path.
 */
using System.Collections.Generic;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib.GroupHelpers
{
    public class InsertEffectGroupSelector : InsertGroupSelector
    {
        /// <summary>
        /// Maps each rack effect type to the group name used while that type is loaded; a type
        /// absent from it leaves the path on the blank group.
        /// </summary>
        private readonly Dictionary<EffectsRackType, string> effectTypeGroups;
        /// <summary>
        /// One monitor per insert specifier, holding that path's current effect type; its keys are
        /// the same specifiers the base class uses.
        /// </summary>
        private readonly Dictionary<FunctionGroupSpecifier, SlotMonitorControl> slotMonitors;

        public InsertEffectGroupSelector(FunctionGroupSpecifier[] insertGroupSpecifiers, NetworkFunctionId insertAActiveFunctionId,
            NetworkFunctionId insertBActiveFunctionId, string parentGroupName, string swapPoint, FunctionGroupId blankGroup,
            Dictionary<EffectsRackType, string> effectTypeEntries)
            : base(insertGroupSpecifiers, insertAActiveFunctionId, insertBActiveFunctionId, parentGroupName, swapPoint, blankGroup) {

            effectTypeGroups = effectTypeEntries;
            slotMonitors = new Dictionary<FunctionGroupSpecifier, SlotMonitorControl>();
            // All monitors share this name and differ only in the regularity and regular copied
            // from their specifier, e.g. parent "Ch" and swap point "Ins" give
            // "InsertEffectSlotMonitor.Ch.Ins".
            string controlName = "InsertEffectSlotMonitor." + parentGroupName + "." + swapPoint;
            foreach (FunctionGroupSpecifier specifier in insertGroupSpecifiers) {
                slotMonitors.Add(specifier, new SlotMonitorControl(controlName, specifier.Regularity, specifier.Regular, 0, specifier, this));
            }
        }

        protected override string GetGroupName(FunctionGroupSpecifier pathFunctionGroupSpecifier)
        {
            string groupName = null;
            SlotMonitorControl slotMonitor;
            if (!slotMonitors.TryGetValue(pathFunctionGroupSpecifier, out slotMonitor)) {
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                    "GetGroupName failed to find slot monitor control for {0} {1}.", pathFunctionGroupSpecifier.Regularity, pathFunctionGroupSpecifier.Regular);
            } else {
                // A null effect type means the slot has no valid content yet or its output went
                // invalid; it returns null without a trace, so ApplyGroup falls back to the blank
                // group.
                EffectsRackType? effectType = slotMonitor.EffectType;
                if (effectType.HasValue && !effectTypeGroups.TryGetValue(effectType.Value, out groupName)) {
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                        "Failed to find group for rack type {0}.", effectType.Value);
                }
            }

            return groupName;
        }

        protected override void SlotChanged(FunctionGroupSpecifier pathFunctionGroupSpecifier, EffectsRackSlotIdValueEventArgs rackSlotId)
        {
            // slotMonitors is assigned only in this class's constructor body, which runs after the
            // base constructor, so this check covers slot changes reported before then.
            if (slotMonitors != null) {
                SlotMonitorControl slotMonitor;
                if (!slotMonitors.TryGetValue(pathFunctionGroupSpecifier, out slotMonitor)) {
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                        "GetGroupName failed to find slot monitor control for {0} {1}.", pathFunctionGroupSpecifier.Regularity, pathFunctionGroupSpecifier.Regular);
                    return;
                }

                // Regularity 0 counts as an empty slot, as in ApplyGroup; e.g. slot regular 5
                // binds the monitor to FXRackSlotContent regular 5, so its Display reports that
                // slot's effect type.
                if (rackSlotId != null && rackSlotId.Regularity != 0) {
                    AssignerLib.Assigner.TheAssigner.AssignById(slotMonitor,
                        new FunctionId("FXRackSlotContent", rackSlotId.Regularity, rackSlotId.Regular, 0),
                        AssignerFunctionLocation.DeviceFunctionGroups);
                    return;
                }

                // For an empty or cleared slot the monitor is bound to no function; its effect
                // type changes only through its own Prepare and Display callbacks.
                AssignerLib.Assigner.TheAssigner.AssignById(slotMonitor, CommonFunctionIds.NoFunctionId, AssignerFunctionLocation.Console);
            }
        }

        /// <summary>
        /// Lets a monitor refresh only its own path after its effect type changes.
        /// </summary>
        private void ApplySlotGroup(FunctionGroupSpecifier specifier)
        {
            ApplyGroup(specifier);
        }

        /// <summary>
        /// Assigner control that watches one rack slot's content and keeps the effect type that
        /// GetGroupName reads for its path.
        /// </summary>
        private class SlotMonitorControl : AssignerControl
        {
            private readonly InsertEffectGroupSelector owner;
            private PrepareEventArgs prepareArgs;
            private EffectsRackType? effectType;
            private readonly FunctionGroupSpecifier specifier;

            public SlotMonitorControl(string name, AssignerRegularity regularity, int regular, int index,
                FunctionGroupSpecifier specifier, InsertEffectGroupSelector owner)
                : base(new ControlId(name, regularity, regular, index)) {
                this.specifier = specifier;
                this.owner = owner;
            }

            public EffectsRackType? EffectType {
                get => effectType;
                private set => effectType = value;
            }

            public override void Display(ValueEventArgs e)
            {
                // Values are used only while the latest Prepare marked output valid; before any
                // Prepare, prepareArgs is null and nothing changes.
                if (prepareArgs != null && prepareArgs.OutputValid == OutputValidity.Valid) {
                    EffectsRackSlotContentValueEventArgs contentArgs = e as EffectsRackSlotContentValueEventArgs;
                    if (contentArgs == null) {
                        Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                            "SlotMonitorControl received unsupported value type {0} for control {1} {2}.", e.GetType(), Regularity, Regular);
                        // An unexpected value type clears the effect type, which swaps the path to
                        // the blank group.
                        SetEffectType(null);
                        return;
                    }

                    SetEffectType(contentArgs.EffectsRackType);
                }
            }

            public override void Prepare(PrepareEventArgs e)
            {
                prepareArgs = e;
                // Invalid output clears the effect type at once; a valid prepare waits for the
                // following Display to supply it.
                if (e.OutputValid != OutputValidity.Valid) {
                    SetEffectType(null);
                }
            }

            private void SetEffectType(EffectsRackType? type)
            {
                EffectType = type;
                // Every set, including a repeated or null value, triggers a swap for this path.
                owner.ApplySlotGroup(specifier);
            }
        }
    }
}
