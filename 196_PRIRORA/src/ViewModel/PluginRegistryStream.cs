/*
 * Builds a fresh Signal Switchers menu on every call, with one child node per signal-switcher
 * instance, each holding a single Input B item for that instance.
 */
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using MenuLists = PRIRORA.ViewModel.MenuLists;

namespace ViewModel
{
    internal class PluginRegistryStream : DriveLayoutRegistryStream
    {
        public static MenuListNode DeployForm(MenuLists.MenuListsManager.EventMenuType valuesDisposed)
        {
            // GenerateRovingMenu signal switcher root node
            var eventArgs = HideVector("Signal Switchers");

            foreach (var i in AssignerRegularityHelper.AllRegulars(AssignerRegularity.SignalSwitcher))
            {
                // The instance number from AllRegulars is always appended, even when there is only
                // one instance, and this label is passed as the item's header argument.
                var siglabel = "Signal Switcher " + i;
                var node = HideVector(siglabel);
                node.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Input B", "SignalSwitcherInputB", AssignerRegularity.SignalSwitcher, i, 0, AssignerFunctionLocation.MenuListOnly, false, siglabel, null, null)));
                eventArgs.AddChild(node);
            }

            return eventArgs;
        }
    }
}
