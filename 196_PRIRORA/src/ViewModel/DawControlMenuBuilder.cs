using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.UIFramework;
using PRIRORA.Utils;

namespace ViewModel
{
    /// <summary>
    ///     This is a menu builder which has the task of building the category list for the Unit Editor
    /// </summary>
    class DawControlMenuBuilder : MenuBuilderBase
    {
        /// <summary>
        ///     A list for containing the category items that will populate the Unit Editor Control tree
        /// </summary>
        MenuListNode categorySet;
        /// <summary>
        ///     Token used to make this method thread safe, so two threads can't call into this method at the same time
        /// </summary>
        readonly object syncToken = new object();
        /// <summary>
        ///     Construct an instance of this object
        /// </summary>
        public DawControlMenuBuilder()
        {
        }

        /// <summary>
        ///     Gets the category list for the Unit Editor Control tree
        /// </summary>
        public MenuListNode DawControlBranch
        {
            get
            {
                // The lock makes the null check and the build one step, so two threads reading at
                // once cannot both build a tree or see a half-built one.
                lock (syncToken)
                {
                    // Built only on the first read and then reused for every later read; nothing
                    // here ever resets it, so changes to the unit list after that first read are
                    // not picked up.
                    if (categorySet == null)
                    {
                        // Assigns categorySet at its start and fills it afterwards, which is only
                        // safe because every reader goes through the same lock.
                        BuildCategoryList();
                    }
                    // Every caller gets the same node instance, so any change a caller makes to it
                    // is seen by all later readers.
                    return categorySet;
                }
            }
        }

