/*
 * Builds and caches the live-path menu: one submenu for each instance of three assigner
 * regularities, each holding transmission-mode items, plus Mic Live items for the default menu
 * type. GenerateTreeNode is the entry point. It builds the tree through ExtractDialog once per
 * menu type and hands that same node to every later caller. It does this under a lock, so
 * concurrent first calls still build only one tree per type.
 */
namespace ViewModel
{
    using PRIRORA.UIFramework;
    using System;
    using System.Collections.Generic;
    using PRIRORA.UtilsLib;
    using PRIRORA.NetworkTypes.MiscAssignerArgs;
    using PRIRORA.NetworkTypes;
    using MenuLists = PRIRORA.ViewModel.MenuLists;

    internal sealed class PaneInfoRegistryStream : DriveLayoutRegistryStream
    {
        /// <summary>
        /// Cache of built trees keyed by menu type; entries are never removed, so each tree lives
        /// as long as this instance.
        /// </summary>
        private readonly
            Dictionary<MenuLists.MenuListsManager.EventMenuType, MenuListNode> nameCount =
                new Dictionary<MenuLists.MenuListsManager.EventMenuType, MenuListNode>();


        /// <summary>
        /// Lock object guarding the cache dictionary, which only GenerateTreeNode reads or writes.
        /// </summary>
        private readonly object nodeCollection = new object();


        public MenuListNode GenerateTreeNode(MenuLists.MenuListsManager.EventMenuType valuesDisposed)
        {
            MenuListNode rootNode;
            lock (nodeCollection)
            {
                if (!nameCount.TryGetValue(valuesDisposed, out rootNode))
                {
                    rootNode = ExtractDialog(valuesDisposed);
                    nameCount[valuesDisposed] = rootNode;
                }
            }

            // Every caller for this menu type gets the same instance, so adding or removing its
            // children changes the menu for all of them.
            return rootNode;
        }

        private MenuListNode ExtractDialog(MenuLists.MenuListsManager.EventMenuType valuesDisposed)
        {
            // GenerateRovingMenu live mode MenuList root node
            var eventArgs = HideVector("Path Live");

            // Each regularity maps to the label shown for its group; the loop below expands every
            // regularity into its individual instances.
            var map = new Dictionary<AssignerRegularity, string>();
            map.Add(AssignerRegularity.Global, "Path Live Global");
            map.Add(AssignerRegularity.Director, "Studio");
            map.Add(AssignerRegularity.RemoteAudioComponent, "Control Monitor");

            foreach (var paneInfo in map)
            {
                var regulars = paneInfo.Key;
                var label = paneInfo.Value;

                foreach (var i in AssignerRegularityHelper.AllRegulars(regulars))
                {
                    // The instance number is appended only when the regularity has more than one
                    // instance: a single instance keeps the plain label "Studio", while instance 2
                    // of several becomes "Studio 2".
                    var pLabel = label + (AssignerRegularityHelper.NumRegulars(regulars) > 1 ? " " + i : String.Empty);
                    var node = HideVector(pLabel);

                    var txNode = HideVector("Tx Mode");
                    // The label passes the full path into the last argument of each item, giving
                    // for example "Studio 2: Tx Mode On Air".
                    var txLabel = pLabel + ": Tx Mode ";

                    txNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Off", "TransmissionModeOff", regulars, i, 0, AssignerFunctionLocation.MenuListOnly, false, null, null, txLabel + "Off")));
                    txNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Rehearsal", "TransmissionModeRehearsal", regulars, i, 0, AssignerFunctionLocation.MenuListOnly, false, null, null, txLabel + "Rehearsal")));
                    txNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("On Air", "TransmissionModeOnAir", regulars, i, 0, AssignerFunctionLocation.MenuListOnly, false, null, null, txLabel + "On Air")));
                    node.AddChild(txNode);

                    // Only the enum's default (zero) value gets the Mic Live submenu; every other
                    // menu type gets the Tx Mode submenu alone.
                    if (valuesDisposed == default(MenuLists.MenuListsManager.EventMenuType))
                    {
                        // Global live has extra stuff...
                        var liveNode = HideVector("Mic Live");

                        liveNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Mic Live", "PathLive", regulars, i, 0, AssignerFunctionLocation.MenuListOnly, false, null, null, pLabel + ": Mic Live")));

                        // The trailing space lets mode names be appended directly, for example
                        // "Studio: Live&Tx Mode Off".
                        var liveAndTxLabel = pLabel + ": Live&Tx Mode ";

                        liveNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Live & Off", "PathLiveAndTransmissionModeOff", regulars, i, 0, AssignerFunctionLocation.MenuListOnly, false, null, null, liveAndTxLabel + "Off")));
                        liveNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Live & Rehearsal", "PathLiveAndTransmissionModeRehearsal", regulars, i, 0, AssignerFunctionLocation.MenuListOnly, false, null, null, liveAndTxLabel + "Rehearsal")));
                        liveNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Live & On Air", "PathLiveAndTransmissionModeOnAir", regulars, i, 0, AssignerFunctionLocation.MenuListOnly, false, null, null, liveAndTxLabel + "On Air")));

                        node.AddChild(liveNode);
                    }

                    // Instance nodes go straight under the root, so the root lists every instance
                    // of all three groups at one level, in loop order.
                    eventArgs.AddChild(node);
                }
            }

            return eventArgs;


        }
    }
}
