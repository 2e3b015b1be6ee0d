/*
 * Keeps a per-group table of which network function sits in each soft key slot and broadcasts the
 * whole table whenever it changes. At construction it registers one listener for each valid soft
 * key group with the shared group manager and creates an empty slot map for each group. Each
 * listener turns clear and replace calls into ClearGroup and UpdateSlot on this function. Input
 * sent to this function is ignored.
 */
using System;
using System.Collections.Generic;

using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.SoftKeysAssignerArgs;

namespace PRIRORA.GraphicsAssignerLib.SoftKeys
{
    public class SoftKeyReplacementsTallyFunction : AssignerFunction
    {
        private class GroupReplacementListener : IReplaceFunction
        {
            private readonly SoftKeyReplacementsTallyFunction owner;
            private readonly SoftKeyGroupId groupId;

            public GroupReplacementListener(SoftKeyReplacementsTallyFunction owner, SoftKeyGroupId groupId)
            {
                this.owner = owner;
                this.groupId = groupId;
            }

            public void Clear()
            {
                owner.ClearGroup(groupId);
            }

            /// <summary>
            /// reapplyFunctions is not used; only the index and the new id reach the tally.
            /// </summary>
            public void ReplaceFunction(int index, NetworkFunctionId newId, bool reapplyFunctions = true)
            {
                owner.UpdateSlot(index, groupId, newId);
            }

            /// <summary>
            /// Renames leave the tally unchanged.
            /// </summary>
            public void RenameFunction(int index, string functionLabel)
            {
            }


        }

        private readonly Dictionary<SoftKeyGroupId, Dictionary<int, NetworkFunctionId>> groupAssignments
            = new Dictionary<SoftKeyGroupId, Dictionary<int, NetworkFunctionId>>();

        public SoftKeyReplacementsTallyFunction(FunctionId functionId)
            : base(functionId, DisplayAs.SoftKeyReplacementsTallyFunction, null, InputValidity.Number, OutputValidity.Number, DisplayUnits.NoUnits)
        {
            // ValidSoftKeyGroups comes from the keys of the group-to-key-count map, so only groups
            // with a key count get a listener and a slot map.
            foreach (var group in SoftKeyGroupIdUtils.ValidSoftKeyGroups)
            {
                SoftKeyFunctionGroupManager.TheInstance.AddSoftKeyFunctionGroups(
                    group,
                    new GroupReplacementListener(this, group));

                this.groupAssignments.Add(group, new Dictionary<int, NetworkFunctionId>());
            }
        }

        private void ClearGroup(SoftKeyGroupId groupId)
        {
            // Unknown groups are ignored. Clearing a known group always broadcasts, even when it
            // was already empty.
            if (this.groupAssignments.ContainsKey(groupId))
            {
                this.groupAssignments[groupId].Clear();
                SendAssignments();
            }
        }

        private void UpdateSlot(int index, SoftKeyGroupId groupId, NetworkFunctionId functionId)
        {
            Dictionary<int, NetworkFunctionId> slots;

            if (groupAssignments.TryGetValue(groupId, out slots))
            {
                bool changed = false;

                // A null id removes the slot and broadcasts only if something was removed. A new
                // or different id is stored and broadcast. An equal id changes nothing.
                if (functionId == null)
                {
                    changed = slots.Remove(index);
                }
                else if (!slots.ContainsKey(index) ||
                         !slots[index].Equals(functionId))
                {
                    slots[index] = functionId;

                    changed = true;
                }

                if (changed)
                {
                    // only send a message if data changed.
                    SendAssignments();
                }
            }
        }

        private void SendAssignments()
        {
            // The full dictionary for all groups is sent every time, not just the changed slot.
            var args = new SoftKeyFunctionAssignmentsValueEventArgs(groupAssignments);

            SendToDisplays(args);
        }

        protected override void Input(ValueEventArgs e)
        {
        }
    }
}
