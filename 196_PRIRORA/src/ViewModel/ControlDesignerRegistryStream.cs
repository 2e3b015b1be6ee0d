/*
 * Builds the "Rehearse Mode" soft-key menu from two independent Options flags. Per-recorder
 * rehearse mode adds a global item and eight numbered recorder slots, and global record-return
 * switching adds a global enable plus four rehearse groups. Every item uses the ControlGroup kind
 * and momentary location, and with neither flag set the node comes back empty.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using System.Globalization;
using System.Linq;

namespace ViewModel
{
    internal sealed class ControlDesignerRegistryStream : DriveLayoutRegistryStream
    {
        private const int FragmentSize = 8;
        private const AssignerRegularity Regularity = AssignerRegularity.ControlGroup;
        private const AssignerFunctionLocation FunctionLocation = AssignerFunctionLocation.Momentary;
        private const string RecorderSlotFunctionName = "RecorderSlotRehearseEngaged";

        public ControlDesignerRegistryStream()
        {
        }

        public static MenuListNode UpdatePath()
        {
            MenuListNode node = HideVector("Rehearse Mode");
            if (Options.Options.HasPerRecorderRehearseMode)
            {
                node.AddChild(new FunctionMenuListNode(new MiscAssignerArgs.SoftKeyFunctionMenuItem("Global", "PressHold.GlobalRehearseMode", Regularity, 0, 0,
                    FunctionLocation, false, null, null, null)));
                foreach (MiscAssignerArgs.SoftKeyFunctionMenuItem item in Enumerable.Range(1, 8).Select(CreateRecorderSlotItem))
                {
                    node.AddChild(new FunctionMenuListNode(item));
                }
            }

            if (Options.Options.HasGlobalRecordReturnInSwitching)
            {
                node.AddChild(new FunctionMenuListNode(new MiscAssignerArgs.SoftKeyFunctionMenuItem("Global Reh Enabled", "PressHold.RehearseMode",
                    Regularity, 0, 0, FunctionLocation, false, null, null, null)));
                // For example, group 3 gives the label "Reh Group 3 Enabled" and the function
                // "PressHold.RehearseGroup3".
                for (int group = 1; group <= 4; group++)
                {
                    node.AddChild(new FunctionMenuListNode(new MiscAssignerArgs.SoftKeyFunctionMenuItem(string.Format("Reh Group {0} Enabled", group),
                        string.Format("PressHold.RehearseGroup{0}", group), Regularity, 0, 0, FunctionLocation, false, null, null, null)));
                }
            }

            return node;
        }

        /// <summary>
        /// Slots are labelled "1" to "8". Through CreateMenuItem the slot number goes into the
        /// fifth constructor argument while the fourth stays 0, unlike the path menus.
        /// </summary>
        private static MiscAssignerArgs.SoftKeyFunctionMenuItem CreateRecorderSlotItem(int slot)
        {
            return CreateMenuItem(slot.ToString(CultureInfo.InvariantCulture), RecorderSlotFunctionName, slot);
        }

        private static MiscAssignerArgs.SoftKeyFunctionMenuItem CreateMenuItem(string label, string functionName, int regular = 0)
        {
            return new MiscAssignerArgs.SoftKeyFunctionMenuItem(label, functionName, Regularity, 0, regular, FunctionLocation,
                false, null, null, null);
        }
    }
}
