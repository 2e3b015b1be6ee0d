/*
 * Builds and caches the automation menu tree, and defines the shared base of the menu-tree
 * builders. RemoveTreeNode looks up, or builds under a lock through ViewWindow, one tree per menu
 * type. That tree holds a Global commands node, extended for the event-destination type, and a
 * Modes node with one submenu per automation block. DriveLayoutRegistryStream supplies HideVector,
 * which every builder here uses to create label-only branch nodes, and a shared placeholder item.
 */
namespace ViewModel
{
    using PRIRORA.UIFramework;
    using PRIRORA.UtilsLib;
    using PRIRORA.NetworkTypes.MiscAssignerArgs;
    using System.Collections.Generic;
    using PRIRORA.NetworkTypes;
    using MenuLists = PRIRORA.ViewModel.MenuLists;

    internal sealed class StoreScopeRegistryStream : DriveLayoutRegistryStream
    {
        /// <summary>
        /// Cache of built trees per menu type; it is filled on first request and never cleared.
        /// </summary>
        private readonly
            Dictionary<MenuLists.MenuListsManager.EventMenuType, MenuListNode> dataInstance =
                new Dictionary<MenuLists.MenuListsManager.EventMenuType, MenuListNode>();


        /// <summary>
        /// Lock object that serialises access to the cache, so concurrent first requests for one
        /// type build only one tree.
        /// </summary>
        private readonly object cancelHeader = new object();


        // ReSharper disable once UnusedMember.Global
        public StoreScopeRegistryStream()
        {
        }


        /// <summary>
        /// Returns the cached tree for the type, or builds and stores it; every caller for the same
        /// type gets the same node instance, so any change to it is visible to all of them.
        /// </summary>
        public MenuListNode RemoveTreeNode(MenuLists.MenuListsManager.EventMenuType valuesDisposed)
        {
            MenuListNode rootNode;
            lock (cancelHeader)
            {
                if (!dataInstance.TryGetValue(valuesDisposed, out rootNode))
                {
                    rootNode = ViewWindow(valuesDisposed);
                    dataInstance[valuesDisposed] = rootNode;
                }
            }

            return rootNode;
        }


