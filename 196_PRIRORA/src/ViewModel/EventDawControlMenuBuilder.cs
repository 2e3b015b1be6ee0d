using System.Collections.Generic;
using PRIRORA.ViewModel.MenuLists;
using PRIRORA.UIFramework;
using PRIRORA.NetworkTypes;
using SoftKeyFunctionMenuItem = PRIRORA.NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem;

namespace ViewModel
{
    /// <summary>
    /// Builds the audio workstation remote function menus offered for soft keys and keeps one
    /// finished tree for each menu type.
    /// </summary>
    class EventDawControlMenuBuilder : MenuBuilderBase
    {
        /// <summary>
        /// Keyed by menu type because the destination menu holds more entries than the other types.
        /// </summary>
        private readonly Dictionary<MenuListsManager.EventMenuType, MenuListNode> menuCache = new Dictionary<MenuListsManager.EventMenuType, MenuListNode>();
        private readonly object cacheLock = new object();

        public EventDawControlMenuBuilder() : base() { }

        /// <summary>
        /// The first call for a type builds its tree, and later calls return that same instance, so
        /// callers share one tree and changes to it are seen by all.
        /// </summary>
        public MenuListNode ReplaceOutline(MenuListsManager.EventMenuType nodeType) {
            // The lock makes the check, the build and the store one step, so concurrent first
            // calls for a type cannot build two trees.
            lock(cacheLock){
                MenuListNode root;
                if(!menuCache.TryGetValue(nodeType, out root)){
                    root = BuildDawMenu(nodeType);
                    menuCache[nodeType] = root;
                }
                return root;
            }
        }

