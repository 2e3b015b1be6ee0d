/*
 * Swaps the content of one effects rack slot to match the rack type that the slot reports. The
 * constructor assigns a control to the slot-content function and listens for its prepare and
 * display events. The prepare handler records whether the output is valid. The display handler
 * reads the rack type and passes it to DoSwap, which swaps the matching function group, or a blank
 * group, into the parent group at the swap point. Group lookups are deferred to the first swap and
 * are done only once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

#pragma warning disable 1591   //no xml documentation needed

namespace PRIRORA.GraphicsAssignerLib
{
    public class EffectSlotGroupSwapper
    {
        private readonly string m_parentGroupName;
        private readonly string m_swapPoint;
        private FunctionGroup m_parentGroup;
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("EffectSlotGroupSwapper");
        /// <summary>
        /// One regularity, shared by every instance, is used for the slot control and for every
        /// function group id built here, so the parent and candidate groups are all looked up under
        /// EffectSlot.
        /// </summary>
        private static AssignerRegularity m_slotContentFunctionId = AssignerRegularity.EffectSlot;
        private readonly Dictionary<EffectsRackType, string> m_groupNamesToSwapIn;
        /// <summary>
        /// Stays null until InitOnFirstUse fills it, which makes it the flag for whether lookups
        /// have happened; it holds only the rack types whose groups were found.
        /// </summary>
        private Dictionary<EffectsRackType, FunctionGroup> m_groupsToSwapIn;
        private readonly FunctionGroupId m_blankFunctionGroupId;
        private FunctionGroup m_blankFunctionGroup;
        private readonly int m_slotRegular;
        /// <summary>
        /// Holds the last prepare result, so the display handler can ignore values that arrive
        /// while the output is not valid.
        /// </summary>
        private PrepareEventArgs m_preparedEventArgsForSlot;

        public EffectSlotGroupSwapper(string parentGroupName, string swapPoint, int slotRegular, FunctionGroupId blankGroupId, Dictionary<EffectsRackType, string> groupNamesToSwapIn)
        {
            m_parentGroupName = parentGroupName;
            m_swapPoint = swapPoint;
            m_slotRegular = slotRegular;
            m_blankFunctionGroupId = blankGroupId;
            m_groupNamesToSwapIn = groupNamesToSwapIn;

            // The control is keyed by the slot regular, so each slot swapper only hears about its
            // own slot.
            var ctrlSlotContentDisplay = new EventAssignerControl(parentGroupName + ".EffectSlotGroupSwapperContentControl", m_slotContentFunctionId, slotRegular, 0);
            ctrlSlotContentDisplay.PrepareChanged += ctrlSlot_PrepareChanged;
            ctrlSlotContentDisplay.DisplayChanged += HandleSlotContentDisplay;
            AssignerLib.Assigner.TheAssigner.AssignByName(ctrlSlotContentDisplay, "FXRackSlotContent", AssignerRegularity.EffectSlot, slotRegular, 0, AssignerFunctionLocation.EffectsRack);
        }

        private void ctrlSlot_PrepareChanged(object sender, PrepareEventArgs e)
        {
            // Stored before the validity check so that later display events are gated on this
            // latest state.
            m_preparedEventArgsForSlot = e;

            // An invalid output forces the blank group in rather than leaving stale slot content
            // in place.
            if (e.OutputValid != OutputValidity.Valid)
                DoSwap(null);     //no longer valid so clear the slot
        }

        private void HandleSlotContentDisplay(object sender, ValueEventArgs args)
        {
            // Display values are ignored until a valid prepare has arrived, which covers both no
            // prepare yet (null) and a prepare that reported an invalid output.
            if (m_preparedEventArgsForSlot == null || m_preparedEventArgsForSlot.OutputValid != OutputValidity.Valid)
                return;   //probably just still starting up

            // Any other value type is logged and the slot is blanked, the same as if it had no
            // content.
            var val = args as EffectsRackSlotContentValueEventArgs;
            if (val == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "HandleSlotContentDisplay received unsupported value type {0} for slot {1}", args.GetType(), m_slotRegular);
                DoSwap(null);
                return;
            }

            DoSwap(val.EffectsRackType);
        }

        private void DoSwap(EffectsRackType? effectsRackType)
        {
            InitOnFirstUse();

            FunctionGroup groupToSwap;

            // The choice is made in this order: no rack type gives the blank group, a known rack
            // type gives its resolved group, and a rack type with no resolved group gives the
            // blank group plus an error trace.
            if (effectsRackType != null)
            {
                if (!m_groupsToSwapIn.TryGetValue(effectsRackType.Value, out groupToSwap))
                {
                    groupToSwap = m_blankFunctionGroup;
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        "DoSwap has no group to swap into \"{0}\" for rack type {1}", m_parentGroupName, effectsRackType);
                }
            }
            else
                groupToSwap = m_blankFunctionGroup;

            // If either the parent group or the chosen group failed to resolve, nothing is
            // swapped, and the failure was already traced in InitOnFirstUse.
            if (m_parentGroup != null && groupToSwap != null)
                m_parentGroup.Swap(m_swapPoint, groupToSwap);
        }

        private void InitOnFirstUse()
        {
            // Lookups run once, because m_groupsToSwapIn is set even when some or all of them
            // fail; a missing parent or blank group stays null for the life of the object.
            if (m_groupsToSwapIn == null)
            {
                m_parentGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(new FunctionGroupId(m_parentGroupName, m_slotContentFunctionId, m_slotRegular, 0));
                if (m_parentGroup == null)
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        "Failed to find parent group \"{0}\", slot {1}.", m_parentGroupName, m_slotRegular);

                m_blankFunctionGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(m_blankFunctionGroupId);
                if (m_blankFunctionGroup == null)
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        "Failed to find blank group {0}.", m_blankFunctionGroupId);

                // Names that do not resolve are left out of the dictionary, so DoSwap later treats
                // those rack types as having no group and falls back to blank.
                var groupsToSwapIn = new Dictionary<EffectsRackType, FunctionGroup>(m_groupNamesToSwapIn.Count);
                foreach (var kvp in m_groupNamesToSwapIn)
                {
                    var group = Singleton<GroupManager>.Instance.FindFunctionGroup(new FunctionGroupId(kvp.Value, m_slotContentFunctionId, m_slotRegular, 0));
                    if (group == null)
                        s_trace.TraceEvent(TraceEventType.Error, 0,
                            "Failed to find group for type {0}: \"{1}\", slot {2}.", kvp.Key, kvp.Value, m_slotRegular);
                    else
                        groupsToSwapIn.Add(kvp.Key, group);
                }
                // The dictionary is published only after it is fully built, and this assignment is
                // also what marks initialisation as done.
                m_groupsToSwapIn = groupsToSwapIn;
            }
        }
    }
}