        private MenuListNode ViewWindow(MenuLists.MenuListsManager.EventMenuType valuesDisposed)
        {
            // GenerateRovingMenu study automation MenuList root node
            var eventArgs = HideVector("Dynamic Automation");

            // Passed as the header argument of every Global commands item and used as the prefix
            // of every mode item's label.
            const string header = "Automation";

            // Global commands on Automation
            var globalNode = HideVector("Global commands");

            var autoEnable = new SoftKeyFunctionMenuItem("Auto Enable", "AutomationEnable", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.MenuListOnly, false, header, null, null);
            globalNode.AddChild(new FunctionMenuListNode(autoEnable));

            var autoGlide = new SoftKeyFunctionMenuItem("Autoglide", "AutoglideEnabled", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.MenuListOnly, false, header, null, null);
            globalNode.AddChild(new FunctionMenuListNode(autoGlide));

            // Only EventDestination gets these seven extra commands, placed between Autoglide and
            // Write on Touch; every other type gets just Auto Enable, Autoglide and Write on
            // Touch.
            if (valuesDisposed == MenuLists.MenuListsManager.EventMenuType.EventDestination)
            {
                var newMix = new SoftKeyFunctionMenuItem("New Mix", "AutomationNewMix", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.MenuListOnly, false, header, null, null);
                globalNode.AddChild(new FunctionMenuListNode(newMix));

                var allRePlay = new SoftKeyFunctionMenuItem("All Replay", "AllReplay", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.MenuListOnly, false, header, null, null);
                globalNode.AddChild(new FunctionMenuListNode(allRePlay));

                var storeMix = new SoftKeyFunctionMenuItem("Store Mix", "StoreMix", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.MenuListOnly, false, header, null, null);
                globalNode.AddChild(new FunctionMenuListNode(storeMix));

                var setsectionstart = new SoftKeyFunctionMenuItem("Set Section Start", "SetSectionStart", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.MenuListOnly, false, header, null, null);
                globalNode.AddChild(new FunctionMenuListNode(setsectionstart));

                var clearsectionstart = new SoftKeyFunctionMenuItem("Clear Section Start", "ClearSectionStart", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.MenuListOnly, false, header, null, null);
                globalNode.AddChild(new FunctionMenuListNode(clearsectionstart));

                var discard = new SoftKeyFunctionMenuItem("Discard", "Discard", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.MenuListOnly, false, header, null, null);
                globalNode.AddChild(new FunctionMenuListNode(discard));

                // The displayed text is Revert while the function name is LoadRevertMixPass, so
                // searching by label will not find this function.
                var load = new SoftKeyFunctionMenuItem("Revert", "LoadRevertMixPass", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.MenuListOnly, false, header, null, null);
                globalNode.AddChild(new FunctionMenuListNode(load));
            }

            var writeOnTouch = new SoftKeyFunctionMenuItem("Write on Touch", "WriteOnTouch", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.MenuListOnly, false, header, null, null);
            globalNode.AddChild(new FunctionMenuListNode(writeOnTouch));

            eventArgs.AddChild(globalNode);

            // Per Mix on Automation
            var modeNode = HideVector("Modes");

            // Submenus and their items appear in the order of these two arrays.
            var blocks = new[]
            {
                     AutoBlock.MasterDsp,
                     AutoBlock.RemoteAudioComponent,
                     AutoBlock.LocalPhysical,
                     AutoBlock.TalkbackShortcut,
                     AutoBlock.AltSpeakerShortcut,
                     AutoBlock.Function,
                     AutoBlock.SysControl,
                     AutoBlock.Monitor
                 };
            var modes = new[]
            {
                     AutomationMode.Read,
                     AutomationMode.Safe,
                     AutomationMode.Write,
                     AutomationMode.Update,
                     AutomationMode.Pre,
                     AutomationMode.Off,
                 };

            foreach (var block in blocks)
            {
                // The description is used only for display text; the function name below uses the
                // block's own string form, so changing a description alters labels but not
                // function names.
                var strBlock = block.ToDescription();

                var autoModeNode = HideVector(strBlock);

                // For a block whose description is, say, "Monitor", this gives "Automation:
                // Monitor ", and each item label then appends the mode description to it.
                var rangeLabel = header + ": " + strBlock + " ";

                foreach (var mode in modes)
                {
                    // Function names join the block and mode string forms, for example
                    // "AutomationModeMonitor.Read" when ToString yields the enum member names;
                    // mode items pass null as the header and rely on the full label in the last
                    // argument instead.
                    var item = new SoftKeyFunctionMenuItem(mode.ToDescription(), "AutomationMode" + block + "." + mode, AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.MenuListOnly, false, null, null, rangeLabel + mode.ToDescription());
                    autoModeNode.AddChild(new FunctionMenuListNode(item));
                }

                // Snap/Rollback is added after the six modes as a seventh item, so each block
                // submenu has seven items and the Modes node holds 8 × 7 = 56 items in all.
                var snap = new SoftKeyFunctionMenuItem("Snap/Rollback", "AutomationMode" + block + ".Snap/Rollback", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.MenuListOnly, false, null, null, rangeLabel + "Snap/Rollback");
                autoModeNode.AddChild(new FunctionMenuListNode(snap));

                modeNode.AddChild(autoModeNode);
            }

            eventArgs.AddChild(modeNode);
            return eventArgs;
        }
    }


    /// <summary>
    /// This abstract class is the parent class for the various root node classes.
    /// </summary>
    internal abstract class DriveLayoutRegistryStream
    {
        /// <summary>
        /// A menu item which does nothing, equivalent to a blank spot in a menu
        /// </summary>
        public static readonly MenuListNode firstMessage = new FunctionMenuListNode(new SoftKeyFunctionMenuItem("None", string.Empty, default(AssignerRegularity), 0, 0, AssignerFunctionLocation.MenuBarAndMenuList, false, null, null, null));


        /// <summary>
        /// The constructor is protected, so only derived builders can create instances; they build
        /// their nodes through the static helpers below.
        /// </summary>
        protected DriveLayoutRegistryStream()
        {
        }


        /// <summary>
        /// Creates a branch node labelled with the given text and an empty second argument; callers
        /// attach children through AddChild.
        /// </summary>
        public static MenuListNode HideVector(string valuesDisposed)
        {
            return new MenuListNode(valuesDisposed, "");
        }
    }
}
