/*
 * Builds a menu tree of assignable DAW soft-key functions the first time it is asked for, then
 * caches it for later reads. The DawControlBranch getter takes a private lock and, if no root
 * exists yet, calls RegisterNode. RegisterNode makes a "DAW" root, adds one branch per value
 * AssignerRegularityHelper.AllRegulars yields for Daw, then adds a single "Master DAW" branch.
 * Each leaf is a FunctionMenuListNode wrapping a SoftKeyFunctionMenuItem that carries a display
 * label, a function identifier, a regularity, a layer value and the parent branch label.
 * AllocateTreeNode and AttachMethod add the Transport Keys and Nested Functions groups, so the
 * per-layer and master branches share those items.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.UIFramework;

namespace ViewModel
{
	/// <summary>
	/// Exposes the tree only through DawControlBranch. The constructor does no work, so the cost of
	/// building falls on the first read of that property.
	/// </summary>
	internal class EditorDesignerRegistryStream : DriveLayoutRegistryStream
	{
		/// <summary>
		/// The root "DAW" node. It is null until the first read of DawControlBranch and is then
		/// reused for the lifetime of the instance. It is written only inside RegisterNode, which
		/// runs under queryEnabled.
		/// </summary>
		private MenuListNode rootFont;
		/// <summary>
		/// Private lock object guarding rootFont, so two threads reading DawControlBranch for the
		/// first time do not build two trees.
		/// </summary>
		private readonly object queryEnabled = new object();

		public EditorDesignerRegistryStream() { }


		/// <summary>
		/// A caller blocks while another thread holds queryEnabled, including for the whole of the
		/// first build.
		/// </summary>
		public MenuListNode DawControlBranch
		{
			get
			{
				// The check and the build both run inside the lock. RegisterNode assigns rootFont
				// before adding any children. Without the lock held during the build, another
				// caller could see a non-null root and return a tree that is still being filled.
				lock (queryEnabled)
				{
					// After the first build, later reads skip RegisterNode and return the same
					// node object.
					if (rootFont == null)
						RegisterNode();

					return rootFont;
				}
			}
		}

		/// <summary>
		/// Builds the whole tree in a fixed order, and the order of AddChild calls is the order
		/// children appear under each node. It is called only from the getter, with the lock held
		/// and rootFont null.
		/// </summary>
		private void RegisterNode()
		{
			rootFont = HideVector("DAW");
			MenuListNode masterDaw;
			// Adds one layer branch per value the helper yields for Daw. If the helper yields
			// nothing, the root holds only "Master DAW".
			foreach (var currentMask in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Daw))
			{
				// This label names the layer branch and is also the last argument of every item in
				// it, so each leaf carries its layer's label. For example, a value of 2 gives the
				// branch "DAW 2", and every item under it gets "DAW 2".
				var parentNames = $"DAW {currentMask}";
				var deviceControlNode = HideVector(parentNames);

				// The first of the two top-level groups in each layer branch. It collects Select -
				// Assign, Global, Misc, Fader Banks and Window, in that order, before being added
				// to the layer branch.
				var controlAssignMasterSwitchBranch = HideVector("Strip Master Switches");
				var selectAssignBranch = HideVector("Select - Assign");
				// Every leaf in this file passes 0, AssignerFunctionLocation.Global and false in
				// the same positions. Only the label, identifier, regularity, layer value and
				// parent label vary. Inside the loop the regularity is always Daw and the layer
				// value is the loop value.
				selectAssignBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Send A", "SendA", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				selectAssignBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Send B", "SendB", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				selectAssignBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Send C", "SendC", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				selectAssignBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Send D", "SendD", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				selectAssignBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Send E", "SendE", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				selectAssignBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Pan", "Pan", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				selectAssignBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Mute", "Mute", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				selectAssignBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Flip", "Flip", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				controlAssignMasterSwitchBranch.AddChild(selectAssignBranch);


				var globalBranch = HideVector("Global");
				globalBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Suspend", "AutoSuspend", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				globalBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Rec/Rdy All", "AllRecord", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				controlAssignMasterSwitchBranch.AddChild(globalBranch);


				var miscellaneousBranch = HideVector("Misc");
				miscellaneousBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Default", "Default", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				controlAssignMasterSwitchBranch.AddChild(miscellaneousBranch);


				var faderBanksBranch = HideVector("Fader Banks");
				faderBanksBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Bank Down", "BankDown", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				faderBanksBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Bank Up", "BankUp", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				faderBanksBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Channel Down", "ChanDown", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				faderBanksBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Channel Up", "ChanUp", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				controlAssignMasterSwitchBranch.AddChild(faderBanksBranch);


				var windowBranch = HideVector("Window");
				windowBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Transport", "TransportWindow", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				windowBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Edit", "EditWindow", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				windowBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Mix", "MixWindow", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				windowBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Alt", "AltWindow", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				windowBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Mem-Loc", "MemWindow", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				controlAssignMasterSwitchBranch.AddChild(windowBranch);
				// This group is added before Master Section is built, which keeps it first in each
				// layer branch.
				deviceControlNode.AddChild(controlAssignMasterSwitchBranch);


				// The second top-level group. Its children end up as Keyboard Shortcuts, Function
				// Keys, Auto Mode, Status/Group, Transport Keys, Automation Write Enable and
				// Keypad. The shared Transport Keys group lands fifth only because of where
				// AllocateTreeNode is called.
				var masterSectionBranch = HideVector("Master Section");
				var keyboardShortcutBranch = HideVector("Keyboard Shortcuts");
				keyboardShortcutBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Undo", "EdUndo", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				keyboardShortcutBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Save", "EdSave", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				keyboardShortcutBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Shift/Add", "EdShift", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				keyboardShortcutBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Option/All", "EdOption", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				keyboardShortcutBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Ctrl/Clutch", "EdControl", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				keyboardShortcutBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("CMD/Alt/Fine", "EdAlt", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				masterSectionBranch.AddChild(keyboardShortcutBranch);

				var functionKeysBranch = HideVector("Function Keys");
				functionKeysBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("F1", "F1", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				functionKeysBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("F8/ESC", "F8", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				masterSectionBranch.AddChild(functionKeysBranch);


				var autoModeBranch = HideVector("Auto Mode");
				autoModeBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Read", "AutoRead", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				autoModeBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Latch", "AutoLatch", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				autoModeBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Trim", "AutoTrim", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				autoModeBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Touch", "AutoTouch", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				autoModeBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Write", "AutoWrite", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				autoModeBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Off", "AutoOff", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				masterSectionBranch.AddChild(autoModeBranch);


				var autoStatusGroup = HideVector("Status/Group");
				autoStatusGroup.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Auto", "AutoStatus", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				autoStatusGroup.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Group", "GroupStatus", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				autoStatusGroup.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Suspend", "GroupSuspend", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				masterSectionBranch.AddChild(autoStatusGroup);

				// Adds the twelve shared transport items using this layer's Daw regularity, value
				// and label. Moving this call moves Transport Keys to a different place within
				// Master Section.
				AllocateTreeNode(masterSectionBranch, AssignerRegularity.Daw, currentMask, parentNames);



				var automationEnableBranch = HideVector("Automation Write Enable");
				automationEnableBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("AE Plugin", "AutoEnablePlugin", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				automationEnableBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("AE Vol", "AutoEnableFader", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				automationEnableBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("AE S Vol", "AutoEnableSend", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				automationEnableBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("AE Pan", "AutoEnablePan", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				automationEnableBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("AE Mute", "AutoEnableMute", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				automationEnableBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("AE S Mute", "AutoEnableSendMute", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				masterSectionBranch.AddChild(automationEnableBranch);


				var keypadBranch = HideVector("Keypad");
				keypadBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("+", "KeypadPlus", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				keypadBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("-", "KeypadMinus", AssignerRegularity.Daw, currentMask, 0, AssignerFunctionLocation.Global, false, parentNames)));
				masterSectionBranch.AddChild(keypadBranch);
				deviceControlNode.AddChild(masterSectionBranch);




				// This is appended after both sections, so "PRIRORA Nested Functions" is always the
				// last child of each per-layer branch.
				AttachMethod(deviceControlNode, AssignerRegularity.Daw, currentMask, parentNames);
				// Each layer branch is added to the root only after it is complete, so layer
				// branches appear in the order the helper yields them.
				rootFont.AddChild(deviceControlNode);
			}
			// Built once after the loop, so it is always the root's last child. Unlike the layer
			// branches, it uses AssignerRegularity.Master, layer value 0 and the parent label
			// "DAW". Its Master Section holds only the Transport Keys group.
			masterDaw = HideVector("Master DAW");
			{
				var masterSectionBranch = HideVector("Master Section");
				AllocateTreeNode(masterSectionBranch, AssignerRegularity.Master, 0, "DAW");
				masterDaw.AddChild(masterSectionBranch);
				// Nested Functions is added after Master Section here too, matching the child
				// order of the layer branches.
				AttachMethod(masterDaw, AssignerRegularity.Master, 0, "DAW");
				rootFont.AddChild(masterDaw);
			}
		}

		/// <summary>
		/// Appends a "Transport Keys" group of twelve items to valuesDisposed, as its last child at
		/// the time of the call. The regularity, value and parent label pass unchanged to every
		/// item. That lets the same set serve both the Daw layer branches and the Master branch.
		/// </summary>
		private void AllocateTreeNode(MenuListNode valuesDisposed, AssignerRegularity currentPath, int currentWindow, string parentNames)
		{
			var transportKeysBranch = HideVector("Transport Keys");
			// Items are added in display order, from RTZ through the two nudge keys at the end.
			transportKeysBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("RTZ", "Rtz", currentPath, currentWindow, 0, AssignerFunctionLocation.Global, false, parentNames)));
			transportKeysBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("END", "End", currentPath, currentWindow, 0, AssignerFunctionLocation.Global, false, parentNames)));
			transportKeysBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("On-Line", "Online", currentPath, currentWindow, 0, AssignerFunctionLocation.Global, false, parentNames)));
			transportKeysBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Loop", "Loop", currentPath, currentWindow, 0, AssignerFunctionLocation.Global, false, parentNames)));
			transportKeysBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Quick Punch", "QuickPunch", currentPath, currentWindow, 0, AssignerFunctionLocation.Global, false, parentNames)));
			transportKeysBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Rewind", "Rw", currentPath, currentWindow, 0, AssignerFunctionLocation.Global, false, parentNames)));
			transportKeysBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Fast Forward", "Fw", currentPath, currentWindow, 0, AssignerFunctionLocation.Global, false, parentNames)));
			transportKeysBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Stop", "Stop", currentPath, currentWindow, 0, AssignerFunctionLocation.Global, false, parentNames)));
			transportKeysBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Play", "Play", currentPath, currentWindow, 0, AssignerFunctionLocation.Global, false, parentNames)));
			transportKeysBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Rec", "Rec", currentPath, currentWindow, 0, AssignerFunctionLocation.Global, false, parentNames)));
			transportKeysBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("<", "NudgeDown", currentPath, currentWindow, 0, AssignerFunctionLocation.Global, false, parentNames)));
			transportKeysBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(">", "NudgeUp", currentPath, currentWindow, 0, AssignerFunctionLocation.Global, false, parentNames)));
			valuesDisposed.AddChild(transportKeysBranch);
		}

		/// <summary>
		/// Adds the three-item "PRIRORA Nested Functions" branch to the given node. It is shared by the
		/// per-layer and master branches in the same way as AllocateTreeNode.
		/// </summary>
		private void AttachMethod(MenuListNode valuesDisposed, AssignerRegularity currentPath, int currentWindow, string parentNames)
		{
			// Like AllocateTreeNode, this appends rather than inserts. The caller decides where
			// the group lands by calling it after the other groups have been added.
			var nestedFunctionsBranch = HideVector("PRIRORA Nested Functions");
			nestedFunctionsBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Prev", "Prev", currentPath, currentWindow, 0, AssignerFunctionLocation.Global, false, parentNames)));
			nestedFunctionsBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Next", "Next", currentPath, currentWindow, 0, AssignerFunctionLocation.Global, false, parentNames)));
			nestedFunctionsBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Goto Marker 1", "GotoMarker1", currentPath, currentWindow, 0, AssignerFunctionLocation.Global, false, parentNames)));
			valuesDisposed.AddChild(nestedFunctionsBranch);
		}
	}
}