        /// <summary>
        /// Fills categorySet with one branch per unit of the DawWtf regularity, followed by a
        /// single "Master DAW" branch, in that order, so the master branch is always the last
        /// child.
        /// </summary>
        private void BuildCategoryList()
        {
            categorySet = NavigateBuilder("DAW");

            // One full branch is built for each value AllRegulars returns; if it returns none, the
            // tree holds only the "Master DAW" branch.
            foreach (var i in AssignerRegularityHelper.AllRegulars(AssignerRegularity.DawWtf))
            {
                // The unit label doubles as the group name on every item in this branch, so for
                // unit 2 the branch is shown as "DAW 2" and each of its items is grouped under
                // "DAW 2".
                var c = "DAW " + i;

                // A fresh node is built for each unit, so no two unit branches share a child node.
                var dawC = NavigateBuilder(c);

                var dawwinC = NavigateBuilder("Strip Master Switches");

                var sAssignc = NavigateBuilder("Select - Assign");

                // Every item in a unit branch carries the DawWtf regularity and this unit's index,
                // which tie the key to this unit; the other arguments are the same for every item
                // in this file.
                sAssignc.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Send A", "SendA", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                sAssignc.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Send B", "SendB", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                sAssignc.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Send C", "SendC", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                sAssignc.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Send D", "SendD", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                sAssignc.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Send E", "SendE", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                sAssignc.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Pan", "Pan", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                sAssignc.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Mute", "Mute", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                sAssignc.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Flip", "Flip", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                dawwinC.AddChild(sAssignc);

                var globalDawC = NavigateBuilder("Global");
                globalDawC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Suspend", "AutoSuspend", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                globalDawC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Rec/Rdy All", "AllRecord", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                dawwinC.AddChild(globalDawC);

                var miscC = NavigateBuilder("Misc");
                miscC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Default", "Default", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                dawwinC.AddChild(miscC);

                var faderBanksC = NavigateBuilder("Fader Banks");
                faderBanksC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Bank Down", "BankDown", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                faderBanksC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Bank Up", "BankUp", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                faderBanksC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Channel Down", "ChanDown", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                faderBanksC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Channel Up", "ChanUp", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                dawwinC.AddChild(faderBanksC);

                var windowDawC = NavigateBuilder("Window");
                windowDawC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Transport", "TransportWindow", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                windowDawC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Edit", "EditWindow", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                windowDawC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Mix", "MixWindow", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                windowDawC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Alt", "AltWindow", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                windowDawC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Mem-Loc", "MemWindow", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                dawwinC.AddChild(windowDawC);

                // The strip and window groups are added before the master section, so they come
                // first in the tree.
                dawC.AddChild(dawwinC);

                var msC = NavigateBuilder("Master Section");

                var mastershortcut = NavigateBuilder("Keyboard Shortcuts");
                mastershortcut.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Undo", "EdUndo", AssignerRegularity.DawWtf,i, 0, AssignerFunctionLocation.Default, false, c)));
                mastershortcut.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Save", "EdSave", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                mastershortcut.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Shift/Add", "EdShift", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                mastershortcut.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Option/All", "EdOption", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                mastershortcut.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Ctrl/Clutch", "EdControl", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                mastershortcut.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("CMD/Alt/Fine", "EdAlt", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                msC.AddChild(mastershortcut);

                var msfuncC = NavigateBuilder("Function Keys");
                msfuncC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("F1", "F1", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                msfuncC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("F8/ESC", "F8", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                msC.AddChild(msfuncC);

                var msautoC = NavigateBuilder("Auto Mode");
                msautoC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Read", "AutoRead", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                msautoC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Latch", "AutoLatch", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                msautoC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Trim", "AutoTrim", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                msautoC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Touch", "AutoTouch", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                msautoC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Write", "AutoWrite", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                msautoC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Off", "AutoOff", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                msC.AddChild(msautoC);

                var msstatusC = NavigateBuilder("Status/Group");
                msstatusC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Auto", "AutoStatus", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                msstatusC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Group", "GroupStatus", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                msstatusC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Suspend", "GroupSuspend", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                msC.AddChild(msstatusC);

                // The transport keys come from the same helper the "Master DAW" branch uses, so
                // both list the same keys; they are placed between "Status/Group" and "Automation
                // Write Enable".
                AddTransportKeys(msC, AssignerRegularity.DawWtf, i, c);

                var msautoenC = NavigateBuilder("Automation Write Enable");
                msautoenC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("AE Plugin", "AutoEnablePlugin", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                msautoenC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("AE Vol", "AutoEnableFader", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                msautoenC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("AE S Vol", "AutoEnableSend", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                msautoenC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("AE Pan", "AutoEnablePan", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                msautoenC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("AE Mute", "AutoEnableMute", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                msautoenC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("AE S Mute", "AutoEnableSendMute", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                msC.AddChild(msautoenC);

                var keypadC=NavigateBuilder("Keypad");
                keypadC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("+", "KeypadPlus", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                keypadC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("-", "KeypadMinus", AssignerRegularity.DawWtf, i, 0, AssignerFunctionLocation.Default, false, c)));
                msC.AddChild(keypadC);

                dawC.AddChild(msC);

                // Nested functions are added after the master section, so they are the last child
                // of each unit branch.
                AddNestedFunctions(dawC, AssignerRegularity.DawWtf, i, c);

                categorySet.AddChild(dawC);
            }
            // Unlike the per-unit branches, this one is built only once, after the loop, and uses
            // the Daw regularity rather than DawWtf.
            var universalDawC = NavigateBuilder("Master DAW");
            {
                var msC = NavigateBuilder("Master Section");
                // Index 0 and the group name "DAW" are fixed here, since this branch is not tied
                // to one unit.
                AddTransportKeys(msC, AssignerRegularity.Daw, 0, "DAW");
                universalDawC.AddChild(msC);
                AddNestedFunctions(universalDawC, AssignerRegularity.Daw, 0, "DAW");
                
                categorySet.AddChild(universalDawC);
            }
        }

        /// <summary>
        /// Adds a "Transport Keys" group to the given parent; the twelve keys are added in the
        /// order the menu shows them.
        /// </summary>
        private void AddTransportKeys(MenuListNode parent, AssignerRegularity regularity, int index, string groupName)
        {
            // A new group is built on every call, so each parent gets its own copy and adding it
            // to one branch never moves it out of another.
            var transportC = NavigateBuilder("Transport Keys");
            transportC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("RTZ", "Rtz",regularity, index, 0, AssignerFunctionLocation.Default, false, groupName)));
            transportC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("END", "End", regularity, index, 0, AssignerFunctionLocation.Default, false, groupName)));
            transportC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("On-Line", "Online", regularity, index, 0, AssignerFunctionLocation.Default, false, groupName)));
            transportC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Loop", "Loop", regularity, index, 0, AssignerFunctionLocation.Default, false, groupName)));
            transportC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Quick Punch", "QuickPunch", regularity, index, 0, AssignerFunctionLocation.Default, false, groupName)));
            transportC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Rewind", "Rw", regularity, index, 0, AssignerFunctionLocation.Default, false, groupName)));
            transportC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Fast Forward", "Fw", regularity, index, 0, AssignerFunctionLocation.Default, false, groupName)));
            transportC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Stop", "Stop", regularity, index, 0, AssignerFunctionLocation.Default, false, groupName)));
            transportC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Play","Play", regularity, index, 0, AssignerFunctionLocation.Default, false, groupName)));
            transportC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Rec", "Rec", regularity, index, 0, AssignerFunctionLocation.Default, false, groupName)));
            transportC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("<", "NudgeDown", regularity, index, 0, AssignerFunctionLocation.Default, false, groupName)));
            transportC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(">", "NudgeUp", regularity, index, 0, AssignerFunctionLocation.Default, false, groupName)));
            parent.AddChild(transportC);
        }

        /// <summary>
        /// Adds a "PRIRORA Nested Functions" group with Prev, Next and Goto Marker 1; it is shared
        /// by the unit branches and the master branch, so a change here shows in all of them.
        /// </summary>
        void AddNestedFunctions(MenuListNode parent, AssignerRegularity regularity, int index, string groupName)
        {
            var nestC = NavigateBuilder("PRIRORA Nested Functions");
            nestC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Prev", "Prev", regularity, index, 0, AssignerFunctionLocation.Default, false, groupName)));
            nestC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Next", "Next", regularity, index, 0, AssignerFunctionLocation.Default, false, groupName)));
            nestC.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Goto Marker 1", "GotoMarker1",regularity, index, 0, AssignerFunctionLocation.Default, false, groupName)));
            parent.AddChild(nestC);
        }
    }
}
