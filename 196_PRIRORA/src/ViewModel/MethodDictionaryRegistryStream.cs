/*
 * Builds a "Signal Switchers" menu with one sub-menu per signal-switcher regular, each holding a
 * single Input B key bound to that regular; with no regulars the menu stays empty.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.UIFramework;

namespace ViewModel
{
    class MethodDictionaryRegistryStream : DriveLayoutRegistryStream
    {
        public MethodDictionaryRegistryStream()
        {
        }

        /// <summary>
        /// Static, so it needs no instance; each sub-menu name also serves as its key's context,
        /// for example "Signal Switcher 2".
        /// </summary>
        public static MenuListNode DeployForm()
        {
            MenuListNode createMap = HideVector("Signal Switchers");

            foreach (var id in AssignerRegularityHelper.AllRegulars(AssignerRegularity.SignalSwitcher))
            {
                var currentKind = "Signal Switcher " + id;
                MenuListNode labelingSchema = HideVector(currentKind);
                labelingSchema.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Input B", "SignalSwitcherInputB", AssignerRegularity.SignalSwitcher, id, 0, AssignerFunctionLocation.Up, false, currentKind)));

                createMap.AddChild(labelingSchema);
            }

            return createMap;
        }
    }
}
