/*
 * Builds a "Dynamic Automation" soft key menu with two branches. "Global commands" holds nine
 * fixed automation leaves. "Modes" holds one sub-menu per listed automation block, each with a
 * leaf per listed automation mode plus a "Snap/Rollback" leaf. Nothing is cached, so each
 * ViewWindow call returns a newly built tree.
 */
namespace ViewModel
{
	using System;
	using System.Runtime.CompilerServices;
	using System.CodeDom.Compiler;
	using PRIRORA.UtilsLib;
	using Assigner = PRIRORA.NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem;

	/// <summary>
	/// Builds the soft key menu of dynamic automation commands and modes.
	/// </summary>
	sealed class ClientStreamRegistryStream : DriveLayoutRegistryStream
	{

		public ClientStreamRegistryStream()
		{
		}

		/// <summary>
		/// Every leaf uses IsAutomation with zeros for both numeric arguments and false for the
		/// flag; leaves differ only in label, function name, location value and group name.
		/// </summary>
		internal PRIRORA.UIFramework.MenuListNode ViewWindow()
		{
			PRIRORA.UIFramework.MenuListNode dynamicAutomation = HideVector("Dynamic Automation");

			// The braces after this line only limit the scope of the function variable; all nine
			// global leaves share it and carry no group name.
			PRIRORA.UIFramework.MenuListNode globalCommands = HideVector("Global commands");
			{
				Assigner function = new Assigner(
					"Auto Enable", 
					"PressHold.AutomationEnable", 
					PRIRORA.NetworkTypes.AssignerRegularity.IsAutomation, 
					0, 
					0, 
					PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2G5, 
					false, 
					null, 
					null, 
					null);
				globalCommands.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(function));

				function = new Assigner(
					"New Mix", 
					"PressHold.AutomationNewMix", 
					PRIRORA.NetworkTypes.AssignerRegularity.IsAutomation, 
					0, 
					0, 
					PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2G5, 
					false, 
					null, 
					null, 
					null);
				globalCommands.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(function));

				function = new Assigner(
					"Autoglide", 
					"AutoglideEnabled", 
					PRIRORA.NetworkTypes.AssignerRegularity.IsAutomation, 
					0, 
					0, 
					PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2G5, 
					false, 
					null, 
					null, 
					null);
				globalCommands.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(function));

