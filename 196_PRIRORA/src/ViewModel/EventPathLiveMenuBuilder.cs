using System.Collections.Generic;
using System.Collections.Concurrent;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel.MenuLists;

namespace ViewModel
{
    /// <summary>
    /// Builds the Path Live menu tree once per event menu type and caches it under rootLock, the
    /// same way the automation service does.
    /// </summary>
    internal sealed class EventPathLiveMenuBuilder : MenuBuilderBase
    {
        private readonly Dictionary<MenuListsManager.EventMenuType, MenuListNode> rootNode
            = new Dictionary<MenuListsManager.EventMenuType, MenuListNode>();
        private readonly object rootLock = new object();

        public EventPathLiveMenuBuilder() : base() { }

        public MenuListNode SearchDeployment(MenuListsManager.EventMenuType captionSet)
        {
            MenuListNode result;
            // The build runs while the lock is held, so each menu type is built exactly once even
            // when callers race.
            lock (rootLock)
            {
                if (!rootNode.TryGetValue(captionSet, out result))
                {
                    result = BuildMenu(captionSet);
                    rootNode[captionSet] = result;
                }
            }
            return result;
        }

        private MenuListNode BuildMenu(MenuListsManager.EventMenuType menuType)
        {
            MenuListNode root = NavigateBuilder("Path Live");

            // Dictionary enumeration order is not guaranteed, so the order of the top-level groups
            // is not tied to the order of these Add calls.
            var nameMap = new Dictionary<AssignerRegularity, string>();
            nameMap.Add(AssignerRegularity.ActiveRegular5, "Path Live Global");
            nameMap.Add(AssignerRegularity.ActiveRegular13to20, "Studio");
            nameMap.Add(AssignerRegularity.ActiveRegular21to28, "Control Monitor");

            foreach (var item in nameMap)
            {
                AssignerRegularity regularity = item.Key;
                string baseName = item.Value;
                // One submenu per index of the regularity. The Tx Mode items pass that index so
                // each one targets its own studio area.
                foreach (int regularIndex in AssignerRegularityHelper.AllRegulars(item.Key))
                {
                    // The index is appended only when the regularity has more than one entry. A
                    // single-entry regularity such as the global one keeps the plain name, for
                    // example "Path Live Global", and the others become "Studio 1", "Studio 2" and
                    // so on.
                    string nodeName = baseName + (AssignerRegularityHelper.NumRegulars(item.Key) > 1 ? " " + regularIndex.ToString() : string.Empty);
                    MenuListNode regularNode = NavigateBuilder(nodeName);
                    {
                        MenuListNode txMode = NavigateBuilder("Tx Mode");
                        string peek = nodeName + ": Tx Mode ";
                        var menuItemOff = new SoftKeyFunctionMenuItem("Off", "TransmissionModeOff", regularity, regularIndex, 0, AssignerFunctionLocation.Event, false, null, null, peek + "Off");
                        txMode.AddChild(new FunctionMenuListNode(menuItemOff));

                        var menuItemRehearsal = new SoftKeyFunctionMenuItem("Rehearsal", "TransmissionModeRehearsal", regularity, regularIndex, 0, AssignerFunctionLocation.Event, false, null, null, peek + "Rehearsal");
                        txMode.AddChild(new FunctionMenuListNode(menuItemRehearsal));

                        var menuItemOnAir = new SoftKeyFunctionMenuItem("On Air", "TransmissionModeOnAir", regularity, regularIndex, 0, AssignerFunctionLocation.Event, false, null, null, peek + "On Air");
                        txMode.AddChild(new FunctionMenuListNode(menuItemOnAir));
                        
                        regularNode.AddChild(txMode);
                    }
                    // Mic Live and the combined live and transmission commands appear only in the
                    // EventSource menu. Other types get only Tx Mode.
                    if (menuType == MenuListsManager.EventMenuType.EventSource)
                    {
                        MenuListNode channelMenu = NavigateBuilder("Mic Live");
                        var menuItemMicLive = new SoftKeyFunctionMenuItem("Mic Live", "PathLive", regularity, regularIndex, 0, AssignerFunctionLocation.Event, false, null, null, nodeName + ": Mic Live");
                        channelMenu.AddChild(new FunctionMenuListNode(menuItemMicLive));
                        string rootPeek = nodeName + ": Live&Tx Mode ";
                        var menuItemLiveNTransmissionOff = new SoftKeyFunctionMenuItem("Live & Off", "PathLiveAndTransmissionModeOff", regularity, regularIndex, 0, AssignerFunctionLocation.Event, false, null, null, rootPeek + "Off");
                        channelMenu.AddChild(new FunctionMenuListNode(menuItemLiveNTransmissionOff));
                        
                        var menuItemLiveNTransmissionRehearsal = new SoftKeyFunctionMenuItem("Live & Rehearsal", "PathLiveAndTransmissionModeRehearsal", regularity, regularIndex, 0, AssignerFunctionLocation.Event, false, null, null, rootPeek + "Rehearsal");
                        channelMenu.AddChild(new FunctionMenuListNode(menuItemLiveNTransmissionRehearsal));
                        
                        var menuItemLiveNTransmissionOnAir = new SoftKeyFunctionMenuItem("Live & On Air", "PathLiveAndTransmissionModeOnAir", regularity, regularIndex, 0, AssignerFunctionLocation.Event, false, null, null, rootPeek + "On Air");
                        channelMenu.AddChild(new FunctionMenuListNode(menuItemLiveNTransmissionOnAir));
                        
                        regularNode.AddChild(channelMenu);
                    }
                    root.AddChild(regularNode);
                }
            }

            return root;
        }
    }
}
