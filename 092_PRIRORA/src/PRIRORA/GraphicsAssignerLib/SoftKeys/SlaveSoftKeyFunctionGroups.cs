/*
 * Receives soft key replacements and slot renames over the assigner and applies them to this
 * instance's own soft key function groups. The constructor creates two AutoEventAssignerControl
 * objects for every valid group and slot index. It binds each one by a name built from the suffix
 * constants declared on SoftKeyFunctionGroupManager and wires its DisplayChanged event to a
 * handler. Each handler checks the event argument type and passes the group, index and payload to
 * the inherited ReplaceFunction or RenameFunctionSlot. The static instance is published only after
 * all bindings exist.
 */
using System;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.UtilsLib;
using PRIRORA.FrontPanel.AssignerConfig;

namespace PRIRORA.GraphicsAssignerLib.SoftKeys
{
    public class SlaveSoftKeyFunctionGroups : BaseSoftKeyFunctionGroupManager
    {
        /// <summary>
        /// Holds the most recently constructed instance, which TheInstance returns.
        /// </summary>
        private static SlaveSoftKeyFunctionGroups s_theSlaveSoftKeyFunctionGroups;

        /// <summary>
        /// Constructor
        /// </summary>
        public SlaveSoftKeyFunctionGroups()
        {
            AssignTrackerControls();
            s_theSlaveSoftKeyFunctionGroups = this;
        }

        /// <summary>
        /// Gets the the instance.
        /// </summary>
        public static SlaveSoftKeyFunctionGroups TheInstance
        {
            get
            {
                // Asserts that a constructor has run before any caller reads the instance.
                PriroraAssert.Assert(s_theSlaveSoftKeyFunctionGroups != null);
                return s_theSlaveSoftKeyFunctionGroups;
            }
        }

        /// <summary>
        /// Assigns the controls that track soft key replacements and renames.
        /// </summary>
        private void AssignTrackerControls()
        {
            // Go through each SoftKeyGroupId
            foreach (SoftKeyGroupId group in SoftKeyGroupIdUtils.ValidSoftKeyGroups)
            {
                // One pair of controls is made per slot, so a group with four slot indices gets
                // eight controls.
                foreach (int index in SoftKeyGroupIdUtils.SoftKeySlotIndices[group])
                { 
                    AutoEventAssignerControl replacementControl = new AutoEventAssignerControl(
                        @group + "_TrackSoftKeysReplacement", AssignerRegularity.PRIRORA_RTR_ANY, 0, index);
                    // The lambda captures the foreach variable, which C# scopes per iteration, so
                    // each handler keeps the group it was created for.
                    replacementControl.DisplayChanged += (sender, args) => HandleReplaceFunction(args, @group);
                    // The bound name is the group followed by the replacement suffix, with the
                    // slot index passed separately.
                    AssignerLib.Assigner.TheAssigner.AssignByName(replacementControl, @group + SoftKeyFunctionGroupManager.SoftKeyReplacementTrackerNameSuffix, AssignerRegularity.FRONT_PANEL, 0, index, AssignerFunctionLocation.MCP);

                    AutoEventAssignerControl renameControl = new AutoEventAssignerControl(
                        @group + "_TrackSoftKeysRename", AssignerRegularity.PRIRORA_RTR_ANY, 0, index);
                    renameControl.DisplayChanged += (sender, args) => HandleRenameFunctionSlot(args, @group);
                    AssignerLib.Assigner.TheAssigner.AssignByName(renameControl, @group + SoftKeyFunctionGroupManager.SoftKeyRenameTrackerNameSuffix, AssignerRegularity.FRONT_PANEL, 0, index, AssignerFunctionLocation.MCP);
                }
            }
        }

        /// <summary>
        /// Handles a replaced soft key function.
        /// </summary>
        /// <param name="valueEventArgs">The value event args.</param>
        /// <param name="groupId">The soft key group.</param>
        private void HandleReplaceFunction(ValueEventArgs valueEventArgs, SoftKeyGroupId groupId)
        {
            // Arguments of any other type are ignored without error.
            if (valueEventArgs is SoftKeyReplaceFunctionValueEventArgs)
            {
                SoftKeyReplaceFunctionValueEventArgs replaceFunctionValueEventArgs =
                    valueEventArgs as SoftKeyReplaceFunctionValueEventArgs;
                // This class does not override ReplaceFunction, so the base implementation runs
                // and the change is not sent on to tracker functions the way
                // SoftKeyFunctionGroupManager's override does.
                ReplaceFunction(groupId, replaceFunctionValueEventArgs.Index, replaceFunctionValueEventArgs.Item,
                    replaceFunctionValueEventArgs.ReapplyFunctions);
            }
        }

        /// <summary>
        /// Handles a renamed soft key function slot.
        /// </summary>
        /// <param name="valueEventArgs">The value event args.</param>
        /// <param name="groupId">The soft key group.</param>
        private void HandleRenameFunctionSlot(ValueEventArgs valueEventArgs, SoftKeyGroupId groupId)
        {
            if (valueEventArgs is SoftKeyRenameFunctionSlotValueEventArgs)
            {
                SoftKeyRenameFunctionSlotValueEventArgs renameFunctionSlotValueEventArgs =
                    valueEventArgs as SoftKeyRenameFunctionSlotValueEventArgs;
                // Renames follow the same path as replacements: the base RenameFunctionSlot
                // applies the new name and nothing is forwarded.
                RenameFunctionSlot(groupId, renameFunctionSlotValueEventArgs.Index, renameFunctionSlotValueEventArgs.Name);
            }
        }
    }
}