				function = new Assigner(
					"All Replay", 
					"AllReplay", 
					PRIRORA.NetworkTypes.AssignerRegularity.IsAutomation, 
					0, 
					0, 
					PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2G5, 
					false, 
					null, 
					null, 
					null);
				globalCommands.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(function));

				// "Store Mix" and "Store Mix As" pass IsBocaClient2Blank, while the other seven
				// global commands pass IsBocaClient2G5.
				function = new Assigner(
					"Store Mix", 
					"StoreMixSwitch", 
					PRIRORA.NetworkTypes.AssignerRegularity.IsAutomation, 
					0, 
					0, 
					PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2Blank, 
					false, 
					null, 
					null, 
					null);
				globalCommands.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(function));

				function = new Assigner(
					"Store Mix As", 
					"MixPassStoreAs", 
					PRIRORA.NetworkTypes.AssignerRegularity.IsAutomation, 
					0, 
					0, 
					PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2Blank, 
					false, 
					null, 
					null, 
					null);
				globalCommands.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(function));

				function = new Assigner(
					"Set Section Start", 
					"SetSectionStart", 
					PRIRORA.NetworkTypes.AssignerRegularity.IsAutomation, 
					0, 
					0, 
					PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2G5, 
					false, 
					null, 
					null, 
					null);
				globalCommands.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(function));

				function = new Assigner(
					"Clear Section Start", 
					"ClearSectionStart", 
					PRIRORA.NetworkTypes.AssignerRegularity.IsAutomation, 
					0, 
					0, 
					PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2G5, 
					false, 
					null, 
					null, 
					null);
				globalCommands.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(function));

				function = new Assigner(
					"Write on Touch", 
					"WriteOnTouch", 
					PRIRORA.NetworkTypes.AssignerRegularity.IsAutomation, 
					0, 
					0, 
					PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2G5, 
					false, 
					null, 
					null, 
					null);
				globalCommands.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(function));
				dynamicAutomation.AddChild(globalCommands);
			}

			PRIRORA.UIFramework.MenuListNode modes = HideVector("Modes");
			// Array order sets the order of the block sub-menus under "Modes"; adding a block here
			// adds a sub-menu with all modes and a Snap/Rollback leaf.
			PRIRORA.NetworkTypes.AutoBlock[] autoBlocks = new PRIRORA.NetworkTypes.AutoBlock[]
				{
					PRIRORA.NetworkTypes.AutoBlock.Faders,
					PRIRORA.NetworkTypes.AutoBlock.Pan,
					PRIRORA.NetworkTypes.AutoBlock.PanWidth,
					PRIRORA.NetworkTypes.AutoBlock.PanDiv,
					PRIRORA.NetworkTypes.AutoBlock.PanDepth,
					PRIRORA.NetworkTypes.AutoBlock.PanLFE,
					PRIRORA.NetworkTypes.AutoBlock.Trim,
					PRIRORA.NetworkTypes.AutoBlock.TrimDiv
				};
			// Array order sets the order of the mode leaves inside every block sub-menu, ahead of
			// its Snap/Rollback leaf.
			PRIRORA.NetworkTypes.AutomationMode[] automationModes = new PRIRORA.NetworkTypes.AutomationMode[]
				{
					PRIRORA.NetworkTypes.AutomationMode.Write, 
					PRIRORA.NetworkTypes.AutomationMode.Trim, 
					PRIRORA.NetworkTypes.AutomationMode.Read, 
					PRIRORA.NetworkTypes.AutomationMode.ReadTrim, 
					PRIRORA.NetworkTypes.AutomationMode.Touch, 
					PRIRORA.NetworkTypes.AutomationMode.TouchTrim
				};
			// With 8 blocks and 6 modes, each block gets 7 leaves, for 56 leaves under "Modes".
			// The block's ToDescription text is used both as the sub-menu label and as the group
			// name of its leaves.
			for (int i = 0; i < autoBlocks.Length; i++)
			{
				PRIRORA.NetworkTypes.AutoBlock autoBlock = autoBlocks[i];
				string description = autoBlock.ToDescription();
				PRIRORA.UIFramework.MenuListNode blockNode = HideVector(description);
				string groupName = description;
				for (int j = 0; j < automationModes.Length; j++)
				{
					PRIRORA.NetworkTypes.AutomationMode automationMode = automationModes[j];
					// The function name joins the enum names rather than their descriptions, e.g.
					// Faders with Write gives "AutomationModeFaders.Write", while the label comes
					// from the mode's ToDescription.
					Assigner function = new Assigner(
						automationMode.ToDescription(), 
						string.Concat("AutomationMode", autoBlock.ToString(), ".", automationMode.ToString()), 
						PRIRORA.NetworkTypes.AssignerRegularity.IsAutomation, 
						0, 
						0, 
						PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2G5, 
						false, 
						groupName, 
						null, 
						null);
					blockNode.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(function));
				}
				// Uses the same prefix as the mode leaves but with a fixed suffix, e.g.
				// "AutomationModeFaders.Snap/Rollback". It is added after the mode loop, so it is
				// the last child of each block.
				Assigner function2 = new Assigner(
					"Snap/Rollback", 
					"AutomationMode" + autoBlock.ToString() + ".Snap/Rollback", 
					PRIRORA.NetworkTypes.AssignerRegularity.IsAutomation, 
					0, 
					0, 
					PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2G5, 
					false, 
					groupName, 
					null, 
					null);
				blockNode.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(function2));
				modes.AddChild(blockNode);
			}
			dynamicAutomation.AddChild(modes);
			return dynamicAutomation;
		}
	}
}
