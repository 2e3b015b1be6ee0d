/*
 * Builds a tree of soft-key function menus for DAW control and caches one tree per EventMenuType.
 * Callers go through BatchBuildSelection, which returns the cached tree or has RegisterNode build
 * it under a lock. RegisterNode creates a "DAW" root and adds one "DAW n" subtree for each number
 * that AssignerRegularityHelper.AllRegulars yields for regularity 73. It then adds a single
 * "Master DAW" subtree built with regularity 5 and number 0. AllocateTreeNode and AttachMethod add
 * the transport-key group and the nested-function group to both kinds of subtree. Many groups and
 * items are added only when the menu type is EventDestination, so every other type gets a smaller
 * tree.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.ViewModel.MenuLists;
using System.Collections.Generic;
using PRIRORA.UIFramework;
using static PRIRORA.NetworkTypes.MiscAssignerArgs;

using static PRIRORA.ViewModel.MenuLists.MenuListsManager;

namespace ViewModel {
  internal class PathProviderRegistryStream : DriveLayoutRegistryStream {
    /// <summary>
    /// Cast to AssignerRegularity both to list the DAW numbers in RegisterNode and as the
    /// regularity argument of every item in the numbered "DAW n" subtrees.
    /// </summary>
    private const int DAW_REGULARITY = 73;
    /// <summary>
    /// Cast to AssignerRegularity only for the "Master DAW" subtree, whose items all use number 0
    /// and parent name "DAW" instead of a numbered name.
    /// </summary>
    private const int DAW_TRANSPORT_REGULARITY = 5;

    /// <summary>
    /// Cache of finished trees keyed by menu type. Entries are never removed or replaced, so every
    /// caller asking for the same type gets the same node instance, and any change a caller makes
    /// to that tree is visible to later callers.
    /// </summary>
    private readonly Dictionary<EventMenuType, MenuListNode> outputToken =
        new Dictionary<EventMenuType, MenuListNode>();

    /// <summary>
    /// Private lock object for outputToken. A Dictionary is not built for concurrent writes, so
    /// every lookup and insert happens inside one lock on this object.
    /// </summary>
    private readonly object queryEnabled = new object();


    /// <summary>
    /// Does nothing beyond the base constructor; the cache starts empty and trees are built only on
    /// first request.
    /// </summary>
    public PathProviderRegistryStream() {

    }

    /// <summary>
    /// Returns the tree for the given menu type, building it at most once per instance. Example:
    /// the first call with EventDestination runs RegisterNode and stores the result; a second call
    /// with EventDestination returns that same node without rebuilding. The build runs while the
    /// lock is held, so a caller asking for a different type waits until the current build
    /// finishes.
    /// </summary>
    public MenuListNode BatchBuildSelection(EventMenuType valuesDisposed) {
      lock (queryEnabled) {
        MenuListNode values;
        // On a cache miss the tree is built and stored before it is returned, so only one tree per
        // type ever reaches the cache.
        if (!outputToken.TryGetValue(valuesDisposed, out values)) {
          values = RegisterNode(valuesDisposed);
          outputToken[valuesDisposed] = values;
        }
        return values;
      }
    }

    /// <summary>
    /// Builds a full tree for one menu type. Children of the root are the numbered "DAW n"
    /// subtrees, in the order AllRegulars yields their numbers, followed by "Master DAW". If
    /// AllRegulars yields nothing, the root holds only "Master DAW".
    /// </summary>
    private MenuListNode RegisterNode(EventMenuType valuesDisposed) {
      MenuListNode dawMenus = HideVector("DAW");
      // Each number from the enumeration becomes one channel subtree, and the same number is
      // passed as the integer argument of every item and helper call inside it.
      foreach (int num in AssignerRegularityHelper.AllRegulars((AssignerRegularity)DAW_REGULARITY)) {
        // For num 2 this gives "DAW 2". That string names the subtree and is passed to every item
        // and helper below as the parent-name argument.
        string parentNames = "DAW " + num;
        MenuListNode dawChannelMenus = HideVector(parentNames);
        MenuListNode stripMasterSwitchesMenuList = HideVector("Strip Master Switches");
        MenuListNode selectAssignMenuList = HideVector("Select - Assign");
        // In each item of this subtree, only the first two strings change. The other arguments
        // (regularity 73, num, 0, EventMenu, false, parentNames and two nulls) are the same
        // throughout, so a change to that pattern must be repeated in every item.
        selectAssignMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Send A",
                    "SendA", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
        selectAssignMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Send B",
                    "SendB", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
        selectAssignMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Send C",
                    "SendC", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
        selectAssignMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Send D",
                    "SendD", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
        selectAssignMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Send E",
                    "SendE", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
        selectAssignMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Pan",
                    "Pan", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
        selectAssignMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Mute",
                    "Mute", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
        selectAssignMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Flip",
                    "Flip", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
        // Select - Assign is the first group added to Strip Master Switches; Global, the optional
        // Fader Banks and Window follow in that order.
        stripMasterSwitchesMenuList.AddChild(selectAssignMenuList);
        MenuListNode globalMenuList = HideVector("Global");
        globalMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Suspend",
                    "AutoSuspend", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
        globalMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Rec/Rdy All",
                    "AllRecord", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
        // Global holds two items for every menu type.
        stripMasterSwitchesMenuList.AddChild(globalMenuList);
        MenuListNode faderBanksMenuList;
        // Fader Banks and its four bank and channel items exist only for EventDestination. For
        // other types the variable is never assigned and Strip Master Switches goes straight from
        // Global to Window.
        if (valuesDisposed == EventMenuType.EventDestination) {
          faderBanksMenuList = HideVector("Fader Banks");
          faderBanksMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Bank Down",
                    "BankDown", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
          faderBanksMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Bank Up",
                    "BankUp", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
          faderBanksMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Channel Down",
                    "ChanDown", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
          faderBanksMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Channel Up",
                    "ChanUp", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
          stripMasterSwitchesMenuList.AddChild(faderBanksMenuList);
        }
        // Window and its five items are added for every menu type.
        MenuListNode windowMenuList = HideVector("Window");
        windowMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Transport",
                    "TransportWindow", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
        windowMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Edit",
                    "EditWindow", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
        windowMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Mix",
                    "MixWindow", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
        windowMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Alt",
                    "AltWindow", (AssignerRegularity)DAW_REGULARITY, num, 0, AssignerFunctionLocation.EventMenu,
                    false, parentNames, null, null)));
        windowMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Mem-Loc",
                    "MemWindow", (AssignerRegularity)DAW_REGULARITY, num, 0, AssignerFunctionLocation.EventMenu,
                    false, parentNames, null, null)));
        stripMasterSwitchesMenuList.AddChild(windowMenuList);
        // Strip Master Switches is attached only after all of its groups are filled, making it the
        // first child of the channel subtree.
        dawChannelMenus.AddChild(stripMasterSwitchesMenuList);

        MenuListNode masterSectionMenuList = HideVector("Master Section");
        // Keyboard Shortcuts is added to Master Section for every type, with two items: Undo and
        // Save.
        MenuListNode keyboardShortcutsMenuList = HideVector("Keyboard Shortcuts");
        keyboardShortcutsMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Undo",
                    "EdUndo", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
        keyboardShortcutsMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Save",
                    "EdSave", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));

        masterSectionMenuList.AddChild(keyboardShortcutsMenuList);
        MenuListNode functionKeysMenuList;
        // Function Keys, with F1 and F8/ESC, is added only for EventDestination, and comes right
        // after Keyboard Shortcuts.
        if (valuesDisposed == EventMenuType.EventDestination) {
          functionKeysMenuList = HideVector("Function Keys");
          functionKeysMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("F1",
                    "F1", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
          functionKeysMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("F8/ESC",
                    "F8", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
          masterSectionMenuList.AddChild(functionKeysMenuList);
        }
        // Status/Group holds one item for every type. Its label "Suspend" matches the Global
        // item's label, but its second string, "GroupSuspend", differs from "AutoSuspend".
        MenuListNode statusGroupMenuList = HideVector("Status/Group");
        statusGroupMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Suspend",
                    "GroupSuspend", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
        masterSectionMenuList.AddChild(statusGroupMenuList);
        // Adds the Transport Keys group to this channel's Master Section after Status/Group and
        // before Automation Write Enable. It uses regularity 73, this channel's number and its
        // "DAW n" name, so these items belong to the channel rather than to Master DAW.
        AllocateTreeNode(valuesDisposed, masterSectionMenuList, (AssignerRegularity)DAW_REGULARITY, num, parentNames);
        // Automation Write Enable and its six items are added for every menu type.
        MenuListNode autoWriteEnableMenuList = HideVector("Automation Write Enable");
        autoWriteEnableMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("AE Plugin",
                    "AutoEnablePlugin", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
        autoWriteEnableMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("AE Vol",
                    "AutoEnableFader", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
        autoWriteEnableMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("AE S Vol",
                    "AutoEnableSend", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
        autoWriteEnableMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("AE Pan",
                    "AutoEnablePan", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
        autoWriteEnableMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("AE Mute",
                    "AutoEnableMute", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
        autoWriteEnableMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("AE S Mute",
                    "AutoEnableSendMute", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
        masterSectionMenuList.AddChild(autoWriteEnableMenuList);
        // Keypad, with + and -, is the last group in Master Section and exists only for
        // EventDestination.
        if (valuesDisposed == EventMenuType.EventDestination) {
          MenuListNode keypadMenuList = HideVector("Keypad");
          keypadMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("+",
                    "KeypadPlus", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
          keypadMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("-", "KeypadMinus",
                    (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
          masterSectionMenuList.AddChild(keypadMenuList);
        }

        // Master Section becomes the second child of the channel subtree, after Strip Master
        // Switches.
        dawChannelMenus.AddChild(masterSectionMenuList);
        // Misc is attached directly to the channel subtree, not to Master Section, and only for
        // EventDestination.
        if (valuesDisposed == EventMenuType.EventDestination) {
          MenuListNode miscMenuList = HideVector("Misc");
          miscMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Foot Switch Stop/Play",
                    "FootStopPlay", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
          miscMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Foot Switch Record",
                    "FootRec", (AssignerRegularity)DAW_REGULARITY, num, 0,
                    AssignerFunctionLocation.EventMenu, false, parentNames, null, null)));
          dawChannelMenus.AddChild(miscMenuList);
        }

        // For EventDestination this appends the nested-function group as the channel subtree's
        // last child; for other types the subtree ends after Master Section.
        AttachMethod(valuesDisposed, dawChannelMenus, (AssignerRegularity)DAW_REGULARITY, num, parentNames);
        dawMenus.AddChild(dawChannelMenus);
      }
      // Built once, after the channel loop, so it always sits after every "DAW n" subtree. Its
      // items use regularity 5, number 0 and parent name "DAW".
      MenuListNode masterDAWMenus = HideVector("Master DAW");
      {
        MenuListNode menuListNode = HideVector("Master Section");
        // This Master Section gets only the Transport Keys group, unlike the channel Master
        // Sections, which also hold shortcuts, status and automation groups.
        AllocateTreeNode(valuesDisposed, menuListNode, (AssignerRegularity)DAW_TRANSPORT_REGULARITY, 0, "DAW");
        masterDAWMenus.AddChild(menuListNode);
        // Attached to masterDAWMenus itself, so for EventDestination the nested-function group
        // sits beside Master Section, not inside it.
        AttachMethod(valuesDisposed, masterDAWMenus, (AssignerRegularity)DAW_TRANSPORT_REGULARITY, 0, "DAW");
        dawMenus.AddChild(masterDAWMenus);
        // The root is returned to BatchBuildSelection, which stores it in the cache under the
        // requested type.
        return dawMenus;
      }
    }

    /// <summary>
    /// Builds a Transport Keys group and appends it to currentPath. currentWindow, parentNames and
    /// versionSet are passed unchanged into each item as the regularity, the integer argument and
    /// the parent-name string. Example: any type except EventDestination gets eight items, from
    /// On-Line to Rec; EventDestination gets twelve, with RTZ and END before them and &lt; and &gt;
    /// after them.
    /// </summary>
    private void AllocateTreeNode(EventMenuType valuesDisposed, MenuListNode currentPath,
         AssignerRegularity currentWindow, int parentNames, string versionSet) {
      MenuListNode transportKeysMenuList = HideVector("Transport Keys");
      // RTZ and END go first, so for EventDestination they come before On-Line in the group.
      if (valuesDisposed == EventMenuType.EventDestination) {
        transportKeysMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("RTZ", "Rtz",
             currentWindow, parentNames, 0, AssignerFunctionLocation.EventMenu, false, versionSet,
            null, null)));
        transportKeysMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("END", "End",
             currentWindow, parentNames, 0, AssignerFunctionLocation.EventMenu, false, versionSet,
            null, null)));
      }
      // These eight items are added for every menu type, so the group is never empty.
      transportKeysMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("On-Line",
            "Online", currentWindow, parentNames, 0, AssignerFunctionLocation.EventMenu,
            false, versionSet, null, null)));
      transportKeysMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Loop",
            "Loop", currentWindow, parentNames, 0, AssignerFunctionLocation.EventMenu,
            false, versionSet, null, null)));
      transportKeysMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Quick Punch",
            "QuickPunch", currentWindow, parentNames, 0, AssignerFunctionLocation.EventMenu,
            false, versionSet, null, null)));
      transportKeysMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Rewind",
            "Rw", currentWindow, parentNames, 0, AssignerFunctionLocation.EventMenu,
            false, versionSet, null, null)));
      transportKeysMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Fast Forward",
            "Fw", currentWindow, parentNames, 0, AssignerFunctionLocation.EventMenu, false, versionSet, null, null)));
      transportKeysMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Stop",
            "Stop", currentWindow, parentNames, 0, AssignerFunctionLocation.EventMenu, false, versionSet, null, null)));
      transportKeysMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Play",
            "Play", currentWindow, parentNames, 0, AssignerFunctionLocation.EventMenu, false, versionSet, null, null)));
      transportKeysMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Rec",
            "Rec", currentWindow, parentNames, 0, AssignerFunctionLocation.EventMenu, false, versionSet, null, null)));
      // The two nudge items go last, and only for EventDestination.
      if (valuesDisposed == EventMenuType.EventDestination) {
        transportKeysMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("<",
                "NudgeDown", currentWindow, parentNames, 0, AssignerFunctionLocation.EventMenu, false, versionSet, null, null)));
        transportKeysMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(">",
                "NudgeUp", currentWindow, parentNames, 0, AssignerFunctionLocation.EventMenu, false, versionSet, null, null)));
      }

      // The group is appended after the caller's earlier groups, so its place among siblings
      // depends on when the caller makes this call.
      currentPath.AddChild(transportKeysMenuList);
    }

    /// <summary>
    /// Adds the "PRIRORA Nested Functions" group to currentPath only for destination menus; for
    /// any other kind this method adds nothing.
    /// </summary>
    private void AttachMethod(EventMenuType valuesDisposed, MenuListNode currentPath,
         AssignerRegularity currentWindow, int parentNames, string versionSet) {
      // Each item uses the caller's regularity, number and parent name, so the channel subtree
      // gets per-channel Prev, Next and Goto Marker 1 items, while Master DAW gets ones with
      // regularity 5 and number 0.
      if (valuesDisposed == EventMenuType.EventDestination) {
        MenuListNode priroraNestedFunctionsMenuList = HideVector("PRIRORA Nested Functions");
        priroraNestedFunctionsMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Prev",
                "Prev", currentWindow, parentNames, 0, AssignerFunctionLocation.EventMenu, false, versionSet, null, null)));
        priroraNestedFunctionsMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Next",
                "Next", currentWindow, parentNames, 0, AssignerFunctionLocation.EventMenu, false, versionSet, null, null)));
        priroraNestedFunctionsMenuList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Goto Marker 1", "GotoMarker1",
                currentWindow, parentNames, 0, AssignerFunctionLocation.EventMenu, false, versionSet, null, null)));
        // Appended after every child the caller added before this call; both callers call this
        // after their other groups, so it ends up last.
        currentPath.AddChild(priroraNestedFunctionsMenuList);
      }
    }
  }
}