        /// <summary>
        /// Builds one "DAW n" subtree for each session number, then a "Master DAW" subtree with
        /// common scope and number 0.
        /// </summary>
        private MenuListNode BuildDawMenu(MenuListsManager.EventMenuType originType) {
            MenuListNode dawRoot = NavigateBuilder("DAW");
            // Each item carries the session number r and the path "DAW r", which tie the key to
            // that session; with no session numbers, only "Master DAW" is added.
            foreach(int r in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Session)){
                string n = "DAW " + r;
                MenuListNode sessionRoot = NavigateBuilder(n);
                MenuListNode ctx = NavigateBuilder("Strip Master Switches");
                MenuListNode s = NavigateBuilder("Select - Assign");
                s.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Send A", "SendA", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                s.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Send B", "SendB", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                s.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Send C", "SendC", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                s.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Send D", "SendD", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                s.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Send E", "SendE", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                s.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Pan", "Pan", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                s.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Mute", "Mute", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                s.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Flip", "Flip", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                ctx.AddChild(s);
                MenuListNode g = NavigateBuilder("Global");
                g.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Suspend", "AutoSuspend", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                g.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Rec/Rdy All", "AllRecord", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                ctx.AddChild(g);
                // Bank and channel stepping is offered only when the menu type is
                // EventDestination.
                if (originType == MenuListsManager.EventMenuType.EventDestination) {
                    MenuListNode bank = NavigateBuilder("Fader Banks");
                    bank.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Bank Down", "BankDown", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                    bank.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Bank Up", "BankUp", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                    bank.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Channel Down", "ChanDown", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                    bank.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Channel Up", "ChanUp", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                    ctx.AddChild(bank);
                }
                MenuListNode win = NavigateBuilder("Window");
                win.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Transport", "TransportWindow", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                win.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Edit", "EditWindow", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                win.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Mix", "MixWindow", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                win.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Alt", "AltWindow", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                win.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Mem-Loc", "MemWindow", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                ctx.AddChild(win);
                sessionRoot.AddChild(ctx);
                MenuListNode masterSection = NavigateBuilder("Master Section");
                MenuListNode keys = NavigateBuilder("Keyboard Shortcuts");
                keys.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Undo", "EdUndo", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                keys.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Save", "EdSave", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                masterSection.AddChild(keys);
                // Function keys, the keypad and the foot switch group below are likewise offered
                // only for EventDestination.
                if (originType == MenuListsManager.EventMenuType.EventDestination) {
                    MenuListNode fn = NavigateBuilder("Function Keys");
                    fn.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("F1", "F1", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                    fn.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("F8/ESC", "F8", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                    masterSection.AddChild(fn);
                }
                MenuListNode grp = NavigateBuilder("Status/Group");
                grp.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Suspend", "GroupSuspend", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                masterSection.AddChild(grp);
                // Transport keys are added here so they appear after Status/Group and before
                // Automation Write Enable in this section.
                AddTransportKeys(originType, masterSection, AssignerRegularity.Session, r, n);
                MenuListNode ae = NavigateBuilder("Automation Write Enable");
                ae.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("AE Plugin", "AutoEnablePlugin", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                ae.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("AE Vol", "AutoEnableFader", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                ae.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("AE S Vol", "AutoEnableSend", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                ae.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("AE Pan", "AutoEnablePan", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                ae.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("AE Mute", "AutoEnableMute", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                ae.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("AE S Mute", "AutoEnableSendMute", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                masterSection.AddChild(ae);
                if (originType == MenuListsManager.EventMenuType.EventDestination) {
                    MenuListNode kp = NavigateBuilder("Keypad");
                    kp.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("+", "KeypadPlus", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                    kp.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("-", "KeypadMinus", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                    masterSection.AddChild(kp);
                }
                sessionRoot.AddChild(masterSection);
                if (originType == MenuListsManager.EventMenuType.EventDestination) {
                    MenuListNode misc = NavigateBuilder("Misc");
                    misc.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Foot Switch Stop/Play", "FootStopPlay", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                    misc.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Foot Switch Record", "FootRec", AssignerRegularity.Session, r, 0, AssignerFunctionLocation.OwnSoftKey, false, n, null, null)));
                    sessionRoot.AddChild(misc);
                }
                // Nested functions are added last so they follow Master Section and Misc in each
                // session.
                AddNestedFunctions(originType, sessionRoot, AssignerRegularity.Session, r, n);
                dawRoot.AddChild(sessionRoot);
            }
            MenuListNode masterDaw = NavigateBuilder("Master DAW");
            {
                MenuListNode cfg = NavigateBuilder("Master Section");
                // The master transport keys use common scope, number 0 and the path "DAW" rather
                // than a session path.
                AddTransportKeys(originType, cfg, AssignerRegularity.Common, 0, "DAW");
                masterDaw.AddChild(cfg);
                AddNestedFunctions(originType, masterDaw, AssignerRegularity.Common, 0, "DAW");
                dawRoot.AddChild(masterDaw);
                return dawRoot;
            }
        }

        /// <summary>
        /// Adds a "Transport Keys" group to root. Return to zero, End and the two nudge keys are
        /// offered only for EventDestination, so other types get the seven keys from On-Line to
        /// Rec.
        /// </summary>
        private void AddTransportKeys(MenuListsManager.EventMenuType originType, MenuListNode root, AssignerRegularity baseType, int num, string path) {
            MenuListNode t = NavigateBuilder("Transport Keys");
            if (originType == MenuListsManager.EventMenuType.EventDestination) {
                t.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("RTZ", "Rtz", baseType, num, 0, AssignerFunctionLocation.OwnSoftKey, false, path, null, null)));
                t.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("END", "End", baseType, num, 0, AssignerFunctionLocation.OwnSoftKey, false, path, null, null)));
            }
            t.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("On-Line", "Online", baseType, num, 0, AssignerFunctionLocation.OwnSoftKey, false, path, null, null)));
            t.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Loop", "Loop", baseType, num, 0, AssignerFunctionLocation.OwnSoftKey, false, path, null, null)));
            t.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Quick Punch", "QuickPunch", baseType, num, 0, AssignerFunctionLocation.OwnSoftKey, false, path, null, null)));
            t.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Rewind", "Rw", baseType, num, 0, AssignerFunctionLocation.OwnSoftKey, false, path, null, null)));
            t.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Fast Forward", "Fw", baseType, num, 0, AssignerFunctionLocation.OwnSoftKey, false, path, null, null)));
            t.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Stop", "Stop", baseType, num, 0, AssignerFunctionLocation.OwnSoftKey, false, path, null, null)));
            t.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Play", "Play", baseType, num, 0, AssignerFunctionLocation.OwnSoftKey, false, path, null, null)));
            t.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Rec", "Rec", baseType, num, 0, AssignerFunctionLocation.OwnSoftKey, false, path, null, null)));
            if (originType == MenuListsManager.EventMenuType.EventDestination) {
                t.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("<", "NudgeDown", baseType, num, 0, AssignerFunctionLocation.OwnSoftKey, false, path, null, null)));
                t.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(">", "NudgeUp", baseType, num, 0, AssignerFunctionLocation.OwnSoftKey, false, path, null, null)));
            }
            root.AddChild(t);
        }

        /// <summary>
        /// Adds the nested navigation group only for EventDestination; for any other type root is
        /// left unchanged.
        /// </summary>
        private void AddNestedFunctions(MenuListsManager.EventMenuType originType, MenuListNode root, AssignerRegularity baseType, int num, string path) {
            if (originType == MenuListsManager.EventMenuType.EventDestination) {
                MenuListNode s = NavigateBuilder("PRIRORA Nested Functions");
                s.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Prev", "Prev", baseType, num, 0, AssignerFunctionLocation.OwnSoftKey, false, path, null, null)));
                s.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Next", "Next", baseType, num, 0, AssignerFunctionLocation.OwnSoftKey, false, path, null, null)));
                s.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Goto Marker 1", "GotoMarker1", baseType, num, 0, AssignerFunctionLocation.OwnSoftKey, false, path, null, null)));
                root.AddChild(s);
            }
        }
    }
}
